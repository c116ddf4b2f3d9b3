/*
 * Animates the last word played on the game board, choosing the opponent or player path from
 * param1. Work starts only when the state machine has both a board and a current game, both last
 * moves exist and neither side has resigned. Otherwise the OnActionComplete event is raised at
 * once. The opponent path raises that event only after its animation callback finishes. The action
 * itself reports completion immediately after GameActionLogic returns, so waiting on the animation
 * relies on that event.
 */
using System.Collections;
using System.Collections.Generic;
using StateMachine;

public class WordFormedAction : GameAction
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
    /// This signals OnActionComplete through GameEvents and does not use the mpGame argument.
    /// </summary>
    void OnActionCompleteCallback(MultiPlayerGame mpGame)
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
        return;
    }

    public override void GameActionLogic()
    {
        MultiPlayerGame mpGame;
        BaseGameboardScreen gameboard;

        StateMachineManager gameLogic = StateMachineManager.Instance;
        if (gameLogic == null || gameLogic.MainGameBoard == null || gameLogic.CurrentlyPlayedGame == null)
        {
            return;
        }

        gameboard = gameLogic.MainGameBoard;
        mpGame = gameLogic.CurrentlyPlayedGame;
        MultiPlayerGame.LastPlayedMove opponentLPM = mpGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.OPPONENT);
        MultiPlayerGame.LastPlayedMove playerLPM = mpGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);

        // Playback proceeds only when both moves exist, the opponent has not resigned and the
        // player has not resigned. playerLPM.ResignGame is read only when the left side is false,
        // which requires playerLPM to be non-null.
        if (!(playerLPM != null && opponentLPM != null && !opponentLPM.ResignGame) || playerLPM.ResignGame)
        {
            OnActionCompleteCallback(mpGame);
            return;
        }

        switch (param1)
        {
            case OPPONENT:
            {
                // The pair's Key is used as the grid row and its Value as the word text.
                KeyValuePair<int, string> lastWordPlayed = mpGame.CalculateLastWordPlayed();
                gameboard.PlayOpponentWordFormedAnimation(() =>
                {
                    MultiPlayerGame.PlayerMetaData opponent = mpGame.OpponentPlayer;
                    // The word is placed on the grid only when that row has both a round mapping
                    // and a score for the opponent. OnActionComplete is raised in either case.
                    if (opponent.rowToRoundMapping.ContainsKey(lastWordPlayed.Key) &&
                        opponent.playerScores.ContainsKey(lastWordPlayed.Key))
                    {
                        int roundNum = opponent.rowToRoundMapping[lastWordPlayed.Key];
                        gameboard.PlayWordOnGrid(lastWordPlayed.Value, lastWordPlayed.Key,
                            opponent.playerScores[lastWordPlayed.Key], roundNum, true);
                    }

                    OnActionCompleteCallback(mpGame);
                }, lastWordPlayed);
                break;
            }
            case PLAYER:
            {
                // This path draws the opponent's last word on its row using the current player's
                // score and round number. It runs only when that row has a score, and it raises no
                // OnActionComplete event.
                if (mpGame.CurrentPlayer.playerScores.ContainsKey(opponentLPM.LastRowPlayed))
                {
                    gameboard.PlayWordOnGrid(opponentLPM.LastWordPlayed, opponentLPM.LastRowPlayed,
                        mpGame.CurrentPlayer.playerScores[opponentLPM.LastRowPlayed],
                        mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo);
                }

                break;
            }
        }
    }
}
