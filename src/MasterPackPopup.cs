/*
 * Shows one tiered coin-pack offer picked by IAPManager, and only when Experiments.PopupUi is 0.
 * Initialize resolves the tier into a package, its details and a tracking label. PostShow then
 * fills in the price, the coin split, the claimed percentage and a countdown, which DoBeforeHide
 * unregisters. A buy tap makes GrantCoinsAfterPurchase the only purchase-success handler. On
 * success the popup body animates away, and only when that sequence completes are the coins
 * granted and a gratification popup shown. View, buy and close taps are each logged with the same
 * game ID and tier label.
 */
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using Obsario.Ads;
using Obsario.Economy;
using Obsario.Vibration;
using Obsario.Wallet;
using StateMachine;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static IAPManager;
using static UnityEngine.Purchasing.Product;

public class MasterPackPopup : PopupScreen {
    
    private const string OFFER_ENDS_IN_PREFIX = "Time left: ";
    private const string TYPE_TRACK = "type_%TIER%";
    private const string PERCENT_EXTRA = "#VALUE#% EXTRA";
    private const string CLAIMED_PERCENT_STRING = "#PERCENT#% Claimed";
    private const float CLOSE_BUTTON_APPEAR_DURATION = .25f;
    /// <summary>
    /// Stays empty when no game is being played at Initialize time, and is then sent as-is in every
    /// tracking call.
    /// </summary>
    string _gameIDForTracking = "";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] Image background;
    [SerializeField] RectTransform mainPanel;
    [SerializeField] TMP_Text claimedPercentageText;
    [SerializeField] TMP_Text buyButtonText;
    [SerializeField] Image coinBagImage;
    [SerializeField] TMP_Text coinsValueText;
    [SerializeField] TMP_Text normalCoinsText;
    [SerializeField] TMP_Text percentExtraText;
    [SerializeField] TMP_Text timeLeftText;
    [SerializeField] ProgressBar claimedProgressBar;
    [SerializeField] CanvasGroup closeButton;
    [SerializeField] WELRERENImage _rays;
    [SerializeField] RectTransform _popupBodyRt;
    [SerializeField] CanvasGroup _popupBodyCanvasGroup;

    [Space]
    [Header("BUNDLE REFERENCES")]
    [SerializeField] AssetBundleReference<Sprite> _masterPackArtSpriteReference;
    [SerializeField] AssetBundleReference<Sprite> _raysSpriteReference;

    SpecialIAPPackageDetails _iapPackageDetails;
    IAPPackage _specialIapPackage;
    /// <summary>
    /// Tier label sent with each tracking event; it stays empty when the tier is None or is not one
    /// of the three handled cases.
    /// </summary>
    string _trackC = "";
    SpecialIAPPackageTiers _tier;
    Sprite _coinBagSprite;

    #region PUBLIC METHODS
    public static bool CheckPopupRequirements()
    {
        // This is the mirror of MasterPackPopupNew's check on the same value, so the two popups
        // are never both eligible at once.
        if (Experiments.PopupUi != 0) return false;
        if (IAPManager.instance != null && IAPManager.instance.CanShowSpecialTieredPackGrabNowPopup()) return true;
        return false;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            _gameIDForTracking = StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
        }

        // A tier of None skips the whole lookup block, leaving _specialIapPackage and
        // _iapPackageDetails unassigned.
        _tier = IAPManager.instance.GetIAPOptimisationPackToShow();

        if (_tier != SpecialIAPPackageTiers.None)
        {
            // The package is set only if the tier is present in both dictionaries, and it is read
            // from the pricing table by product ID rather than taken from the tier map.
            if (IAPOptimizationSpecialPackages.ContainsKey(_tier) && RuntimeWrapper.SpecialIAPPackageDetails.ContainsKey(_tier))
            {
                IAPPackage relevantIAPPackage = IAPOptimizationSpecialPackages[_tier];
                _specialIapPackage = PricingIapOptimizationSpecialPackagesByProductID[relevantIAPPackage.productId];
                _iapPackageDetails = RuntimeWrapper.SpecialIAPPackageDetails[_tier];
            }

            // Maps NonPayer, PayerNoRecentPurchase and PayerRecentPurchase to "type_1", "type_2"
            // and "type_3".
            switch (_tier)
            {
                case SpecialIAPPackageTiers.NonPayer:
                    _trackC = TYPE_TRACK.Replace("%TIER%", "1");
                    break;
                case SpecialIAPPackageTiers.PayerNoRecentPurchase:
                    _trackC = TYPE_TRACK.Replace("%TIER%", "2");
                    break;
                case SpecialIAPPackageTiers.PayerRecentPurchase:
                    _trackC = TYPE_TRACK.Replace("%TIER%", "3");
                    break;
            }
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        SetupRays();

        // Indexes the save data directly by tier, so an entry for _tier has to exist; its
        // lastSurfacingEndTime drives the countdown below.
        IAPOptimizationPackageSaveData iapOptimizationPackageSaveData = IAPManager.IapOptimisationPackageSaveData[_tier];
        int claimPercentage = IAPManager.instance.GetSpecialTieredPackClaimedPercentage(_iapPackageDetails);
        claimedPercentageText.text = CLAIMED_PERCENT_STRING.Replace("#PERCENT#", claimPercentage.ToString());
        claimedProgressBar.SetFillAmount(claimPercentage);

        buyButtonText.text = _specialIapPackage.price;
        // Splits the pack into paid and bonus coins. For example, totalGrantValue 1200 and
        // freeGrantValue 200 give actualCoins 1000, percentCoinsExtra (200 / 1000) * 100 = 20, and
        // the texts "1200 Coins", "1000" and "20% EXTRA".
        float actualCoins = _specialIapPackage.totalGrantValue - _specialIapPackage.freeGrantValue; 
        int percentCoinsExtra = (int)((_specialIapPackage.freeGrantValue / actualCoins) * 100);
        coinBagImage.sprite = _masterPackArtSpriteReference.GetAsset();
        coinsValueText.text = _specialIapPackage.totalGrantValue.ToString() + " Coins";
        normalCoinsText.text = actualCoins.ToString();
        percentExtraText.text = PERCENT_EXTRA.Replace("#VALUE#", percentCoinsExtra.ToString());
        // TimeManager keeps refreshing this text until DoBeforeHide unregisters it.
        TimeManager.Instance.RegisterTextComponentToBeUpdated(timeLeftText, iapOptimizationPackageSaveData.lastSurfacingEndTime, TimeManager.TimerFormat.HMS, OFFER_ENDS_IN_PREFIX);

        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<MasterPackPopup>(PSUtil.GetCurrentTimestamp(), false);
        SoundController.instance.PlaySpecialIAPPopupSound();
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "view");

        // The bar is hidden based on the runtime claim value, while the percentage text above is
        // still filled in.
        if (RuntimeWrapper.MasterPackClaimPerc.perc == 0) claimedProgressBar.gameObject.SetActive(false);

        base.PostShow();
    }

    void SetupRays()
    {
        _rays.sprite = _raysSpriteReference.GetAsset();

    }
    public override void DoBeforeHide()
    {
        // Unregisters the countdown text that PostShow registered with TimeManager.
        TimeManager.Instance.UnregisterUpdatedTextComponent(timeLeftText);

        base.DoBeforeHide();
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(mainPanel, background);
        ShowCloseButtonWithDelay();
    }

    void ShowCloseButtonWithDelay()
    {
        // Keeps the close button invisible and unclickable until the fade below has run.
        closeButton.alpha = 0;
        closeButton.blocksRaycasts = false;
        closeButton.interactable = false;

        // Starts fading in after PopupCloseButtonDuration seconds and takes 0.25 s. Input is
        // re-enabled in OnKill, which DOTween runs both when the tween completes and when it is
        // killed early, so the button ends up usable either way.
        closeButton.DOFade(1, CLOSE_BUTTON_APPEAR_DURATION).SetDelay((float)_iapPackageDetails.PopupCloseButtonDuration).OnKill(() =>
        {
            closeButton.blocksRaycasts = true;
            closeButton.interactable = true;
        });
    }

    public override void OutroAnimation(Action outroCallback)
    {
        Sequence seq = AnimationManager.instance.CloseSlideupPopupNew(mainPanel, background);

        // The callback runs in OnKill, so the screen manager is notified even if the close
        // sequence is cut short.
        seq.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    public void BuyButtonClicked()
    {
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "buy");
        SoundController.instance.PlayTapSound();
        // The checks run in order: offline first, then the coin cap, and the store is called only
        // if both pass.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else if (Economy.Instance.TotalCoins + _specialIapPackage.totalGrantValue > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING);
        }
        else {
            // Clearing the static delegate before subscribing drops any earlier handlers, so a
            // success grants coins through this popup only.
            IAPManager.packagePurchaseSuccessful = null;
            IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;
            bool result = IAPManager.instance.BuyProductID(_specialIapPackage.productId);
        }
    }

    private void GrantCoinsAfterPurchase(string productId)
    {
        // Coins are granted only after the whole outro has finished, so the gratification popup
        // appears after this one has left.
        Sequence seq = PlayOutroAnimation();
        seq.OnComplete(() => 
        {
            CompleteCoinGrant();
        });
    }

    public Sequence PlayOutroAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        // Timeline: nudge up to anchored Y 20 over 0–0.3 s, drop below by the body height over
        // 0.32–0.52 s, fade out over 0.42–0.52 s, then close at 0.52 s when both end.
        sequence.Insert(0, _popupBodyRt.DOAnchorPosY(20,0.3f).SetEase(Ease.OutQuad));
        sequence.Insert(0.32f, _popupBodyRt.DOMoveY(-1 * _popupBodyRt.rect.height, 0.2f).SetEase(Ease.InQuad));
        sequence.Insert(0.42f, _popupBodyCanvasGroup.DOFade(0, 0.1f));
        sequence.InsertCallback(0.52f, HardwareBackButtonPressed);

        return sequence;
    }

    private void CompleteCoinGrant()
    {
        // Purchase bookkeeping and game-data refresh run before the coins are added.
        IAPManager.instance.CheckAndProcessSpecialIAPPackPurchase(_specialIapPackage.productId);
        Game.GameInstance.UpdateIapGameDataParams();

        Economy.Instance.AddCoins(
            _specialIapPackage.totalGrantValue,
            "purchase",
            _specialIapPackage.price.Substring(1).Trim(),  //will get currency from price so "$0.99" will be "0.99"
            _specialIapPackage.dollarPrice.Substring(1).Trim() //will get dollar price so "$0.99" will be "0.99"
            );
        // The gratification popup reuses the pack art that this popup showed.
        PSScreenManager.ShowPopup<IapPurchaseGratificationPopup>(_specialIapPackage, _masterPackArtSpriteReference.GetAsset());
        CoinsCounter.RaiseOnRefreshEconomy();
    }

    public void CloseButtonClicked()
    {
        // Logs the close event before hiding, whether the close comes from the button or from
        // GrantCoinsAfterPurchase.
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "close");
        SoundController.instance.PlayTapSound();

        CheckHide();
    }
    #endregion
}
