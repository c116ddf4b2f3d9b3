using System;
using System.Linq;
using StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

[Collection(StartedGame.Name)]
public class DailyModesTests
{
    // The started game's new player goes on as a guest and leaves the tutorial, as the Player does.
    static void SignedIn()
    {
        Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return !string.IsNullOrEmpty(Game.GameInstance.RefId) && FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING); }, 3000));
        Engine.Run(30);
    }

    // Home's game modes button: the game modes screen, with its hunt and daily showdown cards.
    static GameModesScreen GameModes()
    {
        World.HomeModes().GameModesButtonClicked();
        Engine.Run(30);
        return Assert.IsType<GameModesScreen>(FirstScene.Current);
    }

    // The daily showdown card's play button.
    static UnityEngine.UI.Button PlayButton(GameModesScreen modes) =>
        modes.GetComponentInChildren<SoloSeriesPlayButton>(false).GetComponentInChildren<UnityEngine.UI.Button>(true);

    // The player taps a tile of each letter in turn, which moves it onto the rack.
    internal static void TapLetters(string word)
    {
        var tiles = Object.FindObjectsOfType<DbhUITile>().ToList();
        foreach (char c in word)
        {
            var tile = tiles.First(t => t.gameObject.activeInHierarchy && string.Equals(t.Ch, c.ToString(), StringComparison.OrdinalIgnoreCase));
            tiles.Remove(tile);
            tile.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Run(15);
        }
    }

    // The player wins the solo level on its board: the rack's best word on each row in turn, each a moment after the
    // bot's word. The bot's racks may still outscore them: a lost level is played again, paid, from the game modes card
    // (a tie passes the level, as a win does).
    static void WinLevel()
    {
        var game = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
        for (int row = 0; row < game.GridData.Count; row++)
        {
            Engine.Run(150);
            string word = World.BestWord(game, row);
            if (word == null) World.ResignOnBoard(skip: true);
            else World.PlayOnBoard(word.ToUpper(), row);
            Assert.True(Engine.RunUntil(() => game.GameOver || game.OpponentPlayer.playerMoves.Count == row + 1 && game.IsMyTurn(), 2400));
        }
        if (game.CurrentPlayer.GameCompletionStatus is MultiPlayerGame.GameCompletionType.WON or MultiPlayerGame.GameCompletionType.DRAW)
            return;
        Engine.Run(300);
        System.Threading.Thread.Sleep(1000); // a new game's id carries the second it starts
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        Economy.Instance.AddCoins(RuntimeWrapper.SoloSeriesRuntime.rematchCoinCount, "test");
        PlayButton(GameModes()).onClick.Invoke();
        Engine.Run(120);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        WinLevel();
    }

    // The letters the board shows on a row's first slots.
    static string RowShown(int row, int slots) =>
        string.Concat(GameObject.Find("row" + row).GetComponentsInChildren<DbhBoardSlot>(true).Take(slots).Select(s => s.GetComponentInChildren<TMPro.TMP_Text>(true).text));

    // A new player taps the hunt: the server starts the game on the tutorial's rack, on rows of 5, 5, 5, 6
    // and 7 slots. The tutorial points to the letters of its word (the rack's first hint word): the player taps
    // them, sees the word on the free rows it fits, plays it on the row it points to, and the game keeps the
    // move. Then it points to the hint, free the first time: it shows the first letter of a word for the next
    // empty row. Past the tutorial, letters that make no word show on no row; the player recalls them.
    // A word on each other row, the last a 7-letter one, ends the hunt: the day counts for the streak and its
    // reward is paid.
    [Fact]
    public void DailyBingoHuntWordTappedShowsOnTheGridAndIsPlayed()
    {
        SignedIn();
        int progress = DbhDataManager.instance.GetCurrentProgress();
        GameModes().GetComponentInChildren<GameModeCardDBH>(false).PlayButtonClicked();
        Assert.True(Engine.RunUntil(() => FirstScene.Current is DbhGameboardScreen, 600));
        var game = DbhDataManager.instance.DbhSpGame;
        Assert.Equal("CHEERAT", (string)GameServerHost.Server.DailyBingoHuntGames[game.GameId]["Rack"]);

        string word = game.HintDictionary[5][0].ToUpper();
        int row = game.GridData.First(r => r.Value.Count == 5).Key;
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is DBHFtueStep1Popup, 300));
        TapLetters(word);
        Assert.Equal(new[] { 5, 5, 5, 6, 7 }, game.GridData.Values.Select(r => r.Count));
        Assert.Equal(word, RowShown(row, 5));
        Assert.Equal(word, RowShown(row + 1, 5));
        GameObject.Find("row" + row + "score").GetComponent<DbhScoreSlot>().PlayWord();
        Engine.Run(60);
        Assert.Equal(word, game.RowToWordMapping[row]);
        Assert.Equal(1, game.RoundNo);

        // The played tiles fly to the row, then the rack is dealt again.
        Assert.True(Engine.RunUntil(() => DbhTileRack.instance.GetActiveTileRackSlots().Count == 0, 300));
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is DBHFtueStep3Popup, 300));
        int coins = Economy.Instance.TotalCoins;
        Object.FindObjectOfType<DbhHintButton>().HintButtonCLicked();
        Engine.Run(30);
        Assert.Equal(row + 1, game.CurrentHintRowIndex);
        Assert.Equal(game.CurrentHintWord.Substring(0, 1), RowShown(row + 1, 1));
        Assert.Equal(coins, Economy.Instance.TotalCoins);
        Assert.True(DbhDataManager.instance.DbhData.FreeHintUsed);

        Assert.True(Engine.RunUntil(() => FTUEManager.Instance.isFTUEPlayed(DbhDataManager.FTUE_DAILY_BINGO_HUNT), 300));
        // The board's options hold the hunt's rules: four pages, the last page's button closes them.
        // Its sound switch, tapped, shows the other state's colour on its knob.
        Object.FindObjectOfType<DbhGameboardBottomHud>().OptionsButtonClicked();
        Engine.Run(30);
        var sheet = Assert.IsType<DbhGameboardOptionsPopup>(PSScreenManager.GetTopMostBaseScreen());
        var knob = World.Field<WELRERENToggleSwitch>(sheet, "soundToggle").knob.GetComponent<UnityEngine.UI.Image>();
        var shown = knob.color;
        sheet.SoundButtonClicked();
        Engine.Run(30);
        Assert.NotEqual(shown, knob.color);
        sheet.SoundButtonClicked();
        Engine.Run(30);
        sheet.HowToPlayButtonClicked();
        Engine.Run(30);
        var rules = Assert.IsType<DbhHowToPlayPopup>(PSScreenManager.GetTopMostBaseScreen());
        for (int page = 0; page < 4; page++)
        {
            rules.NextButtonClicked();
            Engine.Run(30);
        }
        Assert.IsType<DbhGameboardScreen>(PSScreenManager.GetTopMostBaseScreen());
        DbhGameboardScreen.RaiseOnRecallClicked();
        Engine.Run(30);
        TapLetters("TCHEA");
        Assert.Equal("", RowShown(row + 2, 5));
        DbhGameboardScreen.RaiseOnRecallClicked();
        Engine.Run(30);
        // The board's back button leaves for the game modes screen; the hunt's card comes back to the game.
        Object.FindObjectOfType<DbhGameboardTopHud>().BackButtonClicked();
        Engine.Run(30);
        Assert.IsType<GameModesScreen>(FirstScene.Current).GetComponentInChildren<GameModeCardDBH>(false).PlayButtonClicked();
        Assert.True(Engine.RunUntil(() => FirstScene.Current is DbhGameboardScreen, 600));
        Assert.Same(game, DbhDataManager.instance.DbhSpGame);

        // The board opened again shows the hinted letter on its row only: the player taps that word, then a word
        // for each other free row.
        string rest = game.CurrentHintWord.ToUpper();
        foreach (var free in game.GridData.Where(r => !game.RowToWordMapping.ContainsKey(r.Key)).ToList())
        {
            word = game.HintDictionary[free.Value.Count].First(w => !game.RowToWordMapping.ContainsValue(w.ToUpper())).ToUpper();
            TapLetters(rest ?? word);
            rest = null;
            GameObject.Find("row" + free.Key + "score").GetComponent<DbhScoreSlot>().PlayWord();
            Assert.True(Engine.RunUntil(() => game.RowToWordMapping.ContainsKey(free.Key) && (game.GameOver || DbhTileRack.instance.GetActiveTileRackSlots().Count == 0), 300));
        }
        Assert.True(game.GameOver);
        Assert.Equal(7, game.RowToWordMapping[4].Length);
        Assert.Equal(progress + 1, DbhDataManager.instance.GetCurrentProgress());
        Assert.True(DbhDataManager.instance.DbhData.IsDbhCompleted);
        // The game over screen's animation (the day's chest opens on its frame, then the rope ticks the day) pays the
        // day's reward there.
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is DbhGameOverScreen, 300));
        int paid = coins + Economy.Instance.GetValueForNewEconomy(RuntimeWrapper.GameCompleteReward.won);
        Assert.True(Engine.RunUntil(() => Economy.Instance.TotalCoins == paid, 300));
        ((DbhGameOverScreen)PSScreenManager.GetTopMostBaseScreen()).HomeButtonClicked();
        Engine.Run(60);
        // The finished hunt opened again from its card shows its game over screen as it ended, set up to its end.
        GameModes().GetComponentInChildren<GameModeCardDBH>(false).PlayButtonClicked();
        Engine.Run(30);
        var over = Assert.IsType<DbhGameOverScreen>(PSScreenManager.GetTopMostBaseScreen());
        Assert.Contains(over.GetComponentsInChildren<WELREREN.WELRERENText>(true), t => t.text == "Come back tomorrow to protect your streak!");
        over.HomeButtonClicked();
        Engine.Run(60);
        // In the streak feedback and popup UI experiments the card opens the second game over screen, whose share button's
        // popup shares the streak: it uploads the cropped screenshot under the player's id, then opens the share sheet
        // with the frame's text.
        World.InExperiment("dbh_streak_feedback:1:0:1:1:{0,1};pop_up_ui:1:0:1:1:{0,1};", () => Experiments.DbhStreakFeedback == 1 && Experiments.PopupUi == 1, () =>
        {
            GameModes().GetComponentInChildren<GameModeCardDBH>(false).PlayButtonClicked();
            Engine.Run(30);
            var overV2 = Assert.IsType<DbhGameOverScreenV2>(PSScreenManager.GetTopMostBaseScreen());
            World.Tap(overV2.ShareButtonClicked);
            Engine.Run(30);
            int from = DeviceLog.Calls.Count;
            World.Tap(Assert.IsType<DbhSharePopupV2>(PSScreenManager.GetTopMostBaseScreen()).ShareButtonClicked);
            Engine.Run(60);
            Assert.True(GameServerHost.Server.Uploads.ContainsKey("dbh_screenshots/" + UserWrapper.Instance.SyncId + ".jpg"));
            Assert.Contains(DeviceLog.Calls.Skip(from), c => c.Method == "putExtra" && c.Args[1] is string text && text.StartsWith("Hey I’m a " + DbhDataManager.instance.GetCurrentFrameName() + " now!"));
            Assert.Single(DeviceLog.Calls.Skip(from), c => c.Method == "startActivity");
            overV2.HomeButtonClicked();
            Engine.Run(60);
        });

        // The player leaves the app and comes back the next day: the day's reward is not paid again, and the streak
        // holds.
        Engine.SendApplicationPause(true);
        PSUtil.TimeOffSet += PSConstants.SECONDS_IN_DAY;
        Engine.SendApplicationPause(false);
        Engine.Run(60);
        Assert.Equal(paid, Economy.Instance.TotalCoins);
        Assert.Equal(progress + 1, DbhDataManager.instance.GetCurrentProgress());
        // Today again for the other tests of this process (the server's configs are dated by its own clock).
        PSUtil.TimeOffSet -= PSConstants.SECONDS_IN_DAY;
        // The hunt's game over screen was set up to its end (its view tracked).
        Assert.True(World.Tracked(":game_over_dbh:view:"));
    }

    // Five words end the hunt's game (game over raised once, five rounds); each word on the hinted row
    // moves the hint to the next empty row. A rack with fewer words of a length than the hint
    // list holds still gets its hints.
    [Fact]
    public void DailyBingoHuntGameEndsAfterFiveWordsAndTheHintFollowsTheEmptyRows()
    {
        SignedIn();
        var game = new DbhSpGame().CreateNewGame("CHEERAT");
        Assert.Equal(new[] { "create" }, game.HintDictionary[6]);
        int overs = 0;
        game.OnGameOver += () => overs++;

        Assert.Equal(0, game.CurrentHintRowIndex);
        string[] words = { "CHEAT", "TEACH", "REACH", "CREATE", "TEACHER" };
        for (int row = 0; row < 4; row++)
        {
            game.UpdateSpGame(row, words[row]);
            Assert.Equal(row + 1, game.CurrentHintRowIndex);
        }
        Assert.False(game.GameOver);
        game.UpdateSpGame(4, words[4]);

        Assert.True(game.GameOver);
        Assert.Equal(DbhSpGame.MAX_NO_OF_ROUNDS, game.RoundNo);
        Assert.Equal(1, overs);
    }

    // A player with the moves that unlock the solo series taps Daily Showdown: the series screen shows the
    // day's first level, free; playing it starts a game against the day's solo bot on the server, kept as
    // the series' active game, and costs no coins. Resigning it loses the level: the level stays the one
    // to play, the loss is counted, and the next play of the day is no longer free. Past the game over
    // screen, a player with the rematch's coins (one with fewer is offered a rewarded video, as the server
    // stand-in's w2e_ads experiment allows) gets the paid play: it takes its price once and starts the level's
    // game again. Won level by level, the series shows its progress and ends with its mystery box's reward.
    [Fact]
    public void SoloSeriesFreePlayStartsTheFirstLevelAndALossKeepsItForAPaidReplay()
    {
        SignedIn();
        // Unlocked late in the day (less of it left than the unlock asks), the series' card says when it starts and its
        // lock lies over it; the next day it is open, with only the experiment's progress bar.
        var clock = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        long late = Math.Max(0, (long)(clock.Date.AddHours(22) - clock).TotalSeconds);
        PSUtil.TimeOffSet += late;
        Game.GameInstance.TotalTurnCount = 50;
        GameEvents.RaiseOnTurnPlayed();
        var solo = GameModes().GetComponentInChildren<GameModeCardDailyShowdown>(false);
        Assert.StartsWith("Starts in", World.Field<WELREREN.WELRERENText>(solo, "_footerText").text);
        Assert.True(World.Field<GameObject>(solo, "_lockedState").activeSelf);
        Engine.SendApplicationPause(true);
        PSUtil.TimeOffSet += PSConstants.SECONDS_IN_DAY;
        Engine.SendApplicationPause(false);
        Engine.Run(60);
        int coins = Economy.Instance.TotalCoins;

        var modes = GameModes();
        solo = modes.GetComponentInChildren<GameModeCardDailyShowdown>(false);
        Assert.StartsWith("Ends in", World.Field<WELREREN.WELRERENText>(solo, "_footerText").text);
        Assert.False(World.Field<GameObject>(solo, "_lockedState").activeSelf);
        Assert.Null(solo.GetComponentInChildren<DailyShowdownGameModesCardSoloOptsVariantProgressBar>(false));
        Assert.Equal(1, SoloSeriesManager.instance.GetActiveGameLevel());
        Assert.Equal(SoloSeriesPlayButtonType.Free, SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType());

        PlayButton(modes).onClick.Invoke();
        Engine.Run(120);

        string id = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        Assert.True(GameServerHost.Server.SoloGames.ContainsKey(id));
        Assert.Contains("%SOLOBOT%", (string)GameServerHost.Server.SoloGames[id]["oid"]);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.Equal(coins, Economy.Instance.TotalCoins);
        Assert.Equal(SoloSeriesPlayButtonType.Play, SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType());

        // A game lasts longer than the second its id carries.
        System.Threading.Thread.Sleep(1000);
        World.ResignOnBoard();
        Engine.Run(120);
        Assert.Equal("", SoloSeriesManager.instance.GetActiveSoloMpGameId());
        Assert.Equal(1, SoloSeriesManager.instance.GetActiveGameLevel());
        Assert.Equal(1, SoloSeriesManager.instance.GetConsecutiveGameLosses());
        Assert.DoesNotContain(SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType(), new[] { SoloSeriesPlayButtonType.Free, SoloSeriesPlayButtonType.Play });

        Assert.IsType<GameOverScreen>(PSScreenManager.GetTopMostBaseScreen()).CloseButtonClicked();
        // The solo game over screen was set up to its end (its view tracked).
        Assert.True(World.Tracked(":game_over_solo:view:"));
        Economy.Instance.AddCoins(RuntimeWrapper.SoloSeriesRuntime.rematchCoinCount, "test");
        Assert.Equal(SoloSeriesPlayButtonType.Paid, SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType());
        coins = Economy.Instance.TotalCoins;
        PlayButton(GameModes()).onClick.Invoke();
        Engine.Run(120);
        string replay = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        Assert.NotEqual(id, replay);
        Assert.True(GameServerHost.Server.SoloGames.ContainsKey(replay));
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.Equal(1, SoloSeriesManager.instance.GetActiveGameLevel());
        Assert.Equal(coins - RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount, Economy.Instance.TotalCoins);

        // From another game's board, the more-games popup's solo series card takes the player back to the level
        // (once the series' intro counts as seen: the game modes section marks it only with enough of the unlock
        // day left, or on a later day); with the solo options experiment the card shows the level, and its play
        // button continues it.
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Solo_series_intro");
        string experiments = GameServerHost.Server.ExperimentConfig;
        foreach (int soloOpts in new[] { 0, 1 })
        {
            if (soloOpts == 1)
            {
                GameServerHost.Server.ExperimentConfig += "solo_opts:1:0:1:1:{0,1};";
                ExperimentWrapper.Instance.SyncToServer("none", true);
                Assert.True(Engine.RunUntil(() => Experiments.SoloOpts == 1, 300));
            }
            World.HomeModes().QuickGameButtonClicked();
            Engine.Run(60);
            Assert.NotEqual(replay, StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GameId);
            FirstScene.Current.GetComponentsInChildren<GameboardBottomHud>(true).Single().ExecuteMoreGamesButtonAction();
            Engine.Run(30);
            var popup = Assert.IsType<GameboardMoreGamesPopup>(PSScreenManager.GetTopMostBaseScreen());
            if (soloOpts == 0)
                popup.GetComponentInChildren<GameboardSoloSeriesPanel>(true).OnPanelButtonClicked();
            else
            {
                var card = popup.GetComponentInChildren<GameboardSoloOptsSoloPanel>(true);
                Assert.Equal("LEVEL 1 OF " + SoloSeriesManager.instance.GetNoOfGamesToPlay(), card.GetComponentsInChildren<TMPro.TMP_Text>(true).First(t => t.name == "LevelText").text);
                card.GetComponentInChildren<SoloSeriesPlayButtonV2>(true).GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
            }
            Engine.Run(60);
            Assert.Equal(replay, StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GameId);
            Assert.IsType<GameboardScreen>(FirstScene.Current);
        }

        // Still with solo options, level 1 won: the series' game over screen fills its progress bar to the level, then
        // shows its play and home buttons; home goes home, whose game modes card shows the level done, and the card's
        // play starts level 2. Level 2 won, the game over screen's play button starts level 3, the last.
        for (int level = 2; level <= 3; level++)
        {
            WinLevel();
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is SoloSeriesGameOverScreen, 600));
            var over = (SoloSeriesGameOverScreen)PSScreenManager.GetTopMostBaseScreen();
            Assert.True(Engine.RunUntil(() => World.Field<CanvasGroup>(over, "_soloPlayButtonCanvasGroup").alpha == 1 && World.Field<CanvasGroup>(over, "_homeButtonCanvasGroup").alpha == 1, 600));
            Assert.Equal(0, World.Field<WELREREN.WELRERENText>(over, "_coinRewardText").alpha);
            Assert.Equal(level, SoloSeriesManager.instance.GetActiveGameLevel());
            Assert.Equal(33f * (level - 1), World.Field<ProgressBar>(over, "_progressBar").finalFillAmount);
            if (level == 2)
            {
                over.HomeButtonClicked();
                Engine.Run(30);
                var card = GameModes().GetComponentInChildren<DailyShowdownGameModesCardSoloOptsVariantProgressBar>(false);
                Assert.Equal(100f / 3, card.GetComponentInChildren<ProgressBar>(false).finalFillAmount, 3);
                PlayButton((GameModesScreen)FirstScene.Current).onClick.Invoke();
            }
            else
                over.GetComponentInChildren<SoloSeriesPlayButtonV2>(true).GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
            // The level's start screen plays its intro to its end: the level's name shows, then leaves.
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is SoloSeriesGameStartScreen, 120));
            var start = PSScreenManager.GetTopMostBaseScreen();
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() != start, 300));
            Assert.Equal(0, World.Field<WELREREN.WELRERENText>(start, "_levelText").alpha);
            Assert.IsType<GameboardScreen>(FirstScene.Current);
        }
        GameServerHost.Server.ExperimentConfig = experiments;
        ExperimentWrapper.Instance.SyncToServer("none", true);
        Engine.Run(30);

        // The last level won ends the series: past the game over screen, the series screen opens its mystery box, whose
        // box bursts the series' reward coins into its counter, up to the player's coins, then shows Continue, which
        // goes home.
        WinLevel();
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameOverScreen, 600));
        ((GameOverScreen)PSScreenManager.GetTopMostBaseScreen()).SoloSeriesContinueButtonClicked();
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is SoloSeriesMysteryBox, 600));
        var box = (SoloSeriesMysteryBox)PSScreenManager.GetTopMostBaseScreen();
        var shown = World.Field<WELREREN.WELRERENText>(World.Field<CoinsCounter>(box, "_coinsCounter"), "coinsCounterText");
        var next = World.Field<GameObject>(box, "_continueButton");
        Assert.False(next.activeSelf);
        Assert.True(Engine.RunUntil(() => next.activeSelf, 600));
        Assert.Equal("+" + SoloSeriesManager.instance.GetRewardValue(), World.Field<WELREREN.WELRERENText>(box, "_coinRewardText").text);
        Assert.True(Engine.RunUntil(() => shown.text == Economy.Instance.TotalCoins.ToString(), 60));
        box.ContinueButtonClicked();
        Engine.Run(30);
        Assert.IsType<HomeScreenV2>(FirstScene.Current);
        // Today again for the other tests of this process.
        PSUtil.TimeOffSet -= late + PSConstants.SECONDS_IN_DAY;
    }

    // Today's word comes from the config the server sends, with every letter unused; home's word of the day card
    // shows its letters and opens its popup, whose speaker reads the word aloud and whose challenge shares it.
    [Fact]
    public void WordOfTheDayIsTodaysConfigWordAndHomesCardOpensItsPopup()
    {
        SignedIn();
        WotdDataManager.instance.SetTodaysWOTD();
        Engine.Run(120);
        var wotd = WotdDataManager.instance.WOTD;
        Assert.NotNull(wotd);
        Assert.Equal(WotdDataManager.instance.GetWOTDStringForADate(PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp())), wotd.Word, ignoreCase: true);
        Assert.Equal(wotd.Word.Length, WotdDataManager.instance.WotdData.LetterToTileStatusMap.Count);
        Assert.All(WotdDataManager.instance.WotdData.LetterToTileStatusMap, l => Assert.Equal(WotdTileStatus.Unused, l.Value));

        // Home's carousel holds the card in the word of the day experiment.
        World.InExperiment("wotd:1:0:1:1:{0,1};", () => Experiments.Wotd == 1, () =>
        {
            UIController.instance.ShowHomeScreen();
            Engine.Run(10);
            var card = Assert.Single(Assert.IsType<HomeScreenV2>(FirstScene.Current).GetComponentsInChildren<WOTDCarouselCard>());
            Assert.Equal(wotd.Word.Length, card.GetComponentsInChildren<LetterTile>().Length);
            World.Tap(card.CardClicked);
            var popup = Assert.IsType<WOTDPopup>(PSScreenManager.GetTopMostBaseScreen());
            int from = DeviceLog.Calls.Count;
            World.Tap(popup.PlayTTSButtonClicked);
            Assert.Equal(new object[] { wotd.Word }, Assert.Single(DeviceLog.Calls.Skip(from), c => c.Method == "PlayTextToSpeech").Args);
            World.Tap(popup.ChallengeButtonClicked);
            Assert.Contains(DeviceLog.Calls.Skip(from), c => c.Method == "putExtra" && c.Args[1] is string text && text.Contains(wotd.Word));
        });
    }

    // The match of the day card home's carousel shows starts a game with the day's opponent on the server and
    // marks the match started; the player's first move in it pays the card's reward, once.
    [Fact]
    public void MatchOfTheDayStartsAGameWithTheDaysOpponent()
    {
        SignedIn();
        var motd = MotdDataManager.instance.GetMotd();
        Assert.NotNull(motd);
        UIController.instance.ShowHomeScreen();
        Engine.Run(10);
        var card = Assert.Single(Assert.IsType<HomeScreenV2>(FirstScene.Current).GetComponentsInChildren<MotdCard>());
        Func<int> gamesWithOpponent = () => GameServerHost.Server.Games.Values.Count(g => (string)g["oid"] == motd.SyncId);
        int before = gamesWithOpponent();

        // Home's opening may start a game in the background against any bot, the day's one too: the player taps
        // the card a second later, so its game's id (player, opponent, second) is not that game's.
        System.Threading.Thread.Sleep(1000);
        card.MotdCardClicked();
        Engine.Run(120);
        Assert.True(motd.MpGameStarted);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.Equal(before + 1, gamesWithOpponent());

        // The creator's first move pays the reward the card promises (its popup closes by itself). Home's card, tapped
        // again within the suggestion's refresh time, opens that same game (no new one on the server); once the bot's
        // reply falls due on the game's clock, the player's next move in it pays nothing.
        var game = StateMachineManager.Instance.CurrentlyPlayedGame;
        int coins = Economy.instance.Coins + Economy.Instance.GetValueForNewEconomy(RuntimeWrapper.MotdRewardValue);
        World.PlayOnBoard(World.NextWord(game, out int row), row);
        Assert.True(Engine.RunUntil(() => Economy.instance.Coins == coins, 600));
        Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        World.HomeModes();
        int games = GameServerHost.Server.Games.Count;
        World.Tap(Assert.Single(FirstScene.Current.GetComponentsInChildren<MotdCard>()).MotdCardClicked);
        Engine.Run(60);
        Assert.Equal(game.GameId, StateMachineManager.Instance.CurrentlyPlayedGame.GameId);
        Assert.Equal(games, GameServerHost.Server.Games.Count);
        long due = game.Duration;
        PSUtil.TimeOffSet += due;
        Assert.True(Engine.RunUntil(() => game.OpponentPlayer.playerMoves.Count == 1 && game.CurrentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState, 2400));
        PSUtil.TimeOffSet -= due;
        World.PlayOnBoard(World.NextWord(game, out int next), next);
        Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        Assert.Equal(coins, Economy.instance.Coins);
    }
}
