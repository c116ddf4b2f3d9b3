/*
 * Offers the player a no-ads pack during a game. The static CanShowPopup decides whether the offer
 * may appear, and the popup then shows the price, any discount and any bonus coins for the package
 * type that NoAdsManager reports. The type lives in a static field: CanShowPopup sets it, and
 * PostShow sets it again before the view and every tracking call use it. Showing records a
 * timestamp and a shown count in LastScreenShownTimes. Buying, closing and tapping out all close
 * through HardwareBackButtonPressed, which reports OnNoAdsPopupShowComplete unless a purchase
 * succeeded, and Experiments.PopupUi switches between animated and plain showing.
 */
using System;
using System.Text;
using Coffee.UIExtensions;
using ZallaVan;
using WELREREN;
using StateMachine;
using UnityEngine;
using WellaLor;

using k = Constants.k;

public class NoAdsPackagePopup : BaseDealsAndSalesPopup
{
    [SerializeField]
    private WELRERENImage bgImage;
    [SerializeField]
    private WELRERENImage coinStack1;
    [SerializeField]
    private WELRERENImage coinStack2;
    [SerializeField]
    private GameObject bgCoins;
    [SerializeField]
    private WELRERENImage cloudImage;
    [SerializeField]
    private GameObject additionCoinsSection;
    [SerializeField]
    private GameObject slashedPrice;
    [SerializeField]
    private WELRERENText slashedPriceValue;
    [SerializeField]
    private WELRERENText offeredPrice;
    [SerializeField]
    private WELRERENText freeCoinsValue;
    [SerializeField]
    private WELRERENImage textDImage;
    [SerializeField]
    private WELRERENImage textAImage;
    [SerializeField]
    private WELRERENImage textSImage;
    [SerializeField]
    private WELRERENImage blockImage;
    [SerializeField]
    private WELRERENImage owlImage;
    [SerializeField]
    private WELRERENImage featherImage;
    [SerializeField]
    private UIShiny[] _uiShinyComponents;
    [SerializeField]
    private GameObject[] particleAnimationComponents;
    [SerializeField]
    private GameObject popupPanel;
    [SerializeField]
    private WELRERENImage additionalCoinStack;
    [SerializeField]
    private AssetBundleReference<Sprite> popupBgBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> coinStackBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> cloudImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> textDImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> textAImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> textSImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> blockImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> owlImageReference;
    [SerializeField]
    private AssetBundleReference<Sprite> featherImageReference;

    /// <summary>
    /// Set only after a successful purchase; while it is true, closing the popup does not raise
    /// OnNoAdsPopupShowComplete.
    /// </summary>
    private bool _isPurchaseAnimationInProgress = false;
    /// <summary>
    /// Static so the static CanShowPopup can store the type it checked; it is shared by every
    /// instance and is overwritten on each check and on each PostShow.
    /// </summary>
    private static NoAdsPackageType _noAdsPackageType;
    private MultiPlayerGame _currentGame;

    public override BaseScreen Initialize(params object[] parameters)
    {
        _currentGame = StateMachineManager.Instance.CurrentlyPlayedGame;
        // Both gameboard ad flags are cleared as soon as the popup is set up, so a later
        // CanShowPopup call fails its AdShownOnGameBoard check until that flag is set again.
        NoAdsManager.Instance.AdShownOnGameBoard = false;
        NoAdsManager.Instance.AdShownOnGameBoardCompleted = false;
        trackO = "no_ads";
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        // With PopupUi at 1 or more, the base intro runs and the particle objects are switched on;
        // below 1, the panel is simply activated with no intro animation.
        if (Experiments.PopupUi >= 1)
        {
            base.IntroAnimation();
            foreach (GameObject particleAnimationComponent in particleAnimationComponents) particleAnimationComponent.SetActive(true);
        }
        else
        {
            popupPanel.SetActive(true);
        }
    }

    public override void OutroAnimation(Action outroCallback)
    {
        if (Experiments.PopupUi >= 1)
            base.OutroAnimation(outroCallback);
        else
        {
            // Without the base outro, the callback is invoked at once so hiding still completes.
            outroCallback?.Invoke();
        }
    }
    
