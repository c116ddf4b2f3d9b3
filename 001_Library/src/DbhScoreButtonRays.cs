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
    private Sequence sequence;
    /// <summary>
    /// Sequence: the tick scales in with a sound, drops by 3 units, and then fades out while the
    /// rays fade out alongside it.
    /// </summary>
    public void PlayAnimation()
    {
        sequence = DOTween.Sequence();

        _tickImage.transform.localScale = Vector3.zero;
        gameObject.SetActive(true);        
        sequence.Append(_tickImage.transform.DOScale(1, 0.2f)).OnStart(() =>
        {
            SoundController.instance.PlayScoreSubmitSound();
        });
        sequence.Append(_tickImage.transform.DOLocalMoveY(TEXT_MOVE_VALUE, TEXT_MOVE_DURATION));
        sequence.Append(_tickImage.DOFade(0, 0.2f));
        sequence.Join(rays.DOFade(0, RAYS_FADE_DURATION));

    }

    /// <summary>
    /// Kills the tween so it stops once the object is disabled; PlayAnimation must have run before
    /// this, or sequence is still null.
    /// </summary>
    private void OnDisable()
    {
        sequence.Kill();
    }
}
