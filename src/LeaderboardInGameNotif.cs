/// <summary>
/// Leaderboard notification panel that needs no UI beyond the base text.
/// </summary>
public class LeaderboardInGameNotif : InGameNotifPanel
{
    public override void InitUI()
    {
        
    }
}