    public override void PostShow()
    {
        _noAdsPackageType = NoAdsManager.Instance.GetNoAdsPackageType();
        SetupPopupView(_noAdsPackageType);
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<NoAdsPackagePopup>(PSUtil.GetCurrentTimestamp());
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<NoAdsPackagePopup>();
        SendTracking(k.view);
        // In the animated variant only, the sheen on the art starts 0.5 s after showing.
        if (Experiments.PopupUi >= 1)
            Invoke(nameof(PlaySheenOnArtImage), 0.5f);
    }
    
    private void PlaySheenOnArtImage()
    {
        foreach (UIShiny uiShiny in _uiShinyComponents)
        {
            uiShiny.Play();
        }
    }

    private void SendTracking(string track_f)
    {
        string package_type_c = Constants.PACKAGE_TYPE_TO_TRACK_C[_noAdsPackageType];
        StringBuilder track_o = new StringBuilder();
        // _currentGame is captured in Initialize, so every tracking call describes the game that
        // was current when the popup opened.
        track_o.Append(_currentGame.GetGameIdForTracking());

        // The second tracking field joins interstitials shown today, turns played today and the
        // current player's round number with underscores; for example, 4 interstitials, 12 turns
        // and round 3 give 4_12_3.
        StringBuilder track_o2 = new StringBuilder();
        track_o2.Append(GamesAdsManager.instance.InterstitialShownToday);
        track_o2.Append("_");
        track_o2.Append(EngagementMetrics.Instance.GetTotalTurnsPlayedToday());
        track_o2.Append("_");
        track_o2.Append(_currentGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo);
        
        StringBuilder track_o3 = new StringBuilder();
        track_o3.Append(LastScreenShownTimes.Instance.GetPersistentTotalShownCountForScreen<NoAdsPackagePopup>());
        
        Track.TrackCounter(k.dialog, track_o.ToString(), package_type_c,  k.no_ads, track_f, track_o2.ToString(),track_o3.ToString(), k.empty, k.empty);
    }

    public static bool CanShowPopup()
    {
        // A last move in round 5 vetoes the offer and clears AdShownOnGameBoard; with no current
        // game the comparison is false, and the remaining checks run.
        if (StateMachineManager.Instance.CurrentlyPlayedGame?.CurrentPlayer.LastPlayedMove.PlayerRoundNo == 5)
        {
            NoAdsManager.Instance.AdShownOnGameBoard = false;
            return false;
        }
        
        _noAdsPackageType = NoAdsManager.Instance.GetNoAdsPackageType();
        long lastScreenShownTimestamp = LastScreenShownTimes.Instance.GetPersistentLastScreenShownTimestamp<NoAdsPackagePopup>();
        // Rejects the offer when no ad was shown on the gameboard, when a no-ads package is
        // already active, when the popup was last shown zero days ago, or when NoAdsManager
        // reports no package type.
        if (!NoAdsManager.Instance.AdShownOnGameBoard || !(!NoAdsManager.Instance.IsNoAdsPackageActive() && PSUtil.GetDaysDiffBetweenTimestamps(PSUtil.GetCurrentTimestamp(), lastScreenShownTimestamp) != 0) || _noAdsPackageType == NoAdsPackageType.None)
        {
            return false;
        }

        long totalShownCount = LastScreenShownTimes.Instance.GetPersistentTotalShownCountForScreen<NoAdsPackagePopup>();

        // Each type is capped by one entry of the runtime Payer or NonPayer arrays. For example, a
        // Discounted offer shown twice with NonPayer[1] equal to 3 may show again, but it may not
        // once the count reaches 3. Only Basic picks its cap by whether the player is a payer, and
        // types without a case return false.
        switch (_noAdsPackageType)
        {
            case NoAdsPackageType.Basic:
                if (Game.GameInstance.IsPayer)
                {
                    if (totalShownCount >= RuntimeWrapper.NoAdsPackageRuntime.Payer[0])
                    {
                        return false; 
                    }
                }
                else
                {
                    if (totalShownCount >= RuntimeWrapper.NoAdsPackageRuntime.NonPayer[0])
                    {
                        return false;
                    }
                }
                return true;
                
            case NoAdsPackageType.Discounted:
                return totalShownCount < RuntimeWrapper.NoAdsPackageRuntime.NonPayer[1];

            case NoAdsPackageType.DiscountedPlusCoins:
                return totalShownCount < RuntimeWrapper.NoAdsPackageRuntime.NonPayer[2];

            case NoAdsPackageType.BasicPlusCoins:
                return totalShownCount < RuntimeWrapper.NoAdsPackageRuntime.Payer[1];
        }
        return false;
    }

