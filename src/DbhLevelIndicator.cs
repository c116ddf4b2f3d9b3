/*
 * Configures and animates one level slot on a progress rope. Init picks which child visuals
 * (completed, in-progress, chest box, chest box completed, streak break) are active, based on the
 * slot's level, the current progress and DbhDataManager's daily state, and records the result in
 * _indicatorType and _levelProgressNo. Later calls read that state: CheckAndEnableAnimator acts
 * only on the slot whose level equals the current progress, and
 * PlayFadeOutAnimationOnDuplicateLevel picks its fade from _indicatorType. pseudoHidden, also set
 * by Init, makes SetCanvasGroup and PlayFadeInAnimationOnOriginalIndicator keep a hidden slot
 * invisible. Two static events report animation milestones to listeners outside the instance.
 */
using System;
using System.Text;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;

public class DbhLevelIndicator : MonoBehaviour
{
    #region Variables

    #region Constants

    /// <summary>
    /// Local scale for the current slot when Experiments.DbhStreakFeedback is 0;
    /// NEW_INDICATOR_SCALE is used for any other value. Z stays 1, so only the 2D size changes.
    /// </summary>
    private readonly Vector3 INDICATOR_SCALE = new Vector3(1.35f, 1.35f, 1f);
    private readonly Vector3 NEW_INDICATOR_SCALE = new Vector3(1.7f, 1.7f, 1f);
    /// <summary>
    /// Init hides the index-0 slot when the current progress equals this value. For example, a
    /// progress of 2 gives DbhProgressRope a five-slot row showing levels 0 to 4, and the level-0
    /// slot is the one hidden.
    /// </summary>
    private const int MIN_PROGRESS_TO_HIDE_FIRST_PANEL = 2;
    /// <summary>
    /// Seconds taken by the animated branch of SetCanvasGroup; any per-slot delay is added before
    /// it.
    /// </summary>
    private const float FADE_IN_DURATION = 0.1f;

    #endregion

    #region Serialized Fields

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject _completedLevel;
    [SerializeField] private GameObject _inProgressLevel;
    [SerializeField] private GameObject _chestBoxLevel;
    [SerializeField] private WELRERENText _chestBoxLevelText;
    [SerializeField] private WELRERENText _levelNo;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameObject _leaves;
    [SerializeField] private GameObject _streakBreakIcon;
    [SerializeField] private WELRERENText _streakBreakText;
    [SerializeField] private GameObject _chestBoxLevelCompleted;
    [SerializeField] private CanvasGroup _chestBoxLevelCompletedCanvasGroup;
    [SerializeField] private CanvasGroup _inProgressLevelCanvasGroup;
    [SerializeField] private CanvasGroup _completedCanvasGroup;
    [SerializeField] private CanvasGroup _inProgressTextCanvasGroup;
    [SerializeField] private CanvasGroup _chestBoxLevelInProgressCanvasGroup;
    #endregion

    #region Private Fields
    /// <summary>
    /// Level number this slot displays, set by Init; compared with the manager's current progress
    /// to find the active slot.
    /// </summary>
    private int _levelProgressNo;
    /// <summary>
    /// Visual state chosen by Init; PlayFadeOutAnimationOnDuplicateLevel branches on it.
    /// </summary>
    private DbhLevelIndicatorType _indicatorType;
    /// <summary>
    /// True when Init hid the index-0 slot. It makes SetCanvasGroup a no-op and forces the fade-in
    /// to alpha 0, so the slot stays invisible through rope-wide fades.
    /// </summary>
    private bool pseudoHidden = false;
    /// <summary>
    /// True for a frame day that is still ahead of the current progress; DbhProgressRope reads it
    /// to find the slot for the next frame day panel.
    /// </summary>
    private bool _showNextFrameDayPanel = false;

    #endregion

    #region Events and Callbacks

    /// <summary>
    /// Static, so subscribers receive raises from every indicator instance; raised only through
    /// DbhLevelIndicatorAnimHalfPlayed.
    /// </summary>
    public static Action OnLevelIndicatorAnimHalfComplete;
    private static void RaiseOnLevelIndicatorAnimHalfComplete()
    {
        OnLevelIndicatorAnimHalfComplete?.Invoke();
    }

