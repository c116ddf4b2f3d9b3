/*
 * Shows one letter, upper-cased, on a UI tile. Init moves the tile to its parent's local origin,
 * stretches its RectTransform over the parent, sets the text and activates the object. Hide only
 * deactivates it, so the same tile can be passed through Init again.
 */
using WELREREN;
using UnityEngine;

public class DbhBoardTile : MonoBehaviour
{
    [SerializeField] private WELRERENText letterText;
    public void Init(string letter, ScoreMultiplier scoreMultiplierType)
    {
        letter = letter.ToUpper();
        ResetPosition();
        ResetRectTransform();
        letterText.text = letter;
        gameObject.SetActive(true);
    }

    private void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }

    private void ResetRectTransform()
    {
        GetComponent<RectTransform>().offsetMax = Constants.VECTOR3_ZERO;
        GetComponent<RectTransform>().offsetMin = Constants.VECTOR3_ZERO;
        // Anchors from (0,0) to (1,1) with zero offsets make the rect exactly fill its parent,
        // whatever size it had before.
        GetComponent<RectTransform>().anchorMin = Constants.VECTOR3_ZERO;
        GetComponent<RectTransform>().anchorMax = Constants.VECTOR3_ONE;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
