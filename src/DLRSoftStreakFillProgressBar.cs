/*
 * Drives the streak card's horizontal fill bar: a width per level, a fill percentage, a day-count
 * label and a gift box marker. Init stores the progress and the level, then sets the width, fill,
 * text and gift box in that order, with the fill amount going through the inherited SetFillAmount.
 * The label and the gift box check read the active MonthlyMileStoneEvent from EventsManager rather
 * than only the stored value. PlayGiftBoxAnimation wobbles the gift box and then opens a popup
 * anchored on it.
 */
using DG.Tweening;
using WELREREN;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DLRSoftStreakFillProgressBar : ProgressBar
{
    /// <summary>
    /// Bar width in UI units for each level. Higher levels, which have more target days, get a
    /// longer bar.
    /// </summary>
    private static readonly Dictionary<DLRSoftStreakProgressLevels, float>
        SOFT_STREAK_LEVEL_TO_FILL_PROGRESS_BAR_SIZE_MAP = new() {
            { DLRSoftStreakProgressLevels.Level1, 1024 },
            { DLRSoftStreakProgressLevels.Level2, 1385 },
            { DLRSoftStreakProgressLevels.Level3, 1666 },
            { DLRSoftStreakProgressLevels.Level4, 1920 },
            { DLRSoftStreakProgressLevels.Level5, 2406 },
        };

    /// <summary>
    /// Anchored x position of the gift box for each level. Level1 and Level3 share the same offset.
    /// </summary>
    private static readonly Dictionary<DLRSoftStreakProgressLevels, float>
        SOFT_STREAK_LEVEL_TO_GIFT_BOX_POSITION_MAP = new() {
            { DLRSoftStreakProgressLevels.Level1, -43.35f },
            { DLRSoftStreakProgressLevels.Level2, -81.1f },
            { DLRSoftStreakProgressLevels.Level3, -43.35f },
            { DLRSoftStreakProgressLevels.Level4, 22f },
            { DLRSoftStreakProgressLevels.Level5, -83f }
        };

    /// <summary>
    /// Scale given to the visible gift box at setup. The squeeze animation works relative to
    /// whatever scale it finds, which after setup is this one.
    /// </summary>
    private static readonly Vector3 GIFT_BOX_SCALE = new(2.5f, 2.5f, 1f);

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private RectTransform _progressBarRt;
    [SerializeField] private WELRERENText _progressBarText;
    [SerializeField] private RectTransform _giftBox;

    private DLRSoftStreakProgressLevels _dlrSoftStreakProgressLevel;
    private int _currentProgress;

    public void Init(int currentProgress, DLRSoftStreakProgressLevels dlrSoftStreakProgressLevel)
    {
        _currentProgress = currentProgress;
        _dlrSoftStreakProgressLevel = dlrSoftStreakProgressLevel;

        SetupFillProgressBarWidth();
        SetupFillProgressBar();
        SetupProgressBarText();
        SetupGiftBoxPosition();
    }

    private void SetupFillProgressBarWidth()
    {
        var levelProgressBarSize = SOFT_STREAK_LEVEL_TO_FILL_PROGRESS_BAR_SIZE_MAP[_dlrSoftStreakProgressLevel];
        _progressBarRt.sizeDelta = new Vector2(levelProgressBarSize, _progressBarRt.sizeDelta.y);
    }

    private void SetupFillProgressBar()
    {
        var currentTextLevel = DLRSoftStreakCard.SOFT_STREAK_LEVEL_TO_TEXT_LEVEL_MAP[_dlrSoftStreakProgressLevel];
        // Uses the same percentage rule as the card's fill animation: integer progress times 100
        // is divided by a float target. For example, 2 days at Level1 (target 3) gives 200 / 3,
        // about 66.7.
        var fillAmount = _currentProgress * 100 / currentTextLevel;
        SetFillAmount(fillAmount);
    }

    public void SetupProgressBarText()
    {
        _progressBarText.text = GetProgressText();
    }

    /// <summary>
    /// Examples: 0 gives "0 days", 1 gives "1 day", and 5 gives "5 days".
    /// </summary>
    private string GetProgressText()
    {
        var monthlyMilestoneEvent =
            (MonthlyMileStoneEvent)EventsManager.Instance.GetActiveEvent(nameof(MonthlyMileStoneEvent));
        var currentMonthlyMilestoneEventProgress = monthlyMilestoneEvent.GetCurrentProgress();
        if (currentMonthlyMilestoneEventProgress == 0)
        {
            return "0 days";
        }

        var result = new StringBuilder();
        result.Append(currentMonthlyMilestoneEventProgress);
        result.Append(" ");
        if (currentMonthlyMilestoneEventProgress > 1)
        {
            result.Append("days");
        }
        else
        {
            result.Append("day");
        }

        return result.ToString();
    }

    private void SetupGiftBoxPosition()
    {
        var levelProgressBarSize = SOFT_STREAK_LEVEL_TO_GIFT_BOX_POSITION_MAP[_dlrSoftStreakProgressLevel];
        var monthlyMilestoneEvent =
            (MonthlyMileStoneEvent)EventsManager.Instance.GetActiveEvent(nameof(MonthlyMileStoneEvent));
        // At Level5 the gift box is hidden once the stored progress equals the event's duration.
        // In every other case it is shown at the level's x offset with the setup scale.
        if (_dlrSoftStreakProgressLevel == DLRSoftStreakProgressLevels.Level5 &&
            _currentProgress == monthlyMilestoneEvent.EventContextData.Duration)
        {
            _giftBox.gameObject.SetActive(false);
        }
        else
        {
            _giftBox.gameObject.SetActive(true);
            _giftBox.anchoredPosition = new Vector2(levelProgressBarSize, _giftBox.anchoredPosition.y);
            _giftBox.transform.localScale = GIFT_BOX_SCALE;
        }
    }

    /// <summary>
    /// At 0s a 0.516s squeeze to 82% of the current scale begins, while four 0.05s rotations tilt
    /// the box to 5, -5 and 5 degrees and then back to 0. At 0.2s a 0.033s tween returns the box to
    /// the captured scale, and at 0.233s the popup opens with the gift box and the coin position.
    /// </summary>
    public void PlayGiftBoxAnimation(Vector2 coinsPosition)
    {
        var sequence = DOTween.Sequence();
        var giftBoxScale = _giftBox.transform.localScale;
        sequence.Insert(0f, _giftBox.transform.DOScale(giftBoxScale * 0.82f, 0.516f));
        sequence.Insert(0f, _giftBox.transform.DOLocalRotate(new Vector3(0, 0, 5), 0.05f));
        sequence.Insert(0.05f, _giftBox.transform.DOLocalRotate(new Vector3(0, 0, -5), 0.05f));
        sequence.Insert(0.1f, _giftBox.transform.DOLocalRotate(new Vector3(0, 0, 5), 0.05f));
        sequence.Insert(0.15f, _giftBox.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.05f));
        sequence.Insert(0.2f, _giftBox.transform.DOScale(giftBoxScale, 0.033f));
        sequence.InsertCallback(0.233f, () => { ShowGiftBoxPopup(coinsPosition); });
    }

    private void ShowGiftBoxPopup(Vector2 coinsPosition)
    {
        PSScreenManager.ShowPopup<DLRGiftBoxAnimPopup>(_giftBox, coinsPosition);
    }
}
