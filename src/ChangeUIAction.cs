/*
 * Switches the gameboard UI between the player's and the opponent's view, or forwards the request
 * to the FTUE gameboard, depending on which screen is on top of the tweened-screen stack. The
 * action completes as soon as the switch is issued.
 */
using System.Collections;
using System.Collections.Generic;
using StateMachine;
using UnityEngine;

public class ChangeUIAction : GameAction
{
    const string SHOW = "show";
    const string HIDE = "hide";

    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
        {
            StateMachineManager stateMachineManager = StateMachineManager.Instance;
            if (stateMachineManager != null)
            {
                BaseGameboardScreen gameboardScreen = stateMachineManager.MainGameBoard;
                // show selects the player UI and hide the opponent UI; any other param1 leaves the
                // board unchanged.
                switch (param1)
                {
                    case SHOW:
                        gameboardScreen.ChangeUI(MultiPlayerGame.PlayerType.PLAYER);
                        break;
                    case HIDE:
                        gameboardScreen.ChangeUI(MultiPlayerGame.PlayerType.OPPONENT);
                        break;
                }
            }
        }
        else if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFtueScreenV2)))
        {
            GameboardFtueScreenV2.RaiseOnChangeFtueUiAction();
        }
    }
}
