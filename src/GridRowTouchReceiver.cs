/*
 * Handles a UI click by raycasting every object under the pointer rather than only the one that
 * received the event. If any hit has the grid-row receiver tag, the click callback fires;
 * separately, each hit board slot is notified.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GridRowTouchReceiver : MonoBehaviour, IPointerClickHandler
{
    const string TAG_GRID_ROW_TOUCH_RECEIVER = "GridRowTouchReceiver";
    const string TAG_BOARD_SLOT = "BoardSlot";

    public System.Action OnTouchReceiverClicked;

    public void RaiseOnTouchReceived()
    {
        OnTouchReceiverClicked?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // With more than one touch active, the click is dropped entirely, so neither the callback
        // nor any slot fires.
        if (Input.touchCount > 1)
        {
            return;
        }

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        // RaycastAll gathers all hits, so slots lying beneath the receiver still get the click.
        EventSystem.current.RaycastAll(eventData, raycastResults);

        if (CheckIfPointerOverTouchReciver(raycastResults))
        {
            RaiseOnTouchReceived();
        }
        // Runs whether or not the receiver check passed.
        CheckIfPointerOverBoardSlot(raycastResults);
    }

    private void CheckIfPointerOverBoardSlot(List<RaycastResult> raycastResults)
    {
        int count = raycastResults.Count;
        for (int i = 0; i < count; i++)
        {
            RaycastResult raycastResult = raycastResults[i];
            GameObject gameObject = raycastResult.gameObject;

            if (gameObject.CompareTag(TAG_BOARD_SLOT))
            {
                // Objects with the slot tag but no BoardSlot component are skipped silently.
                if (gameObject.TryGetComponent<BoardSlot>(out BoardSlot boardSlot))
                {
                    boardSlot.BoardSlotClicked();
                }
            }
        }
    }

    private bool CheckIfPointerOverTouchReciver(List<RaycastResult> raycastResults)
    {
        var count = raycastResults.Count;

        for (int i = 0; i < count; i++)
        {
            RaycastResult raycastResult = raycastResults[i];
            var hitObject = raycastResult.gameObject;

            // The first matching hit is enough.
            if (hitObject.CompareTag(TAG_GRID_ROW_TOUCH_RECEIVER))
            {
                return true;
            }
        }
        return false;
    }
}