    /// <summary>
    /// Receives the chest box transform once the bounce sequence in PlayAnimationOnChestBox has
    /// finished.
    /// </summary>
    public static Action<Transform> OnChestBoxLevelIndicatorAnimDone;
    private static void RaiseOnChestBoxLevelIndicatorAnimDone(Transform transform)
    {
        OnChestBoxLevelIndicatorAnimDone?.Invoke(transform);
    }

    #endregion

    #endregion

    #region Properties

    public int LevelProgressNo => _levelProgressNo;
    public bool ShowNextFrameDayPanel => _showNextFrameDayPanel;

    #endregion

    #region IndicatorTypeEnum
    [Serializable]
    public enum DbhLevelIndicatorType
    {
        InProgress,
        Completed,
        ChestBox,
        ChestBoxInProgress,
        ChestBoxCompleted
    }

    #endregion
    #region Methods

    #region Public Methods

    /// <summary>
    /// Sets up the slot for level levelNo given currentProgress. Levels below currentProgress are
    /// passed, levels above are upcoming, and the equal level is today, whose completed look also
    /// depends on DbhDataManager's daily state. Each branch activates one set of children and sets
    /// _indicatorType. When Experiments.DbhStreakFeedback is 0 the older children are used;
    /// otherwise the chest box completed child also takes part. Scaling, leaves and the streak
    /// break icon are applied afterwards, so they override the state choice.
    /// </summary>
    public void Init(int index, int currentProgress, int levelNo, bool indicateCurrent = false, bool dbhGameModeCard = false, bool showStreakBreakIcon = false, bool fromResetStreak = false)
    {
        // Only upcoming frame days set the flag. With progress 4, a frame day at level 6 is
        // flagged, but one at level 3 or 4 is not.
        if (currentProgress < levelNo && DbhDataManager.instance.IsFrameDay(levelNo))
        {
            _showNextFrameDayPanel = true;
        }else
        _showNextFrameDayPanel = false;
        _leaves.SetActive(false);
        _levelProgressNo = levelNo;

        // The first slot is made transparent, not deactivated, when progress equals
        // MIN_PROGRESS_TO_HIDE_FIRST_PANEL, outside the game mode card and outside a streak reset.
        // pseudoHidden then protects it from later fades.
        if (index == 0 && currentProgress == MIN_PROGRESS_TO_HIDE_FIRST_PANEL && !dbhGameModeCard && !fromResetStreak)
        {
            _canvasGroup.alpha = 0f;
            pseudoHidden = true;
        }

        else
        {
            _canvasGroup.alpha = 1f;
            pseudoHidden = false;
        }

        // Passed level. With DbhStreakFeedback 0, every passed level shows the plain completed
        // visual; otherwise a passed frame day shows the chest box completed visual instead.
        if (levelNo < currentProgress)
        {
            if (Experiments.DbhStreakFeedback == 0)
            {
                _completedLevel.SetActive(true);
                _inProgressLevel.SetActive(false);
                _chestBoxLevel.SetActive(false);
                _completedLevel.GetComponent<CanvasGroup>().alpha = 1f;
                _indicatorType = DbhLevelIndicatorType.Completed;
            }
            else
            {
                if (DbhDataManager.instance.IsFrameDay(levelNo))
                {
                    _chestBoxLevelCompleted.SetActive(true);
                    _chestBoxLevelCompletedCanvasGroup.alpha = 1f;
                    _completedLevel.SetActive(false);
                    _inProgressLevel.SetActive(false);
                    _chestBoxLevel.SetActive(false);
                    _indicatorType = DbhLevelIndicatorType.ChestBoxCompleted;
                }
                else
                {
                    _chestBoxLevel.SetActive(false);
                    _chestBoxLevelCompleted.SetActive(false);
                    _chestBoxLevelCompletedCanvasGroup.alpha = 0f;
                    _completedLevel.SetActive(true);
                    _completedLevel.GetComponent<CanvasGroup>().alpha = 1f;
                    _indicatorType = DbhLevelIndicatorType.Completed;
                }
            }
        }
        else
        {
            // Today or an upcoming level that is a frame day. Only today's frame day counts as
            // completed, and only once its frame is collected and the slot is not on the game mode
            // card.
            if (DbhDataManager.instance.IsFrameDay(levelNo))
            {
                if (DbhDataManager.instance.IsFrameCollectedForTheDay() && currentProgress == levelNo && !dbhGameModeCard)
                {
                    if (Experiments.DbhStreakFeedback == 0)
                    {
                        _inProgressLevel.SetActive(false);
                        _chestBoxLevel.SetActive(false);
                        _completedLevel.SetActive(true);
                        _completedLevel.GetComponent<CanvasGroup>().alpha = 1f;
                        _indicatorType = DbhLevelIndicatorType.Completed;
                    }
                    else
                    {
                        _inProgressLevel.SetActive(false);
                        _chestBoxLevel.SetActive(false);
                        _completedLevel.SetActive(false);
                        _completedLevel.GetComponent<CanvasGroup>().alpha = 0f;
                        _chestBoxLevelCompleted.SetActive(true);
                        _indicatorType = DbhLevelIndicatorType.ChestBoxCompleted;
                        _chestBoxLevelCompletedCanvasGroup.alpha = 1f;
                    }
                }
                else
                {
                    // Frame day not yet completed. With DbhStreakFeedback 0, the completed child
                    // stays active at alpha 0 beneath the in-progress and chest visuals, so a
                    // later alpha change can reveal it without re-activating it.
                    if (Experiments.DbhStreakFeedback == 0)
                    {
                        _inProgressLevel.SetActive(true);
                        _chestBoxLevel.SetActive(true);
                        _completedLevel.SetActive(true);
                        _completedLevel.GetComponent<CanvasGroup>().alpha = 0f;
                        _indicatorType = DbhLevelIndicatorType.InProgress;
                    }
                    else
                    {
                        _inProgressLevel.SetActive(false);
                        _chestBoxLevel.SetActive(true);
                        _completedLevel.SetActive(false);
                        _chestBoxLevelCompleted.SetActive(true);
                        _chestBoxLevelCompletedCanvasGroup.alpha = 0f;
                        _completedLevel.GetComponent<CanvasGroup>().alpha = 0f;
                        _indicatorType = DbhLevelIndicatorType.ChestBoxInProgress;
                    }
                }

                // Frame-day slots also get their level number on the chest text.
                _chestBoxLevelText.text = levelNo.ToString();
            }
            else
            {
                // Upcoming non-frame-day level: always in-progress. The two feedback variants
                // differ only in that the second also hides the chest box completed child.
                if (levelNo > currentProgress)
                {
                    if (Experiments.DbhStreakFeedback == 0)
                    {
                        _completedLevel.SetActive(false);
                        _inProgressLevel.SetActive(true);
                        _chestBoxLevel.SetActive(false);
                        _indicatorType = DbhLevelIndicatorType.InProgress;
                    }
                    else
                    {
                        _completedLevel.SetActive(false);
                        _inProgressLevel.SetActive(true);
                        _chestBoxLevel.SetActive(false);
                        _chestBoxLevelCompleted.SetActive(false);
                        _indicatorType = DbhLevelIndicatorType.InProgress;
                    }
                }
                else
                {
                    // Today's ordinary level shows completed only when the day's hunt is completed
                    // and its reward collected, and never on the game mode card. Otherwise it
                    // stays in-progress, with the completed child active at alpha 0.
                    if (DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay() &&
                        DbhDataManager.instance.IsRewardCollectedForTheDay() && !dbhGameModeCard)
                    {
                        if (Experiments.DbhStreakFeedback == 0)
                        {
                            _completedLevel.GetComponent<CanvasGroup>().alpha = 1f;
                            _completedLevel.SetActive(true);
                            _inProgressLevel.SetActive(false);
                            _chestBoxLevel.SetActive(false);
                            _indicatorType = DbhLevelIndicatorType.Completed;
                        }
                        else
                        {
                            _completedLevel.GetComponent<CanvasGroup>().alpha = 1f;
                            _completedLevel.SetActive(true);
                            _inProgressLevel.SetActive(false);
                            _chestBoxLevel.SetActive(false);
                            _chestBoxLevelCompleted.SetActive(false);
                            _indicatorType = DbhLevelIndicatorType.Completed;
                        }
                    }
                    else
                    {
                        if (Experiments.DbhStreakFeedback == 0)
                        {
                            _completedLevel.GetComponent<CanvasGroup>().alpha = 0f;
                            _completedLevel.SetActive(true);
                            _inProgressLevel.SetActive(true);
                            _chestBoxLevel.SetActive(false);
                            _indicatorType = DbhLevelIndicatorType.InProgress;
                        }
                        else
                        {
                            _completedLevel.GetComponent<CanvasGroup>().alpha = 0f;
                            _completedLevel.SetActive(true);
                            _inProgressLevel.SetActive(true);
                            _chestBoxLevel.SetActive(false);
                            _chestBoxLevelCompleted.SetActive(false);
                            _indicatorType = DbhLevelIndicatorType.InProgress;
                        }
                    }
                }
            }

            // Written for every level at or past currentProgress; passed levels leave this label
            // untouched.
            _levelNo.text = levelNo.ToString();
        }

        // Enlarges the current slot on the rope. On the game mode card, the current slot instead
        // shows the leaves, and only when DbhStreakFeedback is 0.
        if (indicateCurrent && !dbhGameModeCard)
        {
            transform.localScale = Experiments.DbhStreakFeedback == 0
                ? INDICATOR_SCALE
                : NEW_INDICATOR_SCALE;
        }
        else if (indicateCurrent & dbhGameModeCard)
        {
            if(Experiments.DbhStreakFeedback == 0)
                _leaves.SetActive(true);
        }

        // Runs last so it overrides every visibility choice above: all state children are hidden,
        // leaving only the streak break icon and its text.
        if (showStreakBreakIcon)
        {
            _completedLevel.SetActive(false);
            _chestBoxLevelCompleted.SetActive(false);
            _inProgressLevel.SetActive(false);
            _chestBoxLevel.SetActive(false);
            _streakBreakIcon.SetActive(true);
            SetupStreakBreakText();
        }
    }

