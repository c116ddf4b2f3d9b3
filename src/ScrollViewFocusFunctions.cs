using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scroll positions that bring an item of a scroll view's content to the middle of its viewport,
/// as far as the content allows.
/// </summary>
public static class ScrollViewFocusFunctions
{
    /// <summary>
    /// The normalized position that centres the item; an axis whose content fits in the viewport
    /// (the content's parent) keeps its current position.
    /// </summary>
    public static Vector2 CalculateFocusedScrollPosition(ScrollRect scrollView, RectTransform item)
    {
        RectTransform content = scrollView.content;
        RectTransform viewport = (RectTransform)content.parent;

        // Item centre in the content's space, measured from the content's bottom-left corner.
        Vector3 itemCenterWorld = item.TransformPoint(item.rect.center);
        Vector3 itemCenterInContent = content.InverseTransformPoint(itemCenterWorld);
        Vector2 focusPoint = new Vector2(itemCenterInContent.x - content.rect.xMin, itemCenterInContent.y - content.rect.yMin);

        Vector2 contentSize = content.rect.size;
        Vector2 viewportSize = viewport.rect.size;
        Vector2 scrollPosition = scrollView.normalizedPosition;

        if (contentSize.x > viewportSize.x)
        {
            scrollPosition.x = Mathf.Clamp01((focusPoint.x - viewportSize.x * 0.5f) / (contentSize.x - viewportSize.x));
        }
        if (contentSize.y > viewportSize.y)
        {
            scrollPosition.y = Mathf.Clamp01((focusPoint.y - viewportSize.y * 0.5f) / (contentSize.y - viewportSize.y));
        }

        return scrollPosition;
    }

    public static void FocusOnItem(ScrollRect scrollView, RectTransform item)
    {
        scrollView.normalizedPosition = CalculateFocusedScrollPosition(scrollView, item);
    }
}
