/// <summary>
/// Push sent to the opponent after a move: the mover is level or behind in rounds (lagging) or
/// ahead (leading).
/// </summary>
public enum MultiPlayerGamePushNotifType
{
    laggingTurnNotif,
    leadingTurnNotif,
}
