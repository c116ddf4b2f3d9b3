/// <summary>
/// Kinds of banner shown inside the game.
/// </summary>
public enum InGameNotifType
{
    Internet,
    Error,
    Move,
    Nudge,
    SpamNudge,
    Chat,
    GameStart,
    GameEnd,
    QCTaskComplete,
    LeaderboardComplete,
}
