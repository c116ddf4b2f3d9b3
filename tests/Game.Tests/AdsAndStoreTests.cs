using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection(StartedGame.Name)]
public class AdsAndStoreTests
{
    // A coin pack bought as StoreIapPanel.BuyCoinsClicked buys it; returns the pack and the coins before.
    static IAPPackage BuyCoinPack(bool approve, out int coinsBefore)
    {
        var pack = IAPManager.CoinPackages.Values.First();
        coinsBefore = Economy.Instance.TotalCoins;
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += id =>
        {
            Game.GameInstance.UpdateIapGameDataParams();
            Economy.Instance.AddCoins(IAPManager.instance.GetCoinPackageFromId(id).totalGrantValue, "purchase");
        };
        if (approve)
            PurchasingTestHooks.ApproveNextPurchase(pack.productId);
        Assert.True(IAPManager.instance.BuyProductID(pack.productId));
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
