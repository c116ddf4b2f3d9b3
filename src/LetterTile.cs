/*
 * Shows one letter, upper-cased, on a tile's text component; LetterTileLayout clones these tiles
 * and calls Init on each.
 */
using UnityEngine;
using WELREREN;

public class LetterTile : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText letterText;


    //========================================
    // PROCESS
    //========================================

    public void Init(string letter)
    {
        letter = letter.ToUpper();
        letterText.text = letter;
    }
}
