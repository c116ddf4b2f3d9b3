using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection(StartedGame.Name)]
public class AdsAndStoreTests
{
    // The first coin pack bought by its buy button in the store the footer's store button shows; returns the pack
    // and the coins before.
    static IAPPackage BuyCoinPack(bool approve, out int coinsBefore)
    {
        World.LeaveTutorial();
        PSScreenManager.ShowScreen<HomeScreenV2>();
        Engine.Run(30);
        Object.FindObjectOfType<BottomNavHud>(true).StoreButtonClicked();
        Engine.Run(30);
        var pack = IAPManager.CoinPackages.Values.First();
        coinsBefore = Economy.Instance.TotalCoins;
        if (approve)
            PurchasingTestHooks.ApproveNextPurchase(pack.productId);
        StoreScreenV2.instance.GetComponentsInChildren<IapPanel>(true).First().BuyButtonClicked();
        Engine.Run(10);
        return pack;
    }

    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);

    [Fact]
    public void PurchaseTheStoreRefusesLeavesCoinsUnchanged()
    {
        BuyCoinPack(false, out int before);
        Assert.Equal(before, Economy.Instance.TotalCoins);
    }

    [Fact]
    public void ApprovedPurchaseAddsThePacksCoins()
    {
        var pack = BuyCoinPack(true, out int before);
        Assert.Equal(before + pack.totalGrantValue, Economy.Instance.TotalCoins);
    }

    // A new player sees the leaderboard locked until enough games are played. Unlocked (the games won), the next game
    // ended enters the player in the week's leaderboard; home shows its intro (after the day's login reward, claimed),
    // which starts it. The booster on the player's own row of the leaderboard: with too few coins none is bought and
    // the store opens; with the coins it costs its price.
    [Fact]
    public void NewPlayersLeaderboardIsLockedAndItsBoosterCostsItsPrice()
    {
        World.LeaveTutorial();
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        Object.FindObjectOfType<BottomNavHud>(true).LeaderboardButtonClicked();
        Engine.Run(30);
        var locked = Assert.IsType<LeaderboardScreenV2>(FirstScene.Current).GetComponentInChildren<LeaderboardLockedAndFriendsSection>(false);
        int toPlay = RuntimeWrapper.LeaderboardUnlockGamesCount - Game.GameInstance.TotalGamesPlayed;
        Assert.Contains(toPlay.ToString(), Field<WELREREN.WELRERENText>(locked, "_titleText").text);

        var data = LeaderBoardDataManager.Instance;
        Game.GameInstance.TotalWins = RuntimeWrapper.LeaderboardUnlockGamesCount;
        var game = World.QuickGame();
        // A game lasts longer than the second its id carries.
        System.Threading.Thread.Sleep(1000);
        game.Resign();
        Assert.True(Engine.RunUntil(() => data.CurrentLeaderBoard?.LeaderBoardStatus == StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardFTUEState, 3000));
        for (int visit = 0; visit < 4 && !(PSScreenManager.GetTopMostBaseScreen() is LeaderBoardFTUEPopupV2); visit++)
        {
            (PSScreenManager.GetTopMostBaseScreen() as DailyLoginPopupV2)?.ClaimButtonClicked();
            Engine.Run(60);
            PSScreenManager.ShowScreen<SearchScreen>();
            UIController.instance.ShowHomeScreen();
            Engine.Run(60);
        }
        var ftue = Assert.IsType<LeaderBoardFTUEPopupV2>(PSScreenManager.GetTopMostBaseScreen());
        for (int page = 0; page < 3; page++)
        {
            ftue.NextButtonClicked();
            Engine.Run(30);
        }
        Assert.True(data.IsLeaderBoardActive());

        Object.FindObjectOfType<BottomNavHud>(true).LeaderboardButtonClicked();
        Engine.Run(30);
        var row = FirstScene.Current.GetComponentsInChildren<LeaderboardPanelV2>().First(p => Field<bool>(p, "_isSelfPanel"));
        int price = RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[0].price;
        Economy.Instance.SubtractCoins(Economy.Instance.TotalCoins - (price - 1), "test");
        row.BoosterButtonClicked();
        Engine.Run(5);
        Assert.False(data.IsBoosterActive());
        Assert.Equal(price - 1, Economy.Instance.TotalCoins);
        Assert.IsType<StoreScreenV2>(FirstScene.Current);

        Economy.Instance.AddCoins(1, "test");
        row.BoosterButtonClicked();
        Assert.Equal(0, Economy.Instance.TotalCoins);
        Assert.True(data.IsBoosterActive());
    }
}
