/// <summary>
/// Tracked actions on popups (the f field of Track.TrackCounter).
/// </summary>
public static class TrackActions
{
    public const string View = "view";
    public const string Close = "close";
    public const string Next = "next";
    public const string Swipe = "swipe";
    public const string LetsPlay = "lets_play";
    public const string PlayNow = "play_now";
}
