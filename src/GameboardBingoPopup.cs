/*
 * Plays a bingo celebration popup. IntroAnimation fades the dim background in, and PostShow runs
 * one DOTween sequence that scales in the background text and main text, reveals spinning rays,
 * sweeps a shine, enables particles, and pulses a score object before flying it toward the HUD's
 * user score and shrinking it away. When that sequence is killed, which DOTween does on completion
 * by default, the ray spin stops, the profile highlight is removed and CheckHide runs.
 * OutroAnimation fades everything out and invokes the hide callback once the background fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using WellaLor;
using StateMachine;

public class GameboardBingoPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private CanvasGroup bgCanvasGroup;
    /// <summary>
    /// Assigned in Initialize from bgCanvasGroup, so PostShow depends on Initialize having run
    /// first.
    /// </summary>
    private Transform bg;
    [SerializeField] private TextMeshProUGUI mainText;
    [SerializeField] private Image rays;
    [SerializeField] private GameObject shine;
    [SerializeField] private Transform movedScore;
    [SerializeField] private CanvasGroup mainCanvasGroup;
    [SerializeField] private Image background;
    [SerializeField] private GameObject particles;
    [SerializeField] private GameObject starParticles;

    private readonly Vector3 BG_TEXT_INITIAL_SCALE = new Vector3(3, 3, 1);
    /// <summary>
    /// Relative punch offset applied at 0.82 s, after the background text has already scaled down
    /// to one.
    /// </summary>
    private readonly Vector3 BG_TEXT_PUNCH_SCALE = new Vector3(-0.1f, -0.1f, 1);
    private readonly Vector3 MAIN_TEXT_INITIAL_SCALE = new Vector3(2, 2, 1);
    private readonly Vector3 RAYS_ROTATION_VECTOR = new Vector3(0, 0, -360);

    private readonly Vector3 MOVED_SCORE_START_SCALE = new Vector3(2.5f, 2.5f);
    private readonly Vector3 MOVED_SCORE_MOVE_UP_SCALE = new Vector3(2, 2, 1);

    private const float SHINE_OBJ_FINAL_POS_X = 700f;

    private const float MOVED_SCORE_SCALE_START_TIME = 0.65f;
    private const float MOVED_SCORE_SCALE_DURATION = 0.15f;
    private const float MOVED_SCORE_SCALE_UP = 1.7f;
    private const float MOVED_SCORE_SCALE_DOWN = 1.4f;
    /// <summary>
    /// Score timeline: it appears at 0.65 s at scale 2.5, shrinks to 1.4 by 0.80 s, grows to 1.7 by
    /// 0.95 s, returns to 1.4 by 1.10 s, flies and scales to 2 from 2.3 to 2.7 s, then scales to
    /// zero by 2.9 s.
    /// </summary>
    private const float MOVED_SCORE_MOVE_START_TIME = 2.3f;
    private const float MOVED_SCORE_MOVE_DURATION = 0.4f;
    private const float MOVED_SCORE_HIDE_START_TIME = 2.7f;
    private const float MOVED_SCORE_HIDE_DURATION = 0.2f;

    public override BaseScreen Initialize(params object[] parameters)
    {
        bg = bgCanvasGroup.transform;
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        // The zero-length fade sets the background transparent instantly; its kill then starts the
        // real fade to 0.75 over 0.25 s.
        background.DOFade(0f, 0).OnKill(() => background.DOFade(0.75f, 0.25f));
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        background.DOFade(0, 0.25f).OnKill(() => 
        {
            outroCallback?.Invoke();
        });

        mainCanvasGroup.DOFade(0, MOVED_SCORE_HIDE_DURATION);
    }

    public override void DoBeforeHide()
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
        base.DoBeforeHide();
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "bingo_self", "view");

        bg.transform.localScale = BG_TEXT_INITIAL_SCALE;
        mainText.transform.localScale = MAIN_TEXT_INITIAL_SCALE;
        mainText.alpha = 0;
        bgCanvasGroup.alpha = 0;
        // Rays are hidden instantly here and faded back in at 0.8 s by the sequence.
        rays.DOFade(0, 0);

        // One full turn every 15 s, looping forever on its own tween; only the sequence's OnKill
        // stops it.
        Tween tween_rot = rays.transform.DOLocalRotate(RAYS_ROTATION_VECTOR, 15, RotateMode.FastBeyond360)
                                 .SetLoops(-1)
                                 .SetEase(Ease.Linear);

        Sequence sequence = DOTween.Sequence();

        sequence.PrependInterval(0.5f);
        // AppendCallback places this at the sequence's current end, which is 0.5 s after the
        // prepended interval, so the sound starts with the background scale-in.
        sequence.AppendCallback(SoundController.instance.PlayBingoPopupAnimationSound);
        sequence.Insert(0.5f, bg.DOScale(Vector3.one, MOVED_SCORE_HIDE_DURATION).SetEase(Ease.OutQuad));
        sequence.Insert(0.5f, bgCanvasGroup.DOFade(1, 0.1f));

        sequence.Insert(0.7f, mainText.DOFade(1, MOVED_SCORE_HIDE_DURATION));
        sequence.Insert(0.7f, mainText.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic));

        sequence.Insert(0.82f, bg.DOPunchScale(BG_TEXT_PUNCH_SCALE, 0.3f, 10, 1));

        sequence.InsertCallback(1f, () => { shine.SetActive(true); });
        sequence.Insert(1f, shine.transform.DOLocalMoveX(SHINE_OBJ_FINAL_POS_X, 1.5f).SetEase(Ease.InOutQuart));
        sequence.Insert(0.8f, rays.DOFade(1, 0.3f));

        sequence.InsertCallback(0.7f, () =>
        {
            particles.SetActive(true);
            starParticles.SetActive(true);
        });

        //Moved Score animation
        float startTime = MOVED_SCORE_SCALE_START_TIME;
        sequence.InsertCallback(startTime, () => {
            movedScore.localScale = MOVED_SCORE_START_SCALE;
            movedScore.gameObject.SetActive(true);
        });
        sequence.Insert(startTime, movedScore.DOScale(MOVED_SCORE_SCALE_DOWN, MOVED_SCORE_SCALE_DURATION));

        startTime += MOVED_SCORE_SCALE_DURATION;

        sequence.Insert(startTime, movedScore.DOScale(MOVED_SCORE_SCALE_UP, MOVED_SCORE_SCALE_DURATION).SetEase(Ease.InSine));
        sequence.InsertCallback(startTime, () => 
        {
            InGameNotifPanel.RaiseOnCloseInGameNotifImmediate();
            GameboardTopHUD.RaiseOnHighlightProfileHeader(false);
        });

        startTime += MOVED_SCORE_SCALE_DURATION;

        sequence.Insert(startTime, movedScore.DOScale(MOVED_SCORE_SCALE_DOWN, MOVED_SCORE_SCALE_DURATION).SetEase(Ease.InSine));

        // Falls back to the score's own position, so without the HUD or its user score transform
        // the score shrinks in place instead of flying.
        Vector3 target = movedScore.transform.position;
        if (GameboardTopHUD.Instance != null)
        {
            if (GameboardTopHUD.Instance.UserScoreTransform != null)
            {
                target = GameboardTopHUD.Instance.UserScoreTransform.position;
            }
        }
        sequence.Insert(MOVED_SCORE_MOVE_START_TIME, movedScore.DOMove(target, MOVED_SCORE_MOVE_DURATION).SetEase(Ease.InSine));
        sequence.Insert(MOVED_SCORE_MOVE_START_TIME, movedScore.DOScale(MOVED_SCORE_MOVE_UP_SCALE, MOVED_SCORE_MOVE_DURATION));

        sequence.Insert(MOVED_SCORE_HIDE_START_TIME, movedScore.DOScale(Vector3.zero, MOVED_SCORE_HIDE_DURATION));
        sequence.InsertCallback(MOVED_SCORE_HIDE_START_TIME, () => 
        {
            // The animated score increase of 100 is raised only while a game is currently being
            // played.
            if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
            {
                GameboardTopHUD.RaiseOnUpdateScoreWithAnimation(true, 100);
            }
        }); ;

        // Adds 0.5 s after the last step ends at 2.9 s, so completion and the OnKill cleanup come
        // at about 3.4 s.
        sequence.AppendInterval(0.5f);
        sequence.OnKill(() => 
        {
            GameboardTopHUD.RaiseOnRemoveHighlightFromProfileHeader(false);
            tween_rot.Kill();
            CheckHide();
        });
    }

}
