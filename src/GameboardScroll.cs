/*
 * Converts a horizontal drag into a scroll direction: the world-space x where the drag begins is
 * kept, compared with the x where it ends, and the result goes out through
 * BaseGameboardScreen.RaiseOnGameboardScrolled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameboardScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
    private bool positiveDirection = false;
    private float dragStartX = 0f;

    public void OnBeginDrag(PointerEventData eventData) {
        //get current x position
        Vector3 currentMousePosition = Camera.main.ScreenToWorldPoint(eventData.position);
        dragStartX = currentMousePosition.x;
    }

    public void OnEndDrag(PointerEventData eventData) {
        //get current x position
        Vector3 currentMousePosition = Camera.main.ScreenToWorldPoint(eventData.position);
        // A drag that ends exactly at its start x counts as not positive.
        if (currentMousePosition.x - dragStartX > 0) {
            positiveDirection = true;
        } else {
            positiveDirection = false;
        }
        BaseGameboardScreen.RaiseOnGameboardScrolled(positiveDirection);
    }
}
