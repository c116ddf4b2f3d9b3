/*
 * Top-bar daily quest button on the game board. Each instance adds its handlers to four static
 * events in Awake and removes them in OnDestroy. Because of this, the Raise methods reach every
 * live button without holding a reference to it, and do nothing when no button exists. Init shows
 * the button only while daily quests are unlocked and then fills the progress bar.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Daily quests button on the game board's top bar, with a bar of today's quest progress. A tap
/// opens the daily quests popup. The static Raise methods let the quest flow highlight, shake,
/// reset or refresh the button on the board.
/// </summary>
public class GameboardTopHUDQuestCenterButton : MonoBehaviour
{
    private const string TRACK_S_GAMEBOARD = "gameboard";
    private const float SHAKE_DURATION = 0.5f;
    private static readonly Vector3 SHAKE_PUNCH = new Vector3(0.15f, 0.15f, 0f);
    private const float RESET_SCALE_DURATION = 0.2f;
    private const float PROGRESS_FILL_DURATION = 0.3f;

    [SerializeField] private ProgressBar _progressBar;
    [SerializeField] private GameObject _highlight;
    [SerializeField] private RectTransform _buttonRT;

    /// <summary>
    /// Static and shared by every instance; handlers stay subscribed while a button is disabled,
    /// because they are removed only in OnDestroy.
    /// </summary>
    private static Action<bool> onHighlightButton;
    private static Action onPlayResetAnimation;
    private static Action onReintProgressBar;
    private static Action onShakeAnimationPlayed;

    public static void RaiseOnHighlightButton(bool highlight)
    {
        onHighlightButton?.Invoke(highlight);
    }

    public static void RaiseOnPlayResetAnimation()
    {
        onPlayResetAnimation?.Invoke();
    }

    public static void RaiseOnReintProgressBar()
    {
        onReintProgressBar?.Invoke();
    }

    public static void RaiseOnShakeAnimationPlayed()
    {
        onShakeAnimationPlayed?.Invoke();
    }

    private void Awake()
    {
        onHighlightButton += HighlightButton;
        onPlayResetAnimation += PlayResetAnimation;
        onReintProgressBar += InitProgressBar;
        onShakeAnimationPlayed += PlayShakeAnimation;
    }

    private void OnDestroy()
    {
        onHighlightButton -= HighlightButton;
        onPlayResetAnimation -= PlayResetAnimation;
        onReintProgressBar -= InitProgressBar;
        onShakeAnimationPlayed -= PlayShakeAnimation;
    }

    /// <summary>
    /// The button shows only while daily quests are unlocked.
    /// </summary>
    public void Init()
    {
        bool unlocked = QuestCenterController.instance != null && QuestCenterController.instance.IsDailyQuestUnlocked();
        gameObject.SetActive(unlocked);
        // The highlight is cleared whether or not the button ends up shown.
        HighlightButton(false);
        if (unlocked)
        {
            InitProgressBar();
        }
    }

    private void InitProgressBar()
    {
        if (_progressBar == null || QuestCenterController.instance == null)
        {
            return;
        }
        int target = QuestCenterController.instance.GetTotalDailyQuestTarget();
        // Fill is progress divided by target, clamped to 0..1: 3 of 4 gives 0.75, 6 of 4 gives 1,
        // and a target of 0 gives 0 instead of dividing by zero.
        float fill = target > 0 ? Mathf.Clamp01((float)QuestCenterController.instance.GetDailyQuestTotalCurrentProgress() / target) : 0f;
        // StartCoroutine does not run on an inactive object, so a hidden button, for example one
        // reached by a refresh event, gets its fill set without animation.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(_progressBar.PlayFillAnimation(fill, PROGRESS_FILL_DURATION));
        }
        else
        {
            _progressBar.SetFillAmount(fill);
        }
    }

    private void HighlightButton(bool highlight)
    {
        if (_highlight != null)
        {
            _highlight.SetActive(highlight);
        }
    }

    private void PlayShakeAnimation()
    {
        if (_buttonRT != null)
        {
            _buttonRT.DOPunchScale(SHAKE_PUNCH, SHAKE_DURATION);
        }
    }

    /// <summary>
    /// A new day's quests: the progress bar empties and the button pops.
    /// </summary>
    private void PlayResetAnimation()
    {
        if (_progressBar != null)
        {
            _progressBar.SetFillAmount(0f);
        }
        if (_buttonRT != null)
        {
            Sequence sequence = DOTween.Sequence();
            // Scales up to 1.1 over 0.2 s, then back to 1 over another 0.2 s, 0.4 s in total; the
            // return step assumes a resting scale of 1.
            sequence.Append(_buttonRT.DOScale(1.1f, RESET_SCALE_DURATION));
            sequence.Append(_buttonRT.DOScale(1f, RESET_SCALE_DURATION));
        }
    }

    public void QuestCenterButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        HighlightButton(false);
        // The gameboard tracking source tags where the popup was opened.
        QuestCenterController.instance.ShowDailyQuestPopup(false, TRACK_S_GAMEBOARD);
    }
}
