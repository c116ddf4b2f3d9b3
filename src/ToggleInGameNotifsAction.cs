/// <summary>
/// Raises the in-game notification toggle with param1 as bool, false if unparsable.
/// </summary>
public class ToggleInGameNotifsAction : GameAction
{
    public override void GameActionLogic()
    {
        bool playFlag = true;
        bool.TryParse(param1, out playFlag);
        GameEvents.RaiseOnToggleInGameNotifs(playFlag);
    }
}
