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
}
