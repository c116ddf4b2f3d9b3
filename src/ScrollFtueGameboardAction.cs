/*
 * Scrolls the FTUE gameboard to the opponent or player section, as param1 says, by raising the
 * FTUE screen's scroll event; other values do nothing and the action completes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollFtueGameboardAction : GameAction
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

    public override void GameActionLogic()
    {
        switch (param1)
        {
            case OPPONENT:
                GameboardFtueScreenV2.RaiseOnScrollFtueGameboard(BaseGameboardScreen.GAME_BOARD_SECTION.OPPONENT_SIDE);
                break;
            case PLAYER:
                GameboardFtueScreenV2.RaiseOnScrollFtueGameboard(BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE);
                break;
        }
    }
}
