/*
 * Fills a promo card for one of two special coin packs, preferring the tiered master pack and
 * falling back to the starter pack, then sends a purchase through IAPManager when the card is
 * clicked. Init picks the configuration, sets art, gradients, price and coin text, and stores the
 * chosen tier in _tier. CardClicked and the purchase callback both read _tier to know which
 * product and art apply, so Init must run before the card is clicked. A successful purchase runs
 * GrantCoinsAfterPurchase, which adds the coins, shows a gratification popup and raises
 * OnCoinPackPurchasedSuccessfully.
 */
using WELREREN;
using ZallaVan;
using PSEngine;
using TMPro;
using UnityEngine;

/// <summary>
/// Promo Card for right side Special IAP deals i.e. the master and starter pack
/// It has two configurations master pack and starter pack with different art and text.
/// </summary>
public class PromoCardRightIAPDeals : MonoBehaviour
{
    #region UI Components
    [SerializeField] private WELRERENText _headingText;
    [SerializeField] private WELRERENText _priceText;
    [SerializeField] private WELRERENText _coinValueText;
    [SerializeField] private WELRERENText _extraText;
    [SerializeField] private GameObject _extraTag;

    [Space(10)]

    [SerializeField] private WELRERENGradient _backgroundGradient;
    [SerializeField] private WELRERENGradient _coinValueGradient;

    [Space(10)]

    [SerializeField] private WELRERENImage _packArt;
    [SerializeField] private SpriteBundleReference _masterPackArtSpriteBundleReference;
    [SerializeField] private SpriteBundleReference _starterPackArtSpriteBundleReference;

    #endregion

    #region Static Variables

    private static readonly WELRERENColorInPalette MASTER_PACK_BG_COLOR_1 = new WELRERENColorInPalette(WELRERENColorType.Accent_DeepBlue, WELRERENIndexInPalette._2);
    private static readonly WELRERENColorInPalette MASTER_PACK_BG_COLOR_2 = new WELRERENColorInPalette(WELRERENColorType.Accent_DeepBlue, WELRERENIndexInPalette._4);

    private static readonly WELRERENColorInPalette STARTER_PACK_BG_COLOR_1 = new WELRERENColorInPalette(WELRERENColorType.Accent_Pink, WELRERENIndexInPalette._3);
    private static readonly WELRERENColorInPalette STARTER_PACK_BG_COLOR_2 = new WELRERENColorInPalette(WELRERENColorType.Accent_Purple, WELRERENIndexInPalette._4);

    /// <summary>
    /// {VALUE} becomes the pack's total grant and {SIZE} the sprite size; for example, a total of
    /// 1200 and a font size of 50 give "1200&lt;size=39&gt;&lt;sprite index=2&gt;&lt;/size&gt;".
    /// </summary>
    private const string COIN_VALUE_STRING = "{VALUE}<size={SIZE}><sprite index=2></size>";

    private const string STARTER_PACK_STRING = "Starter Pack";
    private const string MASTER_PACK_STRING = "Master Pack";

    /// <summary>
    /// {VALUE} receives the integer percentage computed in the master-pack branch of Init; the
    /// starter pack hides this tag.
    /// </summary>
    private const string EXTRA_VALUE_STRING = "{VALUE}% extra";

    #endregion

    #region Tracking Constants

    /// <summary>
    /// %TIER% is replaced by a tier number: Init uses the enum's integer value, CardClicked uses
    /// fixed strings per tier.
    /// </summary>
    private const string TYPE_TRACK = "type_%TIER%";

    #endregion

    #region Events

    /// <summary>
    ///     Event raised when a special IAP pack has been purchased successfully
    /// </summary>
    public static System.Action OnCoinPackPurchasedSuccessfully;


    /// <summary>
    ///     Event raised when a Special IAP pack has been purchased successfully
    /// </summary>
    private static void RaiseOnCoinPackPurchasedSuccessfully()
    {
        OnCoinPackPurchasedSuccessfully?.Invoke();
    }

    #endregion

    /// <summary>
    /// None stands for the starter pack. The starter-pack branch of Init resets it to None, so a
    /// card showing the starter pack buys the starter pack on click.
    /// </summary>
    private SpecialIAPPackageTiers _tier = SpecialIAPPackageTiers.None;

    /// <summary>
    /// Chooses between the two configurations each time it is called, overwriting art, colours,
    /// texts and _tier. If neither pack can be shown, it logs an error and leaves the previous
    /// visuals and _tier unchanged, but still sends a view event with an empty type.
    /// </summary>
    public void Init()
    {
        string trackType = string.Empty;

        // The master pack wins whenever both packs qualify.
        if (CanShowTieredIapPackage())
        {
            _packArt.sprite = _masterPackArtSpriteBundleReference.GetAsset();

            _coinValueGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Accent_Pink, WELRERENIndexInPalette._1);
            _coinValueGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Accent_Purple, WELRERENIndexInPalette._1);
            _coinValueGradient.OnThemedSetup();

