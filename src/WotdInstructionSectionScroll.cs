/*
 * Turns a horizontal drag into a swipe direction. The start x is stored on begin-drag and compared
 * on end-drag, and the result is broadcast through the static OnStepSectionScrolled.
 * WotdGameboardPopup and WotdStepSection subscribe to that event.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;

public class WotdInstructionSectionScroll : MonoBehaviour,IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IDragHandler
{
    bool positiveDirection = false;
    float dragStartX=0;
    public static Action<bool> OnStepSectionScrolled;
    private static void RaiseOnStepSectionScrolled(bool isPositiveDirectionScrolled)
    {
        OnStepSectionScrolled?.Invoke(isPositiveDirectionScrolled);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Screen positions are converted through Camera.main, so a main camera must exist.
        var dragWorldPosition = Camera.main.ScreenToWorldPoint(eventData.position);
        dragStartX = dragWorldPosition.x;
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var dragWorldPosition = Camera.main.ScreenToWorldPoint(eventData.position);

        // Only the net x change counts. Zero movement or a leftward drag reports false, which
        // listeners treat as step 2.
        if (dragWorldPosition.x - dragStartX > 0)
        {
            positiveDirection = true;
        }
        else
        {
            positiveDirection = false;
        }
        RaiseOnStepSectionScrolled(positiveDirection);
    }

    /// <summary>
    /// Unity sends begin-drag and end-drag events only to handlers that also implement
    /// IDragHandler, so this method must exist even though it is empty.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }
}
