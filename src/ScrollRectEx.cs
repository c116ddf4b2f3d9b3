using UnityEngine.UI;

/// <summary>
/// Scroll view of the home screen's active games strip; it scrolls as a ScrollRect.
/// </summary>
public class ScrollRectEx : ScrollRect
{
}
