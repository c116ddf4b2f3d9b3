/*
 * Starts the opponent word-formed animation on the FTUE gameboard when param1 is Opponent and
 * otherwise does nothing; the action completes at once while the animation's callback later raises
 * the global action-complete event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FtueWordFormedAction : GameAction
{
    public const string OPPONENT = "Opponent";


    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    void OnActionCompleteCallback()
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
    }


    public override void GameActionLogic()
    {
        switch (param1)
        {
            case OPPONENT:
                GameboardFtueScreenV2.RaiseOnPlayOpponentWordFormedAnim(delegate
                {
                    OnActionCompleteCallback();
                },new KeyValuePair<int,string>());
                break;
        }
    }
}
