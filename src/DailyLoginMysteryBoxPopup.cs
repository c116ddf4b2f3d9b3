/*
 * Full-screen popup that reveals the day's mystery-box reward. Initialize receives the reward
 * amount and the gift box's RectTransform. PostShow places a copy of the box over that gift box,
 * sets the "+N" text and starts one coroutine. The coroutine moves the box to a fixed spot, hands
 * it over to the Animator, shows the multiplier and particles, starts the coin-counter burst and
 * then closes the popup.
 */
using System.Collections;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using WellaLor;

public class DailyLoginMysteryBoxPopup : PopupScreen
{
    [SerializeField] private CanvasGroup multiplierCG;
    [SerializeField] private RectTransform coinsRT;
    [SerializeField] private ParticleSystem _particleSystem;
    [SerializeField] private CanvasGroup panelCG;
    [SerializeField] private RectTransform mysteryBoxRT;
    [SerializeField] private WELRERENText totalCoinsAdded;
    [SerializeField] private Animator animator;
    [SerializeField] private RectTransform mysteryBoxFinalRT;
    [SerializeField] private CanvasGroup mysteryBoxCG;
    [SerializeField] private CanvasGroup fadingTexts;

    /// <summary>
    /// Stays at -1 until Initialize sets it. PostShow relies on Initialize having run first.
    /// </summary>
    private int monthlyLoginRewardForToday = -1;
    private RectTransform giftboxRectTransform;

    private readonly string TOTAL_COINS_EARNED = "+{}";

    private const float MULTIPLIER_TEXT_SHOW_DELAY = 1.2f;
    private const float ANIMATION_START_DELAY = 0.5f;
    private const float MULTIPLIER_FADE_DURATION = 1f;
    private const int PARTICLES_PLAYBACK_SPEED = 5;
    private const float COIN_BURST_ANIM_DURATION = 2f;
    private const float OUTRO_ANUMATION_DURATION = 0.2f;
    private const float CUSTOM_WAIT_COIN_BURST = 0.8f;

    #region Overrides and Initialization

    /// <summary>
    /// parameters[0] must be a boxed int and parameters[1] a RectTransform. Any other type makes
    /// the cast throw before the base class is initialised.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        monthlyLoginRewardForToday = (int)parameters[0];
        giftboxRectTransform = (RectTransform)parameters[1];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        SoundController.instance.PlayDLRMysteryBoxPopupSound();
        SetupTotalCoinsEarnedText(monthlyLoginRewardForToday);
        SetupMysteryBoxPosition();
        StartCoroutine(PlayIntroAndCoinBurstAnimation());
    }

    public override void IntroAnimation()
    {
        base.IntroAnimation();
        panelCG.DOFade(1, OUTRO_ANUMATION_DURATION);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        // outroCallback is invoked directly when the fade completes, so it must not be null.
        panelCG.DOFade(0, OUTRO_ANUMATION_DURATION).OnComplete(() => outroCallback.Invoke());
    }

    private void SetupMysteryBoxPosition()
    {
        // Both axes are scaled by the gift box's width over 300. A 150-wide gift box gives a scale
        // of 0.5, so the mystery box starts at the gift box's on-screen size.
        Vector2 scaleMultiplier = new Vector2(giftboxRectTransform.rect.width / 300, giftboxRectTransform.rect.width / 300);
        mysteryBoxRT.localScale = scaleMultiplier;
        mysteryBoxRT.position = giftboxRectTransform.position;
    }

    private void SetupTotalCoinsEarnedText(int coins)
    {
        // A reward of 250 shows as "+250".
        totalCoinsAdded.text = TOTAL_COINS_EARNED.Replace("{}", coins.ToString());
    }

    /// <summary>
    /// Timeline: wait 0.5 s, then move and scale onto mysteryBoxFinalRT over 0.5 s. At 1.3 s the
    /// Animator takes over. At 2.5 s the multiplier and particles appear. At 3.0 s the coin burst
    /// starts, and at 5.0 s the popup hides.
    /// </summary>
    private IEnumerator PlayIntroAndCoinBurstAnimation()
    {
        yield return new WaitForSeconds(ANIMATION_START_DELAY);
        mysteryBoxRT.DOMove(mysteryBoxFinalRT.position, ANIMATION_START_DELAY);
        mysteryBoxRT.DOScale(mysteryBoxFinalRT.localScale, ANIMATION_START_DELAY);

        // The box's move and scale end at 1.0 s, so this 0.8 s wait holds the box still for 0.3 s.
        yield return new WaitForSeconds(CUSTOM_WAIT_COIN_BURST);

        fadingTexts.DOFade(1, OUTRO_ANUMATION_DURATION);
        mysteryBoxCG.enabled = false;
        animator.enabled = true;
        yield return new WaitForSeconds(MULTIPLIER_TEXT_SHOW_DELAY);
        multiplierCG.DOFade(1, MULTIPLIER_FADE_DURATION);
        _particleSystem.gameObject.SetActive(true);
        _particleSystem.playbackSpeed = PARTICLES_PLAYBACK_SPEED;
        _particleSystem.DOPlay();

        yield return new WaitForSeconds(ANIMATION_START_DELAY);
        // The counter runs from the balance minus today's reward up to the current balance. For
        // example, a balance of 1200 and a reward of 200 count from 1000 to 1200.
        DailyLoginPopup.RaiseOnPlayCoinBurstAnim(coinsRT.position, Economy.instance.TotalCoins - monthlyLoginRewardForToday, Economy.instance.TotalCoins);
        yield return new WaitForSeconds(COIN_BURST_ANIM_DURATION);
        CheckHide();
    }

    public override void HardwareBackButtonPressed()
    {
        //This popup cannot be closed using hardware back button
    }

    #endregion
}
