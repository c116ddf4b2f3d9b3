/*
 * Shows the first-run coin introduction. On show it grants Economy.INITIAL_COIN_GRANT coins, plays
 * a coin burst from the pictured coin stack followed by a sound, marks the FTUE step as played and
 * logs a view. Initialize fills the art and text before the base screen setup runs, and
 * IntroAnimation pops the panel in. DoBeforeHide removes the coins-counter highlight that InitUI
 * switched on, refreshes the economy display and reports the game action as complete.
 */
using System.Collections;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;
using DG.Tweening;

using k = Constants.k;

public class FtueCoinsIntroPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] 
    private Transform panel;
    [SerializeField] 
    private WELRERENText coinIntroText;
    [SerializeField]
    private Transform coinStackImageTransform;
    [SerializeField]
    private RectTransform bgRays;
    [SerializeField] 
    private WELRERENImage coinStackSprite;
    [SerializeField]
    private WELRERENImage raysBg;
    [SerializeField]
    private WELRERENImage owlAsset;
    [SerializeField]
    private AssetBundleReference<Sprite> coinStackSpriteReference;
    [SerializeField]
    private AssetBundleReference<Sprite> raysBgReference;
    [SerializeField]
    private AssetBundleReference<Sprite> owlAssetBundleReference;
    
    /// <summary>
    /// The panel pops in over 0.25 s after a 0.2 s wait, so it reaches full size 0.45 s after
    /// IntroAnimation starts.
    /// </summary>
    private const float PANEL_SCALE_DURATION = 0.25f;
    private const float PANEL_SCALE_DELAY = 0.2f;

    public override BaseScreen Initialize(params object[] parameters)
    {
        InitUI();
        return base.Initialize(parameters);
    }
    
    public override void IntroAnimation()
    {
        base.IntroAnimation();
        panel.localScale = Constants.VECTOR3_ZERO;
        panel.DOScale(Constants.VECTOR3_ONE, PANEL_SCALE_DURATION).SetEase(Ease.OutBack).SetDelay(PANEL_SCALE_DELAY);
    }

    public override void PostShow()
    {
        base.PostShow();
        Economy.Instance.AddCoins(Economy.INITIAL_COIN_GRANT, k.earn, k.free_coins);
        StartCoroutine(ProcessCoins());
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Coins_Intro");
        // CheckHide is called by name through Unity's Invoke on this component, 3 seconds after
        // the grant.
        Invoke("CheckHide", 3f);
        Track.TrackCounter(k.ftue, k.step_3, k.screen_11, k.view, k.empty, k.empty, k.empty, k.empty, k.empty);
    }
    
    private void InitUI()
    {
        coinStackSprite.sprite = coinStackSpriteReference.GetAsset();
        raysBg.sprite = raysBgReference.GetAsset();
        owlAsset.sprite = owlAssetBundleReference.GetAsset();
        coinIntroText.text = Economy.INITIAL_COIN_GRANT.ToString();
        CoinsCounter.RaiseOnHighlightCoinsCounter(true);
        // Each loop adds another 30 degrees over 2 seconds, and Incremental looping with -1
        // repeats this endlessly, so the rays turn steadily at 15 degrees per second.
        bgRays.DORotate(new Vector3(0, 0, 30f), 2, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }

    private IEnumerator ProcessCoins()
    {
        // Waits until the end of the current frame before reading coinStackImageTransform.position
        // as the burst origin; the sound follows 1 second after the burst starts.
        yield return new WaitForEndOfFrame();
        CoinsCounter.RaiseCoinBurstAnimation(8, coinStackImageTransform.position, null, null, true, 1, true);
        yield return new WaitForSeconds(1f);
        SoundController.instance.PlayDLRCoinGrantSound();
    }

    public override void DoBeforeHide()
    {
        base.DoBeforeHide();
        CoinsCounter.RaiseOnHighlightCoinsCounter(false);
        CoinsCounter.RaiseOnRefreshEconomy(true);
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
    }
    
    public void PopupTapped()
    {
        Track.TrackCounter(k.ftue, k.step_3, k.screen_11, k.click, k.empty, k.empty, k.empty, k.empty, k.empty);
    }
}
