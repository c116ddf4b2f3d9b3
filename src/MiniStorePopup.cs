/*
 * A coin store popup. On show it picks which special offer to display, may reveal a watch-to-earn
 * video panel, fills the regular coin package panels and sends a view event. A tiered pack takes
 * precedence over the default starter pack. Special-pack purchases go through IAPManager: a click
 * clears packagePurchaseSuccessful, subscribes GrantCoinsAfterPurchase and starts the buy, and the
 * grant then plays a coin burst and closes the popup after popUpHideDuration. Regular packs are
 * bought by StoreIapPanel, which calls back through the static onIapPackagePurchased action so
 * this popup can play the burst. Static flags keep which offers and which video panel were shown,
 * and the tracking event reports them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaLor;
using PSCommon;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using WELREREN;
using TMPro;

public class MiniStorePopup : PopupScreen
{
    [SerializeField] private Transform contentParent;
    /// <summary>
    /// Filled by index in InitCoinPurchasePanels, one per coin package, so it needs at least as
    /// many entries as IAPManager.CoinPackages holds.
    /// </summary>
    [SerializeField] private StoreIapPanel[] packages;
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private GameObject specialIapPackage;
    [SerializeField] private Image specialIapPackageCoinStack;
    [SerializeField] private WELRERENText specialPackageCoinText;
    [SerializeField] private WELRERENText specialPackagePriceText;
    [SerializeField] private GameObject w2ePanel;
    [SerializeField] private Transform w2eCoinPos;
    [SerializeField] private CoinsCounter _coinsCounter;
    [SerializeField] private RectTransform specialIapPackageRT;

    private const string TAG = "StoreScreen";
    /// <summary>
    /// Delay in seconds before the popup closes after a coin burst. After a special-pack purchase,
    /// the special offers are also checked again after this delay.
    /// </summary>
    private float popUpHideDuration = 0.7f;
    /// <summary>
    /// Counts rewarded videos watched from this popup. Being static, it carries across openings.
    /// CheckAndShowW2EPanel stops showing the panel once it reaches canShowW2eButton.
    /// </summary>
    private static int w2eButtonInteractedCount = 0;
    /// <summary>
    /// Kept as 0 or 1 rather than a bool because FireMiniStoreTracking sends it as text.
    /// </summary>
    private static int isW2eButtonVisible = 0;
    /// <summary>
    /// The latest results of CheckAndShowSpecialIapPackage. Tracking reports them as 1 or 0.
    /// </summary>
    private static bool tieredMasterPackShown = false;
    private static bool starterPackShown = false;

    private SpecialIAPPackageTiers specialIapPackageTier;

    private SpecialTieredIAPCarouselPage _specialTieredIapCarouselPagePrefab;
    /// <summary>
    /// Loads the carousel page prefab on first use and caches its component. If the asset or
    /// component is missing, the cache stays null, so the load runs again on the next access.
    /// </summary>
    private SpecialTieredIAPCarouselPage SpecialTieredIapPackagePrefabGetter
    {
        get
        {
            if (_specialTieredIapCarouselPagePrefab == null)
            {
                GameObject prefab = WordOnAssetLoader.LoadAsset(_specialTieredIapCarouselPagePrefab, 
                PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "IapSpecialTieredPackage", 
                "common", false) as GameObject;
                _specialTieredIapCarouselPagePrefab = prefab != null ? prefab.GetComponent<SpecialTieredIAPCarouselPage>() : null;
            }
            return _specialTieredIapCarouselPagePrefab;
        }
    }

    private SpecialTieredIAPCarouselPage specialTieredIapPackage;
    
    private Sprite coinStack6Sprite;
    /// <summary>
    /// Loaded on first access and cached. The default special package uses it as its coin stack
    /// image.
    /// </summary>
    private Sprite CoinStack6Sprite
    {
        get
        {
            if (coinStack6Sprite == null)
            {
                coinStack6Sprite = WordOnAssetLoader.LoadAsset(coinStack6Sprite,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_6",
                    "common", true) as Sprite;
            }

            return coinStack6Sprite;
        }
    }

    /// <summary>
    /// StoreIapPanel raises this after a regular pack purchase when the store screen is not
    /// topmost. It passes the panel's coin image, so the burst starts from the tapped panel.
    /// </summary>
    public static Action<RectTransform, CoinsCounter> onIapPackagePurchased;

    public static void RaiseOnIapPackagePurchased(RectTransform coinImageRT, CoinsCounter _coinsCounter)
        => onIapPackagePurchased?.Invoke(coinImageRT, _coinsCounter);

    /// <summary>
    /// The mini store is offered instead of a coin video to players who have bought coins before.
    /// </summary>
    public static bool CanShowMiniStorePopup()
        => Game.GameInstance != null && Game.GameInstance.IsPayer && IAPManager.instance != null;

    #region Mono
    private void Awake()
    {
        // When IAP finishes initializing, the special offers and panels are rebuilt, so products
        // that arrive after PostShow still appear.
        GameEvents.onSuccessfullIapInitialized += ReInitCoinPanels;
        onIapPackagePurchased += PlayCoinBurstAnimation;
    }

    private void OnDisable()
    {
        GameEvents.onSuccessfullIapInitialized -= ReInitCoinPanels;
        onIapPackagePurchased -= PlayCoinBurstAnimation;

        // The tiered page's handlers are only detached when the page exists and is active.
        if (specialTieredIapPackage != null && specialTieredIapPackage.isActiveAndEnabled)
        {
            specialTieredIapPackage.OnSpecialIAPPackageExpired -= HideTieredSpecialIAPPackage;
            specialTieredIapPackage.OnSpecialIAPPackageClicked -= PurchaseIapSpecialPackage;
        }
    }

    /// <summary>
    /// Runs after the special-pack burst. It refreshes the offers and closes the popup, both after
    /// popUpHideDuration. DoBeforeHide cancels both if the popup hides first.
    /// </summary>
    private void DoAfterCoinBurstAnimationForIAPPackage()
    {
        Invoke(nameof(CheckAndShowSpecialIapPackage), popUpHideDuration);
        Invoke(nameof(HardwareBackButtonPressed), popUpHideDuration);
    }

    private void ReInitCoinPanels()
    {
        CheckAndShowSpecialIapPackage();
        InitCoinPurchasePanels();
    }
    #endregion //Mono

    #region Overrides
    public override void PostShow()
    {
        base.PostShow();

        // The special offers and the video panel are checked before FireMiniStoreTracking, because
        // they set the static flags that the event reports.
        CheckAndShowSpecialIapPackage();
        CheckAndShowW2EPanel();
        if (IAPManager.instance != null)
        {
            InitCoinPurchasePanels();
        }
        else
        {
            PSGameUtil.LoggerError(TAG, "PostShow", "IAP instance was not found");
        }

        FireMiniStoreTracking();

        _coinsCounter.Init(Economy.instance.TotalCoins, false);
    }

    private void FireMiniStoreTracking()
    {
        var w2e = isW2eButtonVisible.ToString();
        var sp = starterPackShown ? 1 : 0;
        var large = tieredMasterPackShown ? 1 : 0;
        Track.TrackCounter("dialog", "", w2e, "mini_store", 
            "view", sp.ToString(), large.ToString());
    }

    private void PlayCoinBurstAnimation(RectTransform coinImageRT, CoinsCounter _coinsCounter)
    {
           // The burst always uses 25 coins here. The special-pack burst in
           // GrantCoinsAfterPurchase uses the granted amount instead.
           CoinsCounter.RaiseCoinBurstAnimation(25, coinImageRT.transform.position, _coinsCounter, DoAfterCoinBurstAnimation, true, 1f, true, 150f);
    }

    private void DoAfterCoinBurstAnimation()
    {
        Invoke(nameof(HardwareBackButtonPressed), popUpHideDuration);
    }

    private void CheckAndShowSpecialIapPackage()
    {
        // The tiered pack is checked first because its result decides whether the default starter
        // pack is hidden.
        tieredMasterPackShown = CheckAndShowTieredSpecialIAPPackage();
        starterPackShown = CheckAndShowDefaultSpecialIAPPackage(tieredMasterPackShown);
    }

    /// <summary>
    /// Shows the starter pack only when no tiered pack is shown, both IAP objects exist and the
    /// sync check on the last purchase time passes. The window passed in is SECONDS_IN_DAY times
    /// SpecailIapCooldownInDays: a setting of 2 gives twice SECONDS_IN_DAY seconds. In every other
    /// case the panel is deactivated.
    /// </summary>
    private bool CheckAndShowDefaultSpecialIAPPackage(bool tieredPackShown)
    {
        bool isPackageShown = false;
        if (tieredPackShown)
        {
            isPackageShown = false;
        }
        else
        {
            if (IAPManager.SpecialIapPackage != null && IAPManager.instance != null)
            {
                if (PSUtil.PassesBasicSyncChecks(Game.GameInstance.LastIapPurchaseTs,
                        PSConstants.SECONDS_IN_DAY * RuntimeWrapper.SpecailIapCooldownInDays))
                {
                    isPackageShown = true;
                    IAPPackage package = IAPManager.instance.GetCoinPackageFromId(IAPManager.SpecialIapPackage.productId);
                    // For example, a totalGrantValue of 5000 shows as "5000 Coins".
                    specialPackageCoinText.text = package.totalGrantValue + " Coins";
                    specialPackagePriceText.text = package.price;
                    specialIapPackageCoinStack.sprite = CoinStack6Sprite;
                }
            }
        }
        specialIapPackage.SetActive(isPackageShown);
        return isPackageShown;
    }

    /// <summary>
    /// Asks IAPManager for a tier. The tier is shown only when both IAPOptimizationSpecialPackages
    /// and SpecialIAPPackageDetails have an entry for it.
    /// </summary>
    private bool CheckAndShowTieredSpecialIAPPackage()
    {
        bool isSpecialIAPPackage = false;
        if (IAPManager.instance == null)
            return false;

        SpecialIAPPackageTiers packageTier = IAPManager.instance.GetIAPOptimisationPackToShow();
        if (packageTier != SpecialIAPPackageTiers.None)
        {
            if (IAPManager.IAPOptimizationSpecialPackages.ContainsKey(packageTier) &&
                RuntimeWrapper.SpecialIAPPackageDetails.ContainsKey(packageTier))
            {
                IAPPackage package = IAPManager.IAPOptimizationSpecialPackages[packageTier];
                SpecialIAPPackageDetails details = RuntimeWrapper.SpecialIAPPackageDetails[packageTier];
                isSpecialIAPPackage = true;
                // The carousel page is created once under contentParent and reused on later
                // checks.
                if (specialTieredIapPackage == null)
                {
                    if (SpecialTieredIapPackagePrefabGetter != null)
                        specialTieredIapPackage = Instantiate(SpecialTieredIapPackagePrefabGetter, contentParent);
                }
                    
                // Moved to the first sibling so the page sits at the top of the list.
                specialTieredIapPackage.transform.SetAsFirstSibling();
                specialTieredIapPackage.Initialize(details, package);
                // When the page expires it hides itself. A click buys the tier that the page
                // reports.
                specialTieredIapPackage.OnSpecialIAPPackageExpired += HideTieredSpecialIAPPackage;
                specialTieredIapPackage.OnSpecialIAPPackageClicked += PurchaseIapSpecialPackage;
            }
        }
        // The page is hidden when no tier qualifies, such as when the tier is None or an entry is
        // missing.
        if (specialTieredIapPackage != null)
            specialTieredIapPackage.gameObject.SetActive(isSpecialIAPPackage);
        return isSpecialIAPPackage;
    }

    private void HideTieredSpecialIAPPackage()
    {
        specialTieredIapPackage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the watch-to-earn panel until the interaction count reaches the configured cap. Payers
    /// and non-payers each need their own flag set to 1 and a minimum number of days since install.
    /// With nonPayerCohort 3, a non-payer on day 2 does not see it.
    /// </summary>
    private void CheckAndShowW2EPanel()
    {
        if (w2eButtonInteractedCount >= RuntimeWrapper.MiniStoreScreenRuntime.canShowW2eButton)
        {
            isW2eButtonVisible = 0;
            return;
        }

        int daysCount = Game.GameInstance.CalculateDaysSinceInstall();
        if (Game.GameInstance.IsPayer)
        {
            if (RuntimeWrapper.MiniStoreScreenRuntime.canShowW2eToPayer == 1 &&
                daysCount >= RuntimeWrapper.MiniStoreScreenRuntime.payerCohort)
            {
                w2ePanel.gameObject.SetActive(true);
                isW2eButtonVisible = 1;
            }
        }
        else
        {
            if (RuntimeWrapper.MiniStoreScreenRuntime.canShowW2eToNonPayer == 1 &&
                daysCount >= RuntimeWrapper.MiniStoreScreenRuntime.nonPayerCohort)
            {
                w2ePanel.gameObject.SetActive(true);
                isW2eButtonVisible = 1;
            }
        }
    }
    #endregion //Overrides

    #region Button clicks
    public void IAPStarterPackClicked()
    {
        Track.TrackCounter("dialog", "", "", "mini_store", 
        "starter_pack");
        // The None tier makes PurchaseIapSpecialPackage buy the default special package.
        PurchaseIapSpecialPackage(SpecialIAPPackageTiers.None);
    }

    private void PurchaseIapSpecialPackage(SpecialIAPPackageTiers tier)
    {
        SoundController.instance.PlayTapSound();

        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                "You are offline. Please check your internet.", null);
            return;
        }
        string productId = "";
        if (tier != SpecialIAPPackageTiers.None)
        {
            productId = IAPManager.IAPOptimizationSpecialPackages[tier].productId;
        }
        else
        {
            productId = IAPManager.SpecialIapPackage.productId;
        }

        IAPPackage package = IAPManager.instance.GetCoinPackageFromId(productId);

        // Rejects purchases that would pass the coin cap. With 9000 coins, a 2000 pack and a cap
        // of 10000, the sum of 11000 shows the limit toaster.
        if (Economy.Instance.TotalCoins + package.totalGrantValue > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING,
                2f);
            return;
        }

        // Clearing the action first leaves only this popup's handler subscribed. It drops, for
        // example, a panel handler left from an earlier click.
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;
        bool result = IAPManager.instance.BuyProductID(productId);
    }

    /// <summary>
    /// Runs when IAPManager reports a successful purchase. It records the special-pack purchase,
    /// adds the coins with the first character of each price removed ("$4.99" becomes "4.99"),
    /// plays the burst from the special package and shows a toaster.
    /// </summary>
    private void GrantCoinsAfterPurchase(string productId)
    {
        IAPPackage package = IAPManager.instance.GetCoinPackageFromId(productId);
        IAPManager.instance.CheckAndProcessSpecialIAPPackPurchase(productId);
        Game.GameInstance.UpdateIapGameDataParams();
        Economy.Instance.AddCoins(package.totalGrantValue, "purchase", package.price.Substring(1).Trim(), package.dollarPrice.Substring(1).Trim());
        
        CoinsCounter.RaiseCoinBurstAnimation(package.totalGrantValue, specialIapPackageRT.transform.position, _coinsCounter,
        DoAfterCoinBurstAnimationForIAPPackage, true, 1f, true, 150f);

        UIController.instance.ShowToaster(
            "Congrats! You have bought {} coins.".Replace("{}",
                package.totalGrantValue.ToString()), Toaster.Type.SUCCESS, 2f);
    }

    /// <summary>
    /// Each package is given its list index, which also picks its coin stack sprite, and a null
    /// store screen. With no packages it returns early and leaves the panels as they were.
    /// </summary>
    public void InitCoinPurchasePanels()
    {
        List <IAPPackage> packs = IAPManager.CoinPackages.Values.ToList();

        if (packs == null || packs.Count == 0)
        {
             return;
        }

        int count = 0;
        foreach (IAPPackage cp in packs)
        {
            packages[count].Init(cp, _coinsCounter, coinPrefab, null, count);
            packages[count].gameObject.SetActive(true);
            count++;
        }
    }

    /// <summary>
    /// Removes the video handler and cancels pending delayed calls, so they do not run after the
    /// popup hides.
    /// </summary>
    public override void DoBeforeHide()
    {
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        if (IsInvoking(nameof(HardwareBackButtonPressed)))
            CancelInvoke(nameof(HardwareBackButtonPressed));
        if (IsInvoking(nameof(CheckAndShowSpecialIapPackage)))
            CancelInvoke(nameof(CheckAndShowSpecialIapPackage));
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", 
            "mini_store", "close");
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// Grants the watch-to-earn reward. The base amount is chosen by payer status, then passed
    /// through GetValueForNewEconomy, then bursts from w2eCoinPos before the delayed close.
    /// </summary>
    private void RewardedVideoWatched()
    {
        w2eButtonInteractedCount++;
        int reward = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        reward = Economy.Instance.GetValueForNewEconomy(reward);
        Economy.instance.AddCoins(reward, "earn", "w2e", "store");
        Track.TrackCounter("dialog", "", "", "w2e", 
            "grant", "mini_store");
        CoinsCounter.RaiseCoinBurstAnimation(reward, w2eCoinPos.position, _coinsCounter, DoAfterCoinBurstAnimation,
            true, 1f, true, 150f);
    }

    public void W2EButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                "You are offline. Please check your internet.", null);
            return;
        }
        
        Track.TrackCounter("dialog", "", "", "w2e", "click", "mini_store");  
        Track.TrackCounter("dialog", "", "", "mini_store", "w2e");
        // When no video is available, only the failure is tracked and a toaster shown; no handler
        // is subscribed.
        if(GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            // Subscribed per click, after removing any earlier subscription; removed in DoBeforeHide.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.instance.ShowRewardedVideoAd();
            Track.TrackCounter("dialog", "", "", "w2e", "success", "mini_store");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "mini_store");
            UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO, 2f);
        }
    }
    #endregion //Button clicks
}
