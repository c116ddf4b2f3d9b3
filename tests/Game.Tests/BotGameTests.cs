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
    // The longest word of the list, of 3 letters up to the given length, that the rack can make.
    static string WordFrom(string rack, int length) => WordListManager.ScoreDictMap.Keys.Where(w => w.Length >= 3 && w.Length <= length && WordListManager.CheckIfWordPlayable(w)
        && w.ToUpper().GroupBy(c => c).All(g => rack.Count(r => r == g.Key) >= g.Count())).OrderByDescending(w => w.Length).FirstOrDefault();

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
        var game = World.QuickGame();
        Assert.True(game.Bot);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.Equal(States.PlayerTurnState, game.CurrentPlayer.GameStatus);
        Assert.Equal(5, game.GridData.Count);
        Assert.Equal(7, game.CurrentPlayer.Rack.Length);
        // The game start sequence has dealt the rack's letters onto the board's tiles.
        Assert.Equal(game.CurrentPlayer.Rack.OrderBy(c => c), RackOnBoard().OrderBy(c => c));
        Assert.True(GameServerHost.Server.Games.ContainsKey(game.GameId));

        // A swipe to the left on the board's scroll area shows the opponent's side; one to the right, the player's.
        var scroll = FirstScene.Current.GetComponentInChildren<GameboardScroll>(true);
        var area = scroll.GetComponent<UnityEngine.UI.ScrollRect>();
        Swipe(scroll, 300, 100);
        Assert.Equal(1f, area.horizontalNormalizedPosition);
        Swipe(scroll, 100, 300);
        Assert.Equal(0f, area.horizontalNormalizedPosition);
        // A tap on an empty bonus square of the player's rows tells what the square does.
        var bonus = FirstScene.Current.GetComponentsInChildren<BoardSlot>().First(s => s.ScoreMultiplier == ScoreMultiplier.DL && s.transform.parent.name.StartsWith("UserRow"));
        bonus.BoardSlotClicked();
        Engine.Run(10);
        Assert.Equal("Double Letter Score", Object.FindObjectOfType<GameboardBonusSlotsPrompt>().GetComponentInChildren<WELREREN.WELRERENText>(true).text);
    }

    static void Swipe(GameboardScroll scroll, float fromX, float toX)
    {
        scroll.OnBeginDrag(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(fromX, 400) });
        scroll.OnEndDrag(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(toX, 400) });
        Engine.Run(15);
    }

    // The round's multiplier popup covers the board (round 1's once the game start screen is gone), with the round's
    // multiplier tile; as it goes, the round progress bar's current round fades its number in, and it is the one the
    // header names.
    static void RoundAnnounced(int round)
    {
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is RoundMultiplierPopup, 300));
        Assert.False(PSScreenManager.IsScreenAlive(typeof(GameStartScreen)));
        var popup = PSScreenManager.GetTopMostBaseScreen();
        Assert.Equal($"ROUND <size=128>{round}</size>", World.Field<WELREREN.WELRERENText>(popup, "_roundNoText").text);
        var tile = World.Field<RoundMultiplierAnimUITile[]>(popup, "_roundMultiplierAnimUITiles")[round - 1];
        Assert.Equal($"<size=65>x</size><size=98>{round}</size>", World.Field<WELREREN.WELRERENText>(tile, "_multiplierText").text);
        var bar = FirstScene.Current.GetComponentInChildren<MpGameProgressBar>(true);
        var number = World.Field<WELREREN.WELRERENText>(bar.ProgressBarElements[round - 1], "roundNumber");
        Assert.True(Engine.RunUntil(() => number.alpha < 1f, 300));
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameboardScreen, 300));
        Assert.Equal($"ROUND {round} OF 5", World.Field<WELREREN.WELRERENText>(FirstScene.Current, "roundInfoHeaderText").text);
        Assert.Equal(round.ToString(), string.Concat(bar.GetComponentsInChildren<WELREREN.WELRERENText>(false).Select(t => t.text)));
    }

    // Words from the rack played on the board's free rows (the first one leaving its row unfilled, which hides the
    // bingo bar), each tapped as soon as a tap lands: each is scored by the row rule for its round (as its score slot
    // shows it) and saved to the server, the bot answers each, each round's multiplier popup announces it (the first
    // as the game starts), and the board's round bar, header, rack and the rounds stay in step with the game's.
    [Fact]
    public void PlayedWordsAreScoredSavedAndTheBotRepliesToEach()
    {
        var game = World.QuickGame();
        RoundAnnounced(1);
        for (int n = 1; n <= 4; n++)
        {
            string word = World.NextWord(game, out int row, fill: n > 1);
            int expected = game.CalculateRowScore(word, row, Player.PLAYER, toShow: true);
            World.PlayOnBoard(word, row);

            Assert.True(BotReplied(game, n));
            // The bot's word flies in.
            Assert.True(Engine.RunUntil(() => ((GameboardScreen)FirstScene.Current).IsWordFormedAnimationInProgress(), 60));
            Assert.Equal(expected.ToString(), game.CurrentPlayer.playerScores[row]);
            Assert.True(expected > 0);
            Assert.True(Engine.RunUntil(() => (string)SavedPlayer(game)["lwp"] == word, 60));
            RoundAnnounced(n + 1);
        }
        Assert.True(Engine.RunUntil(() => !UIController.instance.IsEventSystemDisabled() && !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        Engine.Run(30);
        // Back on the player's turn, the board's rack is dealt again from the refilled rack.
        Assert.Equal(game.CurrentPlayer.Rack.OrderBy(c => c), RackOnBoard().OrderBy(c => c));
        Assert.Equal(new[] { 4, 4, 4 }, new[] { game.CurrentPlayer.LastPlayedMove.PlayerRoundNo, game.OpponentPlayer.LastPlayedMove.PlayerRoundNo, game.RoundNo });
        Assert.Equal("4", (string)SavedPlayer(game)["prn"]);

        // The opponent's picture on the board opens their stats, with the bot's best word in tiles.
        FirstScene.Current.GetComponentInChildren<GameboardTopHUD>(true).OpponentImageClicked();
        Engine.Run(10);
        var stats = Assert.IsType<OpponentProfileStatsPopup>(PSScreenManager.GetTopMostBaseScreen());
        string best = WordListManager.GetWordForIndex(ProfileManager.profileManager.GetProfile(game.GetOpponentRefId(), false).BestWordId);
        Assert.Equal(best.ToUpper(), string.Concat(stats.GetComponentsInChildren<LetterTile>(false).Select(t => t.GetComponentInChildren<WELREREN.WELRERENText>(true).text)));
        stats.CloseButtonClicked();
    }

    // A quick game played by taps through its five rows in turn, each word tapped as soon as a tap lands: the longest
    // word the rack makes for the row, but up to five letters on the fourth, which leave that row unfilled (its bingo
    // bar hides; five letters that score well also earn the gratification popup, which can close while the bot's word
    // flies in), and three on the last, whose taps land while the bot's word would still fly in if input came back
    // early. The bot answers each word, its last one put on its row of the board before the game ends on the game over
    // screen.
    [Fact]
    public void QuickGamePlayedByTapsThroughItsFiveRowsEndsOnTheGameOverScreen()
    {
        var game = World.QuickGame();
        for (int row = 0; row < 5; row++)
        {
            string word = WordFrom(game.CurrentPlayer.Rack, row == 3 ? 5 : row == 4 ? 3 : game.GetSlotsForRow(row))
                ?? WordFrom(game.CurrentPlayer.Rack, game.GetSlotsForRow(row));
            // A rack that makes no word skips the round from the options sheet, once the bot's word is in.
            if (word == null)
            {
                Assert.True(BotReplied(game, row));
                World.ResignOnBoard(skip: true);
            }
            else
                World.PlayOnBoard(word.ToUpper(), row);
        }

        bool onRow = false;
        Assert.True(Engine.RunUntil(() =>
        {
            if (PSScreenManager.GetTopMostBaseScreen() is GameOverScreenV2)
                return true;
            var last = game.OpponentPlayer.LastPlayedMove;
            onRow |= game.OpponentPlayer.playerMoves.Count == 5 && last.LastWordPlayed == string.Concat(StateMachineManager.Instance.MainGameBoard.GetComponentsInChildren<GridRow>(true)
                .Single(r => r.name == "OppRow" + last.LastRowPlayed).GridBoardTile.Select(t => World.Field<TMPro.TMP_Text>(t, "letterText").text));
            return false;
        }, 2400));
        Assert.True(onRow);
        Assert.Equal(5, game.OpponentPlayer.playerMoves.Count);
    }

    // A bot whose rows two to five hold full words, its first row free, fills that three-square row with its last word:
    // its bingo plays on the opponent's side of the board (its score flies to its header) once the player's last move
    // is in, before the game over screen. The player skips round four, so their own bingo bar is gone before the last
    // round (its hide raises the same completion event that the bingo's wait listens for).
    [Fact]
    public void BotsBingoPlaysOnceThePlayersLastMoveIsInBeforeTheGameOverScreen()
    {
        var game = World.QuickGame();
        for (int n = 1; n <= 5; n++)
        {
            if (n == 5)
            {
                var bot = game.OpponentPlayer;
                bot.playerMoves.Clear();
                bot.playerScores.Clear();
                bot.rowToRoundMapping.Clear();
                for (int r = 1; r < 5; r++)
                    bot.UpdatePlayerMovesScores(r, WordListManager.ScoreDictMap.Keys.First(w => w.Length == game.GetSlotsForRow(r)).ToUpper(), 10, r);
            }
            int row = Enumerable.Range(0, 5).FirstOrDefault(r => !game.CurrentPlayer.playerMoves.ContainsKey(r) && World.BestWord(game, r) != null, -1);
            if (row < 0 || n == 4)
                World.ResignOnBoard(skip: true);
            else
                World.PlayOnBoard(World.BestWord(game, row).ToUpper(), row);
            if (n < 5)
                Assert.True(BotReplied(game, n));
        }

        // The flying score holds a canvas of its own while the bingo plays: it is gone (the bingo over) as the game over screen comes.
        var score = World.Field<RectTransform>(FirstScene.Current, "movedScore");
        bool flew = false, flying = false;
        Assert.True(Engine.RunUntil(() => { flew |= flying = score.GetComponent<Canvas>() != null; return PSScreenManager.GetTopMostBaseScreen() is GameOverScreenV2; }, 2400));
        Assert.True(game.isBingoGame(game.OpponentPlayer));
        Assert.True(flew);
        Assert.False(flying);
    }

    // A skipped turn (after a first move) counts as the player's round without a word, and the bot plays on.
    [Fact]
    public void SkippedTurnPassesToTheBot()
    {
        var game = World.QuickGame();
        // A rack that makes no word for the row skips its round first; the next row takes the best word that fits.
        int row = 0;
        string word;
        for (; (word = World.BestWord(game, row)) == null; row++)
        {
            World.ResignOnBoard(skip: true);
            Assert.True(BotReplied(game, row + 1));
        }
        World.PlayOnBoard(word.ToUpper(), row);
        Assert.True(BotReplied(game, row + 1));

        World.ResignOnBoard(skip: true);

        Assert.True(BotReplied(game, row + 2));
        Assert.Equal(row + 2, game.CurrentPlayer.LastPlayedMove.PlayerRoundNo);
        Assert.Single(game.CurrentPlayer.playerMoves.Values, w => !string.IsNullOrEmpty(w));
    }

    // Skip from the board's options sheet against an instant bot: the bot replies at once, and the first tap that lands
    // after the skip (none does while the skip's popup shows) finds on the board the rack dealt for the next round.
    [Fact]
    public void SkipFromTheOptionsAgainstAnInstantBotShowsTheNewRack()
    {
        var game = World.QuickGame();
        Assert.Equal(MultiPlayerGame.BotGameType.BOT_INSTANT, game.GetBotGameType);
        World.ResignOnBoard(skip: true);
        Assert.True(BotReplied(game, 1));
        Assert.True(Engine.RunUntil(() => !UIController.instance.IsEventSystemDisabled(), 600));
        Assert.Equal(game.CurrentPlayer.Rack.OrderBy(c => c), RackOnBoard().OrderBy(c => c));
    }

    // A bot whose rack spells only a word the game bars (UIJLUMC: "cum") counts no move, so it gets a new rack and replies.
    [Fact]
    public void BotWhoseRackSpellsOnlyABarredWordStillReplies()
    {
        var game = World.QuickGame();
        game.OpponentPlayer.LetterBag = "UIJLUMC" + game.OpponentPlayer.LetterBag;
        World.ResignOnBoard(skip: true);
        Assert.True(BotReplied(game, 1));
        Assert.Equal("UIJLUMC", game.OpponentPlayer.Rack);
        World.ResignOnBoard(skip: true);
        Assert.True(BotReplied(game, 2));
    }

    // A bot that takes its time (one of the games the tutorial's exit starts) replies while the player reads their word's
    // meaning in the dictionary popup: its word flies in only once the popup is closed.
    [Fact]
    public void BotsWordWaitsForTheOpenDictionaryPopupToClose()
    {
        World.LeaveTutorial();
        var game = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList().First(g => g.GetBotGameType == MultiPlayerGame.BotGameType.BOT_SHORT);
        World.HomeModes();
        FirstScene.Current.GetComponentsInChildren<MovePanelV2>(true).Single(p => p.MpGame == game).OnPanelButtonClicked();
        // The player plays until a word waits on the bot (where the bot opened, the first word only brings out the bot's).
        // The more-games popup that each word shows by itself is closed.
        int row;
        do
        {
            World.PlayOnBoard(World.NextWord(game, out row), row);
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameboardMoreGamesPopup && !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
            ((GameboardMoreGamesPopup)PSScreenManager.GetTopMostBaseScreen()).CloseMoreGamesPopup(false);
        }
        while (game.CurrentPlayer.GameStatus != States.BotTurnState);
        // Home and back while the bot thinks: the board opens with its rack unset; a rack slot shown by its Init is
        // tracked under its own index, and the rack's recall hides it again.
        World.HomeModes();
        FirstScene.Current.GetComponentsInChildren<MovePanelV2>(true).Single(p => p.MpGame == game).OnPanelButtonClicked();
        Engine.Run(60);
        var slot = FirstScene.Current.GetComponentsInChildren<TileRackSlot>(true)[2];
        slot.Init(2, showSlot: true);
        Assert.Equal(new[] { 2 }, TileRack.instance.ActiveTileRackSlots);
        TileRack.instance.Recall();
        Assert.False(slot.gameObject.activeSelf);
        var board = (GameboardScreen)FirstScene.Current;
        World.Tap(board.GetComponentsInChildren<GridRow>(true).Single(r => r.name == "UserRow" + row).OnRowTouched);
        Engine.Run(30);
        var popup = Assert.IsType<DictionaryPopup>(PSScreenManager.GetTopMostBaseScreen());

        // The bot's reply falls due on the game's clock; the games' periodic check plays it.
        PSUtil.TimeOffSet += game.Duration;
        Assert.True(BotReplied(game, game.CurrentPlayer.playerMoves.Count));
        Assert.False(Engine.RunUntil(board.IsWordFormedAnimationInProgress, 120));
        popup.CloseButtonClicked();
        Assert.True(Engine.RunUntil(board.IsWordFormedAnimationInProgress, 60));
    }

    // Swap button: the first swaps of a round are free, the next costs the swap price in coins, and without
    // the coins the swap is refused (the rack stays).
    [Fact]
    public void SwapsAreFreeThenPaidAndRefusedWithoutCoins()
    {
        var game = World.QuickGame();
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
        var game = World.QuickGame();
        // A game lasts longer than the second its id carries.
        System.Threading.Thread.Sleep(1000);
        World.ResignOnBoard();
        Assert.True(game.GameOver);
        Assert.Equal(MultiPlayerGame.GameCompletionType.LOSS_BY_RESIGN, game.CurrentPlayer.GameCompletionStatus);
        Assert.Equal(States.GameLostState, StateMachineManager.Instance.currentStateExtension.CurrentGameState);

        Engine.Run(30);
        var over = Assert.IsType<GameOverScreenV2>(PSScreenManager.GetTopMostBaseScreen());

        // Its watch-to-earn button plays a rewarded video, which pays its coins.
        Assert.True(Engine.RunUntil(() => over.GetComponentsInChildren<Transform>(false).Any(t => t.name == "_w2eButton"), 900));
        int coins = Economy.Instance.TotalCoins;
        int reward = Economy.Instance.GetValueForNewEconomy(Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer);
        over.W2EButtonClicked();
        Assert.True(Engine.RunUntil(() => Economy.Instance.TotalCoins == coins + reward, 600));
    }

    // Tutorial: the onboarding sequence has run for the new guest, and leaving its board runs the exit sequence,
    // which starts the first game against the tutorial's bot on the server.
    [Fact]
    public void TutorialsExitStartsTheFirstBotGame()
    {
        World.LeaveTutorial();
        Assert.True(World.FirstGameStarted());
        Assert.Contains(GameServerHost.Server.Games.Keys, id => id.StartsWith(UserWrapper.Instance.SyncId + "_%BOT%^1_"));
    }
}
