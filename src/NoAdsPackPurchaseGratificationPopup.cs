/*
 * Celebrates a completed no-ads purchase. Initialize stores the package type passed as its first
 * parameter, and PostShow fills the art and the granted coin amount for that package. It then
 * hands the type to the animation controller, which picks the matching animation and closes the
 * popup through HardwareBackButtonPressed when OnAnimationComplete runs. Whether the popup uses
 * its own coins counter depends on which screen is the top tweened screen.
 */
using WELREREN;
using UnityEngine;
using ZallaVan;
using WellaLor;

public class NoAdsPackPurchaseGratificationPopup : PopupScreen
{
    [SerializeField]
    private WELRERENImage glowImage1;
    [SerializeField]
    private WELRERENImage glowImage2;
    [SerializeField]
    private WELRERENImage coinStackImage1; 
    [SerializeField]
    private WELRERENImage coinStackImage2;
    [SerializeField]
    private WELRERENImage textDImage;
    [SerializeField]
    private WELRERENImage textAImage1;
    [SerializeField]
    private WELRERENImage textSImage1;
    [SerializeField]
    private WELRERENImage textAImage2;
    [SerializeField]
    private WELRERENImage textSImage2;
    [SerializeField]
    private WELRERENImage blockImage;
    [SerializeField]
    private WELRERENText coinGrantValue;
    [SerializeField]
    private NoAdsPackPurchasePopupAnimationController animationController;
    [SerializeField]
    private CoinsCounter coinsCounter;
    [SerializeField]
    private AssetBundleReference<Sprite> glowImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> coinStack3BundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> textDImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> textAImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> textSImageBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> blockImageBundleReference;
    
    private NoAdsPackageType _noAdsPackageType;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Callers must pass a NoAdsPackageType as parameters[0]; an empty array throws
        // IndexOutOfRangeException, and a value of another type throws InvalidCastException.
        _noAdsPackageType = (NoAdsPackageType)parameters[0];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        SetupUI();
    }

    private void SetupUI()
    {
        glowImage1.sprite = glowImageBundleReference.GetAsset();
        coinStackImage1.sprite = coinStack3BundleReference.GetAsset();
        textDImage.sprite = textDImageBundleReference.GetAsset();
        textAImage1.sprite = textAImageBundleReference.GetAsset();
        textSImage1.sprite = textSImageBundleReference.GetAsset();
        blockImage.sprite = blockImageBundleReference.GetAsset();
        
        // Each second image mirrors the first by reusing its already loaded sprite instead of
        // fetching the bundle asset again.
        glowImage2.sprite = glowImage1.sprite;
        coinStackImage2.sprite = coinStackImage1.sprite;
        textAImage2.sprite = textAImage1.sprite;
        textSImage2.sprite = textSImage1.sprite;
        
        // Over the home or store screen, the shared coins counter is highlighted and this popup's
        // own counter is hidden; over any other screen the local counter is initialised instead.
        if (PSScreenManager.GetTopMostTweenedScreen() is HomeScreenV2 || PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2)
        {
            CoinsCounter.RaiseOnHighlightCoinsCounter(true);
            coinsCounter.gameObject.SetActive(false);
        }
        else
        {
            coinsCounter.Init();
        }
        
        coinGrantValue.text = NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(_noAdsPackageType).totalGrantValue.ToString();
        animationController.TriggerPopupAnimation(_noAdsPackageType);
    }
    
    public override void HardwareBackButtonPressed()
    {
        // Only when the gameboard is the top tweened screen does closing report
        // OnNoAdsPopupShowComplete; closing over any other screen sends no game action before the
        // base close runs.
        if (PSScreenManager.GetTopMostTweenedScreen() is GameboardScreen)
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnNoAdsPopupShowComplete);
        }
        
        base.HardwareBackButtonPressed();
    }
}
