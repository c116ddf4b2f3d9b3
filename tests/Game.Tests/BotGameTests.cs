using System.Linq;
using Newtonsoft.Json.Linq;
using StateMachine;
using UnityEngine;
using Xunit;
using States = StateMachine.StateMachineManager.GameStates;
using Player = MultiPlayerGame.PlayerType;

[Collection(StartedGame.Name)]
public class BotGameTests
{
    // The game against the tutorial's bot (%BOT%^1) that leaving the tutorial starts.
    static bool FirstGameStarted() => MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.YOUR_MOVE, "%BOT%^1")
        || MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.THIER_MOVE, "%BOT%^1");

    // The new player of the started game goes on as a guest and leaves the tutorial board by its skip button, as
    // the Player's new player does (the shared game may have been taken there already).
    static void LeaveTutorial()
    {
        Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return UserWrapper.loginDone && FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING) && FirstGameStarted(); }, 3000));
        Engine.Run(30);
    }

    // A quick game as the home screen's quick game button (GameModesSection) starts it.
    static MultiPlayerGame QuickGame()
    {
        LeaveTutorial();
        // The letter bag draws from the started game's own tile data, not from one a rules test put in the static.
        LetterBag.tileDrawScriptableObject = null;
        new GameObject("_gameModesSection").AddComponent<GameModesSection>().QuickGameButtonClicked();
        Engine.Run(60);
        return StateMachineManager.Instance.CurrentlyPlayedGame;
    }

    // A word of the list of the row's length that the rack can make.
    static string WordFrom(string rack, int length) => WordListManager.ScoreDictMap.Keys.First(w => w.Length == length && WordListManager.CheckIfWordPlayable(w)
        && w.ToUpper().GroupBy(c => c).All(g => rack.Count(r => r == g.Key) >= g.Count()));

    // The bot has played its n-th move and the turn is the player's again, within the minute after which the
    // games' periodic check (every 60 s) plays a bot move the turn's own entry left waiting.
    static bool BotReplied(MultiPlayerGame game, int n)
    {
        return Engine.RunUntil(() => game.OpponentPlayer.playerMoves.Count == n && game.CurrentPlayer.GameStatus == States.PlayerTurnState, 2400);
    }

    // The letters the board's rack tiles show (not the opponent's word's tiles flying in).
    static string RackOnBoard() => string.Concat(((GameboardScreen)FirstScene.Current).GetComponentsInChildren<UITile>().Where(t => t.name.StartsWith("RackTile")).Select(t => t.Ch));

    // The player's side of the game as the server keeps it.
    static JObject SavedPlayer(MultiPlayerGame game) => JObject.Parse((string)GameServerHost.Server.Games[game.GameId]["pm"]);

    [Fact]
    public void QuickGameOpensABotGameOnItsBoardAndTheServerKeepsIt()
    {
        var game = QuickGame();
        Assert.True(game.Bot);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.Equal(States.PlayerTurnState, game.CurrentPlayer.GameStatus);
        Assert.Equal(5, game.GridData.Count);
        Assert.Equal(7, game.CurrentPlayer.Rack.Length);
        // The game start sequence has dealt the rack's letters onto the board's tiles.
        Assert.Equal(game.CurrentPlayer.Rack.OrderBy(c => c), RackOnBoard().OrderBy(c => c));
        Assert.True(GameServerHost.Server.Games.ContainsKey(game.GameId));
    }

    // A word from the rack on the first row is scored by the row rule, saved to the server, and the bot answers with its own move.
    [Fact]
    public void PlayedWordIsScoredSavedAndTheBotReplies()
    {
        var game = QuickGame();
        string word = WordFrom(game.CurrentPlayer.Rack, 3);
        int expected = game.CalculateRowScore(word, 0, Player.PLAYER);
        game.SyncLastPlayedMove(Player.PLAYER, MultiPlayerGame.MoveType.PLAY, word, 0);
        game.PlayTurn();

        Assert.True(BotReplied(game, 1));
        Assert.Equal(expected.ToString(), game.CurrentPlayer.playerScores[0]);
        Assert.True(expected > 0);
        Engine.Run(30);
        Assert.Equal(word, (string)SavedPlayer(game)["lwp"]);
        // Back on the player's turn, the board's rack is dealt again from the refilled rack.
        Assert.Equal(game.CurrentPlayer.Rack.OrderBy(c => c), RackOnBoard().OrderBy(c => c));
    }

    // A skipped turn (after a first move) counts as the player's round without a word, and the bot plays on.
    [Fact]
    public void SkippedTurnPassesToTheBot()
    {
        var game = QuickGame();
        game.SyncLastPlayedMove(Player.PLAYER, MultiPlayerGame.MoveType.PLAY, WordFrom(game.CurrentPlayer.Rack, 3), 0);
        game.PlayTurn();
        Assert.True(BotReplied(game, 1));

        game.SkipCurrentTurn();

        Assert.True(BotReplied(game, 2));
        Assert.Equal(2, game.CurrentPlayer.LastPlayedMove.PlayerRoundNo);
        Assert.Single(game.CurrentPlayer.playerMoves.Values, w => !string.IsNullOrEmpty(w));
    }

    // Swap button: the first swaps of a round are free, the next costs the swap price in coins, and without
    // the coins the swap is refused (the rack stays).
    [Fact]
    public void SwapsAreFreeThenPaidAndRefusedWithoutCoins()
    {
        var game = QuickGame();
        Economy.Instance.AddCoins(MultiPlayerGame.MaximumCoinsForSwap, "test");
        int coins = Economy.Instance.TotalCoins;
        for (int i = 0; i < MultiPlayerGame.MaxFreeSwapsAllowed; i++)
        {
            BaseGameboardScreen.RaiseOnSwapClicked();
            Engine.Run(120);
        }
        Assert.Equal(coins, Economy.Instance.TotalCoins);
        Assert.Equal(MultiPlayerGame.MaxFreeSwapsAllowed, game.CurrentPlayer.NoofSwapsUsed);

        BaseGameboardScreen.RaiseOnSwapClicked();
        Engine.Run(120);
        Assert.Equal(coins - MultiPlayerGame.MaximumCoinsForSwap, Economy.Instance.TotalCoins);
        Assert.Equal(1, game.CurrentPlayer.NoOfPaidSwapsUsed);

        Economy.Instance.SubtractCoins(Economy.Instance.TotalCoins, "spend", "test", "", "");
        string rack = game.CurrentPlayer.Rack;
        BaseGameboardScreen.RaiseOnSwapClicked();
        Engine.Run(120);
        Assert.Equal(rack, game.CurrentPlayer.Rack);
        Assert.Equal(1, game.CurrentPlayer.NoOfPaidSwapsUsed);
    }

    // Resigning ends the game as a loss by resign, and the lost state's end sequence shows the game over screen.
    [Fact]
    public void ResignedGameIsLostAndShowsTheGameOverScreen()
    {
        var game = QuickGame();
        game.Resign();
        Assert.True(game.GameOver);
        Assert.Equal(MultiPlayerGame.GameCompletionType.LOSS_BY_RESIGN, game.CurrentPlayer.GameCompletionStatus);
        Assert.Equal(States.GameLostState, StateMachineManager.Instance.currentStateExtension.CurrentGameState);

        Engine.Run(30);
        Assert.IsType<GameOverScreenV2>(PSScreenManager.GetTopMostBaseScreen());
    }

    // Tutorial: the onboarding sequence has run for the new guest, and leaving its board runs the exit sequence,
    // which starts the first game against the tutorial's bot on the server.
    [Fact]
    public void TutorialsExitStartsTheFirstBotGame()
    {
        LeaveTutorial();
        Assert.True(FirstGameStarted());
        Assert.Contains(GameServerHost.Server.Games.Keys, id => id.StartsWith(UserWrapper.Instance.SyncId + "_%BOT%^1_"));
    }
}
