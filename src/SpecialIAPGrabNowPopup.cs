/*
 * Shows a popup that advertises a special tiered coin pack. CheckPopupRequirements decides whether
 * it may appear. Initialize picks the tier from IAPManager and looks up the matching package,
 * details and tracking label. PostShow then fills the price, coin amounts, claimed percentage and
 * countdown, registering the countdown text with TimeManager, and DoBeforeHide unregisters it.
 * IntroAnimation slides the panel up and reveals the close button after a delay taken from the
 * package details.
 */
using System;
using DG.Tweening;
using WellaLor;
using StateMachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpecialIAPGrabNowPopup : PopupScreen
{
    private const string OFFER_ENDS_IN_PREFIX = "Time left: ";
    private const string COIN_BAG_ASSET_NAME = "coin_bag";
    /// <summary>
    /// Initialize replaces the %TIER% placeholder with 1, 2 or 3 depending on the tier.
    /// </summary>
    private const string TYPE_TRACK = "type_%TIER%";
    private const string PERCENT_EXTRA = "#VALUE#% EXTRA";
    private const string CLAIMED_PERCENT_STRING = "#PERCENT#% Claimed";

    private const float CLOSE_BUTTON_APPEAR_DURATION = 0.25f;

    [SerializeField] private Image background;
    [SerializeField] private RectTransform mainPanel;
    [SerializeField] private TMP_Text claimedPercentageText;
    [SerializeField] private TMP_Text buyButtonText;
    [SerializeField] private Image coinBagImage;
    [SerializeField] private TMP_Text coinsValueText;
    [SerializeField] private TMP_Text normalCoinsText;
    [SerializeField] private TMP_Text percentExtraText;
    [SerializeField] private TMP_Text timeLeftText;
    [SerializeField] private ProgressBar claimedProgressBar;
    [SerializeField] private CanvasGroup closeButton;

    private SpecialIAPPackageDetails _iapPackageDetails;
    private IAPPackage _specialIapPackage;

    private SpecialIAPPackageTiers _tier;

    private Sprite _coinBagSprite;

    private string _gameIDForTracking = "";
    /// <summary>
    /// Stays empty when the tier is None or not one of the three handled tiers, so the tracking
    /// calls then send an empty label.
    /// </summary>
    private string _trackC = "";

    /// <summary>
    /// Loaded on first access and cached in the field, so later shows reuse the same sprite.
    /// </summary>
    private Sprite CoinBagSprite
    {
        get
        {
            if (_coinBagSprite == null)
            {
                _coinBagSprite = (Sprite) WordOnAssetLoader.LoadAsset(_coinBagSprite,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, COIN_BAG_ASSET_NAME, "common");
            }

            return _coinBagSprite;
        }
    }

    public static bool CheckPopupRequirements()
    {
        // True only when the home screen revamp experiment is 0 and an IAPManager exists that
        // allows the popup. Because && short-circuits, the last call is never made on a missing
        // manager.
        return Experiments.HomeScreenRevamp == 0 && IAPManager.instance != null &&
               IAPManager.instance.CanShowSpecialTieredPackGrabNowPopup();
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The tracking game id stays an empty string when no game is being played.
        if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            _gameIDForTracking = StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
        }

        _tier = IAPManager.instance.GetIAPOptimisationPackToShow();
        if (_tier != SpecialIAPPackageTiers.None)
        {
            // The package and details are assigned only when both dictionaries contain the tier;
            // otherwise this method leaves them unassigned.
            if (IAPManager.IAPOptimizationSpecialPackages.ContainsKey(_tier) &&
                RuntimeWrapper.SpecialIAPPackageDetails.ContainsKey(_tier))
            {
                _specialIapPackage = IAPManager.IAPOptimizationSpecialPackages[_tier];
                _iapPackageDetails = RuntimeWrapper.SpecialIAPPackageDetails[_tier];
            }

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
        // Initialize must run first, because this reads _tier, _iapPackageDetails and
        // _specialIapPackage, which it sets.
        IAPOptimizationPackageSaveData packageSaveData = IAPManager.IapOptimisationPackageSaveData[_tier];
        int claimedPercentage = IAPManager.instance.GetSpecialTieredPackClaimedPercentage(_iapPackageDetails);
        claimedPercentageText.text = CLAIMED_PERCENT_STRING.Replace("#PERCENT#", claimedPercentage.ToString());
        claimedProgressBar.SetFillAmount(claimedPercentage);

        buyButtonText.text = _specialIapPackage.price;
        float normalCoins = _specialIapPackage.totalGrantValue - _specialIapPackage.freeGrantValue;
        // normalCoins is a float, so this is not integer division. For example, total 1200 and
        // free 200 give normal 1000, and 200 / 1000 * 100 = 20, shown as "20% EXTRA". The int cast
        // truncates, so 150 free over 900 normal shows 16.
        int percentExtra = (int) ((_specialIapPackage.freeGrantValue / normalCoins) * 100);
        coinBagImage.sprite = CoinBagSprite;
        coinsValueText.text = _specialIapPackage.totalGrantValue + " Coins";
        normalCoinsText.text = normalCoins.ToString();
        percentExtraText.text = PERCENT_EXTRA.Replace("#VALUE#", percentExtra.ToString());
        // TimeManager keeps this text counting down to lastSurfacingEndTime with the "Time left: "
        // prefix until DoBeforeHide unregisters it.
        TimeManager.Instance.RegisterTextComponentToBeUpdated(timeLeftText, packageSaveData.lastSurfacingEndTime,
            TimeManager.TimerFormat.HMS, OFFER_ENDS_IN_PREFIX);
        // Records the current timestamp as the last time this popup type was shown.
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<SpecialIAPGrabNowPopup>(PSUtil
            .GetCurrentTimestamp());
        SoundController.instance.PlaySpecialIAPPopupSound();

        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "view");
        base.PostShow();
    }

    public override void DoBeforeHide()
    {
        // Unregistered before hiding so TimeManager stops writing to this text while the popup is
        // gone.
        TimeManager.Instance.UnregisterUpdatedTextComponent(timeLeftText);
        base.DoBeforeHide();
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(mainPanel, background);
        ShowCloseButtonWithDelay();
    }

    private void ShowCloseButtonWithDelay()
    {
        // The button starts invisible and unclickable.
        closeButton.alpha = 0;
        closeButton.blocksRaycasts = false;
        closeButton.interactable = false;

        // The fade waits PopupCloseButtonDuration and then runs for CLOSE_BUTTON_APPEAR_DURATION
        // seconds. OnKill fires when DOTween kills the tween, which with default auto-kill
        // includes completion, so the button becomes clickable once it has faded in or if the
        // tween is killed early.
        closeButton
            .DOFade(1, CLOSE_BUTTON_APPEAR_DURATION)
            .SetDelay(_iapPackageDetails.PopupCloseButtonDuration)
            .OnKill(() =>
            {
                closeButton.blocksRaycasts = true;
                closeButton.interactable = true;
            });
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The callback runs in OnKill, so the caller is notified once the close tween ends or is
        // killed.
        AnimationManager.instance.CloseSlideupPopupNew(mainPanel, background).OnKill(() => { outroCallback?.Invoke(); });
    }

    public void BuyButtonClicked()
    {
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "buy");
        SoundController.instance.PlayTapSound();
        // Passes "iap_deal" as the source and the current tier to the store screen; the popup is
        // not hidden here.
        UIController.instance.ShowStoreScreen(true, "iap_deal", _tier);
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "close");
        SoundController.instance.PlayTapSound();
        CheckHide();
    }
}
