/// <summary>
/// Moments of a tweened screen at which the popup manager may queue popups. The names are read
/// from the popup list data, so they must stay as written there.
/// </summary>
public enum TweenedScreenState
{
    PostShow,
    State1,
    State2
}