            _backgroundGradient.m_Color1_In_Palette = MASTER_PACK_BG_COLOR_1;
            _backgroundGradient.m_Color2_In_Palette = MASTER_PACK_BG_COLOR_2;
            _backgroundGradient.OnThemedSetup();

            _headingText.text = MASTER_PACK_STRING;

            // GetIAPOptimisationPackToShow is called again here after CanShowTieredIapPackage; the
            // tier used below depends on both calls returning the same value.
            _tier = IAPManager.instance.GetIAPOptimisationPackToShow();

            IAPPackage specialPack = IAPManager.IAPOptimizationSpecialPackages[_tier];
            // The package is looked up by tier, then its pricing entry by product id, so the tier
            // must exist in both dictionaries or the indexer throws.
            IAPPackage pricedPack = IAPManager.PricingIapOptimizationSpecialPackagesByProductID[specialPack.productId];
            float extraValue = pricedPack.totalGrantValue - pricedPack.freeGrantValue;
            // Example: total 1200 and free 200 give extraValue 1000 and (200 / 1000) * 100 = 20,
            // so the tag reads "20% extra"; the cast truncates any fraction.
            int extraPercentage = (int)((pricedPack.freeGrantValue / extraValue) * 100);

            _priceText.text = pricedPack.price;

            string coinString = COIN_VALUE_STRING.Replace("{VALUE}", pricedPack.totalGrantValue.ToString());
            coinString = coinString.Replace("{SIZE}", (_coinValueText.fontSize * 0.78f).ToString());
            _coinValueText.text = coinString;

            _extraText.text = EXTRA_VALUE_STRING.Replace("{VALUE}", extraPercentage.ToString());

            _extraTag.SetActive(true);

            // Fixed placement and scale for the master art; the starter branch sets its own, so
            // each call repositions the art for the chosen pack.
            _packArt.transform.localPosition = new Vector3(85.3f, 91.9f, 0f);
            _packArt.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

