/*
 * Gives system popups a short fade-and-grow entrance and a slight swell-then-shrink exit,
 * overriding the PopupScreen animation hooks. The start and end scale is Constants.VECTOR_CENTER.
 * The exit hands over to the base outro only after its sequence completes. Tapping outside follows
 * the PopupUi experiment gate.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;

public class BaseSystemPopup : PopupScreen
{
    private const float INITIAL_POPUP_SCALE_UP_DURATION = 0.16f;
    private const float POPUP_OUTRO_UP_SCALE_DURATION = 0.116f;
    private const float POPUP_OUTRO_FADE_DURATION = 0.13f;

    private static readonly Vector3 POPUP_OUTRO_UP_SCALE = new Vector3(1.01f, 1.01f, 1.01f);
    
    [SerializeField] private CanvasGroup popupCanvasGroup;
    [SerializeField] private RectTransform popupRect;
    
    // Tracking
    protected string trackO;

    /// <summary>
    /// Alpha reaches 1 at 0.16 s and scale reaches 1 at 0.2 s with an OutQuart ease. No completion
    /// hook is raised.
    /// </summary>
    public override void IntroAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        popupCanvasGroup.alpha = 0.0f;
        popupRect.localScale = Constants.VECTOR_CENTER;
                
        sequence.Insert(0.0f, popupCanvasGroup.DOFade(1.0f, INITIAL_POPUP_SCALE_UP_DURATION));
        sequence.Insert(0.0f, popupRect.DOScale(Constants.VECTOR3_ONE, 0.2f).SetEase(Ease.OutQuart));
    }

    /// <summary>
    /// The popup scales to 1.01 over the first 0.116 s, then shrinks and fades together until 0.246
    /// s, before the base outro runs.
    /// </summary>
    public override void OutroAnimation(System.Action outroCallback)
    {
        Sequence sequence = DOTween.Sequence();
        
        sequence.Insert(0.0f, popupRect.DOScale(POPUP_OUTRO_UP_SCALE, POPUP_OUTRO_UP_SCALE_DURATION));
        sequence.Insert(POPUP_OUTRO_UP_SCALE_DURATION, popupRect.DOScale(Constants.VECTOR_CENTER, POPUP_OUTRO_FADE_DURATION));
        sequence.Insert(POPUP_OUTRO_UP_SCALE_DURATION, popupCanvasGroup.DOFade(0.0f, POPUP_OUTRO_FADE_DURATION));
        sequence.OnComplete(() =>
        {
            base.OutroAnimation(outroCallback);
        });
    }

    public virtual void DismissPopup()
    {
        // PopupUi equal to 2 disables tap-out closing. Otherwise the tap is logged under trackO
        // and handled as a back press.
        if (Experiments.PopupUi == 2) return; // No tapping out to close in new screens
        
        else
        {
            Track.TrackCounter("dialog", "", "", trackO, "tap_out_close", 
                                    "", "", "", "");
            HardwareBackButtonPressed();
        }
    }
}
