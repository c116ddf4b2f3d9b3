/*
 * Configures a store card for one of two coin bundle types, master or starter, and runs its
 * purchase. Init stores the package, type and optional special-package details, then runs setup
 * steps that fill texts, background gradient, art, claim progress, free-percent tag, tracking
 * tier, price and ministore width. BuyButtonClicked sends click tracking, checks connectivity and
 * the coin cap, registers GrantCoinsAfterPurchase on IAPManager's static success delegate and
 * starts the purchase. On success the grant waits for the mini store's outro animation when that
 * popup is on top, then adds coins, shows the gratification popup and refreshes the store and
 * counters.
 */
using System.Text;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;

public class IAPBundlePack : MonoBehaviour
{
    private const string MASTER_PACK_STRING = "Master Pack";
    private const string STARTER_PACK_STRING = "Starter Pack";
    /// <summary>
    /// The #PERCENT# and %TIER% tokens in these templates are swapped for numbers with string
    /// Replace at setup time.
    /// </summary>
    private const string CLAIMED_PERCENT_STRING = "#PERCENT#% Claimed! Hurry!";
    private const string FREE_PERCENT_EXTRA_STRING = "#PERCENT#% Extra";
    private const string TYPE_TRACK = "type_%TIER%";

    /// <summary>
    /// Width given to the card's RectTransform when it sits in MiniStorePoupV2 under non-V1 popup
    /// UI; the height is kept.
    /// </summary>
    private const int MINISTORE_PANEL_WIDTH = 960;

    private static readonly WELRERENColorInPalette MASTER_PACK_BG_COLOR_1 = new WELRERENColorInPalette(WELRERENColorType.Accent_DeepBlue, WELRERENIndexInPalette._2);
    private static readonly WELRERENColorInPalette MASTER_PACK_BG_COLOR_2 = new WELRERENColorInPalette(WELRERENColorType.Accent_DeepBlue, WELRERENIndexInPalette._4);
    /// <summary>
    /// Master pack art is offset and enlarged by these; the starter pack resets the art holder to
    /// unit scale at the origin.
    /// </summary>
    private static readonly Vector2 MASTER_PACK_POSITION = new Vector2(-51f, 18f);
    private static readonly Vector3 MASTER_PACK_SCALE = new Vector3(1.33f, 1.33f, 1f);
    
    private static readonly WELRERENColorInPalette STARTER_PACK_BG_COLOR_1 = new WELRERENColorInPalette(WELRERENColorType.Accent_Pink, WELRERENIndexInPalette._3);
    private static readonly WELRERENColorInPalette STARTER_PACK_BG_COLOR_2 = new WELRERENColorInPalette(WELRERENColorType.Accent_Purple, WELRERENIndexInPalette._4);

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _packText;
    [SerializeField] private WELRERENText _coinstValueText;
    [SerializeField] private WELRERENText _iapPackagePriceText;
    [SerializeField] private WELRERENText _freePercentText;
    [SerializeField] private GameObject _freePercentTag;
    [SerializeField] private WELRERENGradient _bgWelrerenGradient;
    [SerializeField] private WELRERENImage _artHolderImage;
    [SerializeField] private WELRERENText _masterPackClaimedText;
    [SerializeField] private ProgressBar _masterPackClaimedProgressBar;
    [SerializeField] private RectTransform _artHolderRt;
    [SerializeField] private WELRERENText _masterPackTimerText;
    [SerializeField] private RectTransform _iapBundlePackRectTransform;

    [Space]
    [Header("BUNDLE REFERENCES")]
    [SerializeField] private AssetBundleReference<Sprite> _masterPackArtSpriteBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _starterPackArtSpriteBundleReference;

    /// <summary>
    /// Set by Init and read by every setup step and by the purchase path, so Init must run before
    /// BuyButtonClicked.
    /// </summary>
    private IAPPackage _coinPackage;
    private IapBundlePackType _iapBundlePackType;
    /// <summary>
    /// Read by tier tracking and by the master pack claim steps.
    /// </summary>
    private SpecialIAPPackageDetails _specialIAPPackageDetails;
    /// <summary>
    /// Tracking label such as "type_2"; it stays unchanged when the tier matches none of the three
    /// cases.
    /// </summary>
    private string _tierTracking;

