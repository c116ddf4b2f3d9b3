/// <summary>
/// Buttons of the bottom navigation bar.
/// </summary>
public enum BottomNavHudButtonType
{
    Home,
    Friends,
    Quests,
    Leaderboard,
    NewLeaderbord,
    Store
}
