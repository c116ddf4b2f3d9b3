/*
 * Shows a one-time popup for the switch to a new coin economy. When the popup is shown, the
 * player's balance is multiplied by Economy.OLD_COINS, and a looping tween sequence replays the
 * change: the old balance and old swap price, a multiplier badge, rays and stars, then the new
 * price and the refreshed counter. The claim button grants a further fixed bonus once and plays a
 * one-shot sequence. When that sequence is killed, either on completion or in DoBeforeHide,
 * CheckHide is called. DoBeforeHide kills all tweens and turns in-game notifications back on.
 */
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;

public class EconomyChangesPopup : PopupScreen
{
    [SerializeField] private WELRERENText claimButtonText;
    [SerializeField] private WELRERENText multiplierText;
    [SerializeField] private WELRERENText swapButtonText;
    [SerializeField] private RectTransform swapButtonInfoContainer;
    [SerializeField] private Coffee.UIExtensions.UIShiny coinUIShiny;
    [SerializeField] private CoinsCounter coinsCounter;
    [SerializeField] private RectTransform bgRays;
    [SerializeField] private CanvasGroup raysCanvasGroup;
    [SerializeField] private RectTransform[] stars;
    [SerializeField] private WELRERENText claimCoinsText;
    [SerializeField] private CanvasGroup panel;
    [SerializeField] private RectTransform coinSpawnPosition;
    [SerializeField] private SpriteBundleReference gameboardBGSprite;
    [SerializeField] private WELRERENImage gameboardBGImage;

    /// <summary>
    /// PostShow replaces {COINS} with ECONOMY_CHANGE_COIN_GRANT, which gives "CLAIM 100" followed
    /// by the sprite tag.
    /// </summary>
    private const string CLAIM_BUTTON_TEXT = "CLAIM {COINS} <sprite index=2>";
    private const int ECONOMY_CHANGE_COIN_GRANT = 100;
    private const string MULTIPLIER_TEXT = "     X{MULTIPLIER}";
    private const float MULTIPLIER_ANIMATION_DELAY = 0.5f;
    private const float RAYS_ROTATE_DURATION = 3f;
    private const float STAR_ANIMATION_DELAY = 0.1f;
    private const float STAR_ANIMATION_DURATION = 0.25f;
    private const float STAR_ROTATE_DURATION = 3f;
    /// <summary>
    /// These are absolute times in seconds on the multiplier sequence's timeline, not durations;
    /// for example, POSITION_7 plus the 0.5 delay places the counter refresh at 2.0s.
    /// </summary>
    private const float MULTIPLIER_ANIMATION_POSITION_2 = 0.25f;
    private const float MULTIPLIER_ANIMATION_POSITION_3 = 0.5f;
    private const float MULTIPLIER_ANIMATION_POSITION_4 = 0.75f;
    private const float MULTIPLIER_ANIMATION_POSITION_5 = 0.85f;
    private const float MULTIPLIER_ANIMATION_POSITION_6 = 1f;
    private const float MULTIPLIER_ANIMATION_POSITION_7 = 1.5f;
    /// <summary>
    /// The names count frames at 60 per second, so 15 frames is 0.25s, 12 frames is 0.2s and 3
    /// frames is 0.05s.
    /// </summary>
    private const float DURATION_15_FRAMES = 0.25f;
    private const float DURATION_12_FRAMES = 0.2f;
    private const float DURATION_3_FRAMES =  0.05f;
    private const float CLAIM_TEXT_MOVE_END = -500f;
    private const float CLAIM_ANIMATION_DURATION = 0.5f;
    private const float CLAIM_TEXT_FADE_DURATION = 0.25f;

    private readonly Vector3 SWAP_INFO_SCALE = new Vector3(0.15f,0.15f,1f);
    private readonly Vector3 COINS_COUNTER_SCALE = new Vector3(0.05f,0.05f,1f);
    private readonly Vector3 RAYS_ROTATE_ANGLE = new Vector3(0,0,179f);
    private readonly Vector3 STARS_SCALE = new Vector3(0.5f,0.5f,1f);
    private readonly Vector3 STARS_ROTATE_ANGLE = new Vector3(0f,0,150f);
    private readonly Vector3 MULTIPLIER_TEXT_SCALE = new Vector3(3f,3f,1f);
    private readonly Vector3 CLAIM_TEXT_SCALE = new Vector3(1.2f,1.2f,1f);

    private Tween raysRotateTween;
    private Sequence claimAnimationSequence;
    private Sequence multiplierAnimation;
    private string trackScreen;

    /// <summary>
    /// PostShow sets the FTUE flag that this checks, so once the popup has been shown it fails the
    /// requirements from then on.
    /// </summary>
    public static bool CheckPopupRequirements() => 
        Economy.Instance.IsNewEconomyEnabled && ! FTUEManager.Instance.isFTUEPlayed("FTUE_Economy_Changes");

