/*
 * Lets the player swipe a notification sideways to dismiss it. A horizontal scroll rect is
 * recentred for each new notification, and when a drag ends it snaps out to either edge or back to
 * the centre.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InGameNotifSliderController : MonoBehaviour
{
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ScrollRect scrollRect = null;
    [SerializeField] private RectTransform rectTransform = null;
    
    private const float CENTER_POS_VALUE = 0.5f;
    private const float LEFT_DIRECTION_SCROLL_BEGIN_VALUE = 0.4f;
    private const float RIGHT_DIRECTION_SCROLL_BEGIN_VALUE = 0.6f;
    private const float NOTIF_CLOSE_DURATION = 0.25f;

    public void Init()
    {
        scrollRect.horizontalNormalizedPosition = CENTER_POS_VALUE;
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.offsetMin = Vector2.zero;
    }
    
    /// <summary>
    /// Disables the button so the drag is not taken as a tap.
    /// </summary>
    public void OnBeginDrag()
    {
        GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Positions below 0.4 or above 0.6 count as a dismiss: they snap to 0 or 1 over 0.25 s and
    /// then report the notification closed. For example, 0.45 springs back to 0.5.
    /// </summary>
    public void OnEndDrag()
    {
        if (scrollRect.horizontalNormalizedPosition < LEFT_DIRECTION_SCROLL_BEGIN_VALUE)
        {
            scrollRect.DOHorizontalNormalizedPos(0, NOTIF_CLOSE_DURATION).OnComplete(NotifClosed);
        }
        else if (scrollRect.horizontalNormalizedPosition > RIGHT_DIRECTION_SCROLL_BEGIN_VALUE)
        {
            scrollRect.DOHorizontalNormalizedPos(1, NOTIF_CLOSE_DURATION).OnComplete(NotifClosed);
        }
        else
        {
            scrollRect.DOHorizontalNormalizedPos(0.5f, NOTIF_CLOSE_DURATION);
        }
    }
    
    /// <summary>
    /// Only clears the controller's in-view flag; the panel and its tweens are left untouched.
    /// </summary>
    public void NotifClosed()
    {
        InGameNotifController.RaiseOnInGameNotifClosed(false);
    }
}