    /// <summary>
    /// The fields must be assigned before the Setup calls because every step reads them; calling
    /// Init again reconfigures the same card.
    /// </summary>
    public void Init(IAPPackage coinPackage, IapBundlePackType iapBundlePackType, SpecialIAPPackageDetails? specialIAPPackageDetails)
    {
        _coinPackage = coinPackage;
        _iapBundlePackType = iapBundlePackType;

        // Null leaves the previous details in place instead of clearing them; on the first Init
        // that is the struct default.
        if (specialIAPPackageDetails.HasValue)
        {
            _specialIAPPackageDetails = specialIAPPackageDetails.Value;
        }
       
        SetupPackText();
        SetupCoinsValueText();
        SetupBgColor();
        SetupArtHolderImage();
        SetupProgressBar();
        SetupFreePercentText();
        SetupTierForTracking();
        SetupPriceText();
        SetupPackWidthForMinistore();
    }

    /// <summary>
    /// Widens the card only for the non-V1 popup UI and only when the topmost base screen is the V2
    /// mini store; elsewhere the prefab width is kept.
    /// </summary>
    private void SetupPackWidthForMinistore()
    {
        if (Experiments.PopupUi == WELRERENConstants.PopupUi.V1)
            return;

        WellaLor.BaseScreen topMostScreen = PSScreenManager.GetTopMostBaseScreen();

        if (topMostScreen is MiniStorePoupV2)
        {
            _iapBundlePackRectTransform.sizeDelta = new Vector2(MINISTORE_PANEL_WIDTH, _iapBundlePackRectTransform.sizeDelta.y);
        }
    }

    private void SetupPackText()
    {
        // Any type other than MasterPack is labelled as a starter pack.
        _packText.text = _iapBundlePackType == IapBundlePackType.MasterPack ? MASTER_PACK_STRING : STARTER_PACK_STRING;
    }

    private void SetupCoinsValueText()
    {
        StringBuilder coinValueTextSb = new StringBuilder();
        
        // totalGrantValue includes the free coins (the free-percent step subtracts them from it),
        // so a 1200 grant shows "1200 Coins".
        coinValueTextSb.Append(_coinPackage.totalGrantValue);
        coinValueTextSb.Append(" ");
        coinValueTextSb.Append("Coins");
        
        _coinstValueText.text = coinValueTextSb.ToString();
    }

    private void SetupBgColor()
    {
        if (_iapBundlePackType == IapBundlePackType.MasterPack)
        {
            _bgWelrerenGradient.m_Color1_In_Palette = MASTER_PACK_BG_COLOR_1;
            _bgWelrerenGradient.m_Color2_In_Palette = MASTER_PACK_BG_COLOR_2;
        }
        else
        {
            _bgWelrerenGradient.m_Color1_In_Palette = STARTER_PACK_BG_COLOR_1;
            _bgWelrerenGradient.m_Color2_In_Palette = STARTER_PACK_BG_COLOR_2;
        }

        // Called after both colours are assigned so the gradient picks up the new palette entries.
        _bgWelrerenGradient.OnThemedSetup();
    }
    
    private void SetupArtHolderImage()
    {
        if (_iapBundlePackType == IapBundlePackType.MasterPack)
        {
            // Position and scale are set in both branches, so a reused card does not keep the
            // other type's layout.
            _artHolderImage.sprite = _masterPackArtSpriteBundleReference.GetAsset();
            _artHolderRt.anchoredPosition = MASTER_PACK_POSITION;
            _artHolderRt.localScale = MASTER_PACK_SCALE;
        }
        else
        {
            _artHolderImage.sprite = _starterPackArtSpriteBundleReference.GetAsset();
            _artHolderRt.localScale = Constants.VECTOR3_ONE;
            _artHolderRt.anchoredPosition = Constants.VECTOR3_ZERO;
        }
    }

