/*
 * Runs the coin store screen: on show it fills the coin pack panels from the IAP manager, decides
 * which special offer to display, and sets up the watch-to-earn panel for rewarded ads. Initialize
 * must run before PostShow, because it stores the auto-purchase flag, tier, tracking source and
 * coin counter that PostShow and the panels use. A tiered special pack takes priority over the
 * default special pack. The starter button and the tiered page both go through one purchase path
 * that grants coins when the IAP manager reports success. Purchases and ad rewards set a flag that
 * DoBeforeHide reads when the screen closes.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreen : TweenedScreen
{
	[SerializeField] private Transform contentParent;
	[SerializeField] private StoreIapPanel[] packages;
	[SerializeField] private GameObject coinPrefab;

    [SerializeField] private GameObject specialIapPackage;
    [SerializeField] private Image specialIapPackageCoinStack;
    [SerializeField] private WELRERENText specialPackageCoinText;
    [SerializeField] private WELRERENText specialPackagePriceText;

    [SerializeField] private Button w2ePanel;
    [SerializeField] private Button w2eButton;
    [SerializeField] private TMPro.TMP_Text w2eButtonText;
    [SerializeField] private TMPro.TMP_Text w2eTimerText;
    [SerializeField] private Image w2ePanelCoinStackImage;
    [SerializeField] private Transform w2eCoinPos;

    /// <summary>
    /// Tier passed in through Initialize; PostShow buys it at once when the auto-purchase flag is
    /// set, and None there selects the default special package.
    /// </summary>
    private SpecialIAPPackageTiers specialIapPackageTier;

    private CoinsCounter _coinsCounter;

	private Tween w2ePulseTween;

    /// <summary>
    /// Cached prefab loaded on first use; specialTieredIapPackage is the single page instance made
    /// from it under contentParent.
    /// </summary>
    private SpecialTieredIAPCarouselPage _specialTieredIapCarouselPagePrefab;
    private SpecialTieredIAPCarouselPage specialTieredIapPackage;

    /// <summary>
    /// Lazily loaded, cached sprites: the six-stack goes on the default special pack and the
    /// two-stack on the watch-to-earn panel.
    /// </summary>
    private Sprite coinStack2Sprite;
    private Sprite coinStack6Sprite;

    #region GETTERS

    /// <summary>
    /// Loads the prefab once from the common asset group and caches its page component; if the load
    /// or the component lookup yields null, the cache stays null and the next access tries again.
    /// </summary>
    private SpecialTieredIAPCarouselPage SpecialTieredIapPackagePrefabGetter
    {
        get
        {
            if (_specialTieredIapCarouselPagePrefab == null)
            {
                var pageObject = (GameObject)WordOnAssetLoader.LoadAsset(_specialTieredIapCarouselPagePrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "IapSpecialTieredPackage", "common");
                _specialTieredIapCarouselPagePrefab = pageObject != null ? pageObject.GetComponent<SpecialTieredIAPCarouselPage>() : null;
            }
            
            return _specialTieredIapCarouselPagePrefab;
        }
    }

    private Sprite CoinStack2Sprite
    {
        get
        {
            if (coinStack2Sprite == null)
            {
                coinStack2Sprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStack2Sprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_2", "common", true);                
            }
            return coinStack2Sprite;
        }
    }
    
    private Sprite CoinStack6Sprite
    {
        get
        {
            if (coinStack6Sprite == null)
            {
                coinStack6Sprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStack6Sprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_6", "common", true);                
            }
            return coinStack6Sprite;
        }
    }

	#endregion

	/// <summary>
	/// Static so any code can announce a completed coin pack purchase through
	/// RaiseOnCoinPackPurchased; every StoreScreen subscribed in Awake reacts to it.
	/// </summary>
	public static Action onCoinPackPurchased;
	public static void RaiseOnCoinPackPurchased()
	{
		onCoinPackPurchased?.Invoke();
	}

	/// <summary>
	/// Reads parameters by position: index 0 is a bool that requests an automatic special purchase
	/// in PostShow, index 1 a string kept as the tracking source, and index 2 a tier, read only
	/// when index 0 is a bool. Entries of the wrong type are ignored, so (true, "home") sets the
	/// flag and source and leaves the tier at its last value.
	/// </summary>
	public override BaseScreen Initialize(params object[] parameters)
	{
		if (parameters.Length > 0 && parameters[0] is bool)
		{
			isIapSpecialPackage = (bool)parameters[0];
            if(parameters.Length > 2 && parameters[2] is SpecialIAPPackageTiers) { specialIapPackageTier = (SpecialIAPPackageTiers)parameters[2]; }
		}

		if (TopProfileHeader.instance != null)
		{
			_coinsCounter = TopProfileHeader.instance.CoinsCounter;			
		}

		if (parameters.Length > 1 && parameters[1] is string) { track_f = (string)parameters[1]; }

		IAPManager.CheckAndShowStoreScreenJewelNotif(false, JewelNotifType.Dot, BottomPanelJewelNotifTag.DOT);

		return base.Initialize(parameters);
	}

	/// <summary>
	/// Subscriptions made here are removed in OnDisable.
	/// </summary>
	void Awake()
	{
		GameEvents.onSuccessfullIapInitialized += ReInitCoinPanels;
		onCoinPackPurchased += DoOnCoinPackPurchased;

		w2ePulseTween = null;
	}

	private void OnDisable()
	{
		GameEvents.onSuccessfullIapInitialized -= ReInitCoinPanels;
		onCoinPackPurchased -= DoOnCoinPackPurchased;

        // The page handlers attached in CheckAndShowTieredSpecialIAPPackage are detached here only
        // while the page is active and enabled.
        if (specialTieredIapPackage != null && specialTieredIapPackage.isActiveAndEnabled)
        {
            specialTieredIapPackage.OnSpecialIAPPackageExpired -= HideTieredSpecialIAPPackage;
            specialTieredIapPackage.OnSpecialIAPPackageClicked -= PurchaseIapSpecialPackage;
        }

		// Drops the cooldown countdown and completion callback registered by
		// CheckAndShowW2EButton, so the time manager stops updating this screen's text.
		if(TimeManager.Instance != null)
		{
            TimeManager.Instance.UnregisterForTimeComplete(w2eCooldownResetTime, W2EButtonTimerCompleted);
            TimeManager.Instance.UnregisterUpdatedTextComponent(w2eTimerText);
        }
    }

	/// <summary>
	/// Marks the visit as successful for DoBeforeHide and re-runs the special offer check, so an
	/// offer that no longer qualifies after the purchase is hidden.
	/// </summary>
	private void DoOnCoinPackPurchased()
	{
        wasAnyInteractionSuccessful = true;
		CheckAndShowSpecialIapPackage(); // Hide if visible
	}

	/// <summary>
	/// Runs when IAP initialization succeeds, so panels and offers shown before products were ready
	/// get refreshed.
	/// </summary>
	private void ReInitCoinPanels()
	{
		InitCoinPurchasePanels();
		CheckAndShowSpecialIapPackage();
	}

	public override void PostShow()
	{
		base.PostShow();

		// Check if this is first time visit (based on LastScreenShownTimes statics)
		DateTime todayDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;
		DateTime lastVisitDate = PSUtil.ConvertTimestampToDateTime(LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<StoreScreen>());
		// todayDate is the start of today while lastVisitDate keeps its time of day. A last visit
		// yesterday at 23:00 therefore gives true, and one today at 08:00 gives false. The new
		// timestamp is stored only at the end of PostShow, so this compare still sees the previous
		// visit.
		isFirstStoreScreenVisitToday = todayDate > lastVisitDate;

		if (IAPManager.instance != null)
		{
			InitCoinPurchasePanels();
		}
		else
		{
			PSGameUtil.LoggerError("StoreScreen", "PostShow", "IAP instance was not found");
		}      

		CheckAndShowSpecialIapPackage();

		// The requested auto-purchase runs once; clearing the flag stops a later show from buying
		// again unless Initialize sets it anew.
		if(isIapSpecialPackage)
		{
			PurchaseIapSpecialPackage(specialIapPackageTier);
			isIapSpecialPackage = false;
		}

		CheckAndShowW2EPanel();

        SendDialogAndViewTracking();

		LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<StoreScreen>(PSUtil.GetCurrentTimestamp());
	}

	#region SPECIAL IAP PACKAGE

	/// <summary>
	/// The tiered check runs first because its result decides whether the default special pack may
	/// appear, so at most one of the two is visible.
	/// </summary>
	private void CheckAndShowSpecialIapPackage()
	{
        bool tieredSpecialPackShown = CheckAndShowTieredSpecialIAPPackage();

        CheckAndShowDefaultSpecialIAPPackage(tieredSpecialPackShown);
	}

    /// <summary>
    /// Shows the default pack only when no tiered pack is shown, a default special package exists,
    /// and the last purchase timestamp passes the sync check. That check uses a window of 86400
    /// seconds per cooldown day, so 3 days gives 259200. The text comes from the coin package
    /// looked up by the special package's product id. The result is both applied to the panel and
    /// returned.
    /// </summary>
    private bool CheckAndShowDefaultSpecialIAPPackage(bool tieredPackShown)
    {
        bool show = false;

        if (tieredPackShown || IAPManager.SpecialIapPackage == null)
        {
            show = false;
        }
        else
        {
            if (PSUtil.PassesBasicSyncChecks(Game.GameInstance.LastIapPurchaseTs, 86400 * RuntimeWrapper.SpecailIapCooldownInDays))
            {
                show = true;

                IAPPackage package = IAPManager.instance.GetCoinPackageFromId(IAPManager.SpecialIapPackage.productId);
                specialPackageCoinText.text = package.totalGrantValue.ToString() + " Coins";
                specialPackagePriceText.text = package.price;

                specialIapPackageCoinStack.sprite = CoinStack6Sprite;
            }
        }

        specialIapPackage.SetActive(show);

        return show;
    }

    /// <summary>
    /// Asks the IAP manager which tier to show. The page appears only when that tier is not None
    /// and has both a package and display details. The page is created once, moved to the top of
    /// the content list and re-initialized on each successful call. When the check fails, an
    /// existing page is deactivated, not destroyed.
    /// </summary>
    private bool CheckAndShowTieredSpecialIAPPackage()
    {
        bool show = false;

        SpecialIAPPackageTiers currentPackTierOptimisationToShow = IAPManager.instance.GetIAPOptimisationPackToShow();
        if (currentPackTierOptimisationToShow != SpecialIAPPackageTiers.None)
        {
            if (IAPManager.IAPOptimizationSpecialPackages.ContainsKey(currentPackTierOptimisationToShow) &&
                RuntimeWrapper.SpecialIAPPackageDetails.ContainsKey(currentPackTierOptimisationToShow))
            {
                IAPPackage package = IAPManager.IAPOptimizationSpecialPackages[currentPackTierOptimisationToShow];
                SpecialIAPPackageDetails details = RuntimeWrapper.SpecialIAPPackageDetails[currentPackTierOptimisationToShow];

                show = true;

                if (specialTieredIapPackage == null && SpecialTieredIapPackagePrefabGetter != null)
                {
                    specialTieredIapPackage = Instantiate(SpecialTieredIapPackagePrefabGetter, contentParent);
                }

                specialTieredIapPackage.transform.SetAsFirstSibling();
                specialTieredIapPackage.Initialize(details, package);
                // Expiry hides the page, and a click buys this page's tier through
                // PurchaseIapSpecialPackage; OnDisable removes these subscriptions.
                specialTieredIapPackage.OnSpecialIAPPackageExpired += HideTieredSpecialIAPPackage;
                specialTieredIapPackage.OnSpecialIAPPackageClicked += PurchaseIapSpecialPackage;
            }
        }

        if (specialTieredIapPackage != null) { specialTieredIapPackage.gameObject.SetActive(show); }

        return show;
    }

    /// <summary>
    /// Called by the page's expiry event; the default special pack is not affected.
    /// </summary>
    private void HideTieredSpecialIAPPackage()
    {
        specialTieredIapPackage.gameObject.SetActive(false);
    }

	#endregion
	#region W2E PANEL

	/// <summary>
	/// The reward amount is picked by payer status and then converted by the economy. The panel is
	/// hidden when the W2EAds experiment value is 0 or the converted reward is zero or less.
	/// Otherwise it is shown and its button state refreshed.
	/// </summary>
	private void CheckAndShowW2EPanel()
	{
		int rewardCount = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        rewardCount = Economy.Instance.GetValueForNewEconomy(rewardCount);
        if (Experiments.W2EAds == 0 || rewardCount <= 0)
		{
			if (w2ePanel != null) { w2ePanel.gameObject.SetActive(false); }
		}
		else
        {
			if(w2ePanel != null)
			{
				w2ePanelCoinStackImage.sprite = CoinStack2Sprite;
				w2ePanel.gameObject.SetActive(true);
				CheckAndShowW2EButton();
			}            
        }
	}

	/// <summary>
	/// The button shows only when a rewarded ad can be shown and CanWatchLimitedRewardedAd returns
	/// true; otherwise the timer text takes its place. rewardVideoCounterAvailable is true when
	/// that limited-ad check returns false, which is the cooldown case.
	/// </summary>
	private void CheckAndShowW2EButton()
	{
		bool rewardVideoAvailable = GamesAdsManager.instance.CanShowRewardedVideoAd();
		bool rewardVideoCounterAvailable = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();
		bool showW2eButton = rewardVideoAvailable && !rewardVideoCounterAvailable;

		w2eButton.gameObject.SetActive(showW2eButton);
		w2eTimerText.gameObject.SetActive(!showW2eButton);

		// The pulse starts only on the first store visit of the day and loops until DoBeforeHide
		// kills it; it scales the panel up by 3 percent over 0.5 seconds and back.
		if(showW2eButton && isFirstStoreScreenVisitToday)
		{
			w2ePulseTween = w2ePanel.transform.DOScale(new Vector3(1.03f, 1.03f, 1f), 0.5f).SetLoops(-1, LoopType.Yoyo);
		}

        // Update reward text
        int rewardCount = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        rewardCount = Economy.Instance.GetValueForNewEconomy(rewardCount);
		w2eButtonText.text = rewardCount.ToString();

        // Show timer text OR "available soon" one of the cases
		if (rewardVideoCounterAvailable)
		{
            // During a cooldown, the timer text counts down to the reset time with an "in "
            // prefix, and W2EButtonTimerCompleted runs when the countdown ends. When no ad is
            // loaded and no cooldown runs, the text reads available soon instead.
            w2eCooldownResetTime = GamesAdsManager.instance.GetRewardedVideoCooldownResetTime();
            TimeManager.Instance.RegisterTextComponentToBeUpdated(w2eTimerText, w2eCooldownResetTime, TimeManager.TimerFormat.HMS, prefix: "in ");
            TimeManager.Instance.RegisterForTimeComplete(w2eCooldownResetTime, W2EButtonTimerCompleted);
        }
		else if (!rewardVideoAvailable)
		{
            w2eTimerText.text = "available soon";
		}        
	}

	/// <summary>
	/// Unregisters both time manager hooks before re-checking, so the re-check can register a fresh
	/// countdown if another cooldown has started.
	/// </summary>
	private void W2EButtonTimerCompleted()
	{
        TimeManager.Instance.UnregisterForTimeComplete(w2eCooldownResetTime, W2EButtonTimerCompleted);
        TimeManager.Instance.UnregisterUpdatedTextComponent(w2eTimerText);

        CheckAndShowW2EButton();
	}

    #endregion

    /// <summary>
    /// Button entry for the default special package; None makes the purchase path use that package.
    /// </summary>
    public void IAPStarterPackClicked()
	{
		PurchaseIapSpecialPackage(SpecialIAPPackageTiers.None);
	}
	
	/// <summary>
	/// Shared purchase path for the starter button and the tiered page. None selects the default
	/// special package, and any other tier reads its product from IAPOptimizationSpecialPackages.
	/// Offline players get a notification and nothing is bought.
	/// </summary>
	private void PurchaseIapSpecialPackage(SpecialIAPPackageTiers tier)
	{
		SoundController.instance.PlayTapSound();
		if (!UIController.instance.CheckForInternet())
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
			return;
		}
		
		var productId = "";
		if(tier != SpecialIAPPackageTiers.None)
		{
			productId = IAPManager.IAPOptimizationSpecialPackages[tier].productId;
		}
		else
		{
			productId = IAPManager.SpecialIapPackage.productId;
		}      

		IAPPackage package = IAPManager.instance.GetCoinPackageFromId(productId);
		// Refuses a pack that would push the balance past the coin cap. With a cap of 10000,
		// holding 9000 and buying 2000 gives 11000, which is rejected with a warning toaster.
		if ((Economy.Instance.TotalCoins) + package.totalGrantValue > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
		{
			UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING, 2f);
			return;
		}

		// Setting the callback to null first drops every earlier handler, so only this screen's
		// GrantCoinsAfterPurchase runs on success.
		IAPManager.packagePurchaseSuccessful = null;
		IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;

		bool isPackageFound = IAPManager.instance.BuyProductID(productId);
	}
	
	/// <summary>
	/// Runs on the IAP manager's success callback with the bought product id. It lets the manager
	/// process special pack state, updates game IAP data and adds the coins. It then refreshes the
	/// coin counter and raises onCoinPackPurchased, which re-checks the special offers here.
	/// </summary>
	private void GrantCoinsAfterPurchase(string productId)
	{
		IAPPackage package = IAPManager.instance.GetCoinPackageFromId(productId);

		IAPManager.instance.CheckAndProcessSpecialIAPPackPurchase(productId);

		Game.GameInstance.UpdateIapGameDataParams();
		
		// Substring(1) drops the first character of each price string, so "$4.99" becomes "4.99";
		// both strings need at least one character for Substring(1) to succeed.
		Economy.Instance.AddCoins(package.totalGrantValue, "purchase", package.price.Substring(1).Trim(), package.dollarPrice.Substring(1).Trim());

		CoinsCounter.RaiseOnRefreshEconomy(true);
		RaiseOnCoinPackPurchased();

		UIController.instance.ShowToaster("Congrats! You have bought {} coins.".Replace("{}", package.totalGrantValue.ToString()), Toaster.Type.SUCCESS, 2f);
	}
	
	/// <summary>
	/// Fills the panels in packages in the enumeration order of CoinPackages, passing each its
	/// index; packages needs an entry for every coin package.
	/// </summary>
	public void InitCoinPurchasePanels()
	{
		var packs = IAPManager.CoinPackages;
		int i = 0;

		foreach (var pack in packs)
		{
			var package = pack.Value;
			packages[i].Init(package, _coinsCounter, coinPrefab, this, i);
			i++;
		}
	}

	/// <summary>
	/// Kills the pulse tween. When no purchase or ad reward happened during this visit, it
	/// registers an empty action with the screen manager to run after this screen. Ad handlers
	/// added in W2EButtonClicked are removed here.
	/// </summary>
	public override void DoBeforeHide()
	{
		// Close Tracking
		Track.TrackCounter("main", "footer", "store", "back");

		if (w2ePulseTween != null)
		{
			w2ePulseTween.Kill();
			w2ePulseTween = null;
		}

		if (!wasAnyInteractionSuccessful)
		{
			if (ScreenManager.Instance != null)
			{
				ScreenManager.Instance.RegisterActionToBePerformedAfterCurrentScreen(delegate { });
			}
		}

		GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
		GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;

		UIController.instance.HideToasterImmediate();
	}

	/// <summary>
	/// When the store was opened from the gameboard, back re-raises the current game's click event
	/// instead of the default behavior; if no game is being played, nothing happens.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
		if (ScreenManager.PreviousScreenType == typeof(GameboardScreen))
		{
			if (StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
			{
				GameEvents.RaiseOnMultiplayerGameClicked(StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame);
			}
		}
		else
		{
			base.HardwareBackButtonPressed();
		}
	}

	/// <summary>
	/// Logs the starter pack click together with the default special package's coin amount behind a
	/// "b_" prefix.
	/// </summary>
	public void SendStartPackClickTracking()
	{
		IAPPackage package = IAPManager.instance.GetCoinPackageFromId(IAPManager.SpecialIapPackage.productId);
        Track.TrackCounter("dialog", "", "", "store", "b_" + package.totalGrantValue.ToString());
        Track.TrackCounter("main", "footer", "store", "starter_pack");
    }

    /// <summary>
    /// Tracks the view with the raw source, then a dialog view where the source "game" is reported
    /// as "home"; track_f stays an empty string when Initialize got no source.
    /// </summary>
    private void SendDialogAndViewTracking()
    {
        Track.TrackCounter("main", "footer", "store", "view", track_f);

        string fromScreenValue = "";

        if (track_f.Equals("game")) { fromScreenValue = "home"; }
        else { fromScreenValue = track_f; }

        Track.TrackCounter("dialog", "", "", "store", "view", fromScreenValue);
    }

	public void W2EButtonClicked()
	{
		SoundController.instance.PlayTapSound();
		if (!UIController.instance.CheckForInternet())
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
			return;
		}

        Track.TrackCounter("dialog", "", "", "w2e", "click", "store");
        Track.TrackCounter("dialog", "", "", "store", "w2e");

        // Re-checks ad availability at click time rather than relying on the button's last state.
        bool rewardVideoAvailable = GamesAdsManager.instance.CanShowRewardedVideoAd();
        bool rewardVideoCounterAvailable = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();
        bool showW2eButton = rewardVideoAvailable && !rewardVideoCounterAvailable;

        if (showW2eButton)
        {
            // Removing before adding keeps each handler attached once, even after repeated clicks.
            // Both buttons stay disabled until RewardedVideoClosed re-enables them. The success
            // counter is logged when the ad is shown, before any reward.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;
            GamesAdsManager.instance.ShowRewardedVideoAd();
            w2eButton.interactable = false;
            w2ePanel.interactable = false;
            Track.TrackCounter("dialog", "", "", "w2e", "success", "store");
        }
        else
        {
            string failureMessage = "Video not available. Try again later.";
            string viewTrackingAction = "w2e_vna";

            // During a cooldown, the message shows the remaining time in hours, minutes and
            // seconds in place of the time token; otherwise the generic unavailable message stays.
            if (rewardVideoCounterAvailable)
            {
                long secondsLeft = GamesAdsManager.instance.GetTimeLeftInRewardedVideoCooldown();
                string time = TimeManager.GetTimeFormatted(secondsLeft, TimeManager.TimerFormat.HMS, false);
                failureMessage = Constants.MORE_VIDEOS_IN_TIME_MSG.Replace(Constants.TIME_TOKEN, time);
                viewTrackingAction = "w2e_cooldown";
            }

            Track.TrackCounter("dialog", "", "", viewTrackingAction, "view", "store");
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "store");
            UIController.instance.ShowToaster(failureMessage, Toaster.Type.INFO, 2f);
        }
	}

	/// <summary>
	/// Grants the same payer-based, economy-converted amount the panel displays, plays a coin burst
	/// from w2eCoinPos and marks the visit successful for DoBeforeHide.
	/// </summary>
	private void RewardedVideoWatched()
	{
		int coins = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        coins = Economy.Instance.GetValueForNewEconomy(coins);
        Economy.instance.AddCoins(coins, "earn", "w2e", "store");
		CoinsCounter.RaiseCoinBurstAnimation(coins, w2eCoinPos.position, null, null, true, 1f, true, 150f);
		wasAnyInteractionSuccessful = true;
        
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "store");
    }

	/// <summary>
	/// Re-enables the panel and button, then refreshes them so a cooldown started by this ad shows
	/// its timer.
	/// </summary>
	private void RewardedVideoClosed()
	{
		w2eButton.interactable = true;
		w2ePanel.interactable = true;
		CheckAndShowW2EButton();
	}

    #region PRIVATE VARIABLES

    /// <summary>
    /// Set only through Initialize and cleared once PostShow has started the special purchase.
    /// </summary>
    private bool isIapSpecialPackage = false;

    private string track_f = "";

    /// <summary>
    /// Set by a coin pack purchase or an ad reward and read by DoBeforeHide.
    /// </summary>
    private bool wasAnyInteractionSuccessful = false;

    /// <summary>
    /// Reset time of the current rewarded-ad cooldown, also used as the key to unregister the
    /// completion callback; it is -1 until a cooldown is read.
    /// </summary>
    private long w2eCooldownResetTime = -1L;

    /// <summary>
    /// Computed in PostShow before the store timestamp is updated, and read by
    /// CheckAndShowW2EButton to decide on the pulse.
    /// </summary>
    private bool isFirstStoreScreenVisitToday = false;
    
    #endregion
}
