/// <summary>
/// Parses param1 as a bool, giving false when unparsable, and raises the toggle on the bottom HUD
/// version that MoreGamesOpts selects.
/// </summary>
public class ToggleGameboardBottomHUDAction : GameAction
{
    public override void GameActionLogic()
    {
        bool bottomHUDState = true;
        bool.TryParse(param1, out bottomHUDState);
        if (Experiments.MoreGamesOpts == 0)
            GameboardBottomHud.RaiseOnToggleGameboardBottomHud(bottomHUDState);
        else
            GameBoardBottomHudV2.RaiseOnToggleGameboardBottomHud(bottomHUDState);
    }
}
