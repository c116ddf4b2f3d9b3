/*
 * Runs the full store screen. Initialize reads optional launch parameters: a bool asking for an
 * immediate special-pack purchase, a tracking source string and a special package tier. PostShow
 * then builds the special bundle pack, the W2E panel, the coin package panels and a no-ads panel,
 * starts the requested purchase, sends tracking and records the last-shown time. The
 * first-visit-today flag is computed before that time is written. The first W2E panel shown
 * enabled consumes the flag. A purchase started here subscribes GrantCoinsAfterPurchase, which
 * grants coins, raises onCoinPackPurchased and marks the interaction as successful for
 * DoBeforeHide.
 */
using System;
using System.Collections.Generic;
using ZallaVan;
using WellaLor;
using StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenV2 : TweenedScreen
{
    /// <summary>
    /// Top padding of the store layout: 56 when no special pack is shown, 0 when one is.
    /// </summary>
    private const int IAP_PANEL_CONTAINER_PADDING_WITHOUT_SPECIAL_IAP_PACK = 56;
    private const int IAP_PANEL_CONTAINER_PADDING_WITH_SPECIAL_IAP_PACK = 0;
    
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField] private Transform         _contentTransform;
    [SerializeField] private Transform         _iapBundlePackContainerTransform;
    [SerializeField] private Transform         _iapPanelContainerTransform;
    [SerializeField] private VerticalLayoutGroup    _verticalLayoutGroupStore;
    
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] private AssetBundleReference<GameObject> _iapBundlePackPrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _iapPanelPrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _w2ePanelPrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _w2ePanelV2PrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _noAdsPackPanelPrefabReference;
    
    /// <summary>
    /// Set in PostShow and cleared once an enabled W2E panel has consumed it.
    /// _firstStoreScreenViewTodayForTracking keeps the original value for view tracking.
    /// </summary>
    private bool                _isFirstStoreScreenVisitToday;
    private bool                _isIapSpecialPackage;
    private SpecialIAPPackageTiers _specialIapPackageTier;
    private CoinsCounter        _coinsCounter;
    private W2ePanel            _w2ePanel;
    private W2ePanelV2          _w2ePanelV2;
    private string              _track_f;
    private long _w2eCooldownResetTime;

    private bool                _wasAnyInteractionSuccessful = false;
    
    private IAPBundlePack       _iapBundlePack;
    
    /// <summary>
    /// Tracks the coin panels so each rebuild destroys the old ones instead of stacking duplicates.
    /// </summary>
    private List<GameObject>    _coinPackInstances = new List<GameObject>();
    
    private NoAdsPackageStorePanel _noAdsPackagePanel;

    private bool _firstStoreScreenViewTodayForTracking;

    /// <summary>
    /// Static, so listeners are shared across screens. It is invoked by RaiseOnCoinPackPurchased.
    /// </summary>
    public static Action            onCoinPackPurchased;

    public static StoreScreenV2 instance {get; private set;}

    private void Awake()
	{
		instance = this;
		// Starts empty, so the Equals call in SendDialogAndViewTracking works when no source
		// string is passed.
		_track_f = "";
	}

	/// <summary>
	/// The layout is [bool purchaseNow, string source, tier]. The tier at index 2 is read only when
	/// index 0 is a bool. For example, (true, "home", tier) buys that tier in PostShow, while ("x")
	/// sets nothing.
	/// </summary>
	public override BaseScreen Initialize(params object[] parameters)
	{
		if (parameters.Length != 0 && parameters[0] is bool)
		{
			_isIapSpecialPackage = (bool) parameters[0];

			if (parameters.Length > 2 && parameters[2] is SpecialIAPPackageTiers)
			{
				_specialIapPackageTier = (SpecialIAPPackageTiers)parameters[2];
			}
		}
		if (parameters.Length > 1 && parameters[1] is string)
		{
			_track_f = (string)parameters[1];
		}

		IAPManager.CheckAndShowStoreScreenJewelNotif(false, JewelNotifType.Dot);

		return base.Initialize(parameters);
	}

	public override void PostShow()
	{
		base.PostShow();
		
		// Today's date at midnight is compared with the full last-shown time. If the screen was
		// last shown yesterday at 23:00, the flag is true; if it was last shown today at 08:00, it
		// is false.
		DateTime timeNowInDevice = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;
		DateTime lastStoreScreenShownTimeStamp =
			PSUtil.ConvertTimestampToDateTime(LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<StoreScreenV2>());

		_isFirstStoreScreenVisitToday = timeNowInDevice > lastStoreScreenShownTimeStamp;
		// A copy is kept, because SetupW2EPanelV1/V2 clear _isFirstStoreScreenVisitToday before
		// the tracking is sent.
		_firstStoreScreenViewTodayForTracking = _isFirstStoreScreenVisitToday;
			
		if (IAPManager.instance != null)
		{
			CheckAndShowSpecialIapPackage();
		}
		// Runs without the IAPManager guard, because it depends only on the ads, economy and
		// experiment values.
		CheckAndShowW2ePanel();
		
		if (IAPManager.instance != null)
		{
			CheckAndShowIapPackages();
		}
		else
		{
			PSGameUtil.LoggerError("StoreScreen", "PostShow", "IAP instance was not found");
		}

		CheckAndShowNoAdsPackage();

		// Runs after all panels are built. The flag is reset so a later PostShow does not buy
		// again.
		if (_isIapSpecialPackage)
		{
			PurchaseIapSpecialPackage(_specialIapPackageTier);
			_isIapSpecialPackage = false;
		}
		
		SendDialogAndViewTracking();
		// Written after the first-visit comparison, so a second visit on the same day compares as
		// false.
		LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<StoreScreenV2>(PSUtil.GetCurrentTimestamp());
		LayoutRebuilder.ForceRebuildLayoutImmediate(_contentTransform.GetComponent<RectTransform>());
	}

	private void CheckAndShowNoAdsPackage()
	{
		if(NoAdsManager.Instance.CanShowNoAdsPackageDeal())
		{
			if (_noAdsPackagePanel == null)
			{
				// Created only on the first call that qualifies; later calls just re-initialise
				// it.
				GameObject noAdsPackPanelInstance = Instantiate(_noAdsPackPanelPrefabReference.GetAsset(), _iapPanelContainerTransform);
				_noAdsPackagePanel = noAdsPackPanelInstance.GetComponent<NoAdsPackageStorePanel>();
			}

			_noAdsPackagePanel.Init();
		}
	}

	void CheckAndShowIapPackages()
	{
		Dictionary<string, IAPPackage> coinPackages = IAPManager.CoinPackages;
		// The null check also skips panels that Unity has already destroyed.
		foreach (GameObject oldPackInstance in _coinPackInstances)
		{
			if (oldPackInstance != null)
			{
				Destroy(oldPackInstance);
			}
		}
		_coinPackInstances.Clear();
		int currentIndex = 0;
		
		foreach (KeyValuePair<string, IAPPackage> item in coinPackages)
		{
			IAPPackage package = item.Value;
			
			GameObject packInstance = Instantiate(_iapPanelPrefabReference.GetAsset(), _iapPanelContainerTransform);
			packInstance.transform.SetAsLastSibling();
			_coinPackInstances.Add(packInstance);
			IapPanel iapPack = packInstance.GetComponent<IapPanel>();
			// Passes this screen to each panel, together with its 0-based position.
			iapPack.Init(package, _coinsCounter, this, currentIndex);
			currentIndex++;
		}
	}

	public void CheckAndShowSpecialIapPackage()
	{
		SpecialIAPPackageDetails specialIapPackageDetails = new SpecialIAPPackageDetails();
		IapBundlePackType packType = IapBundlePackType.None;
		IAPPackage package = null;

		bool canIapOptimizationSpecialPackageBeShown = CanShowSpecialTieredIapPackage();
		if (!canIapOptimizationSpecialPackageBeShown)
		{
			if (CanShowDefaultSpecialIapPackage())
			{
				package = IAPManager.PricingSpecialIapPackage[IAPManager.SpecialIapPackage.productId];
				packType = IapBundlePackType.StarterPack;
			}
		}
		else
		{
			SpecialIAPPackageTiers tierToShow = IAPManager.instance.GetIAPOptimisationPackToShow();
			IAPPackage specialBundlePackage = IAPManager.IAPOptimizationSpecialPackages[tierToShow];
			package = IAPManager.PricingIapOptimizationSpecialPackagesByProductID[specialBundlePackage.productId];
			packType = IapBundlePackType.MasterPack;
			specialIapPackageDetails = RuntimeWrapper.SpecialIAPPackageDetails[tierToShow];
		}
		
		if (package != null)
		{
			// With a pack shown, the top padding is 0. Any previous pack is destroyed and a fresh
			// one is instantiated, so repeated calls show exactly one.
			_verticalLayoutGroupStore.padding.top = IAP_PANEL_CONTAINER_PADDING_WITH_SPECIAL_IAP_PACK;
			
			_iapBundlePackContainerTransform.gameObject.SetActive(true);
			if (_iapBundlePack != null)
			{
				Destroy(_iapBundlePack.gameObject);
			}
			GameObject packInstance = Instantiate(_iapBundlePackPrefabReference.GetAsset(), _iapBundlePackContainerTransform);
			_iapBundlePack = packInstance.GetComponent<IAPBundlePack>();
			package.ToString();
			_iapBundlePack.Init(package, packType, specialIapPackageDetails);
		}
		else
		{
			if (_iapBundlePack != null)
			{
				_iapBundlePack.gameObject.SetActive(false);
				// The pack is deactivated and the container hidden, and the top padding becomes
				// 56.
				Destroy(_iapBundlePack);
			}
			_iapBundlePackContainerTransform.gameObject.SetActive(false);
			_verticalLayoutGroupStore.padding.top = IAP_PANEL_CONTAINER_PADDING_WITHOUT_SPECIAL_IAP_PACK;
		}
	}

	private bool CanShowSpecialTieredIapPackage()
	{
		bool canShowPackage = false;
		
		// There is no IAPManager null check here; PostShow calls this only when the instance
		// exists.
		SpecialIAPPackageTiers tierToShow = IAPManager.instance.GetIAPOptimisationPackToShow();
		if (tierToShow != SpecialIAPPackageTiers.IAPPACK_Default
			&& IAPManager.IAPOptimizationSpecialPackages.ContainsKey(tierToShow)
			&& RuntimeWrapper.SpecialIAPPackageDetails.ContainsKey(tierToShow))
		{
			canShowPackage = true;
		}

		return canShowPackage;
	}
	
	private bool CanShowDefaultSpecialIapPackage()
	{
		// The cooldown in days is multiplied by 86400 seconds, e.g. 2 days gives 172800, and
		// checked against the last IAP purchase timestamp.
		bool check = PSUtil.PassesBasicSyncChecks(Game.GameInstance.LastIapPurchaseTs, 86400 * RuntimeWrapper.SpecailIapCooldownInDays);
		return check;
	}
	
	public void CheckAndShowW2ePanel()
	{
		int w2eReward = Game.GameInstance.IsPayer 
			? RuntimeWrapper.W2ERewardForPayer 
			: RuntimeWrapper.W2ERewardForNonPayer;
		w2eReward = Economy.Instance.GetValueForNewEconomy(w2eReward);

		// Unlike the mini store, this has no payer cohort or interaction-count gating; only the
		// experiment, the reward and ad availability decide.
		bool showW2EPanel = IsW2eEnabled(w2eReward);

		// Toggle W2E panel based on variants and A/B cohorts
		if (Experiments.W2EOpts == 0)
		{
			SetupW2EPanelV1(showW2EPanel);
		}
		else
		{
			SetupW2EPanelV2(showW2EPanel);   
		}
	}

	private void SetupW2EPanelV2(bool showW2EPanel)
	{
		if (_w2ePanelV2 == null)
		{
			GameObject w2PanelInstanceV2 = Instantiate(_w2ePanelV2PrefabReference.GetAsset(), _iapPanelContainerTransform);
			_w2ePanelV2 = w2PanelInstanceV2.GetComponent<W2ePanelV2>();
		}

		// Always initialised with true, whatever showW2EPanel is.
		_w2ePanelV2.Init(true);

		bool canShowRewardedVideoAd = GamesAdsManager.instance.CanShowRewardedVideoAd();
		bool reachedRVLimit = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();

		if (!showW2EPanel)
		{
			if (canShowRewardedVideoAd && reachedRVLimit)
			{
				showW2EPanel = true;
			}
		}

		if (showW2EPanel)
		{
			// Only the first enabled display after the day's first visit receives true. Later
			// refreshes, such as the cooldown timer, pass false.
			_w2ePanelV2.ShowEnabledState(_isFirstStoreScreenVisitToday);
			_isFirstStoreScreenVisitToday = false;
		}
		else
		{
			_w2ePanelV2.ShowDisabledState();
		}
	}

	private void SetupW2EPanelV1(bool showW2EPanel)
	{
		if (_w2ePanel == null)
		{
			GameObject w2PanelInstance = Instantiate(_w2ePanelPrefabReference.GetAsset(), _iapPanelContainerTransform);
			_w2ePanel = w2PanelInstance.GetComponent<W2ePanel>();
		}

		_w2ePanel.Init(true);
		
		if (showW2EPanel)
		{
			_w2ePanel.ShowEnabledState(_isFirstStoreScreenVisitToday);
			_isFirstStoreScreenVisitToday = false;
		}
		else
		{
			_w2ePanel.ShowDisabledState();
		}
	}

	private bool IsW2eEnabled(int w2eReward)
	{
		bool isW2eEnabled = false;

		// Check if this is A cohort for W2E experiment.
		if (Experiments.W2EAds == 0 || w2eReward <= 0)
		{
			isW2eEnabled = false;
		} 
		else
		{
			// Check if we can show rewarded ad (i.e we have wifi connection) 
			bool canShowRewardedVideoAd = GamesAdsManager.instance.CanShowRewardedVideoAd();
			
			// Check if user has exhausted all rewarded ads deemed for watch2earn experiment
			bool reachedRVLimit = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();

			isW2eEnabled = canShowRewardedVideoAd && !reachedRVLimit;

			// If user has exhausted all rewarded ads, schedule set up of the button for their cooldown.
			if (reachedRVLimit)
			{
				_w2eCooldownResetTime = GamesAdsManager.instance.GetRewardedVideoCooldownResetTime();
				// Registers again on every check while the limit holds. OnW2eTimerComplete
				// unregisters before re-checking.
				TimeManager.Instance.RegisterForTimeComplete(_w2eCooldownResetTime, OnW2eTimerComplete);
			}
		}

		return isW2eEnabled;
	}

	private void OnW2eTimerComplete()
	{
		// Unregisters the stored key first; the re-check may then register a new reset time.
		TimeManager.Instance.UnregisterForTimeComplete(_w2eCooldownResetTime, OnW2eTimerComplete);
		CheckAndShowW2ePanel();
	}

	/// <summary>
	/// Plays a tap sound and stops with a notice if offline. The default tier maps to
	/// SpecialIapPackage, and any other tier maps through IAPOptimizationSpecialPackages. Then the
	/// coin cap is checked and the purchase starts.
	/// </summary>
	void PurchaseIapSpecialPackage(SpecialIAPPackageTiers tier)
	{
		SoundController.instance.PlayTapSound();
		if (!UIController.instance.CheckForInternet(false))
		{
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
			return;
		}

		string purchasedPackageProductId = "";

		if (tier != SpecialIAPPackageTiers.IAPPACK_Default)
		{
			purchasedPackageProductId = IAPManager.IAPOptimizationSpecialPackages[tier].productId;
		}
		else
		{
			purchasedPackageProductId = IAPManager.SpecialIapPackage.productId;
		}

		IAPPackage package = IAPManager.instance.GetCoinPackageFromId(purchasedPackageProductId);
		int packageValue = package.totalGrantValue;
		
		// Refuses purchases that would exceed the cap. For example, with a cap of 1000 and a pack
		// granting 200, a balance of 801 is refused and 800 is allowed.
		if (Economy.Instance.TotalCoins > (IAPScriptableObject.DEFAULT_COIN_MAX_VALUE - packageValue))
		{
			UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING, 2);
			return;
		}
		// Clearing first drops any earlier subscribers, so only GrantCoinsAfterPurchase handles
		// this purchase.
		IAPManager.packagePurchaseSuccessful = null;
		IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;
		bool success = IAPManager.instance.BuyProductID(purchasedPackageProductId);
	}

	void GrantCoinsAfterPurchase(string productId)
	{
		IAPPackage package = IAPManager.instance.GetCoinPackageFromId(productId);
		
		IAPManager.instance.CheckAndProcessSpecialIAPPackPurchase(productId);
		
		Game.GameInstance.UpdateIapGameDataParams();
		
		// Substring(1) drops the first character of each price string, so "$4.99" becomes "4.99".
		Economy.Instance.AddCoins(package.totalGrantValue, "purchase", package.price.Substring(1).Trim(), package.dollarPrice.Substring(1).Trim());
		CoinsCounter.RaiseOnRefreshEconomy(true);

		RaiseOnCoinPackPurchased();
		// Fills the "{}" placeholder with the package's formatted total.
		UIController.instance.ShowToaster("Congrats! You have bought {}.".Replace("{}", package.GetFormattedTotalString()), Toaster.Type.SUCCESS, 2f);
	}

	public void RaiseOnCoinPackPurchased()
	{
		// Marks the visit as successful before notifying static listeners, so DoBeforeHide sees
		// the purchase.
		SetInteractionSuccessfulVariable(true);
		onCoinPackPurchased?.Invoke();
	}

	void SendDialogAndViewTracking()
	{
		Track.TrackCounter("main", "footer", "store", "view", _track_f, GamesAdsManager.instance.GetW2EStatusTrackingString(_firstStoreScreenViewTodayForTracking));
		
		string dialogTrack = "";

		// A "game" source is reported as "home" in the dialog event; other sources are passed
		// through unchanged.
		if (_track_f.Equals("game"))
		{
			dialogTrack = "home";
		}
		else
		{
			dialogTrack = _track_f;
		}
		
		Track.TrackCounter("dialog", "", "", "store", "view", dialogTrack);
	}

	public void SetInteractionSuccessfulVariable(bool interactionSuccesful)
	{
		_wasAnyInteractionSuccessful = interactionSuccesful;
	}

	public void SendW2EClickTrackingOnStoreScreen()
	{
		// Sends the current first-visit flag, which may already have been cleared by the W2E
		// setup.
		Track.TrackCounter("main", "footer", "store", "w2e", _track_f, GamesAdsManager.instance.GetW2EStatusTrackingString(_isFirstStoreScreenVisitToday));
	}

	public override void DoBeforeHide()
	{
		Track.TrackCounter("main", "footer", "store", "back");
		
		if (!_wasAnyInteractionSuccessful)
		{
			// When no interaction succeeded, an empty action is registered with ScreenManager to
			// run after the current screen.
			if(ScreenManager.Instance != null)
				ScreenManager.Instance.RegisterActionToBePerformedAfterCurrentScreen(() => {});
		}
		
		UIController.instance.HideToasterImmediate();
	}

	public override void HardwareBackButtonPressed()
	{
		object[] parameters = null;
		
		// When the previous screen was the gameboard, back re-raises the click for the current
		// game instead of calling the base handling. If there is no current game, nothing happens.
		if (ScreenManager.PreviousScreenType == typeof(GameboardScreen))
		{
			if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
			{
				GameEvents.RaiseOnMultiplayerGameClicked(StateMachineManager.Instance.CurrentlyPlayedGame);
			}
		}
		else
		{
			base.HardwareBackButtonPressed();
		}
	}

	private void OnDestroy()
	{
		// Removes the cooldown callback so TimeManager does not call into a destroyed screen. The
		// null check covers TimeManager being torn down first.
		if (TimeManager.Instance != null)
			TimeManager.Instance.UnregisterForTimeComplete(_w2eCooldownResetTime, OnW2eTimerComplete);
		instance = null;
	}
}
