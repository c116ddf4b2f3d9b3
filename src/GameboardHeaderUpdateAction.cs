/*
 * Raises the header color update with param1 as a bool; TryParse writes false on failure, so empty
 * or invalid text gives false.
 */
using UnityEngine;

public class GameboardHeaderUpdateAction : GameAction{
    
    public override void GameActionLogic()
    {
        bool updateOnlyTimer = true;
        bool.TryParse(param1, out updateOnlyTimer);
        GameboardTopHUD.RaiseOnUpdateHeaderColors(updateOnlyTimer);
    }

}
