/*
 * A second layout of the tiered coin-pack offer, shown only when Experiments.PopupUi is non-zero.
 * It resolves the tier and package the same way as MasterPackPopup and builds on
 * BaseDealsAndSalesPopup. PostShow first runs the base, then fills the texts, art and countdown in
 * SetupUI. A successful purchase closes the popup at once and grants coins right away, with no
 * outro sequence to wait on. The layout is rebuilt after the intro so the timer row fits its text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;
using WELREREN;
using WellaLor;
using System;
using StateMachine;
using static IAPManager;
using ZallaVan;
using Obsario.Ads;
using Obsario.Economy;
using Obsario.Vibration;
using DG.Tweening;

public class MasterPackPopupNew : BaseDealsAndSalesPopup {
    
    private const string TYPE_TRACK = "type_%TIER%";
    private const string PERCENT_EXTRA = "#VALUE#% EXTRA";
    private const string FREE_COIN_TEXT = "+ #VALUE# Coins";

    string _gameIDForTracking = "";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] WELRERENImage background;
    [SerializeField] WELRERENText buyButtonText;
    [SerializeField] WELRERENText coinsValueText;
    [SerializeField] WELRERENText freeCoinsText;
    [SerializeField] WELRERENText percentExtraText;
    [SerializeField] WELRERENText timeLeftText;
    [SerializeField] WELRERENImage artImageHolder;
    [SerializeField] WELRERENImage coinStack;
    [SerializeField] RectTransform timerHolder;
    [SerializeField] RectTransform timer;

    [Space]
    [Header("BUNDLE REFERENCES")]
    [SerializeField] AssetBundleReference<Sprite> masterPackArtBundleReference;
    [SerializeField] AssetBundleReference<Sprite> masterPackBgBundleReference;
    [SerializeField] AssetBundleReference<Sprite> masterPackCoinStackBundleReference;
    /// <summary>
    /// Used for the coinStack image in this popup, while masterPackCoinStackBundleReference
    /// supplies the sprite passed to the gratification popup.
    /// </summary>
    [SerializeField] AssetBundleReference<Sprite> coinStackBundleReference;
    

    SpecialIAPPackageDetails _iapPackageDetails;
    IAPPackage _specialIapPackage;
    string _trackC = "";
    SpecialIAPPackageTiers _tier;

    /// <summary>
    /// When true and no tier is available, SetupUI fills the popup with the NonPayer package so the
    /// layout can still be shown.
    /// </summary>
    public static bool showDummyData = false;

    #region PUBLIC METHODS
    public static bool CheckPopupRequirements()
    {
        if (Experiments.PopupUi == 0) return false;
        if (IAPManager.instance != null && IAPManager.instance.CanShowSpecialTieredPackGrabNowPopup()) return true;
        return false;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            _gameIDForTracking = StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
        }

        _tier = IAPManager.instance.GetIAPOptimisationPackToShow();

        if (_tier != SpecialIAPPackageTiers.None)
        {
            // As in MasterPackPopup, the package is looked up by product ID in the pricing table,
            // and only when both dictionaries hold the tier.
            if (IAPOptimizationSpecialPackages.ContainsKey(_tier) && RuntimeWrapper.SpecialIAPPackageDetails.ContainsKey(_tier))
            {
                IAPPackage relevantIAPPackage = IAPOptimizationSpecialPackages[_tier];
                _specialIapPackage = PricingIapOptimizationSpecialPackagesByProductID[relevantIAPPackage.productId];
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

        // Sets the base class's trackO to "iap_deal" before base.Initialize runs.
        trackO = "iap_deal";

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // Unlike MasterPackPopup, the base PostShow runs before the UI is filled in.
        base.PostShow();
        SetupUI();
        // Records the time under MasterPackPopup's key, so both layouts share one last-shown
        // timestamp.
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<MasterPackPopup>(PSUtil.GetCurrentTimestamp(), false);

        SoundController.instance.PlaySpecialIAPPopupSound();
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "view");
    }

    void SetupUI()
    {
        // The substitute package is taken straight from the tier map, not from the pricing table
        // that Initialize uses.
        if (showDummyData && _tier == SpecialIAPPackageTiers.None)
        {
            _tier = SpecialIAPPackageTiers.NonPayer;
            _specialIapPackage = IAPOptimizationSpecialPackages[SpecialIAPPackageTiers.NonPayer];
        }

        // The countdown is registered only when some save data exists, and no text prefix is given
        // here.
        if (IAPManager.IapOptimisationPackageSaveData.Count > 0)
        {
            IAPOptimizationPackageSaveData iapOptimizationPackageSaveData = IAPManager.IapOptimisationPackageSaveData[_tier];
            TimeManager.Instance.RegisterTextComponentToBeUpdated(timeLeftText, iapOptimizationPackageSaveData.lastSurfacingEndTime,TimeManager.TimerFormat.HMS);
        }

        buyButtonText.text = _specialIapPackage.price;
        // With total 1200 and free 200 the texts become "1000", "+ 200 Coins" and "20% EXTRA".
        float actualCoins = _specialIapPackage.totalGrantValue - _specialIapPackage.freeGrantValue;
        int percentCoinsExtra = (int)((_specialIapPackage.freeGrantValue / actualCoins) * 100);
        coinsValueText.text = actualCoins.ToString();
        freeCoinsText.text = FREE_COIN_TEXT.Replace("#VALUE#", _specialIapPackage.freeGrantValue.ToString());
        percentExtraText.text = PERCENT_EXTRA.Replace("#VALUE#", percentCoinsExtra.ToString());
        artImageHolder.sprite = masterPackArtBundleReference.GetAsset();
        background.sprite = masterPackBgBundleReference.GetAsset();
        coinStack.sprite= coinStackBundleReference.GetAsset();
    }

    public override void OnIntroAnimationComplete()
    {
        // Turns the layout group on only after the intro. The inner timer is rebuilt first, so the
        // holder is sized from the timer's updated width.
        timerHolder.GetComponent<HorizontalLayoutGroup>().enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(timer);
        LayoutRebuilder.ForceRebuildLayoutImmediate(timerHolder);
    }
    public override void DoBeforeHide()
    {
        // Unregisters the countdown text that SetupUI may have registered with TimeManager.
        TimeManager.Instance.UnregisterUpdatedTextComponent(timeLeftText);
        base.DoBeforeHide();
    }

    public void BuyButtonClicked()
    {
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "buy");
        SoundController.instance.PlayTapSound();
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else if (Economy.Instance.TotalCoins + _specialIapPackage.totalGrantValue > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING);
        }
        else
        {
            // Clearing the static delegate first leaves GrantCoinsAfterPurchase as its only
            // subscriber.
            IAPManager.packagePurchaseSuccessful = null;
            IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;
            bool result = IAPManager.instance.BuyProductID(_specialIapPackage.productId);
        }
    }

    private void GrantCoinsAfterPurchase(string productId)
    {
        // Goes through CloseButtonClicked, so a successful purchase also logs a close event and
        // plays the tap sound. The coins are granted straight after, without waiting for the popup
        // to finish hiding.
        CloseButtonClicked();
        CompleteCoinGrant();
    }

    private void CompleteCoinGrant()
    {
        IAPManager.instance.CheckAndProcessSpecialIAPPackPurchase(_specialIapPackage.productId);
        Game.GameInstance.UpdateIapGameDataParams();

        Economy.Instance.AddCoins(
            _specialIapPackage.totalGrantValue,
            "purchase",
            _specialIapPackage.price.Substring(1).Trim(),  //will get currency from price so "$0.99" will be "0.99"
            _specialIapPackage.dollarPrice.Substring(1).Trim() //will get dollar price so "$0.99" will be "0.99"
            );
        // The gratification popup gets the master-pack coin stack sprite, not the art shown in
        // this popup.
        PSScreenManager.ShowPopup<IapPurchaseGratificationPopup>(_specialIapPackage, masterPackCoinStackBundleReference.GetAsset());
        CoinsCounter.RaiseOnRefreshEconomy();
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", _gameIDForTracking, _trackC, "iap_deal", "close");
        SoundController.instance.PlayTapSound();

        // Hides through CheckHide, the same path a plain close tap takes.
        CheckHide();
    }
    #endregion
}
