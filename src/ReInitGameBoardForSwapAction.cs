/*
 * Reinitialises the FTUE gameboard with params 1 to 4 packed in order into an object array, then
 * toggles the bottom HUD with param1; both are event raises and the action completes right after.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReInitGameBoardForSwapAction : GameAction
{
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        GameboardFtueScreenV2.RaiseOnReintGameBoard(new object[]{param1, param2, param3, param4});
        
        GameboardFtueBottomHud.RaiseOnToggleGameboardBottomHud(param1);
    }
}
