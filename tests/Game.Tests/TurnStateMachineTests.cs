using StateMachine;
using UnityEngine;
using Xunit;
using States = StateMachine.StateMachineManager.GameStates;

public class TurnStateMachineTests
{
    // A new bot game starts on the player's turn; a played turn fires PassToBot and the machine hands the turn to the bot.
    [Fact]
    public void PlayedTurnInBotGamePassesTheTurnToTheBot()
    {
        World.Fresh();
        PSGameUtil.Initialize();
        var host = new GameObject("GameManager");
        var games = MultiplayerGameDataManager.instance = host.AddComponent<MultiplayerGameDataManager>();
        games.ResetContent();
        games.SyncFlag = false;
        var machine = host.AddComponent<StateMachineManager>();
        var game = new MultiPlayerGame { GameId = "me_%BOT%^7_nogid_1", Bot = true };
        game.CurrentPlayer = new MultiPlayerGame.PlayerMetaData("me", "Me", "") { AcceptedGame = true, GameStatus = States.PlayerTurnState };
        game.OpponentPlayer = new MultiPlayerGame.PlayerMetaData("%BOT%^7", "Bot", "") { GameStatus = States.PlayerTurnState };
        machine.CurrentlyPlayedGame = game;
        Assert.Equal(States.PlayerTurnState, machine.currentStateExtension.CurrentGameState);

        game.PlayTurn();

        Assert.Equal(States.BotTurnState, machine.currentStateExtension.CurrentGameState);
        Assert.Equal(States.BotTurnState, game.CurrentPlayer.GameStatus);
    }
}