    public override void PostShow()
    {
        // The claim grant later reuses this label, while ClaimButtonClicked's own tracking call
        // recomputes it.
        trackScreen = PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) ? "game" : "main";
        // Clearing this re-enables the guard in ClaimButtonClicked, so one claim is allowed per
        // show.
        claimAnimationSequence = null;
        claimButtonText.text = CLAIM_BUTTON_TEXT.Replace("{COINS}",ECONOMY_CHANGE_COIN_GRANT.ToString());
        multiplierText.text = MULTIPLIER_TEXT.Replace("{MULTIPLIER}",Economy.OLD_COINS.ToString());
        gameboardBGImage.sprite = gameboardBGSprite.GetAsset();
        coinsCounter.Init( -1, false);
        var coinsEarned = Economy.Instance.TotalCoins;
        // Adding (OLD_COINS - 1) times the balance multiplies it by OLD_COINS; with a factor of
        // 10, a balance of 50 gains 450 and ends at 500.
        Economy.Instance.AddCoins(coinsEarned * (Economy.OLD_COINS -1) , "earn", "econ", trackScreen);
        CoinsCounter.RaiseOnRefreshEconomy(false, -1);
        // The flag is set right after the grant, so the multiplication can happen only once.
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Economy_Changes");
        PlayMultiplierAnimation();
        // In-game notifications stay off until DoBeforeHide turns them back on.
        GameEvents.RaiseOnToggleInGameNotifs(false);
        Track.TrackCounter("dialog", "", "", "econ_popup", "view", trackScreen, coinsEarned + "_" + Economy.Instance.TotalCoins , "", "");
    }
    
    private void PlayMultiplierAnimation()
    {
        // PostShow has already multiplied the balance, so dividing it again recovers the
        // pre-change figure (500 / 10 = 50) for the counter to show at the start of each loop.
        var totalCoins = Economy.Instance.TotalCoins/Economy.OLD_COINS;
        multiplierAnimation = DOTween.Sequence();
        // Because the sequence loops with Restart, this callback restores the "before" state at
        // every loop: the old balance and price, a hidden multiplier at triple scale, hidden rays
        // and zero-scale stars.
        multiplierAnimation.PrependCallback(() =>
        {
            coinsCounter.Init(totalCoins,false);
            swapButtonText.text = RuntimeWrapper.SwapPricing.swapPriceOldEconomy.ToString();
            multiplierText.gameObject.SetActive(true);
            multiplierText.transform.localScale = MULTIPLIER_TEXT_SCALE;
            multiplierText.gameObject.SetActive(false);
            bgRays.gameObject.SetActive(false);
            raysCanvasGroup.alpha = 0f;
            for (var i = 0; i < stars.Length; i++)
            {
                stars[i].localScale = Vector3.zero;
            }
        });
        multiplierAnimation.AppendInterval(MULTIPLIER_ANIMATION_DELAY);
        multiplierAnimation.InsertCallback(MULTIPLIER_ANIMATION_DELAY,() =>
        {
            multiplierText.gameObject.SetActive(true);
        });
        multiplierAnimation.Insert(MULTIPLIER_ANIMATION_DELAY, multiplierText.transform.DOScale(Vector3.one, DURATION_15_FRAMES).SetEase(Ease.OutBack));
        // The rays tween runs outside the sequence, so this callback restarts it on every loop
        // rather than the sequence owning it.
        multiplierAnimation.InsertCallback(MULTIPLIER_ANIMATION_POSITION_4, RaysRotateAnimation);
        multiplierAnimation.Insert(MULTIPLIER_ANIMATION_POSITION_4, raysCanvasGroup.DOFade(1f, DURATION_12_FRAMES));
        multiplierAnimation.InsertCallback(MULTIPLIER_ANIMATION_POSITION_6, StarsAnimation);
        multiplierAnimation.Insert(MULTIPLIER_ANIMATION_POSITION_6 + DURATION_15_FRAMES, swapButtonInfoContainer.DOPunchScale(SWAP_INFO_SCALE, DURATION_15_FRAMES));
        // At 1.35s, between the swap-info punch at 1.25s and the coin shine at 1.5s, the swap
        // price switches to its new-economy value.
        multiplierAnimation.InsertCallback(MULTIPLIER_ANIMATION_POSITION_5 + MULTIPLIER_ANIMATION_DELAY,() =>
        {
            swapButtonText.text = RuntimeWrapper.SwapPricing.swapPriceNewEconomy.ToString();
        });
        multiplierAnimation.InsertCallback(MULTIPLIER_ANIMATION_POSITION_7,() => coinUIShiny.Play());
        multiplierAnimation.InsertCallback(MULTIPLIER_ANIMATION_POSITION_7 + MULTIPLIER_ANIMATION_DELAY,() =>
        {
            CoinsCounter.RaiseOnRefreshEconomy(true, -1);
        });
        // Five loops of 0.05s make this punch run from 2.0s to 2.25s, the latest end of any
        // inserted tween.
        multiplierAnimation.Insert(MULTIPLIER_ANIMATION_POSITION_7 + MULTIPLIER_ANIMATION_DELAY, 
            coinsCounter.transform.parent.DOPunchScale(COINS_COUNTER_SCALE, DURATION_3_FRAMES).SetLoops(5));
        // Together with the 2.25s of inserted content, this trailing gap gives each loop a length
        // of 3.0s.
        multiplierAnimation.AppendInterval(MULTIPLIER_ANIMATION_POSITION_4);
        // The sequence loops forever until DoBeforeHide kills it.
        multiplierAnimation.SetLoops(-1,LoopType.Restart);
    }

    private void StarsAnimation()
    {
        for (var i = 0; i < stars.Length; i++)
        {
            // Each star starts 0.1s after the previous one. The punch returns to the scale the
            // star had when it started, which the loop reset set to zero.
            stars[i].DOPunchScale(STARS_SCALE, DURATION_15_FRAMES).SetDelay(i * STAR_ANIMATION_DELAY);
            stars[i].DORotate(STARS_ROTATE_ANGLE, RAYS_ROTATE_DURATION).SetDelay(i * STAR_ANIMATION_DELAY);
        }
    }

    private void RaysRotateAnimation()
    {
        // Killing the previous tween without completing it fires its OnKill, which resets the rays
        // to zero rotation, so every loop turns the rays from 0 to 179 degrees.
        if (raysRotateTween != null)
        {
            raysRotateTween.Kill(false);
        }
        raysRotateTween = bgRays.DORotate(RAYS_ROTATE_ANGLE, RAYS_ROTATE_DURATION)
            .SetEase(Ease.Linear).OnStart(()=> bgRays.gameObject.SetActive(true)).OnKill(() => bgRays.transform.rotation = Quaternion.Euler(Vector3.zero));
    }

    public void ClaimButtonClicked()
    {
        // Once the claim sequence exists, further taps are ignored until the next PostShow.
        if (claimAnimationSequence != null)
        {
            return;
        }
        var topScreen = PSScreenManager.GetTopMostTweenedScreen();
        var screen = topScreen is GameboardScreen ? "game" : "main";
        var originalCoins = Economy.instance.TotalCoins;
        var postCoins = originalCoins + ECONOMY_CHANGE_COIN_GRANT;
        var sb = new System.Text.StringBuilder();
        sb.Append(Economy.instance.TotalCoins);
        sb.Append("_");
        sb.Append(postCoins);
        // The value is logged as "before_after"; a balance of 500 gives "500_600".
        Track.TrackCounter("dialog", "", "", "econ_popup", "claim", screen, sb.ToString(),"","");
        Economy.Instance.AddCoins(ECONOMY_CHANGE_COIN_GRANT, "earn", "econ_popup", trackScreen);
        PlayClaimAnimation();
    }

    private void PlayClaimAnimation()
    {
        claimCoinsText.text = "+" + ECONOMY_CHANGE_COIN_GRANT;
        claimAnimationSequence = DOTween.Sequence();
        // The panel fades out over 0–0.5s. The "+100" text then scales and moves from 0.5s to
        // 1.0s, while five coins burst from coinSpawnPosition at 0.5s, and the button text fades
        // from 1.0s to 1.25s.
        claimAnimationSequence.Insert(0,panel.DOFade(0f, CLAIM_ANIMATION_DURATION));
        claimAnimationSequence.Insert(CLAIM_ANIMATION_DURATION, claimCoinsText.transform.DOScale(CLAIM_TEXT_SCALE, CLAIM_ANIMATION_DURATION).OnStart(() =>
        {
            CoinsCounter.RaiseOnHighlightCoinsCounter(true);
            claimCoinsText.gameObject.SetActive(true);
            // The counter is hidden while the claim text is shown in its place.
            coinsCounter.gameObject.SetActive(false);
        }));
        claimAnimationSequence.Insert(CLAIM_ANIMATION_DURATION, claimCoinsText.transform.DOLocalMoveY(CLAIM_TEXT_MOVE_END, CLAIM_ANIMATION_DURATION));
        claimAnimationSequence.InsertCallback(CLAIM_ANIMATION_DURATION, 
            ()=>
        {
            CoinsCounter.RaiseCoinBurstAnimation(5, coinSpawnPosition.position);
        });
        claimAnimationSequence.Insert(CLAIM_ANIMATION_DURATION * 2,claimButtonText.DOFade(0,CLAIM_TEXT_FADE_DURATION));
        claimAnimationSequence.AppendInterval(MULTIPLIER_ANIMATION_POSITION_4);
        // OnKill runs both when the sequence completes and when DoBeforeHide kills it, so the
        // highlight is cleared and CheckHide is called on either path.
        claimAnimationSequence.OnKill(() =>
        {
            CoinsCounter.RaiseOnHighlightCoinsCounter(false);
            CheckHide();
        });
    }

    public override void DoBeforeHide()
    {
        // Kill(false) does not complete the tween, but it still fires the rays' OnKill rotation
        // reset.
        raysRotateTween?.Kill(false);
        multiplierAnimation?.Kill();
        claimAnimationSequence?.Kill();
        GameEvents.RaiseOnToggleInGameNotifs(true);
    }
    
    /// <summary>
    /// An empty override makes the hardware back button do nothing while this popup is up.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        
    }
}
