/*
 * First-run popup that presents the starting coin grant. Initialize sets the "+N" label from
 * Economy.INITIAL_COIN_GRANT, loads the coin-stack and owl sprites and highlights the coins
 * counter. IntroAnimation pops the panel in. PostShow credits the coins, fires a coin burst from
 * the coin stack and marks the tutorial step as played. DoBeforeHide removes the highlight and
 * refreshes the counter.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using WELREREN;

public class FTUECoinsIntroPopupV2 : WellaLor.PopupScreen
{
    private const string COINS_STR = "+%COINS%";
    private const float PANEL_SCALE_DURATION = 0.25f;
    private const float PANEL_SCALE_DELAY = 0.2f;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Transform panel = null;
    [SerializeField] private WELRERENText coinIntroText = null;
    [SerializeField] private Transform coinStackImageTransform = null;
    [SerializeField] private Image coinStack = null;
    [SerializeField] private Image owlImage = null;

    private Sprite _coinStackSprite = null;
    /// <summary>
    /// Both sprite properties load once from the "common" bundle and cache the result; a null
    /// result is tried again on the next read.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (_coinStackSprite == null)
            {
                _coinStackSprite = WordOnAssetLoader.LoadAsset(_coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_2", "common", true) as Sprite;
            }
            return _coinStackSprite;
        }
    }

    private Sprite _owlSprite = null;
    private Sprite OwlSprite
    {
        get
        {
            if (_owlSprite == null)
            {
                _owlSprite = WordOnAssetLoader.LoadAsset(_owlSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "owl_3", "common") as Sprite;
            }
            return _owlSprite;
        }
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        InitUI();
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        base.IntroAnimation();
        // Starts from zero scale so that the 0.25-second OutBack ease, after a 0.2-second delay,
        // overshoots slightly before settling at full size.
        panel.localScale = Constants.VECTOR3_ZERO;
        panel.DOScale(Constants.VECTOR3_ONE, PANEL_SCALE_DURATION).SetEase(Ease.OutBack).SetDelay(PANEL_SCALE_DELAY);
    }

    public override void PostShow()
    {
        base.PostShow();
        ProcessCoins();
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Coins_Intro");
    }

    private void InitUI()
    {
        coinIntroText.text = COINS_STR.Replace("%COINS%", Economy.INITIAL_COIN_GRANT.ToString());
        coinStack.sprite = CoinStackSprite;
        owlImage.sprite = OwlSprite;
        CoinsCounter.RaiseOnHighlightCoinsCounter(true);
    }

    private void ProcessCoins()
    {
        // Coins are credited each time PostShow runs; the burst then starts at the coin stack's
        // world position.
        Economy.Instance.AddCoins(Economy.INITIAL_COIN_GRANT, "earn", "free_coins", "");
        CoinsCounter.RaiseCoinBurstAnimation(Economy.INITIAL_COIN_GRANT, coinStackImageTransform.position, null, null, true, 1f, true, 150f);
    }

    public override void DoBeforeHide()
    {
        base.DoBeforeHide();
        CoinsCounter.RaiseOnHighlightCoinsCounter(false);
        CoinsCounter.RaiseOnRefreshEconomy(true);
    }
}
