using System.Linq;
using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class DailyLoginTests
{
    static bool s_signedIn;

    // Signed in as the Player's new player (see SocialAndRewardsTests), home shown; the server stand-in's experiments
    // run the daily bonus with its V2 popup, and the events start as they do after a turn.
    static void SignedInWithDailyBonus()
    {
        if (!s_signedIn)
            Engine.RunUntil(() => { NewPlayer.Act(); return FirstScene.Current is HomeScreenV2 || !string.IsNullOrEmpty(Game.GameInstance.RefId); }, 3000);
        s_signedIn = true;
        if (!(FirstScene.Current is HomeScreenV2))
            UIController.instance.ShowHomeScreen();
        Engine.Run(5);
        Assert.True(Engine.RunUntil(() => Experiments.DailyBonus == 1 && Experiments.DlrOpts == 1, 300));
        EventsManager.Instance.CheckEventRequirements();
        // Home again (back from another screen): past the first view of the install day, the daily login counts.
        PSScreenManager.ShowScreen<SearchScreen>();
        UIController.instance.ShowHomeScreen();
        Engine.Run(5);
    }

    // The month's card points to the milestone it counts to.
    static bool MonthCardShows(DailyLoginPopupV2 popup, string days) =>
        popup.GetComponentInChildren<DLRSoftStreakLevelIndicatorProgressBar>(true).GetComponentsInChildren<WELREREN.WELRERENText>(true).Any(t => t.text == days);

    static DailyBonusEvent Daily => (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

    // The day's login: home shows the popup from its list; the popup's claim grants day 1's coins (the first daily bonus value), and the popup closes
    // after its animation; home again the same day shows it no more, and nothing more is granted.
    [Fact]
    public void ClaimGrantsTheDaysCoinsOncePerDay()
    {
        SignedInWithDailyBonus();
        // Home's daily bonus card opens the week's popup, today's reward waiting for its claim.
        FirstScene.Current.GetComponentInChildren<PromoCardRightDLR>(false).CardClicked();
        Engine.Run(5);
        var week = Assert.IsType<DailyLoginPopup>(PSScreenManager.GetTopMostBaseScreen());
        Assert.Equal("Claim", week.GetComponentsInChildren<WELREREN.WELRERENText>(true).Single(t => t.name == "claimButtonText").text);
        week.CheckHide();
        Engine.Run(30);
        Assert.True(DailyLoginDummyPopup.CheckPopupRequirements());
        Engine.Run(5);
        var popup = Assert.IsType<DailyLoginPopupV2>(PSScreenManager.GetTopMostBaseScreen());
        int before = Economy.Instance.TotalCoins, claimed = before + RuntimeWrapper.DailyBonusRuntimeValues[1].dailyBonusRewards[0];
        var inventory = InventoryManager.Instance.InventoryItemsList;
        int listed = inventory.TryGetValue("Coins", out int n) ? n : before;

        popup.ClaimButtonClicked();
        Assert.Equal(claimed, Economy.Instance.TotalCoins);
        // The inventory's coins grow by the day's coins once, as the wallet does.
        Assert.Equal(listed + claimed - before, inventory["Coins"]);
        Assert.Equal(1, Daily.GetCurrentProgress());
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is HomeScreenV2, 600));
        Assert.False(DailyBonusEvent.CanClaimDailyLoginReward());

        SignedInWithDailyBonus();
        Assert.False(PSScreenManager.GetTopMostBaseScreen() is DailyLoginPopupV2);
        Assert.Equal(claimed, Economy.Instance.TotalCoins);
        Assert.Equal(1, Daily.GetCurrentProgress());

        // The next two days' logins, each claimed, reach the month's first milestone (its day 3): the claim's animation
        // opens the gift box, whose clip's events bring the milestone's coins to the popup's counter and close the box, and
        // the popup after it; the month's card moves on to the next milestone, day 8, and the popup the next day's home opens shows it.
        var today = PSUtil.TimeOffSet;
        try
        {
            for (int day = 2; day <= 3; day++)
            {
                Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is HomeScreenV2, 600));
                Engine.SendApplicationPause(true);
                PSUtil.TimeOffSet += PSConstants.SECONDS_IN_DAY;
                Engine.SendApplicationPause(false);
                SignedInWithDailyBonus();
                Assert.True(DailyLoginDummyPopup.CheckPopupRequirements());
                Engine.Run(5);
                popup = Assert.IsType<DailyLoginPopupV2>(PSScreenManager.GetTopMostBaseScreen());
                popup.ClaimButtonClicked();
                Assert.Equal(day, Daily.GetCurrentProgress());
            }
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is DLRGiftBoxAnimPopup, 600));
            var counter = popup.GetComponentInChildren<CoinsCounter>(true).GetComponentInChildren<WELREREN.WELRERENText>(true);
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is HomeScreenV2, 600));
            Assert.Equal(Economy.Instance.TotalCoins.ToString(), counter.text);
            Assert.True(MonthCardShows(popup, "8"));
            Engine.SendApplicationPause(true);
            PSUtil.TimeOffSet += PSConstants.SECONDS_IN_DAY;
            Engine.SendApplicationPause(false);
            SignedInWithDailyBonus();
            Engine.Run(5);
            Assert.True(MonthCardShows(Assert.IsType<DailyLoginPopupV2>(PSScreenManager.GetTopMostBaseScreen()), "8"));
        }
        finally
        {
            PSUtil.TimeOffSet = today;
        }
    }

    // The streak: the next day reopens the claim and keeps the streak; a missed day restarts it from day 1.
    [Fact]
    public void NextDayKeepsTheStreakAndAMissedDayRestartsIt()
    {
        const long day = PSConstants.SECONDS_IN_DAY;
        var bonus = new DailyBonusEvent { EventContextData = EventsManager.Instance.GetEventContext("DailyBonusEvent") };
        bonus.EventServerData = new ClassicEventServerData { status = EventStatus.STARTED, ActiveStreakDay = 1, ClaimedRewardForTheDay = true,
            EventStartedDateTimeStamp = PSUtil.GetCurrentTimestamp() - day - 60 };
        Assert.False(bonus.OnDayChanged(1));
        Assert.Equal(1, bonus.GetCurrentProgress());
        Assert.True(bonus.CanGrantRewardForToday());

        bonus.EventServerData = new ClassicEventServerData { status = EventStatus.STARTED, ActiveStreakDay = 1, ClaimedRewardForTheDay = true,
            EventStartedDateTimeStamp = PSUtil.GetCurrentTimestamp() - 3 * day - 60 };
        Assert.True(bonus.OnDayChanged(1));
        Assert.Equal(0, bonus.GetCurrentProgress());
        Assert.True(bonus.CanGrantRewardForToday());
    }
}
