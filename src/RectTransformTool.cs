/*
 * Extension helpers for Unity RectTransforms: they set anchors and pivots from named presets, set
 * edge insets, and copy layout values between rects. The shared Vector2 fields use normalized
 * coordinates, with (0,0) at bottom-left and (1,1) at top-right. Anchor presets either place both
 * anchors on one point or spread them along an edge or across the whole parent. The offset helpers
 * change one component and keep the other.
 */
using UnityEngine;

public static class RectTransformTool
{
    /// <summary>
    /// Point presets set anchorMin and anchorMax to the same spot. Stretch presets set them to
    /// different spots, so that axis resizes with the parent.
    /// </summary>
    public enum AnchorPreset
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        /// <summary>
        /// SetAnchorPreset has no case for this value, so passing it leaves the anchors unchanged.
        /// </summary>
        BottomStretch,
        VertStretchLeft,
        VertStretchRight,
        VertStretchCenter,
        HorStretchTop,
        HorStretchMiddle,
        HorStretchBottom,
        StretchAll
    }

    public enum PivotPreset
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    /// <summary>
    /// Both preset switches share these values, so anchors and pivots agree on what each named
    /// point means.
    /// </summary>
    private static Vector2
        topleft = new Vector2(0, 1),
        topCenter = new Vector2(0.5f, 1),
        topRight = new Vector2(1, 1),

        bottomleft = new Vector2(0, 0),
        bottomCenter = new Vector2(0.5f, 0),
        bottomRight = new Vector2(1, 0),

        middleLeft = new Vector2(0, 0.5f),
        middleCenter = new Vector2(0.5f, 0.5f),
        middleRight = new Vector2(1, 0.5f);


    public static void SetAnchorPreset(this RectTransform rectTransform, AnchorPreset preset)
    {
        switch (preset)
        {
            case AnchorPreset.TopLeft:
                rectTransform.anchorMin = topleft;
                rectTransform.anchorMax = topleft;
                break;
            case AnchorPreset.TopCenter:
                rectTransform.anchorMin = topCenter;
                rectTransform.anchorMax = topCenter;
                break;
            case AnchorPreset.TopRight:
                rectTransform.anchorMin = topRight;
                rectTransform.anchorMax = topRight;
                break;

            case AnchorPreset.MiddleLeft:
                rectTransform.anchorMin = middleLeft;
                rectTransform.anchorMax = middleLeft;
                break;
            case AnchorPreset.MiddleCenter:
                rectTransform.anchorMin = middleCenter;
                rectTransform.anchorMax = middleCenter;
                break;
            case AnchorPreset.MiddleRight:
                rectTransform.anchorMin = middleRight;
                rectTransform.anchorMax = middleRight;
                break;

            case AnchorPreset.BottomLeft:
                rectTransform.anchorMin = bottomleft;
                rectTransform.anchorMax = bottomleft;
                break;
            case AnchorPreset.BottomCenter:
                rectTransform.anchorMin = bottomCenter;
                rectTransform.anchorMax = bottomCenter;
                break;
            case AnchorPreset.BottomRight:
                rectTransform.anchorMin = bottomRight;
                rectTransform.anchorMax = bottomRight;
                break;

            // Vertical stretches run from the bottom point to the top point on one side. Example:
            // VertStretchLeft gives anchorMin (0,0) and anchorMax (0,1).
            case AnchorPreset.VertStretchLeft:
                rectTransform.anchorMin = bottomleft;
                rectTransform.anchorMax = topleft;
                break;
            case AnchorPreset.VertStretchRight:
                rectTransform.anchorMin = bottomRight;
                rectTransform.anchorMax = topRight;
                break;
            case AnchorPreset.VertStretchCenter:
                rectTransform.anchorMin = bottomCenter;
                rectTransform.anchorMax = topCenter;
                break;

            case AnchorPreset.HorStretchTop:
                rectTransform.anchorMin = topleft;
                rectTransform.anchorMax = topRight;
                break;
            case AnchorPreset.HorStretchMiddle:
                rectTransform.anchorMin = middleLeft;
                rectTransform.anchorMax = middleRight;
                break;
            case AnchorPreset.HorStretchBottom:
                rectTransform.anchorMin = bottomleft;
                rectTransform.anchorMax = bottomRight;
                break;

            // Spans the full parent: anchorMin (0,0) and anchorMax (1,1).
            case AnchorPreset.StretchAll:
                rectTransform.anchorMin = bottomleft;
                rectTransform.anchorMax = topRight;
                break;

        }

    }
    /// <summary>
    /// Sets only the pivot; anchors and position are left as they are, and any value outside the
    /// switch changes nothing.
    /// </summary>
    public static void SetPivotPreset(this RectTransform rectTransform, PivotPreset preset)
    {
        switch (preset)
        {
            case PivotPreset.TopLeft:
                rectTransform.pivot = topleft;
                break;
            case PivotPreset.TopCenter:
                rectTransform.pivot = topCenter;
                break;
            case PivotPreset.TopRight:
                rectTransform.pivot = topRight;
                break;

            case PivotPreset.MiddleLeft:
                rectTransform.pivot = middleLeft;
                break;
            case PivotPreset.MiddleCenter:
                rectTransform.pivot = middleCenter;
                break;
            case PivotPreset.MiddleRight:
                rectTransform.pivot = middleRight;
                break;

            case PivotPreset.BottomLeft:
                rectTransform.pivot = bottomleft;
                break;
            case PivotPreset.BottomCenter:
                rectTransform.pivot = bottomCenter;
                break;
            case PivotPreset.BottomRight:
                rectTransform.pivot = bottomRight;     
                break;
        }
    }

    #region rectTransform Margin

    #region rect transform methods for setting offset

    //reference: https://answers.unity.com/questions/799078/how-to-set-left-right-top-bottom-of-recttransform.html
    public static void SetLeft(this RectTransform rt, float left)
    {
        // offsetMin is the lower-left corner's distance from anchorMin, so a positive left value
        // moves the edge inward. Only x changes.
        rt.offsetMin = new Vector2(left, rt.offsetMin.y);
    }

    public static void SetRight(this RectTransform rt, float right)
    {
        // offsetMax is measured from anchorMax, where inward is negative, so the margin is
        // negated. Example: SetRight(20) gives offsetMax.x = -20, putting the right edge 20 units
        // inside.
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }

    public static void SetTop(this RectTransform rt, float top)
    {
        // The same negation on y: SetTop(15) gives offsetMax.y = -15, putting the top edge 15
        // units below the anchor.
        rt.offsetMax = new Vector2(rt.offsetMax.x, -top);
    }

    public static void SetBottom(this RectTransform rt, float bottom)
    {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }

    #endregion

    #region For external rect transform values

    /// <summary>
    /// Values flow from the second argument into the rect this is called on. Anchors are assigned
    /// before position and size so those values are read against the same anchors.
    /// </summary>
    public static void CopyRectTransform(this RectTransform sourceRT, RectTransform destinationRT)
    {
        sourceRT.anchorMin = destinationRT.anchorMin;
        sourceRT.anchorMax = destinationRT.anchorMax;
        sourceRT.anchoredPosition = destinationRT.anchoredPosition;
        sourceRT.sizeDelta = destinationRT.sizeDelta;
        sourceRT.pivot = destinationRT.pivot;
    }

    #endregion

    #endregion
}
