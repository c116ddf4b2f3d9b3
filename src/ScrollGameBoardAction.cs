/*
 * Scrolls the main gameboard to the opponent or player section named by param1. It returns without
 * scrolling when the state machine, main board or current game is missing, and completes at once
 * either way.
 */
using System.Collections;
using System.Collections.Generic;
using StateMachine;
using UnityEngine.Events;

public class ScrollGameBoardAction : GameAction
{
    public const string OPPONENT = "Opponent";


    public const string PLAYER = "Player";


    public const string SHOW = "show";


    private float durationInSecs;

    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        StateMachineManager sm = StateMachineManager.Instance;
        if (sm == null || sm.MainGameBoard == null || sm.CurrentlyPlayedGame == null)
        {
            return;
        }

        BaseGameboardScreen gameBoardScreen = sm.MainGameBoard;

        var showAnimation = param1 == OPPONENT;

        // Values other than Opponent and Player leave the board where it is.
        switch (param1)
        {
            case OPPONENT:
                gameBoardScreen.ScrollTo(BaseGameboardScreen.GAME_BOARD_SECTION.OPPONENT_SIDE);
                break;
            case PLAYER:
                gameBoardScreen.ScrollTo(BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE);
                break;
        }
    }
}