    private void SetupProgressBar()
    {
        if (_iapBundlePackType == IapBundlePackType.MasterPack)
        {
            // The claim text, bar and timer are filled only when MasterPackClaimPerc.perc equals
            // 1; otherwise the bar is hidden.
            if (RuntimeWrapper.MasterPackClaimPerc.perc == 1)
            {
                _masterPackClaimedText.gameObject.SetActive(true);
                _masterPackClaimedProgressBar.gameObject.SetActive(true);

                // The returned integer is used both as the label number and as the bar's fill
                // value.
                int claimPercentage = IAPManager.instance.GetSpecialTieredPackClaimedPercentage(_specialIAPPackageDetails);
            
                _masterPackClaimedText.text = CLAIMED_PERCENT_STRING.Replace("#PERCENT#", claimPercentage.ToString());
                _masterPackClaimedProgressBar.SetFillAmount(claimPercentage);

                var surfacedItemData = IAPManager.IapOptimisationPackageSaveData[_specialIAPPackageDetails.Tier];
                StringBuilder sb = new StringBuilder("Time Left: ");
                // Remaining time is the tier's lastSurfacingEndTime minus the current timestamp,
                // formatted once here; nothing in this class refreshes it afterwards.
                sb.Append(TimeManager.GetTimeFormatted(surfacedItemData.lastSurfacingEndTime - PSUtil.GetCurrentTimestamp(), TimeManager.TimerFormat.HMNoSeperator, true));
                _masterPackTimerText.text = sb.ToString();
            }
            else
            {
                _masterPackClaimedProgressBar.gameObject.SetActive(false);
            }
        }
        else
        {
            // Starter packs hide both claim elements regardless of the claim flag.
            _masterPackClaimedText.gameObject.SetActive(false);
            _masterPackClaimedProgressBar.gameObject.SetActive(false);
        }
    }
    
    private void SetupFreePercentText()
    {
        // No free coins means no tag, and returning early skips the ratio below.
        if ( _coinPackage.freeGrantValue == 0 )
        {
            _freePercentTag.SetActive(false);
            return;
        }

        //Using total grant value - the free grant for calculating the general purchase grant
        float standardGrantValue = _coinPackage.totalGrantValue - _coinPackage.freeGrantValue;
        
        //Using that to get the percentage change
        int percentageChange = (int) ( _coinPackage.freeGrantValue / standardGrantValue * 100 ); 
        
        // Worked example: total 1200 and free 200 give a standard 1000, then 200 / 1000 * 100 =
        // 20, so "20% Extra"; the int cast truncates, so 33.3 becomes 33.
        _freePercentText.text = FREE_PERCENT_EXTRA_STRING.Replace("#PERCENT#", percentageChange.ToString());
        _freePercentTag.SetActive(true);
    }

    private void SetupTierForTracking()
    {
        // NonPayer, PayerNoRecentPurchase and PayerRecentPurchase map to type_1, type_2 and
        // type_3; the label goes out with master pack click events.
        SpecialIAPPackageTiers specialIAPPackageTier = _specialIAPPackageDetails.Tier;
        switch (specialIAPPackageTier)
        {
            case SpecialIAPPackageTiers.NonPayer:
                _tierTracking = TYPE_TRACK.Replace("%TIER%","1");
                break;
            case SpecialIAPPackageTiers.PayerNoRecentPurchase:
                _tierTracking = TYPE_TRACK.Replace("%TIER%","2");
                break;
            case SpecialIAPPackageTiers.PayerRecentPurchase:
                _tierTracking = TYPE_TRACK.Replace("%TIER%","3");
                break;
        }
    }

    private void SetupPriceText()
    {
        _iapPackagePriceText.text = _coinPackage.price;
    }

    /// <summary>
    /// Tracking is sent before the connectivity and limit checks, so taps that end offline or over
    /// the cap are still counted.
    /// </summary>
    public void BuyButtonClicked()
    {
        SendIapBundleClickTracking();
        
        // play tap sound
        SoundController.instance.PlayTapSound();

        // check for internet
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
            return;
        }
        
