/*
 * Fills a daily-reward streak card from a monthly milestone event, a daily bonus event and a
 * streak level, and plays the card's animations. Init stores these three inputs and must run
 * before any other public method, because the timer, the bar setup, analytics and the fill
 * animation all read those fields. It then writes the reset countdown text and passes the
 * milestone progress and the level to the fill bar and the level indicator bar. Later calls replay
 * the ripple, fill and gift box animations or refresh the bar text.
 */
using DG.Tweening;
using WELREREN;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class DLRSoftStreakCard : MonoBehaviour
{
    /// <summary>
    /// Target day count for each streak level. It is the divisor that turns milestone progress into
    /// a fill percentage, and it is the number printed on the first level indicator. Looking up a
    /// level that is not in the map throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<DLRSoftStreakProgressLevels, float>
        SOFT_STREAK_LEVEL_TO_TEXT_LEVEL_MAP = new() {
            { DLRSoftStreakProgressLevels.Level1, 3 },
            { DLRSoftStreakProgressLevels.Level2, 8 },
            { DLRSoftStreakProgressLevels.Level3, 15 },
            { DLRSoftStreakProgressLevels.Level4, 22 },
            { DLRSoftStreakProgressLevels.Level5, 30 },
        };

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELREREN.WELRERENText _timerText;
    [SerializeField] private DLRSoftStreakFillProgressBar _fillProgressBar;
    [SerializeField] private DLRSoftStreakLevelIndicatorProgressBar _levelIndicatorProgressBar;
    [SerializeField] private RectTransform _greenTickObjRt;
    [SerializeField] private GameObject _rippleContainer;

    [Space]
    [Header("ANIMATION REFERENCES")]
    [SerializeField] private RectTransform[] _ripples;

public RectTransform GreenTickObjRt => _greenTickObjRt;

    private MonthlyMileStoneEvent _monthlyMileStoneEvent;
    private DailyBonusEvent _dailyBonusEvent;
    private DLRSoftStreakProgressLevels _dlrSoftStreakProgressLevel;

    /// <summary>
    /// The fields are assigned before the setup calls because each setup method reads them.
    /// </summary>
    public void Init(DailyBonusEvent dailyBonusEvent, MonthlyMileStoneEvent monthlyMileStoneEvent,
        DLRSoftStreakProgressLevels dlrSoftStreakLevel)
    {
        _monthlyMileStoneEvent = monthlyMileStoneEvent;
          _dlrSoftStreakProgressLevel = dlrSoftStreakLevel;
        _dailyBonusEvent = dailyBonusEvent;

        SetupResetTimer();
        SetupFillProgressBar();
        SetupLevelIndicatorProgressBar();
    }

    private void SetupResetTimer()
    {
        // Only the two largest non-zero units are shown, e.g. 2 days 5 hours gives "2d 5h".
        var timeRemaining = _monthlyMileStoneEvent.GetTimeRemainingForEvent() ;

        var result = new StringBuilder();
        // The text falls back from days to hours to minutes. For example, 0 days 3 hours 12
        // minutes gives "3h 12m", and 45 minutes with no hours gives "45m".
        if (timeRemaining.Days > 0)
        {
            result.Append(timeRemaining.Days);
            result.Append("d");
            result.Append(" ");
            result.Append(timeRemaining.Hours);
            result.Append("h");
        }
        else if (timeRemaining.Hours > 0)
        {
            result.Append(timeRemaining.Hours);
            result.Append("h");
            result.Append(" ");
            result.Append(timeRemaining.Minutes);
            result.Append("m");
        }
        else if (timeRemaining.Minutes > 0)
        {
            result.Append(timeRemaining.Minutes);
            result.Append("m");
        }
        else if (timeRemaining.Minutes == 0)
        {
            result.Append("1m");
        }

        _timerText.text = result.ToString();
    }

    private void SetupFillProgressBar()
    {
        _fillProgressBar.Init(_monthlyMileStoneEvent.GetCurrentProgress(), _dlrSoftStreakProgressLevel);
    }

    private void SetupLevelIndicatorProgressBar()
    {
        _levelIndicatorProgressBar.Init(_monthlyMileStoneEvent.GetCurrentProgress(), _dlrSoftStreakProgressLevel);
    }

    /// <summary>
    /// Picks the analytics source from the topmost tweened screen: "main" when it is HomeScreenV2
    /// and "game" for any other screen. It then logs an info click with both events' progress as
    /// strings before opening the help center entry.
    /// </summary>
    public void InfoButtonClicked()
    {
        string helpSource = "";
        var screen = PSScreenManager.GetTopMostTweenedScreen();
        if(screen is HomeScreenV2)
        {
            helpSource = "main";
        }
        else
        {
            helpSource = "game";
        }

        string click = "info";
        Track.TrackCounter("dialog", _dailyBonusEvent.GetCurrentProgress().ToString(),
            _monthlyMileStoneEvent.GetCurrentProgress().ToString(),
            "daily_bonus",
            click, helpSource);
        Util.ShowHelpCenter("What is Owly's Daily Rewards?", true, false, null);
    }

    /// <summary>
    /// Each ripple starts at its own offset, grows to three times its current local scale over
    /// 0.35s, and begins fading out 0.1s after its own start over 0.3s. With three ripples the
    /// starts are 0, 0.08 and 0.16s and the fades begin at 0.1, 0.18 and 0.26s. The container is
    /// activated first so the ripples are visible, and the sequence is returned so the caller can
    /// chain or await it.
    /// </summary>
    public Sequence PlayRippleAnimation()
    {
        _rippleContainer.SetActive(true);
        var sequence = DOTween.Sequence();
        var sequenceScaleDuration = 0.0f;
        for (var i = 0; i < _ripples.Length; i++)
        {
            var rippleCanvasGroup = _ripples[i].GetComponent<CanvasGroup>();
            var rippleRT = _ripples[i];
            var initialRippleScale = rippleRT.localScale;
            sequence.Insert(0.0f + sequenceScaleDuration, _ripples[i].DOScale(initialRippleScale * 3f, 0.35f));
            sequence.Insert(0.1f + sequenceScaleDuration,
                rippleCanvasGroup.DOFade(0, 0.3f));

            // This is updated after the inserts, so ripple i uses an offset of 0.08 * i: ripple 0
            // starts at 0 and ripple 1 at 0.08.
            sequenceScaleDuration = 0.08f * (i + 1);
        }

        return sequence;
    }

    /// <summary>
    /// The fill percentage is progress times 100 divided by the level's target. For example, 6 days
    /// at Level2 (target 8) gives 600 / 8 = 75. The float divisor keeps fractions, so 20 days at
    /// Level4 gives about 90.9. The bar animates to that value over 0.35s in a coroutine run on
    /// this card.
    /// </summary>
    public void PlayProgressBarFillAnimation()
    {
        var fillAmount = _monthlyMileStoneEvent.GetCurrentProgress() * 100
                         / SOFT_STREAK_LEVEL_TO_TEXT_LEVEL_MAP[_dlrSoftStreakProgressLevel];
        StartCoroutine(_fillProgressBar.PlayFillAnimation(fillAmount, 0.35f));
    }

    /// <summary>
    /// Refreshes only the label. The label reads progress from the active event itself, so it can
    /// show progress that changed after Init.
    /// </summary>
    public void UpdateFillProgressBarText()
    {
        _fillProgressBar.SetupProgressBarText();
    }

    public void PlayGiftBoxAnimation(Vector2 coinsPosition)
    {
        _fillProgressBar.PlayGiftBoxAnimation(coinsPosition);
    }
}
