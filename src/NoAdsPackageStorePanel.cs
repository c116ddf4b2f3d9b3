/*
 * Fills the store's no-ads purchase panel for the package type that NoAdsManager reports, and buys
 * that package when the panel is tapped. Init must run before PanelClicked, because the click
 * tracks and purchases with the type that Init stored. A successful purchase hides the panel.
 */
using ZallaVan;
using WELREREN;
using UnityEngine;

using k = Constants.k;

public class NoAdsPackageStorePanel : MonoBehaviour
{
    [SerializeField]
    private GameObject slashedPrice;
    [SerializeField]
    private WELRERENText slashedPriceValue;
    [SerializeField]
    private WELRERENText offeredPrice;
    [SerializeField]
    private GameObject additionalCoinsSection;
    [SerializeField]
    private WELRERENText freeCoinsValue;
    [SerializeField]
    private PSTrueShadow panelShadow;
    [SerializeField]
    private WELRERENImage panelBg;
    [SerializeField]
    private WELRERENImage coinStackImage;
    [SerializeField]
    private AssetBundleReference<Sprite> panelBgBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> coinStackBundleReference;

    private NoAdsPackageType _noAdsPackageType;

    /// <summary>
    /// Unity calls this when the panel's rectangle changes size, so the shadow is set up again for
    /// the new dimensions.
    /// </summary>
    private void OnRectTransformDimensionsChange()
    {
        panelShadow.OnThemedSetup();
    }

    public void Init()
    {
        // The type is read fresh on each call, so calling Init again refreshes the panel to the
        // current offer.
        _noAdsPackageType = NoAdsManager.Instance.GetNoAdsPackageType();
        SetupUI(_noAdsPackageType);
    }

    private void SetupUI(NoAdsPackageType noAdsPackageType)
    {
        IAPPackage iapPackage = NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(noAdsPackageType);
        // The Basic package supplies the slashed price shown for the discounted variants.
        IAPPackage basicNoAdsIapPackage = NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(NoAdsPackageType.Basic);
        panelBg.sprite = panelBgBundleReference.GetAsset();
        coinStackImage.sprite = coinStackBundleReference.GetAsset();
        
        // The shadow is enabled only for the two variants without bonus coins. The coin variants
        // show the bonus section and the grant with a leading space, for example " 500 coins" for
        // a grant of 500.
        switch (noAdsPackageType)
        {
            case NoAdsPackageType.Basic:
                slashedPrice.SetActive(false);
                additionalCoinsSection.SetActive(false);
                offeredPrice.text = iapPackage.price;
                panelShadow.enabled = true;
                break;
            
            case NoAdsPackageType.Discounted:
                slashedPrice.SetActive(true);
                additionalCoinsSection.SetActive(false);
                offeredPrice.text = iapPackage.price;
                slashedPriceValue.text = basicNoAdsIapPackage.price;
                panelShadow.enabled = true;
                break;
            
            case NoAdsPackageType.BasicPlusCoins:
                slashedPrice.SetActive(false);
                additionalCoinsSection.SetActive(true);
                offeredPrice.text = iapPackage.price;
                freeCoinsValue.text = $" {iapPackage.totalGrantValue} coins";
                panelShadow.enabled = false;
                break;
            
            case NoAdsPackageType.DiscountedPlusCoins:
                slashedPrice.SetActive(true);
                additionalCoinsSection.SetActive(true);
                offeredPrice.text = iapPackage.price;
                slashedPriceValue.text = basicNoAdsIapPackage.price;
                freeCoinsValue.text = $" {iapPackage.totalGrantValue} coins";
                panelShadow.enabled = false;
                break;
        }
    }

    public void PanelClicked()
    {
        Track.TrackCounter(k.main, k.footer, k.store, k.no_ads, Constants.PACKAGE_TYPE_TO_TRACK_C[_noAdsPackageType], k.empty, k.empty, k.empty, k.empty);
        NoAdsManager.Instance.PurchaseNoAdsPack(_noAdsPackageType, OnPurchaseSuccessFull);
    }
    
    private void OnPurchaseSuccessFull(string productId)
    {
        // Deactivating the whole GameObject removes the offer from the store once it is bought;
        // the product id is not used.
        this.gameObject.SetActive(false);
    } 
}
