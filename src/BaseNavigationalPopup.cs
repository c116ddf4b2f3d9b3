/*
 * Slides a popup in from below and back out with DOTween, overriding the PopupScreen intro and
 * outro. Its resting anchored position is whatever the layout set before the intro runs. A tap
 * outside is always logged and closed through the back-button path, with no experiment gate.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;

public class BaseNavigationalPopup : PopupScreen
{
    private const float ANIMATION_DURATION_12_FRAMES = 0.2f;
    
    private const float POPUP_DOWN_OFFSETY = -80;
    private const float POPUP_UP_OFFSETY = 15;
    
    [SerializeField] private RectTransform popupRect;
    [SerializeField] private CanvasGroup popupCanvasGroup;
    
    // Tracking
    protected string trackO;

    /// <summary>
    /// Example: at rest (0,100), the popup jumps to (0,-80), rises to (0,115) by 0.3 s, and drops
    /// back to (0,100) by 0.5 s, fading in over the first 0.2 s.
    /// </summary>
    public override void IntroAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        float popupHeight = popupRect.anchoredPosition.y;
        Vector2 initialPosition = popupRect.anchoredPosition;
        Vector2 backOffPosition = new Vector2(popupRect.anchoredPosition.x, popupRect.anchoredPosition.y + POPUP_UP_OFFSETY);
        
        // The start position sets x to 0 as well as y, whatever the popup's resting x is.
        popupRect.anchoredPosition = new Vector2(0, POPUP_DOWN_OFFSETY);
        sequence.Insert(0.0f, popupRect.DOAnchorPos(backOffPosition, 0.3f));
        sequence.Insert(0.3f, popupRect.DOAnchorPos(initialPosition, ANIMATION_DURATION_12_FRAMES));
        sequence.Insert(0, popupCanvasGroup.DOFade(1.0f, ANIMATION_DURATION_12_FRAMES));
    }
    
    /// <summary>
    /// The popup rises 15 units over 0.2 s, then drops to (0,-80) and fades out from 0.2 s to 0.4
    /// s, and only then calls the base outro with outroCallback.
    /// </summary>
    public override void OutroAnimation(System.Action outroCallback)
    {
        Vector2 endPosition = new Vector2(popupRect.anchoredPosition.x, popupRect.anchoredPosition.y + POPUP_UP_OFFSETY);
        Vector2 backOffPosition = new Vector2(0, POPUP_DOWN_OFFSETY);

        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0.0f, popupRect.DOAnchorPos(endPosition, ANIMATION_DURATION_12_FRAMES).SetEase(Ease.OutQuad));
        sequence.Append(popupRect.DOAnchorPos(backOffPosition, ANIMATION_DURATION_12_FRAMES));
        sequence.Insert(ANIMATION_DURATION_12_FRAMES, popupCanvasGroup.DOFade(0.0f, ANIMATION_DURATION_12_FRAMES));
        sequence.OnComplete(() =>
        {
            base.OutroAnimation(outroCallback);
        });
    }

    public virtual void DismissPopup()
    {
        Track.TrackCounter("dialog", "", "", trackO, "tap_out_close", 
                                "", "", "", "");
        HardwareBackButtonPressed();
    }
}
