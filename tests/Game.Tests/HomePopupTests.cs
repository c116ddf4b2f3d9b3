using System.Linq;
using StateMachine;
using UnityEngine;
using Xunit;
using States = StateMachine.StateMachineManager.GameStates;

// The popups home shows from its list (content/PopupListScriptableObject), each brought due as the player's own play
// brings it, and its main button.
[Collection(StartedGame.Name)]
public class HomePopupTests
{
    static WellaLor.BaseScreen Top => PSScreenManager.GetTopMostBaseScreen();

    // What the first home view showed, and what the store opened from it showed.
    static object s_firstHomeTop, s_storeTop;

    // The started game's new player goes on as a guest and leaves the tutorial, in the server's pop_up_ui and
    // dbh_streak_feedback experiments; then the first home view, and the store opened from it.
    static void SignedIn()
    {
        if (s_firstHomeTop != null) return;
        World.LeaveTutorial();
        GameServerHost.Server.ExperimentConfig = "pop_up_ui:1:0:1:1:{0,1};dbh_streak_feedback:1:0:1:1:{0,1}";
        ExperimentWrapper.Instance.SyncToServer("none", true);
        Assert.True(Engine.RunUntil(() => Experiments.PopupUi == 1 && Experiments.DbhStreakFeedback == 1, 300));

        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        s_firstHomeTop = Top;
        Object.FindObjectOfType<BottomNavHud>(true).StoreButtonClicked();
        Engine.Run(30);
        s_storeTop = Top;
    }

    // The player leaves the app and comes back the given number of days later.
    static void AwayFor(int days)
    {
        Engine.SendApplicationPause(true);
        PSUtil.TimeOffSet += days * PSConstants.SECONDS_IN_DAY;
        Engine.SendApplicationPause(false);
        Engine.Run(60);
    }

    // Home again (back from another screen) until it shows T; home shows one popup of its list a visit, so the
    // player closes any other shown before it.
    static T HomeShows<T>() where T : WellaLor.PopupScreen
    {
        for (int visit = 0; visit < 6 && !(Top is T); visit++)
        {
            (Top as WellaLor.PopupScreen)?.CheckHide();
            PSScreenManager.ShowScreen<SearchScreen>();
            UIController.instance.ShowHomeScreen();
            Engine.Run(30);
        }
        Assert.IsType<HomeScreenV2>(FirstScene.Current);
        return Assert.IsType<T>(Top);
    }

    // The first home view prompts the quick game over home; the store opened from it shows on its own (the prompt
    // goes with home), and home after that no longer prompts.
    [Fact]
    public void QuickGamePromptOfTheFirstHomeViewStaysWithHome()
    {
        SignedIn();
        Assert.IsType<QuickGameButtonFtuePopupNew>(s_firstHomeTop);
        Assert.IsType<StoreScreenV2>(s_storeTop);
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        Assert.True(FTUEManager.Instance.isFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW"));
        Assert.False(Top is QuickGameButtonFtuePopupNew);
    }

    // The daily bingo hunt finished two days running, then two days missed: the streak is broken, and the third home
    // view of the day offers the free reclaim, which keeps the two-day streak and starts today's hunt.
    [Fact]
    public void BrokenHuntStreakOffersTheFreeReclaimAtHome()
    {
        SignedIn();
        var dbh = DbhDataManager.instance;
        int progress = dbh.GetCurrentProgress() + 2;
        dbh.DbhData.SetDbhGameCompleteParams();
        AwayFor(1);
        dbh.DbhData.SetDbhGameCompleteParams();
        AwayFor(2);
        Assert.True(dbh.DbhData.IsStreakBroken);

        var popup = HomeShows<DbhStreakFirstTimePopup>();
        Assert.True(LastScreenShownTimes.Instance.GetTotalShownCountForScreenInDay<HomeScreenV2>() >= 3);
        popup.FreeReclaimStreakButtonClicked();
        Engine.Run(30);
        Assert.Equal(progress, dbh.GetCurrentProgress());
        Assert.True(dbh.DbhData.IsFreeStreakReclaimUsed);
        Assert.False(dbh.DbhData.IsStreakBroken);
        Assert.True(Engine.RunUntil(() => Top is DailyBingoHuntGameStartScreen, 300));
        Assert.True(Engine.RunUntil(() => FirstScene.Current is DbhGameboardScreen, 600));
    }

    // A day after install, a quick game won to its last row: home asks the guest for a profile (a new name saved
    // reaches the server and pays the profile coins), and on the next visit asks for a rating (a high one opens the
    // store page and marks this build rated).
    [Fact]
    public void WonGameBringsTheProfilePromptThenRateUs()
    {
        SignedIn();
        World.PastFtueGames();
        AwayFor(1);
        LetterBag.tileDrawScriptableObject = null;
        World.HomeModes().QuickGameButtonClicked();
        Engine.Run(60);
        var game = StateMachineManager.Instance.CurrentlyPlayedGame;
        for (int row = 0; row < game.GridData.Count && !game.GameOver; row++)
        {
            Assert.True(Engine.RunUntil(() => game.GameOver || game.CurrentPlayer.GameStatus == States.PlayerTurnState, 2400));
            string word = World.BestWord(game, row);
            if (word == null) World.ResignOnBoard(skip: true);
            else World.PlayOnBoard(word.ToUpper(), row);
            Engine.RunUntil(() => game.GameOver || game.OpponentPlayer.playerMoves.Count == row + 1 && game.CurrentPlayer.GameStatus == States.PlayerTurnState, 2400);
        }
        Assert.True(Engine.RunUntil(() => game.GameOver, 600));
        Assert.Equal(MultiPlayerGame.GameCompletionType.WON, game.CurrentPlayer.GameCompletionStatus);
        Engine.Run(300);

        var profile = HomeShows<EditProfilePopupV3>();
        int coins = Economy.Instance.TotalCoins;
        World.Field<WELREREN.WELRERENInputField>(profile, "inputField").text = "Robin";
        profile.OnInputValueChanged();
        profile.UpdateProfileButtonClicked();
        Assert.True(Economy.Instance.TotalCoins > coins);
        string syncId = UserWrapper.Instance.SyncId;
        Assert.True(Engine.RunUntil(() => GameServerHost.Server.GameSaves.TryGetValue(syncId, out var save) && (string)save["nm"] == "Robin", 300));
        Engine.Run(120);

        var toggled = typeof(TogglePanel).GetField("OnToggled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        int Handlers() => ((System.Delegate)toggled.GetValue(null))?.GetInvocationList().Length ?? 0;
        int handlers = Handlers();
        var rate = HomeShows<RateUsPopupV2>();
        rate.StarClicked(5);
        Engine.Run(30);
        rate.SubmitButtonClicked();
        Assert.StartsWith("market://details?id=", DeviceLog.OpenedUrls.Last());
        Assert.Equal(Util.GetVersionCode(), Game.GameInstance.LastRatedBuildVersion);
        Assert.False(RateUsDummyPopup.CheckPopupRequirements());
        // The closed popup's feedback toggles no longer listen to every toggle in the game.
        Assert.True(Engine.RunUntil(() => !PSScreenManager.IsScreenAlive(typeof(RateUsPopupV2)), 600));
        Assert.Equal(handlers, Handlers());
    }
}
