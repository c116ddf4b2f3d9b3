/*
 * One coin package row in the store or mini store. Init fills the amount, price, product id, coin
 * stack sprite and tag from an IAPPackage. A click checks the internet and the coin cap, makes
 * GrantCoinsAfterPurchase the only purchase handler, then buys. After a purchase, the row branches
 * on the topmost screen. On the store screen it raises the store event and plays its own burst.
 * Otherwise it shows a toaster and passes its coin image to MiniStorePopup.
 */
using WellaLor;
using WellaLor.PSCommon;
using PSCommon;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using TMPro;

public class StoreIapPanel : MonoBehaviour
{
    [SerializeField] private WELRERENText coinCount;
    [SerializeField] private WELRERENText price;
    [SerializeField] private RectTransform coinImageRect;
    [SerializeField] private Image coinStackImage;

    /// <summary>
    /// The %INDEX% placeholder is replaced by the one-based panel index.
    /// </summary>
    private const string COIN_STACK_SPRITE_NAME = "coin_stack_%INDEX%";
    private string coinStackSpriteName;

    [System.Serializable]
    struct Tag
    {
        [SerializeField] private TagType _tagType;
        [SerializeField] private GameObject _tag;
        public TagType TagType => _tagType;
        public GameObject TagObject => _tag;
    }
    
    [SerializeField] private Tag[] tags;
    public enum TagType { NONE, POPULAR, BESTVALUE, BESTVALUEEXP, POPULAREXP };

    private string productId;

    private GameObject _coinPrefab;

    private StoreScreen _storeScreen;
    private CoinsCounter _coinsCounter;

    private Sprite coinStackSprite;
    private Sprite CoinStackSprite
    {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = WordOnAssetLoader.LoadAsset(coinStackSprite,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, coinStackSpriteName,
                    "common", true) as Sprite;
            }

            return coinStackSprite;
        }
    }

    #region Functions

    public void Init(IAPPackage package, CoinsCounter coinCounterObj, GameObject coinPrefab, StoreScreen storeScreen, int coinStackSpriteIndex)
    {
        coinCount.text = package.totalGrantValue.ToString();
        price.text = package.price;
        productId = package.productId;
        _coinPrefab = coinPrefab;
        _coinsCounter = coinCounterObj;
        _storeScreen = storeScreen;
        
        // For example, index 0 gives "coin_stack_1".
        coinStackSpriteName = COIN_STACK_SPRITE_NAME.Replace("%INDEX%", (coinStackSpriteIndex + 1).ToString());
        coinStackImage.sprite = CoinStackSprite;
        
        SetTag(package.tagType);
    }

    /// <summary>
    /// Finds the first tags entry whose type matches. For BESTVALUE it activates the object at
    /// index 2, and for POPULAR the one at index 3. Other types activate nothing.
    /// </summary>
    private void SetTag(TagType tagType)
    {
        foreach (Tag t in tags)
        {
            if (t.TagType == tagType)
            {
                if (t.TagType == TagType.BESTVALUE)
                {
                    tags[2].TagObject.SetActive(true);
                }
                else if (t.TagType == TagType.POPULAR)
                {
                    tags[3].TagObject.SetActive(true);
                }
                break;
            }
        }
    }
    #endregion

    #region ButtonFunctions

    public void BuyCoinsClicked()
    {
        SoundController.instance.PlayTapSound();

        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
               "You are offline. Please check your internet.", null);
            return;
        }

        IAPPackage package = IAPManager.instance.GetCoinPackageFromId(productId);

        // Rejects the purchase when the current total plus the grant would pass
        // DEFAULT_COIN_MAX_VALUE.
        if (Economy.Instance.TotalCoins + package.totalGrantValue > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING,
                2f);
            return;
        }

        // Clears any earlier handler, so only this row grants coins for the next successful
        // purchase.
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;
        bool result = IAPManager.instance.BuyProductID(productId);

        // The tracking labels depend on whether the full store screen is topmost.
        BaseScreen screen = PSScreenManager.GetTopMostTweenedScreen();
        if (screen is StoreScreen)
        {
            Track.TrackCounter("main", "footer", "store", "b_" + package.totalGrantValue);
            Track.TrackCounter("dialog", "", "",
                "store", "b_" + package.totalGrantValue);
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "mini_store", "b_" + package.totalGrantValue);
        }
    }

    private void GrantCoinsAfterPurchase(string productId)
    {
        IAPPackage package = IAPManager.instance.GetCoinPackageFromId(productId);
        Game.GameInstance.UpdateIapGameDataParams();
        // The first character of each price string is dropped before logging, so "$1.99" becomes
        // "1.99".
        Economy.Instance.AddCoins(package.totalGrantValue, "purchase",package.price.Substring(1).Trim(), package.dollarPrice.Substring(1).Trim());

        // On the store screen the row animates itself. Otherwise MiniStorePopup plays the burst
        // and closes.
        BaseScreen screen = PSScreenManager.GetTopMostTweenedScreen();
        if (screen is StoreScreen)
        {
            StoreScreen.RaiseOnCoinPackPurchased();
            PlayCoinAnimation(package);
        }
        else
        {
            UIController.instance.ShowToaster(
                "Congrats! You have bought {} coins.".Replace("{}",
                    package.totalGrantValue.ToString()), Toaster.Type.SUCCESS, 2f);

            MiniStorePopup.RaiseOnIapPackagePurchased(coinImageRect, _coinsCounter);
        }
    }

    private void PlayCoinAnimation(IAPPackage cp)
    {
        Vector2 startPos = coinImageRect.position;
        Vector2 endPos = _coinsCounter.CoinPosision;

        // The burst runs from the coin image to the counter's coin position. When it completes, it
        // refreshes the economy display and shows the success toaster.
        StartCoroutine(AnimationManager.instance.PlayBurstAnimationEnumerator(_coinPrefab, startPos, endPos, () =>
        {
            CoinsCounter.RaiseOnRefreshEconomy(true);
            UIController.instance.ShowToaster( "Congrats! You have bought {} coins.".Replace( "{}", cp.totalGrantValue.ToString()), Toaster.Type.SUCCESS, 2f);
        }, null, 10, .5f,true,150));
    }
    #endregion
}
