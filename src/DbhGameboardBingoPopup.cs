/*
 * Builds and returns a DOTween sequence for a bingo celebration popup. ShowBingoAnimation first
 * resets scales, alphas and the shine position. It then starts a rays spin that loops forever and
 * schedules scale-ins, fades, a punch, a shine sweep and particle activation at fixed times,
 * before fading everything out. The rays tween is not part of the sequence and is killed only when
 * the sequence completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DbhGameboardBingoPopup : MonoBehaviour
{
    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] CanvasGroup bgCanvasGroup;
    [SerializeField] TMPro.TextMeshProUGUI mainText;
    [SerializeField] Image rays;
    [SerializeField] GameObject shine;
    [SerializeField] CanvasGroup mainCanvasGroup;
    [SerializeField] Image background;
    [SerializeField] GameObject particles;
    [SerializeField] GameObject starParticles;

    const float SHINE_OBJ_FINAL_POS_X = 700f;
    readonly Vector3 BG_TEXT_INITIAL_SCALE = new Vector3(3, 3, 1);
    readonly Vector3 BG_TEXT_PUNCH_SCALE = new Vector3(-0.1f, -0.1f, 1);
    readonly Vector3 MAIN_TEXT_INITIAL_SCALE = new Vector3(2, 2, 1);
    readonly Vector3 RAYS_ROTATION_VECTOR = new Vector3(0, 0, -360);

    Transform bg;
    /// <summary>
    /// Nullable so the shine's first local position is captured once and reused, letting later
    /// calls restart the sweep from the same spot after a run has left it at x 700.
    /// </summary>
    Vector3? shineStartPos;

    public Sequence ShowBingoAnimation()
    {
        bg = bgCanvasGroup.transform;
        // A zero-length fade to 0; with DOTween's default auto-kill it is killed as soon as it
        // finishes, and OnKill then fades the background up to 0.75 over 0.25 seconds.
        background.DOFade(0, 0).OnKill(() =>
        {
            background.DOFade(0.75f, 0.25f);
        });
        bg.transform.localScale = BG_TEXT_INITIAL_SCALE;
        mainText.transform.localScale = MAIN_TEXT_INITIAL_SCALE;
        mainText.alpha = 0;
        bgCanvasGroup.alpha = 0;
        rays.DOFade(0, 0);
        mainCanvasGroup.alpha = 1;
        if (shineStartPos == null) shineStartPos = shine.transform.localPosition;
        shine.transform.localPosition = shineStartPos.Value;

        // One full turn every 15 seconds, looping forever (-1) at constant speed; it runs outside
        // the sequence, so the OnComplete below must kill it.
        Tween t = rays.transform.DOLocalRotate(RAYS_ROTATION_VECTOR, 15, RotateMode.FastBeyond360)
                   .SetLoops(-1)
                   .SetEase(Ease.Linear);

        var seq = DOTween.Sequence();
        // Inserts use absolute times, so the opening 0.5-second interval puts the sound callback
        // at 0.5s, right when the scale-in starts.
        seq.PrependInterval(0.5f);
        seq.AppendCallback(SoundController.instance.PlayBingoPopupAnimationSound);
        seq.Insert(0.5f, bg.DOScale(Vector3.one, 0.2f).SetEase(Ease.InSine));
        seq.Insert(0.5f, bgCanvasGroup.DOFade(1, 0.1f));
        seq.Insert(0.7f, mainText.DOFade(1, 0.2f));
        seq.Insert(0.7f, mainText.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
        seq.Insert(0.82f, bg.DOPunchScale(BG_TEXT_PUNCH_SCALE, 0.3f, 10, 1));
        seq.InsertCallback(1f, () => shine.SetActive(true));
        seq.Insert(1f, shine.transform.DOLocalMoveX(SHINE_OBJ_FINAL_POS_X, 1.5f).SetEase(Ease.InOutCubic));
        seq.Insert(0.8f, rays.DOFade(1, 0.3f));
        seq.InsertCallback(0.7f, () =>
        {
            particles.SetActive(true);
            starParticles.SetActive(true);
        });
        // The longest inserted tween is the shine sweep, 1s plus 1.5s, ending at 2.5s. So the hold
        // runs to 3.0s, the background fades out by 3.25s and the main group by 3.45s.
        seq.AppendInterval(0.5f);
        seq.Append(background.DOFade(0, 0.25f));
        seq.Append(mainCanvasGroup.DOFade(0, 0.2f));
        seq.OnComplete(() =>
        {
            t.Kill(false);
        });
        return seq;
    }
}
