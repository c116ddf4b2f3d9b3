/*
 * Sets up the tile UI state on the FTUE gameboard when that screen is the action sequence's active
 * screen; otherwise nothing happens, and the action completes right after.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetupTileUiStateAction : GameAction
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
        if (ActionSequenceManager.Instance.CurrentlyActiveScreen is GameboardFtueScreenV2)
        {
            (ActionSequenceManager.Instance.CurrentlyActiveScreen as GameboardFtueScreenV2)?.SetupTilesUiState();
        }
    }
}