    /// <summary>
    /// Builds the label from the manager's current progress, not from this slot's level; for
    /// progress 5 the text is "5 day streak " with the trailing space kept.
    /// </summary>
    private void SetupStreakBreakText()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(DbhDataManager.instance.GetCurrentProgress());
        stringBuilder.Append(" day streak ");
        _streakBreakText.text = stringBuilder.ToString();
    }
    /// <summary>
    /// Sets the whole slot's alpha, either at once or through a FADE_IN_DURATION tween that starts
    /// after delay seconds. A pseudo-hidden slot ignores every call, so rope-wide fade-ins never
    /// reveal it.
    /// </summary>
    public void SetCanvasGroup(float alpha, float delay = 0f, bool withAnimation = false)
    {
        if(pseudoHidden)
            return;
        if (withAnimation)
        {
            _canvasGroup.DOFade(alpha, FADE_IN_DURATION).SetDelay(delay);
        }
        else
            _canvasGroup.alpha = alpha;
    }

    /// <summary>
    /// Acts only on the slot whose level equals the manager's current progress, so the rope can
    /// call it on every slot. An uncollected frame day gets the chest bounce and its sound.
    /// Otherwise the animator is enabled and given the "new" trigger when DbhStreakFeedback is 1 on
    /// a frame day, or "old" in every other case, followed by the tick sound.
    /// </summary>
    public void CheckAndEnableAnimator()
    {
        if (_levelProgressNo == DbhDataManager.instance.GetCurrentProgress())
        {
            
            if (DbhDataManager.instance.IsFrameDay(-1) && !DbhDataManager.instance.IsFrameCollectedForTheDay())
            {
                SoundController.instance.PlayDbhOrbHittingChestSound();
                PlayAnimationOnChestBox();
            }
            else
            {
                _animator.enabled = true;
                if (Experiments.DbhStreakFeedback == 1 && DbhDataManager.instance.IsFrameDay(-1))
                {
                    _animator.SetTrigger("new");
                }
                else
                {
                    _animator.SetTrigger("old");
                }
                SoundController.instance.PlayDbhLevelIndicatorTickSound();
            }
        }
    }

    /// <summary>
    /// Squashes the chest to 0.7 times its starting scale, overshoots to 1.2 and returns, each step
    /// taking 0.2 s, for 0.6 s in all. Insert returns the sequence, so OnComplete runs after the
    /// whole bounce: it raises OnChestBoxLevelIndicatorAnimDone and, when DbhStreakFeedback is 0,
    /// swaps the chest for the completed visual.
    /// </summary>
    private void PlayAnimationOnChestBox()
    {
        Vector3 initialScale = _chestBoxLevel.transform.localScale;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0f, _chestBoxLevel.transform.DOScale(initialScale * 0.7f, 0.2f));
        seq.Insert(0.2f, _chestBoxLevel.transform.DOScale(initialScale * 1.2f, 0.2f));
        seq.Insert(0.4f, _chestBoxLevel.transform.DOScale(initialScale, 0.2f)).OnComplete((() =>
        {
            RaiseOnChestBoxLevelIndicatorAnimDone(_chestBoxLevel.transform);
            if (Experiments.DbhStreakFeedback == 0)
            {
                _chestBoxLevel.SetActive(false);
                _completedLevel.SetActive(true);
            }
        }));
    }

    /// <summary>
    /// Public entry point that raises the static half-complete event for all its listeners.
    /// </summary>
    public void DbhLevelIndicatorAnimHalfPlayed()
    {
        RaiseOnLevelIndicatorAnimHalfComplete();
    }

    /// <summary>
    /// Turns a slot on the duplicate rope back into an empty in-progress look. The completed or
    /// chest visual fades out over 0.05 s. Meanwhile the in-progress background is reset to alpha
    /// 0, activated at time 0 and faded in over 0.02 s, and the in-progress text fades out over
    /// 0.01 s. An InProgress slot only loses its text; any other state gets an empty sequence.
    /// </summary>
    public void PlayFadeOutAnimationOnDuplicateLevel()
    {

        Sequence sequence = DOTween.Sequence();

        if (_indicatorType == DbhLevelIndicatorType.ChestBoxCompleted)
        {
            _inProgressLevelCanvasGroup.alpha = 0;
            sequence.Insert(0f, _chestBoxLevelCompletedCanvasGroup.DOFade(0f, 0.05f));
            sequence.Insert(0f, _inProgressLevelCanvasGroup.DOFade(1f, 0.02f));
            sequence.InsertCallback(0f, () => _inProgressLevelCanvasGroup.gameObject.SetActive(true));
            sequence.Insert(0.0f, _inProgressTextCanvasGroup.DOFade(0f, 0.01f));
        }
        else if (_indicatorType == DbhLevelIndicatorType.Completed)
        {
            _inProgressLevelCanvasGroup.alpha = 0;
            sequence.Insert(0f, _completedCanvasGroup.DOFade(0f, 0.05f));
            sequence.Insert(0f, _inProgressLevelCanvasGroup.DOFade(1f, 0.02f));
            sequence.InsertCallback(0f, () => _inProgressLevelCanvasGroup.gameObject.SetActive(true));
            sequence.Insert(0.0f, _inProgressTextCanvasGroup.DOFade(0f, 0.01f));
        }
        else if (_indicatorType == DbhLevelIndicatorType.InProgress)
        {
            sequence.Insert(0f, _inProgressTextCanvasGroup.DOFade(0f, 0.05f));
        }
        else if (_indicatorType == DbhLevelIndicatorType.ChestBoxInProgress)
        {
            _inProgressLevelCanvasGroup.alpha = 0;
            sequence.Insert(0f, _chestBoxLevelInProgressCanvasGroup.DOFade(0f, 0.05f));
            sequence.Insert(0f, _inProgressLevelCanvasGroup.DOFade(1f, 0.02f));
            sequence.InsertCallback(0f, () => _inProgressLevelCanvasGroup.gameObject.SetActive(true));
            sequence.Insert(0.0f, _inProgressTextCanvasGroup.DOFade(0f, 0.01f));
        }
    }

    /// <summary>
    /// Fades the whole slot in over 0.3 s, except a pseudo-hidden slot, which is set straight to
    /// alpha 0.
    /// </summary>
    public void PlayFadeInAnimationOnOriginalIndicator()
    {
        if (pseudoHidden)
        {
            _canvasGroup.alpha = 0f;
        }
        else
            _canvasGroup.DOFade(1f, 0.3f);
    }

    /// <summary>
    /// Makes the whole slot transparent, over 0.2 s when withAnim is set. Unlike SetCanvasGroup, it
    /// also applies to pseudo-hidden slots.
    /// </summary>
    public void FadeOutOriginalLevels(bool withAnim = false)
    {
        if (withAnim)
        {
            _canvasGroup.DOFade(0f, 0.2f);
        }
        else
            _canvasGroup.alpha = 0f;
    }

    /// <summary>
    /// Tweens the slot back to unit scale over 0.2 s, undoing the enlargement Init gave the current
    /// slot.
    /// </summary>
    public void DoScaleOutDuplicate()
    {
        transform.DOScale(Constants.VECTOR3_ONE, 0.2f);
    }
    #endregion
    #endregion
}
