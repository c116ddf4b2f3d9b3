/*
 * Builds a mini store popup. After it is shown, PostShow lays out an optional special bundle pack,
 * a W2E panel and one panel per coin package, then sends view tracking and sets up the coin
 * counter. Which W2E prefab variant is used depends on Experiments.W2EOpts. Whether the panel is
 * enabled depends on payer status, days-since-install cohort thresholds and rewarded-ad
 * availability. When the rewarded-ad limit is reached, a TimeManager callback is registered for
 * the cooldown reset, and it re-runs the W2E check. The bundle-pack check sets _track_g and
 * _track_s, so it must run before FireMiniStoreTracking.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class MiniStorePoupV2 : BaseDealsAndSalesPopup
{
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField] private Transform             _iapBundlePackContainerTransform;
    [SerializeField] private Transform             _iapPanelContainerTransform;
    [SerializeField] private CoinsCounter          _coinsCounter;
    [SerializeField] private RectTransform         _popupBodyRt;
    [SerializeField] private CanvasGroup           _popupBodyCanvasGroup;
    [SerializeField] private RectTransform         _popupBodyInternal;
    [SerializeField] private VerticalLayoutGroup   _iapPanelContainerVerticalLayoutGroup;
    [SerializeField] private GameObject            _crossButton;
    [SerializeField] private GameObject            _crossButtonV2;
    [SerializeField] private RectTransform         _contentRectTransform;
    
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] private AssetBundleReference<GameObject> _iapBundlePackPrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _iapPanelPrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _w2ePanelPrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _w2ePanelV2PrefabReference;
    
    /// <summary>
    /// Holds the reset timestamp registered with TimeManager, so the same key can be passed when
    /// unregistering in OnW2eTimerComplete and OnDestroy.
    /// </summary>
    private long        _w2eCooldownResetTime;
    /// <summary>
    /// Filled from GamesAdsManager on every view, just before the tracking call uses it.
    /// </summary>
    private string      _track_c;
    /// <summary>
    /// Set together with _track_s by CheckAndShowSpecialIapPackage: "1"/"0" for the starter pack
    /// and "0"/"1" for the tiered pack. Both stay unset when no pack qualifies.
    /// </summary>
    private string      _track_g;
    private string      _track_s;
    
    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it refers to the most recently awoken popup.
    /// </summary>
    public  static MiniStorePoupV2 instance;
    /// <summary>
    /// Static, so the count outlives a single popup. When W2EOpts is 0 and this reaches
    /// canShowW2eButton, the W2E panel is shown disabled without any ad checks.
    /// </summary>
    public static int _w2eButtonInteractedCount;
    /// <summary>
    /// Written as 0 or 1 by CheckAndShowW2ePanel. It is left unchanged when the cohort or ad checks
    /// fail.
    /// </summary>
    private static int _isW2eButtonVisible;
    
    private W2ePanel _w2ePanel;
    private W2ePanelV2 _w2ePanelV2;
    
    /// <summary>
    /// Read by HardwareBackButtonPressed; when true, closing does not reopen the more-games popup.
    /// </summary>
    private bool _wasPurchaseSuccessful = false;
    
    /// <summary>
    /// Used only when Experiments.PopupUi is non-zero. The width is replaced, and the height of
    /// _popupBodyInternal is kept.
    /// </summary>
    private const int POPUP_WIDTH = 1000;
    private const int PADDING_OFFSET = 2;

    public CoinsCounter CoinCounter => _coinsCounter;

    public static bool IsMiniStorePopupInView()
    {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(MiniStorePoupV2));
    }
    
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// When PopupUi is 0, the popup appears without the base intro animation.
    /// </summary>
    public override void IntroAnimation()
    {
        if (Experiments.PopupUi == 0)
            return;
        
        base.IntroAnimation();
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The outro animation is skipped, but the callback still runs immediately, so the caller's
        // completion step is not lost.
        if (Experiments.PopupUi == 0)
        {
            outroCallback();
            return;
        }
        
        base.OutroAnimation(outroCallback);
    }

    public override void PostShow()
    {
        base.PostShow();
        // Must run before FireMiniStoreTracking, because it sets the _track_g/_track_s values sent
        // there.
        CheckAndShowSpecialIapPackage();
        CheckAndShowW2ePanel();
        SetupUiChangesForPopupStandardization();
            
        // Coin packages need the IAPManager instance. Without it the coin panels are skipped and
        // only an error is logged.
        if (IAPManager.instance != null)
        {
            CheckAndShowIapPackages();
        }
        else
        {
            PSGameUtil.LoggerError("StoreScreen", "PostShow", "IAP instance was not found");
        }

        FireMiniStoreTracking();
        _coinsCounter.Init(Economy.instance.TotalCoins);
        SetupInGameNotifsState();
        // Forces layout now, so the panels instantiated above are measured in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRectTransform);

        trackO = "mini_store";
    }

    private void SetupInGameNotifsState()
    {
        // Hides in-game notifications only when the popup was opened from the more-games options
        // panel. DoBeforeHide turns them back on.
        if (SoloSeriesUIController.MoreGamesSoloOptsPanelClicked)
        {
            GameEvents.RaiseOnToggleInGameNotifs(false);
        }
    }

    private void SetupUiChangesForPopupStandardization()
    {
        if (Experiments.PopupUi == 0)
            return;
        
        _popupBodyInternal.sizeDelta = new Vector2(POPUP_WIDTH, _popupBodyInternal.sizeDelta.y);
        // Narrows the layout's left and right padding by 2 each. For example, 20 becomes 18 on
        // both sides.
        _iapPanelContainerVerticalLayoutGroup.padding.left -= PADDING_OFFSET;
        _iapPanelContainerVerticalLayoutGroup.padding.right -= PADDING_OFFSET;
        _crossButton.SetActive(false);
        _crossButtonV2.SetActive(true);
    }

    /// <summary>
    /// The tiered pack takes priority. The starter pack is used only when the tier check fails and
    /// the purchase cooldown has passed. If neither applies, the pack container is hidden and the
    /// body is given a fixed height.
    /// </summary>
    void CheckAndShowSpecialIapPackage()
    {
        IapBundlePackType packType = IapBundlePackType.None;
        // The starter pack is initialised with these default-constructed details; only the tiered
        // branch replaces them.
        SpecialIAPPackageDetails specialIapPackageDetails = new SpecialIAPPackageDetails();
        IAPPackage package = null;
        
        bool canIapOptimizationSpecialPackageBeShown = CanShowSpecialTieredIapPackage();
        if (!canIapOptimizationSpecialPackageBeShown)
        {
            if (CanShowDefaultSpecialIapPackage())
            {
                package = IAPManager.PricingSpecialIapPackage[IAPManager.SpecialIapPackage.productId];
                packType = IapBundlePackType.StarterPack;
                _track_g = "1";
                _track_s = "0";
            }
        }
        else
        {
            _track_g = "0";
            _track_s = "1";
                
            // The tier is requested again here. The dictionary indexers below depend on the key
            // checks already done in CanShowSpecialTieredIapPackage.
            SpecialIAPPackageTiers tierToShow = IAPManager.instance.GetIAPOptimisationPackToShow();
            IAPPackage specialBundlePackage = IAPManager.IAPOptimizationSpecialPackages[tierToShow];
            package = IAPManager.PricingIapOptimizationSpecialPackagesByProductID[specialBundlePackage.productId];
            packType = IapBundlePackType.MasterPack;
            specialIapPackageDetails = RuntimeWrapper.SpecialIAPPackageDetails[tierToShow];
        }
        
        if (package != null)
        {
            GameObject packInstance = Instantiate(_iapBundlePackPrefabReference.GetAsset(), _iapBundlePackContainerTransform);
            IAPBundlePack iapPack = packInstance.GetComponent<IAPBundlePack>();
            iapPack.Init(package, packType , specialIapPackageDetails);
        }
        else
        {
            _iapBundlePackContainerTransform.gameObject.SetActive(false);
            // Keeps the current width and sets a fixed height of 1466 when no pack is shown.
            _popupBodyInternal.sizeDelta = new Vector2(_popupBodyInternal.rect.width, 1466f);  // Smart Resizing logic
        }
    }

    private bool CanShowDefaultSpecialIapPackage()
    {
        // Converts the cooldown from days to seconds (86400 per day), e.g. 3 days gives 259200. It
        // is checked against the last IAP purchase timestamp.
        bool check = PSUtil.PassesBasicSyncChecks(Game.GameInstance.LastIapPurchaseTs, 86400 * RuntimeWrapper.SpecailIapCooldownInDays);
        return check;
    }

    private bool CanShowSpecialTieredIapPackage()
    {
        bool canShowPackage = false;
        // Without an IAPManager instance this returns false, so the caller falls back to the
        // starter-pack check.
        if (IAPManager.instance == null)
            return false;
        
        SpecialIAPPackageTiers tierToShow = IAPManager.instance.GetIAPOptimisationPackToShow();
        // All three conditions must hold: the tier is not the default, and both dictionaries
        // contain it. Otherwise the indexer lookups in CheckAndShowSpecialIapPackage would throw
        // KeyNotFoundException.
        if (tierToShow != SpecialIAPPackageTiers.IAPPACK_Default
            && IAPManager.IAPOptimizationSpecialPackages.ContainsKey(tierToShow)
            && RuntimeWrapper.SpecialIAPPackageDetails.ContainsKey(tierToShow))
        {
            canShowPackage = true;
        }

        return canShowPackage;
    }

    public void CheckAndShowW2ePanel()
    {
        // Picks the payer or non-payer reward, then converts it with GetValueForNewEconomy. A
        // converted value of 0 or less makes IsW2eEnabled return false.
        int w2eReward = Game.GameInstance.IsPayer
            ? RuntimeWrapper.W2ERewardForPayer
            : RuntimeWrapper.W2ERewardForNonPayer;
        w2eReward = Economy.Instance.GetValueForNewEconomy(w2eReward);
        
        bool showW2EPanel = false;
        // For example, with canShowW2eButton set to 3 and a count of 3, the panel stays disabled
        // and no ad checks run.
        if (Experiments.W2EOpts == 0 && _w2eButtonInteractedCount >= RuntimeWrapper.MiniStoreScreenRuntime.canShowW2eButton)
        {
            _isW2eButtonVisible = 0;
        }
        else
        {
            // Cohort gate: with payerCohort set to 7, a payer at day 5 since install gets the
            // disabled panel even if ads are available.
            int daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();
            
            if(Game.GameInstance.IsPayer)
            {
                if (IsW2eEnabled(w2eReward) 
                    && RuntimeWrapper.MiniStoreScreenRuntime.canShowW2eToPayer == 1 
                    && daysSinceInstall >= RuntimeWrapper.MiniStoreScreenRuntime.payerCohort)
                {
                    _isW2eButtonVisible = 1;
                    showW2EPanel = true;
                }
            }
            else
            {
                if (IsW2eEnabled(w2eReward) 
                    && RuntimeWrapper.MiniStoreScreenRuntime.canShowW2eToNonPayer == 1 
                    && daysSinceInstall >= RuntimeWrapper.MiniStoreScreenRuntime.nonPayerCohort)
                {
                    _isW2eButtonVisible = 1;
                    showW2EPanel = true;
                }
            }	
        }
        
        // Runs even when showW2EPanel is false, so the panel is created and shown in its disabled
        // state.
        CheckAndSetupW2EButton(showW2EPanel);
    }

    private void CheckAndSetupW2EButton(bool showW2EPanel)
    {
        if (Experiments.W2EOpts == 0)
        {
            SetupW2EPanelV1(showW2EPanel);
        }
        else
        {
            SetupW2EPanelV2(showW2EPanel);   
        }
    }

    private void SetupW2EPanelV1(bool showW2EPanel)
    {
        // Created only once. Later re-checks from the cooldown timer reuse the same panel.
        if (_w2ePanel == null)
        {
            GameObject w2PanelInstance = Instantiate(_w2ePanelPrefabReference.GetAsset(), _iapPanelContainerTransform);
            _w2ePanel = w2PanelInstance.GetComponent<W2ePanel>();
        }

        _w2ePanel.Init(showW2EPanel);

        if (showW2EPanel)
        {
            _w2ePanel.ShowEnabledState(false);
        }
        else
        {
            _w2ePanel.ShowDisabledState();
        }
    }
    
    private void SetupW2EPanelV2(bool showW2EPanel)
    {
        if (_w2ePanelV2 == null)
        {
            GameObject w2PanelInstanceV2 = Instantiate(_w2ePanelV2PrefabReference.GetAsset(), _iapPanelContainerTransform);
            _w2ePanelV2 = w2PanelInstanceV2.GetComponent<W2ePanelV2>();
        }

        _w2ePanelV2.Init(showW2EPanel);

        bool canShowRewardedVideoAd = GamesAdsManager.instance.CanShowRewardedVideoAd();
        bool reachedRVLimit = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();

        // V2 also shows the enabled state when a rewarded ad can be shown but the limited rewarded
        // ads are used up. IsW2eEnabled reports that case as false.
        if (!showW2EPanel)
        {
            if (canShowRewardedVideoAd && reachedRVLimit)
            {
                showW2EPanel = true;
            }
        }

        if (showW2EPanel)
        {
            _w2ePanelV2.ShowEnabledState(false);
        }
        else
        {
            _w2ePanelV2.ShowDisabledState();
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
                // Registers each time the limit is found reached. OnW2eTimerComplete unregisters
                // the previous key before checking again, and that check may register a new one.
                _w2eCooldownResetTime = GamesAdsManager.instance.GetRewardedVideoCooldownResetTime();
                TimeManager.Instance.RegisterForTimeComplete(_w2eCooldownResetTime, OnW2eTimerComplete);
            }
        }

        return isW2eEnabled;
    }

    private void OnW2eTimerComplete()
    {
        // Unregisters with the stored timestamp before re-running the check, which may overwrite
        // _w2eCooldownResetTime.
        TimeManager.Instance.UnregisterForTimeComplete(_w2eCooldownResetTime, OnW2eTimerComplete);
        CheckAndShowW2ePanel();
    }

    /// <summary>
    /// Adds one IapPanel per coin package, in dictionary enumeration order. The position index
    /// passed to each panel goes 0, 1, 2 and so on.
    /// </summary>
    void CheckAndShowIapPackages()
    {
        Dictionary<string, IAPPackage> coinPackages = IAPManager.CoinPackages;
        int currentIndex = 0;
        
        foreach (KeyValuePair<string, IAPPackage> item in coinPackages)
        {
            IAPPackage package = item.Value;
            
            GameObject packInstance = Instantiate(_iapPanelPrefabReference.GetAsset(), _iapPanelContainerTransform);
            // Moves each new panel to the end, after the W2E panel added earlier under the same
            // container.
            packInstance.transform.SetAsLastSibling();
            IapPanel iapPack = packInstance.GetComponent<IapPanel>();
            // Passes null as the third argument, where the full store screen passes itself.
            iapPack.Init(package, _coinsCounter, null, currentIndex);
            currentIndex++;
        }
    }


    void FireMiniStoreTracking()
    {
        _track_c = GamesAdsManager.instance.GetW2EStatusTrackingString();
        // _track_g and _track_s are sent as they were left by the bundle-pack check, including
        // unset when no pack was chosen.
        Track.TrackCounter("dialog", "", _track_c, "mini_store", "view", _track_g, _track_s,"","");
    }

    public void SetPurchaseSuccessBoolean()
    {
        _wasPurchaseSuccessful = true;
    }
    
    /// <summary>
    /// Timeline: 0–0.3s nudges the anchored Y to 20; at 0.32s the body moves down by its own height
    /// over 0.2s; at 0.42s a 0.1s fade starts; at 0.52s, when the fade ends, the back handling
    /// runs. The caller receives the sequence to control it.
    /// </summary>
    public Sequence PlayOutroAnimation()
    {
        Sequence outroAnimationSequence = DOTween.Sequence();

        outroAnimationSequence.Insert(0f, _popupBodyRt.DOAnchorPosY(20f, 0.3f).SetEase(Ease.OutQuad));
        outroAnimationSequence.Insert(0.32f, _popupBodyRt.DOMoveY(-1 * _popupBodyRt.rect.height, 0.2f).SetEase(Ease.InQuad));
        outroAnimationSequence.Insert(0.42f, _popupBodyCanvasGroup.DOFade(0f, 0.1f));
        outroAnimationSequence.InsertCallback(0.52f, HardwareBackButtonPressed);

        return outroAnimationSequence;
    }
    
    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "mini_store", "close", "", "", "","");
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        // Only when the popup was opened from the more-games panel and no purchase was recorded.
        // The flag is reset so later openings are not treated the same way, then the more-games
        // popup variant matching PopupUi is shown.
        if (SoloSeriesUIController.MoreGamesSoloOptsPanelClicked && !_wasPurchaseSuccessful)
        {
            SoloSeriesUIController.MoreGamesSoloOptsPanelClicked = false;
                
            // This is to force a Home Header to hide that would have overlapped the MG Tools Header on the MG Screen.
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnMiniStorePopupClosed);
            
            if(Experiments.PopupUi == 0)
                PSScreenManager.ShowPopup<GameboardMoreGamesPopup>(false);
            else
            {
                PSScreenManager.ShowPopup<MoreGamesPopupNew>(false);
            }
        }
        
        // The base back handling always runs, whether or not the more-games popup was reopened.
        base.HardwareBackButtonPressed();
    }
    
    public override void DoBeforeHide()
    {
        base.DoBeforeHide();
        // Turns notifications back on every time, whether or not SetupInGameNotifsState turned
        // them off.
        GameEvents.RaiseOnToggleInGameNotifs(true);
    }

    private void OnDestroy()
    {
        // Removes the cooldown callback so TimeManager does not call into a destroyed popup. The
        // null check covers TimeManager being torn down first.
        if (TimeManager.Instance != null)
            TimeManager.Instance.UnregisterForTimeComplete(_w2eCooldownResetTime, OnW2eTimerComplete);
        instance = null;
    }
}
