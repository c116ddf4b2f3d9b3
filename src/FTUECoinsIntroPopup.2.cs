/*
 * Grants the first-time coin bonus when the popup appears. PostShow sets the text and sprite,
 * credits 200 coins with a burst animation starting at the coin stack, then marks the intro as
 * played.
 */
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FTUECoinsIntroPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText coinIntroText;

    [SerializeField]
    private Transform coinStackImageTransform;

    [SerializeField]
    private Image coinStack;

    /// <summary>
    /// Backing field for CoinStackSprite: the sprite is loaded on first read and reused while it
    /// stays non-null.
    /// </summary>
    private Sprite coinStackSprite;

    private Sprite CoinStackSprite
    {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = WordOnAssetLoader.LoadAsset<Sprite>(coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_2", "artbundle", true);
            }

            return coinStackSprite;
        }
    }

    public override void PostShow()
    {
        base.PostShow();
        InitUI();
        ProcessCoins();
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Coins_Intro");
    }

    private void InitUI()
    {
        // The shown amount matches the 200 passed to AddCoins, so change both together.
        coinIntroText.text = "Here are %COINS% coins!".Replace("%COINS%", 200.ToString());
        coinStack.sprite = CoinStackSprite;
    }

    private void ProcessCoins()
    {
        Economy.Instance.AddCoins(200, "earn", "free_coins");
        CoinsCounter.RaiseCoinBurstAnimation(50, coinStackImageTransform.position);
    }
}
