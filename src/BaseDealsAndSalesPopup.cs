/*
 * Gives a popup a scale-and-fade entrance and exit by overriding the PopupScreen animation hooks
 * with DOTween sequences. The entrance grows the popup from nothing through 0.6 and an overshoot
 * of 1.03 before it settles at full size. The exit swells to 1.05, then shrinks to 0.3 while
 * fading, and only then passes control to the base outro with the caller's callback. Tapping
 * outside is logged under the subclass's trackO and routed to the back-button path, unless the
 * PopupUi experiment is 2.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;

public class BaseDealsAndSalesPopup : PopupScreen
{
    private const float INITIAL_POPUP_SCALE_UP_DURATION = 0.13f;
    private const float POPUP_SCALE_UP_DURATION = 0.17f;
    private const float POPUP_FINAL_SCALE_DURATION = 0.2f;
    private const float POPUP_OUTRO_SCALE_UP_DURATION = 0.10f;
    private const float POPUP_OUTRO_SCALE_DOWN_DURATION = 0.15f;

    private static readonly Vector3 INITIAL_POPUP_SCALE_UP_SCALE = new Vector3(0.6f, 0.6f, 0.6f);
    private static readonly Vector3 POPUP_SCALED_UP_SCALE = new Vector3(1.03f, 1.03f, 1.03f);
    private static readonly Vector3 POPUP_OUTRO_SCALED_UP_SCALE = new Vector3(1.05f, 1.05f, 1.05f);
    private static readonly Vector3 OUTRO_POPUP_SCALE_DOWN_SCALE = new Vector3(0.3f, 0.3f, 0.3f);
    
    [SerializeField] private CanvasGroup popupCanvasGroup;
    [SerializeField] private RectTransform popupRect;
    
    // Tracking
    protected string trackO;

    /// <summary>
    /// Timeline: from 0 to 0.13 s it fades in and scales from 0 to 0.6, from 0.13 to 0.30 s it
    /// scales to 1.03, and from 0.30 to 0.50 s it settles at 1.
    /// </summary>
    public override void IntroAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        // Resetting scale and alpha before building the sequence makes every showing start from
        // invisible and zero-sized, even if an earlier animation left other values.
        popupRect.localScale = Constants.VECTOR3_ZERO;
        popupCanvasGroup.alpha = 0.0f;
                
        sequence.InsertCallback(0.0f, () =>
        {
            popupRect.gameObject.SetActive(true);
        });

        sequence.Insert(0.0f, popupCanvasGroup.DOFade(1.0f, INITIAL_POPUP_SCALE_UP_DURATION));
        sequence.Insert(0.0f, popupRect.DOScale(INITIAL_POPUP_SCALE_UP_SCALE, INITIAL_POPUP_SCALE_UP_DURATION));
        sequence.Insert(INITIAL_POPUP_SCALE_UP_DURATION, popupRect.DOScale(POPUP_SCALED_UP_SCALE, POPUP_SCALE_UP_DURATION));
        sequence.Insert(INITIAL_POPUP_SCALE_UP_DURATION + POPUP_SCALE_UP_DURATION, popupRect.DOScale(Constants.VECTOR3_ONE, POPUP_FINAL_SCALE_DURATION));
        // DOTween kills a sequence when it finishes (auto-kill), so this hook runs after the last
        // scale step, but it also runs if the sequence is killed early.
        sequence.OnKill(OnIntroAnimationComplete);
    }

    /// <summary>
    /// Empty hook for subclasses to start work once the popup is fully shown.
    /// </summary>
    public virtual void OnIntroAnimationComplete()
    {
        
    }
    
    /// <summary>
    /// Timeline: from 0 to 0.10 s it scales up to 1.05, then from 0.10 to 0.25 s it shrinks to 0.3
    /// and fades to 0.
    /// </summary>
    public override void OutroAnimation(System.Action outroCallback)
    {
        Sequence sequence = DOTween.Sequence();
        
        sequence.Insert(0.0f, popupRect.DOScale(POPUP_OUTRO_SCALED_UP_SCALE, POPUP_OUTRO_SCALE_UP_DURATION));
        sequence.Insert(POPUP_OUTRO_SCALE_UP_DURATION, popupRect.DOScale(OUTRO_POPUP_SCALE_DOWN_SCALE, POPUP_OUTRO_SCALE_DOWN_DURATION));
        sequence.Insert(POPUP_OUTRO_SCALE_UP_DURATION, popupCanvasGroup.DOFade(0.0f, POPUP_OUTRO_SCALE_DOWN_DURATION));
        sequence.OnComplete(() =>
        {
            // The base outro and outroCallback run only from OnComplete, so the caller waits the
            // full 0.25 s.
            base.OutroAnimation(outroCallback);
        });
    }

    public virtual void DismissPopup()
    {
        // With PopupUi equal to 2, a tap outside does nothing, and the popup must be closed by its
        // own controls.
        if (Experiments.PopupUi == 2) return; // No tapping out to close in new screens
        
        else
        {
            // trackO is left to subclasses to set.
            Track.TrackCounter("dialog", "", "", trackO, "tap_out_close", 
                                    "", "", "", "");
            HardwareBackButtonPressed();
        }
    }
}
