/*
 * Shows one plain coin package in the store or mini store and buys it. Init stores the package,
 * counter and store references, builds the coin-stack sprite name from the index, then fills the
 * value, sprite, price and tag and shifts the layout for the V2 mini store. BuyButtonClicked
 * checks connectivity and the coin cap, registers GrantCoinsAfterPurchase on IAPManager's static
 * success delegate, starts the purchase and logs tracking based on the topmost screen. The grant
 * waits for the mini store outro when that popup is on top, then adds coins and opens the
 * gratification popup with the stack sprite.
 */
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;

public class IapPanel : MonoBehaviour
{
    private static readonly WELRERENColorInPalette BEST_VALUE_TAG_COLOR_1 =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._10);

    private static readonly WELRERENColorInPalette BEST_VALUE_TAG_COLOR_2 =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._11);
    
    private static readonly WELRERENColorInPalette POPULAR_TAG_COLOR_1 = new WELRERENColorInPalette(WELRERENColorType.Accent_Blue, WELRERENIndexInPalette._3);
    private static readonly WELRERENColorInPalette POPULAR_TAG_COLOR_2 = new WELRERENColorInPalette(WELRERENColorType.Accent_DeepBlue, WELRERENIndexInPalette._4);
    
    private const string COIN_STACK_SPRITE_NAME = "Coin_Stack_%INDEX%";
    private const string POPULAR_TAG_STRING = "Popular";
    private const string BEST_VALUE_TAG_STRING = "Best Value";

    private const int BUY_BUTTON_OFFSET = 10;
    private const int COINS_VALUE_TEXT_OFFSET = 30;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _coinsValueText;
    [SerializeField] private WELRERENText _priceText;
    [SerializeField] private WELRERENImage _coinStackImage;
    [SerializeField] private WELRERENGradient _iapTagWelreRenGradient;
    [SerializeField] private GameObject _iapTag;
    [SerializeField] private WELRERENText _iapTagText;
    [SerializeField] private RectTransform _coinsValueTextRectTransform;
    [SerializeField] private RectTransform _buyButtonRectTransform;
    
    [SerializeField] private AssetBundleReference<GameObject> _coinPrefabReference;

    private string _productId;
    
    private IAPPackage _coinPackage;
    private GameObject _coinPrefab;
    private StoreScreenV2 _storeScreen;
    private CoinsCounter _coinsCounter;
    private Sprite _coinStackSprite;

    private string _coinsStackSpriteName;
    private IapTagType _iapTagType;

    /// <summary>
    /// Loaded lazily from the artbundlev2 bundle by _coinsStackSpriteName and then cached; Init
    /// must set the name before the first read, and the grant popup reuses the cached sprite.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (_coinStackSprite == null)
            {
                _coinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(_coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, _coinsStackSpriteName, "artbundlev2", true);
            }

            return _coinStackSprite;
        }
    }
    
    public void Init(IAPPackage coinPackage, CoinsCounter coinsCounterObj, StoreScreenV2 storeScreenV2, int coinStackSpriteIndex)
    {
        _coinPackage = coinPackage;
        _coinsCounter = coinsCounterObj;
        _storeScreen = storeScreenV2;
        // The index is zero-based while sprite names start at 1, so index 0 loads "Coin_Stack_1".
        _coinsStackSpriteName = COIN_STACK_SPRITE_NAME.Replace("%INDEX%", (coinStackSpriteIndex + 1).ToString());
        _iapTagType = _coinPackage.iapTagType;
        
        SetupCoinsValueText();
        SetupCoinStackSprite();
        SetupPriceText();
        SetupTag();
        SetupUiChangesForPopupStandardization();
    }

    private void SetupUiChangesForPopupStandardization()
    {
        if (Experiments.PopupUi == WELRERENConstants.PopupUi.V1)
            return;

        WellaLor.BaseScreen topMostScreen = PSScreenManager.GetTopMostBaseScreen();

        if (topMostScreen is MiniStorePoupV2)
        {
            // For non-V1 popup UI in the V2 mini store only, the offsets are added to the current
            // positions: the coins text moves 30 units left and the buy button 10 units right.
            Vector2 coinsTextPos = _coinsValueTextRectTransform.anchoredPosition;
            _coinsValueTextRectTransform.anchoredPosition = new Vector2(coinsTextPos.x - COINS_VALUE_TEXT_OFFSET, coinsTextPos.y);

            Vector2 buyButtonPos = _buyButtonRectTransform.anchoredPosition;
            _buyButtonRectTransform.anchoredPosition = new Vector2(buyButtonPos.x + BUY_BUTTON_OFFSET, buyButtonPos.y);
        }
    }

    private void SetupCoinsValueText()
    {
        _coinsValueText.text = _coinPackage.totalGrantValue.ToString();
    }

    private void SetupCoinStackSprite()
    {
        _coinStackImage.sprite = CoinStackSprite;
    }

    private void SetupPriceText()
    {
        _priceText.text = _coinPackage.price;
    }

    private void SetupTag()
    {
        // NONE hides the tag; POPULAR and BESTVALUE set their label and gradient; any other value
        // shows the tag with whatever text and colours it already had.
        if (_iapTagType == IapTagType.NONE)
        {
            _iapTag.SetActive(false);
        }
        else
        {
            _iapTag.SetActive(true);
            if (_iapTagType == IapTagType.POPULAR)
            {
                _iapTagText.text = POPULAR_TAG_STRING;
                _iapTagWelreRenGradient.m_Color1_In_Palette = POPULAR_TAG_COLOR_1;
                _iapTagWelreRenGradient.m_Color2_In_Palette = POPULAR_TAG_COLOR_2;
            }
            else if(_iapTagType == IapTagType.BESTVALUE)
            {
                _iapTagText.text = BEST_VALUE_TAG_STRING;
                _iapTagWelreRenGradient.m_Color1_In_Palette = BEST_VALUE_TAG_COLOR_1;
                _iapTagWelreRenGradient.m_Color2_In_Palette = BEST_VALUE_TAG_COLOR_2;
            }

            // Reapplied after the palette entries change so the gradient uses them.
            _iapTagWelreRenGradient.OnThemedSetup();
        }
    }

    /// <summary>
    /// Unlike the bundle card, tracking here runs only after the purchase starts, so nothing is
    /// logged when offline or over the coin cap.
    /// </summary>
    public void BuyButtonClicked()
    {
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
            UIController.instance.ShowToaster("You have reached your limit!",
                Toaster.Type.WARNING, 2f, null);
        }
        else
        {
            // Clearing the shared static delegate first leaves this panel's handler as the only
            // grant handler for the upcoming purchase.
            IAPManager.packagePurchaseSuccessful = null;
            IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;

            bool success = IAPManager.instance.BuyProductID(_coinPackage.productId);

            WellaLor.BaseScreen topMostScreen = PSScreenManager.GetTopMostTweenedScreen();

            // The full store logs a main footer counter and a store dialog counter, and anything
            // else is logged as the mini store; all are tagged "b_" plus the grant, such as
            // b_1200.
            if (topMostScreen is StoreScreenV2)
            {
                Track.TrackCounter("main","footer","store","b_"+ _coinPackage.totalGrantValue.ToString(),"","","","","");
                Track.TrackCounter("dialog","","","store","b_"+ _coinPackage.totalGrantValue.ToString(),"","","","");

            }
            else
            {
                Track.TrackCounter("dialog","","","mini_store","b_"+ _coinPackage.totalGrantValue.ToString(),"","","","");
            }
        }
    }

    /// <summary>
    /// Same deferral as the bundle card: under the V2 mini store, the grant runs when its outro
    /// sequence completes.
    /// </summary>
    private void GrantCoinsAfterPurchase(string productid)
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
    /// Unlike the bundle card, no special-pack processing or store refresh follows; the price
    /// strings lose their first character before trimming, so both must be non-empty.
    /// </summary>
    private void CompleteCoinGrant()
    {
        Game.GameInstance.UpdateIapGameDataParams();
        Economy.Instance.AddCoins(_coinPackage.totalGrantValue, "purchase", _coinPackage.price.Substring(1).Trim(), _coinPackage.dollarPrice.Substring(1).Trim());
        PSScreenManager.ShowPopup<IapPurchaseGratificationPopup>(_coinPackage, CoinStackSprite);
        CoinsCounter.RaiseOnRefreshEconomy(false, -1);
    }
}
