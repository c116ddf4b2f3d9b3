/*
 * Turns a single-finger click on a row's touch area into the OnTouchReceiverClicked callback. On
 * each click it raycasts through every UI element under the pointer. It fires only if one of them
 * is tagged as a row touch receiver, so a click reaching this handler still needs that tagged
 * object under the finger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DbhGridRowTouchReceiver : MonoBehaviour, IPointerClickHandler
{
    private const string TAG_GRID_ROW_TOUCH_RECEIVER = "GridRowTouchReceiver";
    private const string TAG_BOARD_SLOT = "BoardSlot";
    public Action OnTouchReceiverClicked;

    public void RaiseOnTouchReceived()
    {
        OnTouchReceiverClicked?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        //touch is more than 1 finger, then do nothing
        if (Input.touchCount > 1)
        {
            return;
        }

        // RaycastAll returns every hit under the pointer, not just the topmost, so a tagged
        // receiver behind other elements still counts.
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);
        if (CheckIfPointerOverTouchReciver(raycastResults))
        {
            RaiseOnTouchReceived();
        }
    }

    /// <summary>
    /// Returns true at the first result tagged GridRowTouchReceiver and false for an empty list;
    /// the board slot tag is not checked here.
    /// </summary>
    private bool CheckIfPointerOverTouchReciver(List<RaycastResult> raycastResults)
    {
        for (int i = 0, count = raycastResults.Count; i < count; i++)
        {
            var hovered = raycastResults[i].gameObject;

            if (hovered.CompareTag(TAG_GRID_ROW_TOUCH_RECEIVER))
            {
                return true;
            }
        }

        return false;
    }
}
