/*
 * Plays a score pop: the text grows from zero, drifts to a fixed height and fades out while the
 * rays fade alongside it. The first play records the text's local position and alpha and the rays'
 * alpha, and every play restores those values before animating.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class ScoreButtonRays : MonoBehaviour
{
    [SerializeField] WELRERENText scoreText;
    [SerializeField] CanvasGroup rays;

    #region Animation Constants
    const float TEXT_SCLAE_DURATION = 0.2f;
    const float TEXT_MOVE_DURATION = 0.25f;
    const float TEXT_FADE_DURATION = 0.2f;
    const float RAYS_FADE_DURATION = 0.4f;

    const float TEXT_MOVE_VALUE = -3f;
    #endregion

    /// <summary>
    /// Set on the first PlayAnimation and never cleared, so the start values are captured only
    /// once.
    /// </summary>
    bool startStateSaved;
    Vector3 textStartPosition;
    float textStartAlpha;
    float raysStartAlpha;

    /// <summary>
    /// Setup only sets the text; it does not start the animation.
    /// </summary>
    public void Setup(string score)
    {
        scoreText.text = score;
    }

    public void PlayAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        if (!startStateSaved)
        {
            textStartPosition = scoreText.transform.localPosition;
            textStartAlpha = scoreText.color.a;
            raysStartAlpha = rays.alpha;
            startStateSaved = true;
        }

        // Scale, position and alpha are reset before each play, so repeated plays start from nothing.
        scoreText.transform.localScale = Vector3.zero;
        scoreText.transform.localPosition = textStartPosition;
        Color textColor = scoreText.color;
        textColor.a = textStartAlpha;
        scoreText.color = textColor;
        rays.alpha = raysStartAlpha;
        gameObject.SetActive(true);

        // Append returns the sequence, so OnStart hooks the sequence itself and the sound plays
        // once when it begins.
        sequence.Append(scoreText.transform.DOScale(1, TEXT_SCLAE_DURATION)).OnStart(delegate {
            SoundController.instance.PlayScoreSubmitSound();
        });
        // This moves to the absolute local Y of -3, not by an offset from the start position.
        sequence.Append(scoreText.transform.DOLocalMoveY(TEXT_MOVE_VALUE, TEXT_MOVE_DURATION));
        sequence.Append(scoreText.DOFade(0, TEXT_FADE_DURATION));
        // Join starts the rays fade together with the text fade at 0.45 s. The text is gone by
        // 0.65 s and the rays by 0.85 s, which ends the sequence.
        sequence.Join(rays.DOFade(0, RAYS_FADE_DURATION));
    }
}