    private void SetupPopupView(NoAdsPackageType noAdsPackageType)
    {
        // The Basic package is fetched as well, because the discounted variants show its price as
        // the slashed price.
        IAPPackage iapPackage = NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(noAdsPackageType);
        IAPPackage basicNoAdsIapPackage = NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(NoAdsPackageType.Basic);
        
        bgImage.sprite = popupBgBundleReference.GetAsset();
        cloudImage.sprite = cloudImageBundleReference.GetAsset();
        textAImage.sprite = textAImageBundleReference.GetAsset();
        textDImage.sprite = textDImageBundleReference.GetAsset();
        textSImage.sprite = textSImageBundleReference.GetAsset();
        blockImage.sprite = blockImageBundleReference.GetAsset();
        owlImage.sprite = owlImageReference.GetAsset();
        featherImage.sprite = featherImageReference.GetAsset();
        
        switch (noAdsPackageType)
        {
            // Basic and Discounted hide all coin art and the bonus section. Only the discounted
            // variants show the slashed price, and only the coin variants fill the coin-stack
            // sprites and the grant text.
            case NoAdsPackageType.Basic:
                bgCoins.SetActive(false);
                coinStack1.gameObject.SetActive(false);
                coinStack2.gameObject.SetActive(false);
                slashedPrice.SetActive(false);
                additionCoinsSection.SetActive(false);
                offeredPrice.text = iapPackage.price;
                break;
            
            case NoAdsPackageType.Discounted:
                bgCoins.SetActive(false);
                coinStack1.gameObject.SetActive(false);
                coinStack2.gameObject.SetActive(false);
                slashedPrice.SetActive(true);
                additionCoinsSection.SetActive(false);
                offeredPrice.text = iapPackage.price;
                slashedPriceValue.text = basicNoAdsIapPackage.price;
                break;
            
            case NoAdsPackageType.BasicPlusCoins:
                bgCoins.SetActive(true);
                coinStack1.sprite = coinStackBundleReference.GetAsset();
                coinStack2.sprite = coinStackBundleReference.GetAsset();
                slashedPrice.SetActive(false);
                additionCoinsSection.SetActive(true);
                additionalCoinStack.sprite = coinStackBundleReference.GetAsset();
                offeredPrice.text = iapPackage.price;
                freeCoinsValue.text = $"{iapPackage.totalGrantValue} coins";
                break;
            
            case NoAdsPackageType.DiscountedPlusCoins:
                bgCoins.SetActive(true);
                coinStack1.sprite = coinStackBundleReference.GetAsset();
                coinStack2.sprite = coinStackBundleReference.GetAsset();
                slashedPrice.SetActive(true);
                additionCoinsSection.SetActive(true);
                additionalCoinStack.sprite = coinStackBundleReference.GetAsset();
                offeredPrice.text = iapPackage.price;
                slashedPriceValue.text = basicNoAdsIapPackage.price;
                freeCoinsValue.text = $"{iapPackage.totalGrantValue} coins";
                break;
        }
        
    }

    public void BuyButtonClicked()
    {
        SendTracking(k.buy);
        // The callback runs on a successful purchase and receives the product id, which it does
        // not use.
        NoAdsManager.Instance.PurchaseNoAdsPack(_noAdsPackageType, OnPurchaseSuccessFull);
    }
    
    private void OnPurchaseSuccessFull(string productId)
    {
        // Setting the flag before closing keeps the purchase path from reporting
        // OnNoAdsPopupShowComplete.
        _isPurchaseAnimationInProgress = true;
        HardwareBackButtonPressed();
    } 
    
    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The close tracking is sent after HardwareBackButtonPressed returns.
        HardwareBackButtonPressed();
        SendTracking(k.close);
    }

    public override void HardwareBackButtonPressed()
    {
        if (!_isPurchaseAnimationInProgress)
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnNoAdsPopupShowComplete);
        }
        base.HardwareBackButtonPressed();
    }
    
    public override void DismissPopup()
    {
        // With PopupUi set to 2, tapping outside the popup does nothing; with any other setting,
        // it tracks a tap-out close and then closes.
        if (Experiments.PopupUi == 2) return;
        SendTracking(k.tap_out_close);
        HardwareBackButtonPressed();
    }
}
