/*
 * Plays a staged first-time-user entrance: a spotlight, then the popup, then an arrow that grows
 * and fills in. Subclasses can receive a completion event when it ends. Tapping outside is gated
 * by the PopupUi experiment and routed to the back-button path, as in the other base popups.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;

public class BaseFtuePopup : PopupScreen
{
    private const float ANIMATION_DURATION_6_FRAMES = 0.1f;
    private const float ANIMATION_DURATION_12_FRAMES = 0.2f;
    private const float ANIMATION_DURATION_10_FRAMES = 0.16f;
    private const float ANIMATION_DURATION_15_FRAMES = 0.25f;
    private const float ANIMATION_DURATION_18_FRAMES = 0.3f;

    private const float ARROW_ANIMATION_START_TIME = 0.75f;
    private const float DELAY = 0.3f;
    
    private static readonly Vector3 POPUP_INITIAL_SCALE = new Vector3(0.2f, 0.2f, 1.0f);
    private static readonly Vector3 POPUP_UP_SCALE = new Vector3(1.03f, 1.03f, 1.0f);
    
    [SerializeField] private CanvasGroup popupCanvasGroup;
    [SerializeField] protected RectTransform popupRect;
    [SerializeField] protected RectTransform spotLightRect;
    [SerializeField] private CanvasGroup spotLightCanvasGroup;
    [SerializeField] protected RectTransform arrowImageRect;
    [SerializeField] private WELRERENImage arrowImage;
    
    // Tracking
    protected string trackO;

    /// <summary>
    /// Final spotlight scale when a subclass sets one before the intro; otherwise the prefab's.
    /// </summary>
    protected Vector3 spotlightTargetScale;
    /// <summary>
    /// Raised from the intro sequence's OnComplete, so subscribers must attach before the sequence
    /// finishes.
    /// </summary>
    protected event System.Action OnIntroAnimationComplete;

    /// <summary>
    /// Append places a tween at the sequence's current end, so the timeline is: spotlight 0.3–0.55
    /// s, then settles 0.55–0.80 s; popup 0.65–0.95 s, then settles 0.95–1.11 s; arrow grows and
    /// fills 1.05–1.30 s, then settles 1.30–1.50 s.
    /// </summary>
    public override void IntroAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        // Final scales are read from the current transforms, so they must be captured before the
        // resets below zero them. A zero spotlightTargetScale means the prefab's own spotlight
        // scale is used.
        Vector3 SPOT_LIGHT_FINAL_SCALE = spotlightTargetScale != Vector3.zero ? spotlightTargetScale : spotLightRect.localScale;
        Vector3 ARROW_IMAGE_FINAL_SCALE = arrowImageRect.localScale;
        
        spotLightRect.localScale = Vector3.zero;
        spotLightCanvasGroup.alpha = 0.0f;

        popupCanvasGroup.alpha = 0.0f;
        popupRect.localScale = POPUP_INITIAL_SCALE;

        // Pivot (1,1) makes the arrow grow out of its top-right corner.
        arrowImageRect.pivot = Vector2.one;
        arrowImageRect.localScale = Vector3.zero;
        arrowImage.fillAmount = 0f;

        // Each element first overshoots to 1.1 times its final scale, and an appended tween then
        // brings it back.
        sequence.Insert(DELAY, spotLightRect.DOScale(SPOT_LIGHT_FINAL_SCALE * 1.1f, ANIMATION_DURATION_15_FRAMES).SetEase(Ease.OutQuad));
        sequence.Insert(DELAY, spotLightCanvasGroup.DOFade(1.0f, ANIMATION_DURATION_15_FRAMES));
        sequence.Append(spotLightRect.DOScale(SPOT_LIGHT_FINAL_SCALE, ANIMATION_DURATION_15_FRAMES));
        
        // Popup
        sequence.Insert(0.65f, popupRect.DOScale(POPUP_UP_SCALE, 0.3f).SetEase(Ease.OutQuad));
        sequence.Insert(0.65f, popupCanvasGroup.DOFade(1.0f, 0.3f));
        // The popup starts at 0.2, overshoots to 1.03, and lands at 1.
        sequence.Append(popupRect.DOScale(Constants.VECTOR3_ONE, ANIMATION_DURATION_10_FRAMES).SetEase(Ease.OutQuad));

        // Arrow
        sequence.Insert(1.05f, arrowImageRect.DOScale(ARROW_IMAGE_FINAL_SCALE * 1.1f, ANIMATION_DURATION_15_FRAMES));
        sequence.Append(arrowImageRect.DOScale(ARROW_IMAGE_FINAL_SCALE, ANIMATION_DURATION_12_FRAMES));
        // The radial fill runs alongside the arrow's grow step, from 1.05 s to 1.30 s.
        sequence.Insert(1.05f, arrowImage.DOFillAmount(1f, ANIMATION_DURATION_15_FRAMES));
        sequence.OnComplete(() => OnIntroAnimationComplete?.Invoke());
    }

    public virtual void DismissPopup()
    {
        // With PopupUi equal to 2, tapping outside is ignored. Any other value logs a tap-out
        // under trackO and closes through the back-button path.
        if (Experiments.PopupUi == 2) return; // No tapping out to close in new screens
        
        else
        {
            Track.TrackCounter("dialog", "", "", trackO, "tap_out_close", 
                                    "", "", "", "");
            HardwareBackButtonPressed();
        }
    }
}
