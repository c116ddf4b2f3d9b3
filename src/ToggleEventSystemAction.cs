/// <summary>
/// Raises the event-system toggle with param1 parsed as bool; unparsable text gives false.
/// </summary>
public class ToggleEventSystemAction : GameAction
{
    public override void GameActionLogic()
    {
        bool eventSystemState =true;
        bool.TryParse(param1, out eventSystemState);
        GameEvents.RaiseOnToggleEventSystem(eventSystemState);
    }
}
