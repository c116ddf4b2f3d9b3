/*
 * Plays a one-shot score confirmation: the tick pops in, drifts down and fades while the rays fade
 * out, restarting from the first-seen state on every call.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;

public class DbhScoreButtonRays : MonoBehaviour
{
    [SerializeField] private WELRERENImage _tickImage;
    [SerializeField] private CanvasGroup rays;
    private const float TEXT_SCLAE_DURATION = 0.2f;
    private const float TEXT_MOVE_DURATION = 0.25f;
    private const float TEXT_FADE_DURATION = 0.2f;
    private const float RAYS_FADE_DURATION = 0.4f;
    private const float TEXT_MOVE_VALUE = -3f;
    /// <summary>
    /// Sequence of the current play, killed when the object is disabled.
    /// </summary>
    private Sequence sequence;
    /// <summary>
    /// Start values are captured once, on the first play, before any tween has changed them.
    /// </summary>
    private bool startStateSaved;
    private Vector3 tickStartPosition;
    private float tickStartAlpha;
    private float raysStartAlpha;
    /// <summary>
    /// Steps run in order: scale to 1 over 0.2 s with the submit sound at sequence start, then a
    /// move to local y -3 over 0.25 s, then the 0.2 s tick fade joined with the 0.4 s rays fade.
    /// One play therefore lasts 0.85 s.
    /// </summary>
    public void PlayAnimation()
    {
        sequence = DOTween.Sequence();

        if (!startStateSaved)
        {
            tickStartPosition = _tickImage.transform.localPosition;
            tickStartAlpha = _tickImage.color.a;
            raysStartAlpha = rays.alpha;
            startStateSaved = true;
        }

        // Scale, position and alpha are reset before each play, so repeated plays start from nothing.
        _tickImage.transform.localScale = Vector3.zero;
        _tickImage.transform.localPosition = tickStartPosition;
        Color tickColor = _tickImage.color;
        tickColor.a = tickStartAlpha;
        _tickImage.color = tickColor;
        rays.alpha = raysStartAlpha;
        gameObject.SetActive(true);        
        sequence.Append(_tickImage.transform.DOScale(1, 0.2f)).OnStart(() =>
        {
            SoundController.instance.PlayScoreSubmitSound();
        });
        sequence.Append(_tickImage.transform.DOLocalMoveY(TEXT_MOVE_VALUE, TEXT_MOVE_DURATION));
        sequence.Append(_tickImage.DOFade(0, 0.2f));
        sequence.Join(rays.DOFade(0, RAYS_FADE_DURATION));

    }

    private void OnDisable()
    {
        sequence.Kill();
    }
}
