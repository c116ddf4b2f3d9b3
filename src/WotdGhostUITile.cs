/*
 * Placeholder letter tile. Init writes the given letter into its text.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class WotdGhostUITile : MonoBehaviour
{
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText _letter;
    
    public void Init(string letter)
    {
        _letter.text = letter;
    }
}
