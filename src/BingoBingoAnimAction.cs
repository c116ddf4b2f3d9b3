/*
 * Plays or checks a bingo animation on the main gameboard as one step of an action sequence,
 * chosen by param1. Opponent and Player both start the board's bingo animation, passing true for
 * the opponent side and false for the player side, and give it a callback that raises the global
 * action-complete event when the animation ends. Any other value asks the top gameboard to check
 * the player's last played row for a bingo. The action reports its own completion right after
 * starting the work, without waiting for the animation.
 */
using System.Collections;
using System.Collections.Generic;
using StateMachine;
using UnityEngine;
using UnityEngine.Events;

public class BingoBingoAnimAction : GameAction
{
    public const string OPPONENT = "Opponent";

    public const string PLAYER = "Player";
    
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    /// <summary>
    /// Raised from the animation callback; this is separate from the action's own completion, which
    /// the enumerator signals at once.
    /// </summary>
    void OnActionCompleteCallback()
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
    }

    
    public override void GameActionLogic()
    {
        switch (param1)
        {
            case OPPONENT:
                StateMachineManager stateMachineManager = StateMachineManager.Instance;
                BaseGameboardScreen gameboardScreen = stateMachineManager.MainGameBoard;
                
                gameboardScreen.PlayBingoAnimation(delegate {
                    OnActionCompleteCallback();
                },true);
                break;
            
            case PLAYER:
                stateMachineManager = StateMachineManager.Instance;
                gameboardScreen = stateMachineManager.MainGameBoard;
                
                gameboardScreen.PlayBingoAnimation(delegate {
                    OnActionCompleteCallback();
                },false);
                break;
            default:
                ActionSequenceManager actionSequence = ActionSequenceManager.Instance;
                if(actionSequence == null){
                    return;
                }
                  
                if (!(ScreenManager.Instance.Focus is BaseGameboardScreen))
                {
                    return;
                }
            
                BaseGameboardScreen gameboard = PSScreenManager.GetTopMostTweenedScreen() as BaseGameboardScreen;
                gameboard.CheckAndPlayBingoAnimation(gameboard.AssociatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER).LastRowPlayed);
                break;
        }
        
    }
}
