/*
 * Initialises the FTUE gameboard when it is the action sequence's active screen and does nothing
 * on other screens; completion follows at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetupTilesArea : GameAction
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
        var topMost = ActionSequenceManager.Instance.CurrentlyActiveScreen;
        if (topMost is GameboardFtueScreenV2)
        {
            (topMost as GameboardFtueScreenV2).Init();
        }
    }
}
