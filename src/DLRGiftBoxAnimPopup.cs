/*
 * Plays the reward popup that opens a gift box and pays out coins. Awake fetches the active
 * monthly milestone event and subscribes to the four static gift box events. Initialize must
 * receive the source box RectTransform and the coin attractor Vector2, in that order, before
 * PostShow. PostShow copies the source box's position, fills the coin text and sprite, places the
 * attractor and tweens the box into place before enabling its Animator. The gift box events then
 * drive the coin burst, the text fades and, on completion, the overlay fade-out and CheckHide;
 * OnDestroy removes the subscriptions.
 */
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using Coffee.UIExtensions;

public class DLRGiftBoxAnimPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private RectTransform _giftBoxRt;

    /// <summary>
    /// The box starts at the first scale, placed where the source box was, and PlayGiftBoxAnimation
    /// grows it to the second scale over 0.1 s before the Animator starts.
    /// </summary>
    private static readonly Vector3 GIFT_BOX_INITIAL_SCALE = new Vector3(0.1211503f, 0.1211503f, 1);
    private static readonly Vector3 GIFT_BOX_SCALE_BEFORE_ANIM_START = new Vector3(0.15f, 0.15f, 1);

    [SerializeField]
    private Animator _giftBoxAnimator;

    [SerializeField]
    private WELRERENImage _coinStackImage;

    [SerializeField]
    private UIParticleAttractor _uiParticleAttractor;

    [SerializeField]
    private WELRERENText _coinsValueText;

    [Space]
    [Header("ANIMATION REFERENCES")]
    [SerializeField]
    private RectTransform _giftBoxEndRt;

    [SerializeField]
    private CanvasGroup _popupOverlayCanvasGroup;

    [SerializeField]
    private ParticleSystem _coinEmissionParticleSystem;

    [SerializeField]
    private CanvasGroup _congratulationsTextCanvasGroup;

    [SerializeField]
    private CanvasGroup _descriptionTextCanvasGroup;

    [Space]
    [Header("ASSET REFERENCES")]
    [SerializeField]
    private AssetBundleReference<Sprite> _softStreakCoinStack;

    /// <summary>
    /// Only its position is read, and SetupMysteryBoxPosition copies it into _giftBoxRt.
    /// </summary>
    private RectTransform _giftBoxRtFromDLRPopup;

    /// <summary>
    /// Position of coin stack icon from DLR gifft box which will be used for setting the position for coin attractor for
    /// DLR gift box popup
    /// </summary>
    private Vector2 _uiParticleAttractorPosition;

    /// <summary>
    /// A null active event makes the cast yield null, so the first GetRewardValueForToday call
    /// throws NullReferenceException; an active event of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    private MonthlyMileStoneEvent _monthlyMileStoneEvent;

    public static event System.Action PlayCoinAttractorAnimation;

    private static void RaisePlayCoinAttractorAnimation()
    {
        PlayCoinAttractorAnimation?.Invoke();
    }

    private void Awake()
    {
        // Awake runs before Initialize and PostShow, so the reward value is available by the time
        // SetupCoinsValueText reads it.
        _monthlyMileStoneEvent = (MonthlyMileStoneEvent) EventsManager.Instance.GetActiveEvent(
            "MonthlyMileStoneEvent");
        // These are static events, so each handler stays attached until OnDestroy removes it.
        DLRGiftBox.OnGiftBoxAnimationComplete += OnGiftBoxAnimComplete;
        DLRGiftBox.OnCoinEmissionEffectStarted += OnCoinEmissionEffectStarted;
        DLRGiftBox.ShowTextOnPopup += ShowTextOnPopup;
        DLRGiftBox.HideTextOnPopup += HideTextOnPopup;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Order is a precondition: fewer than two entries throws IndexOutOfRangeException, and the
        // wrong type at either index throws InvalidCastException. The whole array still goes on to
        // the base class.
        _giftBoxRtFromDLRPopup = (RectTransform) parameters[0];
        _uiParticleAttractorPosition = (Vector2) parameters[1];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        // The setup steps run before PlayGiftBoxAnimation because its tweens start from the
        // position and scale set here.
        SetupMysteryBoxPosition();
        SetupCoinsValueText();
        SetupCoinStackImage();
        SetupCoinAttractorPosition();
        PlayGiftBoxAnimation();
        SoundController.instance.PlayDLRMysteryBoxPopupSound();
    }

    private void SetupMysteryBoxPosition()
    {
        _giftBoxRt.position = _giftBoxRtFromDLRPopup.position;
        _giftBoxRt.localScale = GIFT_BOX_INITIAL_SCALE;
    }

    private void SetupCoinsValueText()
    {
        _coinsValueText.text = _monthlyMileStoneEvent.GetRewardValueForToday().ToString();
    }

    private void SetupCoinStackImage()
    {
        _coinStackImage.sprite = _softStreakCoinStack.GetAsset();
    }

    private void SetupCoinAttractorPosition()
    {
        _uiParticleAttractor.transform.position = _uiParticleAttractorPosition;
    }

    private void PlayGiftBoxAnimation()
    {
        // Overlay fades in over 0.3 s while the box moves to the end rect and scales up in 0.1 s;
        // the Animator is enabled at 0.1 s, so its clip starts only once the box has arrived.
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0f, _popupOverlayCanvasGroup.DOFade(1f, 0.3f));
        sequence.Insert(0f, _giftBoxRt.DOMove(_giftBoxEndRt.position, 0.1f));
        sequence.Insert(0f, _giftBoxRt.DOScale(GIFT_BOX_SCALE_BEFORE_ANIM_START, 0.1f));
        sequence.InsertCallback(0.1f, () => { _giftBoxAnimator.enabled = true; });
    }

    private void OnGiftBoxAnimComplete()
    {
        // CheckHide is scheduled at 0.5 s, the moment the overlay fade-out finishes.
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0f, _popupOverlayCanvasGroup.DOFade(0f, 0.5f));
        sequence.InsertCallback(0.5f, () => { CheckHide(); });
    }

    private void OnCoinEmissionEffectStarted()
    {
        _coinEmissionParticleSystem.transform.position = _coinStackImage.gameObject.transform.position;
        _coinEmissionParticleSystem.gameObject.SetActive(true);
        // A Canvas with override sorting and order 4 lets the particle object set its own draw
        // order apart from its parent canvas.
        Canvas canvas = _coinEmissionParticleSystem.gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 4;

        SoundController.instance.PlayDLRStarParticlesSound();

        // Shape and emission are struct accessors that write through to the particle system, so
        // setting them on local copies changes the live system.
        var shapeModule = _coinEmissionParticleSystem.shape;
        shapeModule.arc = 180f;
        var emissionModule = _coinEmissionParticleSystem.emission;
        emissionModule.rateOverTime = 20f;
        Sequence sequence = DOTween.Sequence();
        sequence.InsertCallback(0.1f, () =>
        {
            _uiParticleAttractor.enabled = true;
        });
        // The coin counter refresh comes a full second after the attractor is enabled at 0.1 s.
        sequence.InsertCallback(1.1f, () =>
        {
            // The value passed equals TotalCoins: with 500 coins and a 50 reward, 500 - 50 = 450
            // and then 450 + 50 = 500.
            int currentCoinsTemp = Economy.instance.TotalCoins - _monthlyMileStoneEvent.GetRewardValueForToday();
            CoinsCounter.RaiseOnRefreshEconomy(true,
                currentCoinsTemp + _monthlyMileStoneEvent.GetRewardValueForToday());
        });
    }

    private void ShowTextOnPopup()
    {
        Sequence sequence = DOTween.Sequence();
        // The text objects are activated at time 0 so their fades are visible; HideTextOnPopup
        // deactivates them only after its 0.1 s fade ends.
        sequence.InsertCallback(0f, () =>
        {
            _descriptionTextCanvasGroup.gameObject.SetActive(true);
            _congratulationsTextCanvasGroup.gameObject.SetActive(true);
        });
        sequence.Insert(0f, _descriptionTextCanvasGroup.DOFade(1f, 0.1f));
        sequence.Insert(0f, _congratulationsTextCanvasGroup.DOFade(1f, 0.1f));
    }

    private void HideTextOnPopup()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0f, _descriptionTextCanvasGroup.DOFade(0f, 0.1f));
        sequence.Insert(0f, _congratulationsTextCanvasGroup.DOFade(0f, 0.1f));
        sequence.InsertCallback(0.1f, () =>
        {
            _descriptionTextCanvasGroup.gameObject.SetActive(false);
            _congratulationsTextCanvasGroup.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Forwards to the static event so subscribers can react without a reference to this popup.
    /// </summary>
    public void PlayCoinAttractorAnimationOnCoinsCounter()
    {
        RaisePlayCoinAttractorAnimation();
    }

    /// <summary>
    /// An empty body ignores the back button; in this code the popup hides through CheckHide after
    /// the gift box animation completes.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    private void OnDestroy()
    {
        DLRGiftBox.OnGiftBoxAnimationComplete -= OnGiftBoxAnimComplete;
        DLRGiftBox.OnCoinEmissionEffectStarted -= OnCoinEmissionEffectStarted;
        DLRGiftBox.ShowTextOnPopup -= ShowTextOnPopup;
        DLRGiftBox.HideTextOnPopup -= HideTextOnPopup;
    }
}
