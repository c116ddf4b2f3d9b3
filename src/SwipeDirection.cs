/// <summary>
/// Direction of a page swipe in the how-to-play and instruction popups.
/// </summary>
public enum SwipeDirection
{
    Left,
    Right
}
