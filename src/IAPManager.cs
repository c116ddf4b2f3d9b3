/*
 * Loads the store catalogue lazily from an asset into static dictionaries keyed by product id and
 * by tier, registers every distinct product id with Unity IAP on Start, and overwrites catalogue
 * prices with the store's localized ones once it initializes. BuyProductID starts a purchase, and
 * ProcessPurchase checks the product against the catalogue, marks the player as a payer and hands
 * the id to the one-shot packagePurchaseSuccessful callback. The special tiered pack is offered in
 * timed windows that GetIAPOptimisationPackToShow opens, purchases close and
 * SaveContent/RestoreContent persist in the game data. Awake must run before Start so that
 * instance is set when purchasing is initialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: the coin, starter, special-tier and no-ads packs of the IAPScriptableObject catalogue,
/// purchases through Unity IAP, and the surfacing windows of the special tiered pack (saved with
/// the game data). Only a purchase the store reports as processed reaches packagePurchaseSuccessful.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public delegate void PackagePurchaseSuccessful(string productId);

    /// <summary>
    /// Called once with the product id when a purchase succeeds. Callers reset it before each
    /// purchase and add their handler.
    /// </summary>
    public static PackagePurchaseSuccessful packagePurchaseSuccessful;

    /// <summary>
    /// Shows (true) or hides (false) the store jewel notification of the given kind.
    /// </summary>
    public static Action<JewelNotifType, bool> OnShowStoreScreenJewelNotifV2;

    /// <summary>
    /// Set in Awake, so it points at the most recently awakened IAPManager.
    /// </summary>
    public static IAPManager instance;

    private const string CATALOGUE_ASSET_NAME = "IAPScriptableObject";
    private const string IAP_OPTIMISATION_SAVE_KEY = "iapOptData";
    /// <summary>
    /// Timestamps are compared in seconds, so the day and hour settings from remote config are
    /// scaled by these.
    /// </summary>
    private const long SECONDS_IN_DAY = 86400;
    private const long SECONDS_IN_HOUR = 3600;

    /// <summary>
    /// These caches are static and shared by every instance; LoadCatalogue fills them on first
    /// access through any catalogue getter.
    /// </summary>
    private static IAPScriptableObject _pricingIapScriptableObject;
    private static Dictionary<string, IAPPackage> _coinPackages;
    private static IAPPackage _specialIapPackage;
    private static Dictionary<string, IAPPackage> _pricingSpecialIapPackage;
    private static Dictionary<SpecialIAPPackageTiers, IAPPackage> _iapOptimizationSpecialPackages;
    private static Dictionary<string, IAPPackage> _pricingIapOptimizationSpecialPackagesByProductID;
    /// <summary>
    /// Starts empty so lookups work before any restore, and is replaced wholesale by
    /// RestoreContent.
    /// </summary>
    private static Dictionary<SpecialIAPPackageTiers, IAPOptimizationPackageSaveData> _iapOptimisationPackageSaveData =
        new Dictionary<SpecialIAPPackageTiers, IAPOptimizationPackageSaveData>();

    /// <summary>
    /// Stays null until OnInitialized, so BuyProductID refuses purchases and InitializePurchasing
    /// can still run until the store is ready.
    /// </summary>
    private IStoreController _storeController;

    #region Catalogue

    /// <summary>
    /// Instance property over static state; reading it also triggers the one-time catalogue load.
    /// </summary>
    public IAPScriptableObject PricingIapScriptableObject
    {
        get
        {
            LoadCatalogue();
            return _pricingIapScriptableObject;
        }
    }

    /// <summary>
    /// Regular coin packs by product id.
    /// </summary>
    public static Dictionary<string, IAPPackage> CoinPackages
    {
        get
        {
            LoadCatalogue();
            return _coinPackages;
        }
    }

    /// <summary>
    /// The default starter pack, or null when the catalogue has none.
    /// </summary>
    public static IAPPackage SpecialIapPackage
    {
        get
        {
            LoadCatalogue();
            return _specialIapPackage;
        }
    }

    public static Dictionary<string, IAPPackage> PricingSpecialIapPackage
    {
        get
        {
            LoadCatalogue();
            return _pricingSpecialIapPackage;
        }
    }

    /// <summary>
    /// The special pack of each tier.
    /// </summary>
    public static Dictionary<SpecialIAPPackageTiers, IAPPackage> IAPOptimizationSpecialPackages
    {
        get
        {
            LoadCatalogue();
            return _iapOptimizationSpecialPackages;
        }
    }

    public static Dictionary<string, IAPPackage> PricingIapOptimizationSpecialPackagesByProductID
    {
        get
        {
            LoadCatalogue();
            return _pricingIapOptimizationSpecialPackagesByProductID;
        }
    }

    /// <summary>
    /// Surfacing state of each tier that was shown at least once.
    /// </summary>
    public static Dictionary<SpecialIAPPackageTiers, IAPOptimizationPackageSaveData> IapOptimisationPackageSaveData =>
        _iapOptimisationPackageSaveData;

    /// <summary>
    /// Reads the catalogue asset once; a missing asset leaves every list empty.
    /// </summary>
    private static void LoadCatalogue()
    {
        // _coinPackages doubles as the loaded flag; it is set before the load attempt, so a failed
        // or missing asset is not tried again during this run.
        if (_coinPackages != null)
        {
            return;
        }

        // Created before the asset is read so every getter returns an empty dictionary rather than
        // null when loading fails.
        _coinPackages = new Dictionary<string, IAPPackage>();
        _pricingSpecialIapPackage = new Dictionary<string, IAPPackage>();
        _iapOptimizationSpecialPackages = new Dictionary<SpecialIAPPackageTiers, IAPPackage>();
        _pricingIapOptimizationSpecialPackagesByProductID = new Dictionary<string, IAPPackage>();

        try
        {
            _pricingIapScriptableObject = WordOnAssetLoader.LoadAsset(_pricingIapScriptableObject,
                PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, CATALOGUE_ASSET_NAME, WordOnAssetLoader.CONTENT_BUNDLE) as IAPScriptableObject;
        }
        catch (Exception e)
        {
            // The exception is logged and swallowed; control falls through to the null check
            // below.
            PSGameUtil.LogException("IAPManager", "LoadCatalogue", "Store catalogue could not be loaded", e);
        }
        if (_pricingIapScriptableObject == null)
        {
            // An empty catalogue object is kept so PricingIapScriptableObject returns an object
            // rather than null.
            _pricingIapScriptableObject = ScriptableObject.CreateInstance<IAPScriptableObject>();
            return;
        }

        if (_pricingIapScriptableObject.coinPackages != null)
        {
            foreach (IAPPackage package in _pricingIapScriptableObject.coinPackages)
            {
                // Entries without a product id are dropped, and a later entry with the same id
                // replaces an earlier one.
                if (package != null && !string.IsNullOrEmpty(package.productId))
                    _coinPackages[package.productId] = package;
            }
        }

        IAPPackage starterPack = _pricingIapScriptableObject.specialIapPackage;
        // Without a product id the starter pack is ignored and _specialIapPackage stays null.
        if (starterPack != null && !string.IsNullOrEmpty(starterPack.productId))
        {
            _specialIapPackage = starterPack;
            _pricingSpecialIapPackage[starterPack.productId] = starterPack;
        }

        if (_pricingIapScriptableObject.specialTieredPackages != null)
        {
            foreach (IAPScriptableObject.TieredPackage tieredPackage in _pricingIapScriptableObject.specialTieredPackages)
            {
                if (tieredPackage == null || tieredPackage.package == null || string.IsNullOrEmpty(tieredPackage.package.productId))
                    continue;
                // One pack per tier: a second entry for the same tier replaces the first here, but
                // if their ids differ both remain in the by-product-id map.
                _iapOptimizationSpecialPackages[tieredPackage.tier] = tieredPackage.package;
                _pricingIapOptimizationSpecialPackagesByProductID[tieredPackage.package.productId] = tieredPackage.package;
            }
        }
    }

    private static IEnumerable<IAPPackage> AllPackages()
    {
        // Reading CoinPackages first loads the catalogue, which is what makes the direct field
        // access on the last line non-null. Packs are yielded lazily in coin, starter, tiered,
        // no-ads order, and the same id can appear in more than one list.
        foreach (IAPPackage package in CoinPackages.Values) yield return package;
        foreach (IAPPackage package in PricingSpecialIapPackage.Values) yield return package;
        foreach (IAPPackage package in PricingIapOptimizationSpecialPackagesByProductID.Values) yield return package;
        foreach (IAPPackage package in _pricingIapScriptableObject.NoAdsPackagesProductIdMapping.Values) yield return package;
    }

    /// <summary>
    /// Any pack of the catalogue by product id, or null.
    /// </summary>
    public IAPPackage GetCoinPackageFromId(string productId)
    {
        if (string.IsNullOrEmpty(productId))
            return null;
        // Linear scan in AllPackages order, so the first pack with a matching id wins; it returns
        // starter, tiered and no-ads packs as well as coin packs.
        foreach (IAPPackage package in AllPackages())
        {
            if (package.productId == productId)
                return package;
        }
        return null;
    }

    #endregion

    #region Unity

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        InitializePurchasing();
    }

    #endregion

    #region Purchasing

    private void InitializePurchasing()
    {
        // Once a controller exists the products are already registered, so a second call does
        // nothing.
        if (_storeController != null)
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // The same product id can occur in several catalogue lists; the set makes sure each id is
        // added once, and every product is registered as consumable.
        HashSet<string> added = new HashSet<string>();
        foreach (IAPPackage package in AllPackages())
        {
            if (added.Add(package.productId))
            {
                builder.AddProduct(package.productId, ProductType.Consumable);
            }
        }
        // Initialization is asynchronous; the outcome arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Storing the controller is what lets BuyProductID start purchases from now on.
        _storeController = controller;
        // Shows the store's localized prices where it has them.
        foreach (IAPPackage package in AllPackages())
        {
            // Packs the store does not know, or has no price for, keep their catalogue price.
            // IAPPackage is a class, so the new price is seen through every dictionary that holds
            // the pack.
            Product product = controller.products.WithID(package.productId);
            if (product != null && product.metadata != null && !string.IsNullOrEmpty(product.metadata.localizedPriceString))
            {
                package.price = product.metadata.localizedPriceString;
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The controller stays null here, so every later BuyProductID call returns false.
        PSGameUtil.LoggerError("IAPManager", "OnInitializeFailed", "Store initialisation failed: " + error);
    }

    /// <summary>
    /// Starts a purchase. False when the store is not ready or does not sell the product; the
    /// result of a started purchase arrives later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public bool BuyProductID(string productId)
    {
        if (_storeController == null || string.IsNullOrEmpty(productId))
        {
            PSGameUtil.LoggerError("IAPManager", "BuyProductID", "Store not ready for " + productId);
            return false;
        }

        Product product = _storeController.products.WithID(productId);
        if (product == null || !product.availableToPurchase)
        {
            PSGameUtil.LoggerError("IAPManager", "BuyProductID", "Product not available: " + productId);
            return false;
        }

        // Returning true only means the purchase started; packagePurchaseSuccessful is not called
        // yet.
        _storeController.InitiatePurchase(product);
        return true;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
    {
        string productId = purchaseEvent.purchasedProduct.definition.id;
        // A product outside the catalogue is still reported as complete to the store, but the
        // callback is neither invoked nor cleared.
        if (GetCoinPackageFromId(productId) == null)
        {
            PSGameUtil.LoggerError("IAPManager", "ProcessPurchase", "Unknown product purchased: " + productId);
            return PurchaseProcessingResult.Complete;
        }

        if (Game.GameInstance != null)
        {
            // Marking the player as a payer moves them out of the NonPayer tier in GetUserTier.
            Game.GameInstance.IsPayer = true;
        }

        // The callback is copied and cleared before it runs, so it fires once per purchase and a
        // handler that registers a new callback during the call keeps it.
        PackagePurchaseSuccessful callback = packagePurchaseSuccessful;
        packagePurchaseSuccessful = null;
        callback?.Invoke(productId);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Cleared so that the handler of a failed purchase is not run by a later successful one.
        packagePurchaseSuccessful = null;
        PSGameUtil.LoggerError("IAPManager", "OnPurchaseFailed",
            "Purchase failed: " + (product != null ? product.definition.id : "") + " " + failureReason);
    }

    #endregion

    #region Special tiered pack

    /// <summary>
    /// The tier whose pack is on offer now, or IAPPACK_Default when none is (then the default
    /// starter pack applies). A new offer window opens when the tier's cooldown since its last
    /// window and the overall cooldown since the last purchase have both passed.
    /// </summary>
    public SpecialIAPPackageTiers GetIAPOptimisationPackToShow()
    {
        // With the experiment off or no game loaded, only the default starter pack applies.
        if (Experiments.IAPOptimisations == 0 || Game.GameInstance == null)
        {
            return SpecialIAPPackageTiers.IAPPACK_Default;
        }

        SpecialIAPPackageTiers tier = GetUserTier();
        SpecialIAPPackageDetails details;
        // A tier is offered only when it has both a catalogue pack and remote details.
        if (!IAPOptimizationSpecialPackages.ContainsKey(tier) || !RuntimeWrapper.SpecialIAPPackageDetails.TryGetValue(tier, out details))
        {
            return SpecialIAPPackageTiers.IAPPACK_Default;
        }

        long now = PSUtil.GetCurrentTimestamp();
        IAPOptimizationPackageSaveData saveData;
        // While a window is open the tier stays on offer until its purchase count reaches the
        // maximum, which is at least 1; with MaxPackageCount 0 one purchase ends the offer for the
        // rest of the window.
        if (_iapOptimisationPackageSaveData.TryGetValue(tier, out saveData)
            && now < saveData.lastSurfacingEndTime)
        {
            return saveData.purchasedCount < Math.Max(1, details.MaxPackageCount) ? tier : SpecialIAPPackageTiers.IAPPACK_Default;
        }

        // A tier never shown has no cooldown. Example: a window ending at T with CooldownDays 3
        // can reopen at T + 259200.
        bool tierCooldownOver = saveData == null || now >= saveData.lastSurfacingEndTime + details.CooldownDays * SECONDS_IN_DAY;
        bool overallCooldownOver = now - Game.GameInstance.LastIapPurchaseTs >= RuntimeWrapper.SpecialIAPPackageOverallCooldownDays * SECONDS_IN_DAY;
        // A non-positive OfferActiveHours would give an empty window, so no window is opened.
        if (!tierCooldownOver || !overallCooldownOver || details.OfferActiveHours <= 0)
        {
            return SpecialIAPPackageTiers.IAPPACK_Default;
        }

        // Opening a window is a side effect of this query and replaces the tier's old entry; with
        // OfferActiveHours 24, the end is now + 86400.
        _iapOptimisationPackageSaveData[tier] = new IAPOptimizationPackageSaveData
        {
            lastSurfacingStartTime = now,
            lastSurfacingEndTime = now + details.OfferActiveHours * SECONDS_IN_HOUR,
            purchasedCount = 0
        };
        // Saved right away so the open window survives a restart.
        PSGameUtil.RequestSaveContent(Game.GameInstance);
        return tier;
    }

    /// <summary>
    /// Non-payers, payers whose last purchase is older than the recent-purchase window, and payers
    /// who bought within it.
    /// </summary>
    private SpecialIAPPackageTiers GetUserTier()
    {
        if (!Game.GameInstance.IsPayer)
        {
            return SpecialIAPPackageTiers.NonPayer;
        }

        SpecialIAPPackageDetails recentDetails;
        // Without PayerRecentPurchase details the window is 0 days, so only a purchase in the
        // current second counts as recent. With IAPWindow 7, purchases in the last 604800 seconds
        // do.
        int recentWindowDays = RuntimeWrapper.SpecialIAPPackageDetails.TryGetValue(SpecialIAPPackageTiers.PayerRecentPurchase, out recentDetails)
            ? recentDetails.IAPWindow
            : 0;
        long sinceLastPurchase = PSUtil.GetCurrentTimestamp() - Game.GameInstance.LastIapPurchaseTs;
        return sinceLastPurchase <= recentWindowDays * SECONDS_IN_DAY
            ? SpecialIAPPackageTiers.PayerRecentPurchase
            : SpecialIAPPackageTiers.PayerNoRecentPurchase;
    }

    /// <summary>
    /// Share of the offer window that has passed, 0 to 100.
    /// </summary>
    public int GetSpecialTieredPackClaimedPercentage(SpecialIAPPackageDetails details)
    {
        IAPOptimizationPackageSaveData saveData;
        if (!_iapOptimisationPackageSaveData.TryGetValue(details.Tier, out saveData))
        {
            return 0;
        }
        long duration = saveData.lastSurfacingEndTime - saveData.lastSurfacingStartTime;
        if (duration <= 0)
        {
            // A zero-length window counts as fully elapsed.
            return 100;
        }
        long elapsed = PSUtil.GetCurrentTimestamp() - saveData.lastSurfacingStartTime;
        // Example: start 1000, end 4600, now 2800 gives 1800 * 100 / 3600 = 50. Integer division
        // truncates, and times before the start or after the end clamp to 0 and 100.
        return (int)Math.Max(0, Math.Min(100, elapsed * 100 / duration));
    }

    /// <summary>
    /// True while a tier's pack is on offer and neither grab-now popup was shown since its window
    /// opened.
    /// </summary>
    public bool CanShowSpecialTieredPackGrabNowPopup()
    {
        // This call can itself open a new window, whose fresh start time then allows the popup.
        SpecialIAPPackageTiers tier = GetIAPOptimisationPackToShow();
        IAPOptimizationPackageSaveData saveData;
        if (tier == SpecialIAPPackageTiers.IAPPACK_Default || tier == SpecialIAPPackageTiers.None
            || !_iapOptimisationPackageSaveData.TryGetValue(tier, out saveData))
        {
            return false;
        }
        long lastShown = Math.Max(LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<SpecialIAPGrabNowPopup>(),
            LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<MasterPackPopup>());
        // A popup shown in the same second the window opened still blocks it, since the comparison
        // is strict.
        return lastShown < saveData.lastSurfacingStartTime;
    }

    /// <summary>
    /// Counts a bought special pack against its tier; the offer closes when the tier's maximum is
    /// reached.
    /// </summary>
    public void CheckAndProcessSpecialIAPPackPurchase(string productId)
    {
        // Every tier whose pack has this product id is counted; tiers with no saved window are
        // skipped.
        foreach (KeyValuePair<SpecialIAPPackageTiers, IAPPackage> tierPackage in IAPOptimizationSpecialPackages)
        {
            IAPOptimizationPackageSaveData saveData;
            if (tierPackage.Value.productId != productId || !_iapOptimisationPackageSaveData.TryGetValue(tierPackage.Key, out saveData))
                continue;
            // The save data is a class, so this increments the entry stored in the dictionary.
            saveData.purchasedCount++;
            SpecialIAPPackageDetails details;
            // Without remote details for the tier the maximum is 1.
            int maxCount = RuntimeWrapper.SpecialIAPPackageDetails.TryGetValue(tierPackage.Key, out details) ? Math.Max(1, details.MaxPackageCount) : 1;
            if (saveData.purchasedCount >= maxCount)
            {
                // Math.Min ends the window now without ever extending it, so the tier's cooldown
                // counts from this purchase.
                saveData.lastSurfacingEndTime = Math.Min(saveData.lastSurfacingEndTime, PSUtil.GetCurrentTimestamp());
            }
        }
        if (Game.GameInstance != null)
        {
            // Saved even when no tier matched the product.
            PSGameUtil.RequestSaveContent(Game.GameInstance);
        }
    }

    #endregion

    #region Jewel notification

    public static void CheckAndShowStoreScreenJewelNotif(bool show, JewelNotifType jewelNotifType,
        BottomPanelJewelNotifTag notifTag = BottomPanelJewelNotifTag.NONE)
    {
        OnShowStoreScreenJewelNotifV2?.Invoke(jewelNotifType, show);
    }

    public static void RaiseOnShowStoreScreenJewelNotif(BottomPanelJewelNotifTag notifTag, bool show)
    {
        // A NONE tag maps to no jewel; any other tag shows a dot, with show passed through
        // unchanged.
        CheckAndShowStoreScreenJewelNotif(show, notifTag == BottomPanelJewelNotifTag.NONE ? JewelNotifType.None : JewelNotifType.Dot, notifTag);
    }

    #endregion

    #region Save

    public void SaveContent(JSONObject gameData)
    {
        // The whole tier map is serialized to JSON and stored stringified under one key of the
        // game data.
        string json = JsonConvert.SerializeObject(_iapOptimisationPackageSaveData);
        gameData.AddField(IAP_OPTIMISATION_SAVE_KEY, PSUtil.StringifyInnerJson(new JSONObject(json)));
    }

    /// <summary>
    /// Replaces the tier windows with the saved ones when the data has them.
    /// </summary>
    public void RestoreContent(JSONObject gameData, bool syncAhead)
    {
        // When the key is missing the windows already in memory are kept.
        if (gameData == null || !gameData.HasField(IAP_OPTIMISATION_SAVE_KEY))
        {
            return;
        }
        string json = PSUtil.DestringifyInnerJsonString(gameData.GetField(IAP_OPTIMISATION_SAVE_KEY).str);
        if (string.IsNullOrEmpty(json))
        {
            return;
        }
        Dictionary<SpecialIAPPackageTiers, IAPOptimizationPackageSaveData> restored =
            JsonConvert.DeserializeObject<Dictionary<SpecialIAPPackageTiers, IAPOptimizationPackageSaveData>>(json);
        if (restored != null)
        {
            // The restored map replaces the old one entirely, so tiers absent from the save are
            // dropped.
            _iapOptimisationPackageSaveData = restored;
        }
    }

    #endregion
}
