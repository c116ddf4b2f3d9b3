/*
 * One letter tile: Init shows its letter in upper case and activates the tile, and SetScale
 * resizes the tile through its RectTransform.
 */
using WELREREN;
using UnityEngine;

public class WOTDTile : MonoBehaviour
{
    [SerializeField]
    private WELRERENText letterText;

    [SerializeField]
    private WELRERENText scoreText;

    [SerializeField]
    private RectTransform rectTransform;

    public void Init(string letter)
    {
        letter = letter.ToUpper();
        letterText.text = letter;
        gameObject.SetActive(true);
    }

    public void SetScale(Vector2 scale)
    {
        rectTransform.localScale = scale;
    }
}