        // Check for coin upper limit
        if (Economy.Instance.TotalCoins + _coinPackage.totalGrantValue > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            // Exceeding the cap by even one coin blocks the purchase, and nothing is registered on
            // IAPManager in this branch.
            UIController.instance.ShowToaster("You have reached your limit!",
                Toaster.Type.WARNING, 2f, null);
        }
        else
        {
            // The success delegate is static and shared; clearing it first leaves only this card's
            // handler, so a card tapped earlier cannot also grant coins for this purchase.
            IAPManager.packagePurchaseSuccessful = null;
            IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;

            // Coins are granted later, in GrantCoinsAfterPurchase, when IAPManager invokes the
            // success delegate.
            bool success = IAPManager.instance.BuyProductID(_coinPackage.productId);
        }
    }
    
    /// <summary>
    /// When the V2 mini store is the topmost base screen, the grant waits for its outro animation,
    /// so the gratification popup opens after the mini store closes; the success flag is set before
    /// the animation starts.
    /// </summary>
    private void GrantCoinsAfterPurchase(string productId)
    {
        WellaLor.BaseScreen topMostScreen = PSScreenManager.GetTopMostBaseScreen();

        if (topMostScreen is MiniStorePoupV2)
        {
            MiniStorePoupV2.instance.SetPurchaseSuccessBoolean();
            Sequence closeAnimSequence = MiniStorePoupV2.instance.PlayOutroAnimation();
            closeAnimSequence.OnComplete(() =>
            {
                CompleteCoinGrant();
            });
        }
        else
        {
            CompleteCoinGrant();
        }
    }
    
    /// <summary>
    /// Special-pack processing and the game data update run before the coins are added, and the
    /// economy refresh follows the popup.
    /// </summary>
    private void CompleteCoinGrant()
    {
        IAPManager.instance.CheckAndProcessSpecialIAPPackPurchase(_coinPackage.productId);
        Game.GameInstance.UpdateIapGameDataParams();
        // Substring(1) drops the first character of each price string before trimming, so "$4.99"
        // becomes "4.99"; both strings must be non-empty.
        Economy.Instance.AddCoins(_coinPackage.totalGrantValue, "purchase", _coinPackage.price.Substring(1).Trim(), _coinPackage.dollarPrice.Substring(1).Trim());
        // The popup reuses this card's art sprite as its coin image.
        PSScreenManager.ShowPopup<IapPurchaseGratificationPopup>(_coinPackage, _artHolderImage.sprite);
        CoinsCounter.RaiseOnRefreshEconomy(false, -1);

        // Only when the full store exists and is the topmost tweened screen does it re-evaluate
        // which special package to show after this purchase.
        if (StoreScreenV2.instance != null)
        {
            WellaLor.BaseScreen topMostScreen = PSScreenManager.GetTopMostTweenedScreen();
            if (topMostScreen is StoreScreenV2)
            {
                StoreScreenV2.instance.CheckAndShowSpecialIapPackage();   
            }
        }
    }
    
    /// <summary>
    /// Starter packs log two store counters directly, master packs use the tier-aware tracking
    /// below, and other types send nothing.
    /// </summary>
    private void SendIapBundleClickTracking()
    {
        if (_iapBundlePackType == IapBundlePackType.StarterPack)
        {
            Track.TrackCounter("dialog","","","store","b_"+ _coinPackage.totalGrantValue.ToString(),"","","","");
            Track.TrackCounter("main","footer","store","starter_pack","","","","","");
        }
        else if (_iapBundlePackType == IapBundlePackType.MasterPack)
        {
            SendSpecialIapBundleClickTracking();
        }
    }

    private void SendSpecialIapBundleClickTracking()
    {
        // The category defaults to "game" and becomes "store" when StoreScreenV2 is the topmost
        // tweened screen; the same check gates the store dialog event.
        string categoryToCheck = "game";
        WellaLor.BaseScreen topMostTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        bool isStoreScreen = topMostTweenedScreen is StoreScreenV2;
        if (isStoreScreen)
        {
            categoryToCheck = "store";
        }
        
        Track.TrackCounter("main","footer", categoryToCheck, "master_pack", _tierTracking, "", "", "", "");

        // The mini store check uses the topmost base screen, a separate lookup from the tweened
        // one above, so more than one dialog event can fire for a single tap.
        WellaLor.BaseScreen topMostBaseScreen = PSScreenManager.GetTopMostBaseScreen();
        if (topMostBaseScreen is MiniStorePoupV2)
        {
            Track.TrackCounter("dialog", "",  "", "mini_store", "master_pack", "", "", "", "");
        }
        
        if (isStoreScreen)
        {
            Track.TrackCounter("dialog", "",  "", "store", "master_pack",  _tierTracking, "", "", "");
        }
    }
}
