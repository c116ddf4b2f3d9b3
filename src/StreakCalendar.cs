/*
 * Holds the calendar's day panels and remembers which one is today. Initialize hands the streak
 * state to every panel and picks today's panel; the popup then drives
 * PlayDailyTasksCompletedAnimation and HideDaysPanel.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class StreakCalendar : MonoBehaviour
{
    public GameObject MysteryBox
    {
        get
        {
            return mysteryBox;
        }
    }

    private int streakDay;
    private int nQuestsCompletedToday;
    private bool shouldAnimate;

    private StreakCalendarDayPanel todaysPanel;

    [SerializeField] private StreakCalendarDayPanel[] dayPanels;
    [SerializeField] private GameObject mysteryBox;
    [SerializeField] private CanvasGroup daysCanvasGroup;
    

    public void Initialize(int streakDay, int nQuestsCompletedToday, bool shouldAnimate = false)
    {
        this.streakDay = streakDay;
        this.nQuestsCompletedToday = nQuestsCompletedToday;
        this.shouldAnimate = shouldAnimate;

        SetupDayPanels();
    }

    private void SetupDayPanels()
    {
        foreach (StreakCalendarDayPanel streakCalendarDayPanel in dayPanels)
        {
            streakCalendarDayPanel.Initialize(streakDay, nQuestsCompletedToday, shouldAnimate);
            // A panel's Day is its sibling index, so the match depends on panel order; with no
            // match todaysPanel is not reset and keeps its earlier value, null on first use.
            if (streakCalendarDayPanel.Day == streakDay)
            {
                todaysPanel = streakCalendarDayPanel;
            }
        }
    }

    public void PlayDailyTasksCompletedAnimation(Action onComplete = null)
    {
        // When there is no panel for today, onComplete is never invoked, so anything chained on it
        // does not run.
        if (todaysPanel != null)
        {
            todaysPanel.PlayDayTasksCompletedAnimation(onComplete);
        }
    }

    public void HideDaysPanel(float hideTime)
    {
        daysCanvasGroup.DOFade(0, hideTime);
    }
}
