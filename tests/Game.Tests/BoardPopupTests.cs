using StateMachine;
using UnityEngine;
using Xunit;

// The board's popups after a move: the board's popup list (its State1), queued by the player's turn sequence. A class
// of its own, as the move changes the tutorial's next game, which StartFromHomeTests reads as the tutorial left it.
[Collection(StartedGame.Name)]
public class BoardPopupTests
{
    // In the first game after the tutorial (an FTUE game), the first move fills its row, so a bingo can still be made:
    // the bingo prompt shows over the board, closes by itself (no tap), and the turn goes on: the bot replies and the
    // turn is the player's again.
    [Fact]
    public void FirstMoveWithABingoPossibleBringsTheBingoPrompt()
    {
        World.LeaveTutorial();
        var game = StateMachineManager.Instance.CurrentlyPlayedGame;
        World.PlayOnBoard(World.NextWord(game, out int row), row);
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameboardBingoPromptPopup, 600));
        Assert.True(Engine.RunUntil(() => !(PSScreenManager.GetTopMostBaseScreen() is GameboardBingoPromptPopup), 150));
        Assert.True(Engine.RunUntil(() => game.OpponentPlayer.playerMoves.Count == 1 && game.CurrentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState
            && !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 2400));
    }
}
