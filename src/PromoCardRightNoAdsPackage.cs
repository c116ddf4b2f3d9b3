/*
 * Fills the promo card for the current no-ads package, tracks a view when the card is set up, and
 * starts the purchase when the card is clicked. Init stores the package type that the click
 * handler later tracks and buys with. A successful purchase is announced only through the static
 * OnNoAdsPackPurchasedSuccessfully action, so listeners elsewhere react to it rather than this
 * card.
 */
using System;
using ZallaVan;
using WELREREN;
using UnityEngine;

using k = Constants.k;

public class PromoCardRightNoAdsPackage : MonoBehaviour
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
    private WELRERENImage promoCardBg;
    [SerializeField]
    private GameObject forText;
    [SerializeField]
    private AssetBundleReference<Sprite> promoCardBgBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> promoCardWithCoinsBgBundleReference;
   
    private NoAdsPackageType _noAdsPackageType;
    
    /// <summary>
    /// Static, so it is shared by every card instance; raising it with no subscribers does nothing.
    /// </summary>
    public static Action OnNoAdsPackPurchasedSuccessfully;
    private static void RaiseOnNoAdsPackPurchasedSuccessfully() => OnNoAdsPackPurchasedSuccessfully?.Invoke();

    public void Init()
    {
        _noAdsPackageType = NoAdsManager.Instance.GetNoAdsPackageType();
        SetupUI(_noAdsPackageType);
        Track.TrackCounter(k.promo_section, k.empty, k.view, k.no_ads, Constants.PACKAGE_TYPE_TO_TRACK_C[_noAdsPackageType], k.empty, k.empty, k.empty, k.empty);
    }

    private void SetupUI(NoAdsPackageType noAdsPackageType)
    {
        IAPPackage iapPackage = NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(noAdsPackageType);
        IAPPackage basicNoAdsIapPackage = NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(NoAdsPackageType.Basic);
        
        switch (noAdsPackageType)
        {
            case NoAdsPackageType.Basic:
                slashedPrice.SetActive(false);
                additionalCoinsSection.SetActive(false);
                offeredPrice.text = iapPackage.price;
                // Without a slashed price, the offered price moves to where the slashed price sits
                // and forText is reparented under it. SetParent keeps forText's world position but
                // makes it follow offeredPrice from then on.
                offeredPrice.transform.position = slashedPrice.transform.position;
                forText.transform.SetParent(offeredPrice.transform);
                promoCardBg.sprite = promoCardBgBundleReference.GetAsset();
                break;
            
            case NoAdsPackageType.Discounted:
                slashedPrice.SetActive(true);
                additionalCoinsSection.SetActive(false);
                offeredPrice.text = iapPackage.price;
                slashedPriceValue.text = basicNoAdsIapPackage.price;
                promoCardBg.sprite = promoCardBgBundleReference.GetAsset();
                break;
            
            case NoAdsPackageType.BasicPlusCoins:
                slashedPrice.SetActive(false);
                additionalCoinsSection.SetActive(true);
                offeredPrice.text = iapPackage.price;
                offeredPrice.transform.position = slashedPrice.transform.position;
                forText.transform.SetParent(offeredPrice.transform);
                // The grant number is followed by rich-text size and sprite tags that place sprite
                // index 2 of the text's sprite asset after it at size 35.
                freeCoinsValue.text = $"{iapPackage.totalGrantValue}<size=35><sprite index=2></size>";
                // The coin variants use the with-coins card background; the other two use the
                // plain one.
                promoCardBg.sprite = promoCardWithCoinsBgBundleReference.GetAsset();
                break;
            
            case NoAdsPackageType.DiscountedPlusCoins:
                slashedPrice.SetActive(true);
                additionalCoinsSection.SetActive(true);
                offeredPrice.text = iapPackage.price;
                slashedPriceValue.text = basicNoAdsIapPackage.price;
                freeCoinsValue.text = $"{iapPackage.totalGrantValue}<size=35><sprite index=2></size>";
                promoCardBg.sprite = promoCardWithCoinsBgBundleReference.GetAsset();
                break;
        }
    }

    public void OnPromoCardClicked()
    {
        Track.TrackCounter(k.main, k.footer, k.game, k.no_ads, Constants.PACKAGE_TYPE_TO_TRACK_C[_noAdsPackageType], k.empty, k.empty, k.empty, k.empty);
        // Tracks with k.game in the slot where the store panel sends k.store.
        NoAdsManager.Instance.PurchaseNoAdsPack(_noAdsPackageType, OnPurchaseSuccessFull);
    }
    
    private void OnPurchaseSuccessFull(string productId)
    {
        RaiseOnNoAdsPackPurchasedSuccessfully();
    } 
}
