using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StateMachine;
using TMPro;
using UnityEngine;
using Xunit;
using States = StateMachine.StateMachineManager.GameStates;

// The board as the player sees it: played words as tiles on their rows, a word's definition, and the
// game over screen's other choices.
[Collection(StartedGame.Name)]
public class BoardAndGameOverTests
{
    static bool CanMake(string rack, string word) => word.ToUpper().GroupBy(c => c).All(g => rack.Count(r => r == g.Key) >= g.Count());

    static GridRow Row(string name) => FirstScene.Current.GetComponentsInChildren<GridRow>(true).Single(r => r.name == name);

    // The letters the tiles on a row of the board show.
    static string TilesOn(string row) => string.Concat(Row(row).GridBoardTile.Where(t => t.gameObject.activeInHierarchy)
        .Select(t => t.GetComponentsInChildren<TMP_Text>(true).First(x => x.name == "letterText").text));

    // The player plays the word on the row (with no word, skips the round from the board's options); the word forms
    // on the row, then the bot replies and the turn is the player's again.
    static void PlayOnBoard(MultiPlayerGame game, string word, int row)
    {
        int replies = game.OpponentPlayer.playerMoves.Count;
        if (word == null)
            World.ResignOnBoard(skip: true);
        else
            World.PlayOnBoard(word.ToUpper(), row);
        Assert.True(Engine.RunUntil(() => game.OpponentPlayer.playerMoves.Count == replies + 1 && game.CurrentPlayer.GameStatus == States.PlayerTurnState, 2400));
        Engine.Run(60);
    }

    // A game with the player's best word on the first row their rack makes one for (skipping the rounds before) and
    // the bot's replies; the word played and its row.
    static string GameWithAMoveEach(out MultiPlayerGame game, out int row)
    {
        game = World.QuickGame();
        string word;
        for (row = 0; (word = World.BestWord(game, row)) == null; row++)
            PlayOnBoard(game, null, row);
        PlayOnBoard(game, word, row);
        return word.ToUpper();
    }

    static GameOverScreenV2 Resigned(MultiPlayerGame game)
    {
        // A game lasts longer than the second its id carries.
        System.Threading.Thread.Sleep(1000);
        World.ResignOnBoard();
        Engine.Run(120);
        var over = Assert.IsType<GameOverScreenV2>(PSScreenManager.GetTopMostBaseScreen());
        Assert.True(Engine.RunUntil(() => !World.Field<bool>(over, "_isGameOverAnimInProgress"), 900));
        return over;
    }

    // The played word stands as tiles on its row; the profile opened from home shows the player's best word as
    // tiles with its score, and the bingo count. Continuing the game from its card on the home screen draws the
    // player's and the bot's words again.
    [Fact]
    public void PlayedWordShowsAsTilesAndAContinuedGameDrawsTheWordsAgain()
    {
        string word = GameWithAMoveEach(out var game, out int wordRow);
        Assert.Equal(word, TilesOn("UserRow" + wordRow));
        var bot = game.OpponentPlayer.playerMoves.Last();

        World.Tap(() => UIController.instance.ShowHomeScreen());
        Engine.Run(30);
        Object.FindObjectOfType<TopNavHud>(true).ProfilePictureClicked();
        Engine.Run(30);
        var profile = Assert.IsType<ProfileScreen>(PSScreenManager.GetTopMostBaseScreen());
        Assert.True(Game.GameInstance.BestWordScore > 0);
        Assert.Equal(WordListManager.GetWordForIndex(Game.GameInstance.BestWordId).ToUpper(),
            string.Concat(profile.GetComponentsInChildren<LetterTile>().Select(t => t.GetComponentInChildren<TMP_Text>(true).text)));
        var shown = profile.GetComponentsInChildren<TMP_Text>(true);
        Assert.Equal(Game.GameInstance.BestWordScore.ToString(), shown.Single(t => t.name == "bubbleScoreText").text);
        Assert.Equal(Game.GameInstance.BingoGames.ToString(), shown.Single(t => t.name == "numberOfBingos").text);

        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        var card = FirstScene.Current.GetComponentsInChildren<MovePanelV2>(true).Single(p => p.MpGame == game);
        card.OnPanelButtonClicked();
        Engine.Run(120);

        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.Equal(word, TilesOn("UserRow" + wordRow));
        Assert.Equal(bot.Value.ToUpper(), TilesOn("OppRow" + bot.Key));
    }