            trackType = "master_pack";
        }
        else if (CanShowStarterPack())
        {
            _packArt.sprite = _starterPackArtSpriteBundleReference.GetAsset();

            _coinValueGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Accent_Blue, WELRERENIndexInPalette._3);
            _coinValueGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Accent_Blue, WELRERENIndexInPalette._4);
            _coinValueGradient.OnThemedSetup();

            _backgroundGradient.m_Color1_In_Palette = STARTER_PACK_BG_COLOR_1;
            _backgroundGradient.m_Color2_In_Palette = STARTER_PACK_BG_COLOR_2;
            _backgroundGradient.OnThemedSetup();

            _headingText.text = STARTER_PACK_STRING;

            // Resetting to None matters when the card was earlier set up as a master pack,
            // otherwise a click would buy the old tier.
            _tier = SpecialIAPPackageTiers.None;

            IAPPackage pricedPack = IAPManager.PricingSpecialIapPackage[IAPManager.SpecialIapPackage.productId];

            _priceText.text = pricedPack.price;

            string coinString = COIN_VALUE_STRING.Replace("{VALUE}", pricedPack.totalGrantValue.ToString());
            coinString = coinString.Replace("{SIZE}", (_coinValueText.fontSize * 0.78f).ToString());
            _coinValueText.text = coinString;

            _extraTag.SetActive(false);

            _packArt.transform.localPosition = new Vector3(24.7f, 80.7f, 0f);
            _packArt.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

            trackType = "starter_pack";
        }
        else
        {
            PSGameUtil.LoggerError("PromoCardRightIapDeals", nameof(Init), "Something went wrong cannot show either of Master and Starter pack");
        }

        string subTrack = string.Empty;

        // Only the master pack gets a tier sub-type on the view event.
        if (trackType == "master_pack")
        {
            subTrack = TYPE_TRACK.Replace("%TIER%", ((int)_tier).ToString());
        }

        Track.TrackCounter("promo_section", "", "view", trackType, subTrack, "", "", "", "");

    }

    /// <summary>
    /// True when either configuration of Init can be shown.
    /// </summary>
    public static bool CanShowIAPDealsPromo()
    {
        return CanShowTieredIapPackage() || CanShowStarterPack();
    }

    /// <summary>
    /// Checks if the conditions to show starter pack are met
    /// </summary>
    public static bool CanShowStarterPack()
    {
        bool canShow = false;
        // With no starter package loaded, the card can't show it regardless of cooldown.
        if (IAPManager.SpecialIapPackage == null)
        {
            canShow = false;
        }
        else if (PSUtil.PassesBasicSyncChecks(Game.GameInstance.LastIapPurchaseTs, PSConstants.SECONDS_IN_DAY * RuntimeWrapper.SpecailIapCooldownInDays))
        {
            canShow = true;
        }

        return canShow;

    }

    /// <summary>
    /// Checks if the conditions to show tiered pack are met
    /// </summary>
    public static bool CanShowTieredIapPackage()
    {
        bool canShow = false;

        // None means no tiered pack is available, so any other tier allows the master pack.
        SpecialIAPPackageTiers tierToShow = IAPManager.instance.GetIAPOptimisationPackToShow();
        if (tierToShow != SpecialIAPPackageTiers.None)
        {
            canShow = true;
        }

        return canShow;

    }

    /// <summary>
    /// The purchase is started first and tracking follows; the purchase may return early for being
    /// offline or over the coin limit, yet the click is still tracked.
    /// </summary>
    public void CardClicked()
    {
        string trackType = string.Empty;

        PurchaseIapSpecialPackage(_tier);

        // None, the starter pack, matches no case, so trackType stays empty for it.
        switch (_tier)
        {
            case SpecialIAPPackageTiers.NonPayer:
                trackType = TYPE_TRACK.Replace("%TIER%", "1");
                break;
            case SpecialIAPPackageTiers.PayerNoRecentPurchase:
                trackType = TYPE_TRACK.Replace("%TIER%", "2");
                break;
            case SpecialIAPPackageTiers.PayerRecentPurchase:
                trackType = TYPE_TRACK.Replace("%TIER%", "3");
                break;
        }

        Track.TrackCounter("main", "footer", "game", _tier == SpecialIAPPackageTiers.None ? "starter_pack" : "master_pack", trackType, "", "", "", "");

    }

    /// <summary>
    ///     Purchase a Special IAP Pack.
    /// </summary>
    /// <param name="tier">Special IAP Pack tier to buy. None = starter pack</param>
    private void PurchaseIapSpecialPackage(SpecialIAPPackageTiers tier)
    {
        // Going offline stops the purchase before any product lookup or callback change.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }

        string productId = "";

        // None selects the starter product; any other tier is looked up among the tiered special
        // packages.
        if (tier == SpecialIAPPackageTiers.None)
        {
            productId = IAPManager.SpecialIapPackage.productId;
        }
        else
        {
            productId = IAPManager.IAPOptimizationSpecialPackages[tier].productId;
        }

        IAPPackage pack = IAPManager.instance.GetCoinPackageFromId(productId);
        // Blocks the purchase when the granted coins would push the balance over the maximum; for
        // example, 9500 coins plus a 1000-coin pack exceed a maximum of 10000.
        if (Economy.Instance.TotalCoins + pack.totalGrantValue > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING, 2f);
            return;
        }

        // Clearing the delegate before subscribing leaves GrantCoinsAfterPurchase as its only
        // handler, so only this card's grant runs on success and repeated clicks don't stack
        // handlers.
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;
        bool isIAPPackageBeingPurchased = IAPManager.instance.BuyProductID(productId);
    }

    /// <summary>
    ///     Method fired in response to IAP purchase success. Grants coins on successful purchase.
    /// </summary>
    /// <param name="productId">Package IAP ID. </param>
    private void GrantCoinsAfterPurchase(string productId)
    {
        // Receives the product id from IAPManager and resolves the package again rather than
        // reusing the one from the purchase call.
        IAPPackage pack = IAPManager.instance.GetCoinPackageFromId(productId);


        IAPManager.instance.CheckAndProcessSpecialIAPPackPurchase(productId);

        Game.GameInstance.UpdateIapGameDataParams();

        // Substring(1) drops the first character of both price strings before they are passed with
        // the coin grant, so each price must be at least one character long.
        Economy.Instance.AddCoins(pack.totalGrantValue, "purchase", pack.price.Substring(1).Trim(), pack.dollarPrice.Substring(1).Trim());

        // The art shown in the popup follows _tier, so it reflects the configuration Init set
        // last.
        PSScreenManager.ShowPopup<IapPurchaseGratificationPopup>(new object[] { pack, _tier == SpecialIAPPackageTiers.None ? _starterPackArtSpriteBundleReference.GetAsset() : _masterPackArtSpriteBundleReference.GetAsset() });
        CoinsCounter.RaiseOnRefreshEconomy(true);
        RaiseOnCoinPackPurchasedSuccessfully();
    }

}
