/*
 * Runs the bottom HUD's more-games action once, then marks completion and notifies listeners in
 * the same frame.
 */
using System.Collections;
using UnityEngine;

public class MoreGamesButtonAction : GameAction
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
        GameboardBottomHud.instance.ExecuteMoreGamesButtonAction();
    }
}