    // A played row tapped while the dictionary cannot be reached shows the popup loading until it times out and
    // closes; tapped again, the popup shows the word's meaning from the server; tapped once more, the meaning comes
    // from the game's cache (the server is asked once). (A new player's first racks are the easy racks; the
    // server's definitions hold a short word of each.)
    [Fact]
    public void TappedRowShowsThePlayedWordsDefinition()
    {
        var definitions = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "Data", "definitions.json")));
        var game = World.QuickGame();
        string word = definitions.Properties().Select(p => p.Name).First(w => w.Length <= game.GridData[0].Count && CanMake(game.CurrentPlayer.Rack, w));
        PlayOnBoard(game, word, 0);
        // The new round's multiplier popup covers the board until the continue sequence ends.
        Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 300));
        int asked = 0;
        var server = UnityEngine.Networking.WebTransport.InProcess;
        UnityEngine.Networking.WebTransport.InProcess = ex =>
        {
            if (!ex.url.Contains("/dictionary/")) return server(ex);
            ex.error = "Cannot connect to destination host";
            return true;
        };
        try
        {
            Row("UserRow0").OnRowTouched();
            Engine.Run(60);
            Assert.IsType<DictionaryPopup>(PSScreenManager.GetTopMostBaseScreen());
            Engine.Run(180);
            Assert.IsNotType<DictionaryPopup>(PSScreenManager.GetTopMostBaseScreen());
            UnityEngine.Networking.WebTransport.InProcess = ex => { asked += ex.url.Contains("/dictionary/") ? 1 : 0; return server(ex); };
            Row("UserRow0").OnRowTouched();
            Engine.Run(60);

            var popup = Assert.IsType<DictionaryPopup>(PSScreenManager.GetTopMostBaseScreen());
            string meaning = popup.GetComponentsInChildren<TMP_Text>(true).Single(t => t.name == "_meaning").text;
            Assert.Contains((string)definitions[word][0]["txt"], meaning);

            popup.CheckHide();
            Engine.Run(30);
            Row("UserRow0").OnRowTouched();
            Engine.Run(60);
            Assert.IsType<DictionaryPopup>(PSScreenManager.GetTopMostBaseScreen());
        }
        finally
        {
            UnityEngine.Networking.WebTransport.InProcess = server;
        }
        Assert.Equal(1, asked);
    }

    // The interstitial cooldown's time is in minutes: with its turns played, as many seconds gone as it has minutes
    // still hold the next interstitial back; once its minutes are gone, the board may show one.
    [Fact]
    public void InterstitialCooldownCountsItsTimeInMinutes()
    {
        World.QuickGame();
        Assert.True(Engine.RunUntil(() => Experiments.InterstitialAds != 0 && PSScreenManager.GetTopMostBaseScreen() is GameboardScreen, 900));
        Game.GameInstance.TotalTurnCount = RuntimeWrapper.InterstitialAdsUnlock + 50;
        var cooldown = Experiments.InterstitialAds == 1 ? RuntimeWrapper.InterstitialCooldownTurnTimeKvpVar1 : RuntimeWrapper.InterstitialCooldownTurnTimeKvpVar2;
        foreach (var (secondsGone, allowed) in new[] { (cooldown.Value + 1, false), (cooldown.Value * 60 + 1, true) })
        {
            GamesAdsDataManager.Instance.LocalData.LastInterstitialShownCooldownTurnTimeKvp = new System.Collections.Generic.KeyValuePair<int, long>(
                Game.GameInstance.TotalTurnCount - cooldown.Key, PSUtil.GetCurrentTimestamp() - secondsGone);
            Assert.Equal(allowed, GamesAdsManager.CanShowInterstitialAdOnGameboard());
        }
    }

    // With interstitials on (the interstitial_ads experiment the server stand-in chooses) for a player past the
    // turns that unlock them, a word played on the board runs the play-turn sequence, which shows an interstitial
    // over the board; right after it the turn and time cooldown holds the next one back. (The new player tapped on
    // before the experiments' answer came, so the ad SDK started before the interstitial experiment was known and
    // asked for none: the first word's sequence finds none ready and asks for one, which a later word shows.)
    // With the no-ads feature unlocked (the no_ads experiment) and no package active, the ad's close over the board
    // brings the no-ads offer; bought from there, no-ads is on, and the next word brings neither ad nor offer.
    [Fact]
    public void PlayedWordShowsAnInterstitialOnceAdsAllowIt()
    {
        var game = World.QuickGame();
        Game.GameInstance.TotalTurnCount = RuntimeWrapper.InterstitialAdsUnlock;
        int shown = GamesAdsManager.instance.InterstitialShownToday;
        PlayOnBoard(game, World.NextWord(game, out int row), row);
        Assert.Equal(shown, GamesAdsManager.instance.InterstitialShownToday);
        Assert.True(Engine.RunUntil(() => GamesAdsManager.instance.CanShowInterstitialAd(), 900));
        PlayOnBoard(game, World.NextWord(game, out row), row);
        Assert.Equal(shown + 1, GamesAdsManager.instance.InterstitialShownToday);
        Assert.False(GamesAdsManager.CanShowInterstitialAdOnGameboard());
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is NoAdsPackagePopup, 600));
        var offer = (NoAdsPackagePopup)PSScreenManager.GetTopMostBaseScreen();
        UnityEngine.Purchasing.PurchasingTestHooks.ApproveNextPurchase(NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(NoAdsManager.Instance.GetNoAdsPackageType()).productId);
        World.Tap(offer.BuyButtonClicked);
        Engine.Run(30);
        Assert.True(NoAdsManager.Instance.IsNoAdsPackageActive());
        PlayOnBoard(game, World.NextWord(game, out row), row);
        Assert.Equal(shown + 1, GamesAdsManager.instance.InterstitialShownToday);
        Assert.Null(Object.FindObjectOfType<NoAdsPackagePopup>());
    }

    // Game over's review board leaves the finished board in view with its words; its new match starts
    // another game on the board, kept by the server.
    [Fact]
    public void GameOversReviewBoardShowsTheBoardAndRandomMatchStartsANewGame()
    {
        string word = GameWithAMoveEach(out var game, out int wordRow);
        // The board's options sheet shows the sound switch's state: tapped, its knob takes the other state's colour.
        Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        World.Tap(FirstScene.Current.GetComponentInChildren<GameboardBottomHud>(false).OptionsButtonClicked);
        Engine.Run(30);
        var sheet = Assert.IsType<GameboardOptionsPopup>(PSScreenManager.GetTopMostBaseScreen());
        var sound = World.Field<WELRERENToggleSwitch>(sheet, "soundToggle");
        bool on = SoundController.instance.GetSoundsState();
        World.Tap(sheet.SoundButtonClicked);
        Engine.Run(30);
        Assert.Equal((on ? sound.disabledColor : sound.enabledColor).ToString(), sound.knob.GetComponent<UnityEngine.UI.Image>().color.ToString());
        World.Tap(sheet.SoundButtonClicked);
        Engine.Run(30);
        Assert.Equal((on ? sound.enabledColor : sound.disabledColor).ToString(), sound.knob.GetComponent<UnityEngine.UI.Image>().color.ToString());
        sheet.CloseButtonClicked();
        Engine.Run(30);
        var over = Resigned(game);

        over.ReviewBoardButtonClicked();
        Engine.Run(60);
        Assert.IsType<GameboardScreen>(PSScreenManager.GetTopMostBaseScreen());
        Assert.Equal(word, TilesOn("UserRow" + wordRow));

        game = World.QuickGame();
        over = Resigned(game);
        over.RandomMatchButtonClicked();
        Engine.Run(60);
        var next = StateMachineManager.Instance.CurrentlyPlayedGame;
        Assert.NotEqual(game.GameId, next.GameId);
        Assert.False(next.GameOver);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.True(GameServerHost.Server.Games.ContainsKey(next.GameId));

        // Past the day's instant bot games, the next random matches are against a bot that takes its time: in its turn
        // after the player's word, the top bar of the board in play shows the thinking prompt's dots, on each new board
        // opened from the game over screen over the one before.
        for (int i = 0; i < 2; i++)
        {
            over = Resigned(next);
            over.RandomMatchButtonClicked();
            Engine.Run(60);
            next = StateMachineManager.Instance.CurrentlyPlayedGame;
            Assert.Equal(MultiPlayerGame.BotGameType.BOT_LONG, next.GetBotGameType);
            World.PlayOnBoard(World.NextWord(next, out int row), row);
            Assert.True(Engine.RunUntil(() => FirstScene.Current.GetComponentsInChildren<ThinkingPrompt>().SelectMany(p => p.GetComponentsInChildren<Transform>(false)).Count(t => t.name.StartsWith("Dot")) == 3, 600));
        }
    }
}
