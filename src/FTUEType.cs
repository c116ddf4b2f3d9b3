/// <summary>
/// Keys under which FTUEManager records tutorials as played.
/// </summary>
public static class FTUEType
{
    public const string leaderboardScreenProfileIntroToaster = "leaderboardScreenProfileIntroToaster";
}
