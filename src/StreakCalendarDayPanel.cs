/*
 * Draws one calendar day and animates its completion mark. Initialize derives the day from the
 * panel's position among its siblings, then sets images and label by comparing that day with the
 * streak day. PlayDayTasksCompletedAnimation needs an earlier Initialize that prepared the mark.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StreakCalendarDayPanel : MonoBehaviour
{
    public int Day
    {
        get
        {
            return day;
        }
    }

    [SerializeField] private GameObject taskProgressObj;
    [SerializeField] private Image taskProgressBar;
    [SerializeField] private GameObject todayFireImage;

    [SerializeField] private GameObject taskCompletedObj;
    [SerializeField] private Image taskCompletedCheckMark;

    [SerializeField] private TextMeshProUGUI dayText;

    private CanvasGroup taskCompletedObjCanvasGroup;

    private int day;

    private readonly Vector3 TASK_COMPLETED_OBJ_ANIMATE_START_SIZE = new Vector3(0.3f, 0.3f, 1);

    private const string TODAY = "Today";
    private const string TOMORROW = "Tomorrow";
    private const string DAY_TEXT = "Day %DAY%";

    private const float TASK_COMPLETED_FADE_TIME = 0.23f;
    private const float TASK_COMPLETED_ANIMATION_TIME = 0.5f;

    public void Initialize(int streakDay, int nQuestsCompletedToday, bool shouldAnimate)
    {
        // Cached for PlayDayTasksCompletedAnimation, which fades this canvas group; before
        // Initialize it is unset.
        taskCompletedObjCanvasGroup = taskCompletedObj.GetComponent<CanvasGroup>();
        // The zero-based hierarchy position is the day number, so reordering panels in the scene
        // changes which day each one shows.
        day = transform.GetSiblingIndex();

        SetupImages(streakDay, nQuestsCompletedToday, shouldAnimate);
        SetupText(streakDay);
    }

    private void SetupImages(int streakDay, int nQuestsCompletedToday, bool shouldAnimate)
    {
        // Past days show only the completed mark; today and future days show the progress bar
        // instead.
        if (streakDay > day)
        {
            // If past day : No progress bar, just task completion reward collected checkmark
            taskProgressObj.SetActive(false);
            taskCompletedObj.SetActive(true);
        }
        else
        {
            taskProgressObj.SetActive(true);
            taskCompletedObj.SetActive(false);

            // Future days get an empty bar; today fills by thirds, so 2 quests give 2/3, about
            // 0.67, and dividing by 3f avoids integer division truncating that to 0.
            if (streakDay < day)
            {
                // If future day : Task Progress empty
                taskProgressBar.fillAmount = 0;
                todayFireImage.SetActive(false);
            }
            else if (streakDay == day)
            {
                // If today :
                taskProgressBar.fillAmount = (nQuestsCompletedToday) / 3f;
                todayFireImage.SetActive(true);
                if (nQuestsCompletedToday == 3)
                {
                    taskCompletedObj.SetActive(true);
                    // Hides the mark, shrinks it to 30% and empties its check so
                    // PlayDayTasksCompletedAnimation can grow it back into view.
                    if (shouldAnimate)
                    {
                        taskCompletedObjCanvasGroup.alpha = 0;
                        taskCompletedObj.transform.localScale = TASK_COMPLETED_OBJ_ANIMATE_START_SIZE;
                        taskCompletedCheckMark.fillAmount = 0;
                    }
                }
            }
        }
    }

    private void SetupText(int streakDay)
    {
        // Every label starts at half alpha; only today's is raised to full.
        dayText.alpha = 0.5f;
        if (streakDay == day)
        {
            dayText.text = TODAY;
            dayText.alpha = 1f;
        }
        else if (streakDay + 1 == day)
        {
            dayText.text = TOMORROW;
        }
        else
        {
            // Shows the zero-based day unchanged: the panel at sibling index 4 reads "Day 4".
            dayText.text = DAY_TEXT.Replace("%DAY%", day.ToString());
        }
    }

    public void PlayDayTasksCompletedAnimation(Action onComplete = null)
    {
        // The fade runs from 0 to 0.23 s and the springy scale to full size from 0 to 0.5 s, while
        // the check fills from 0.23 to 0.73 s.
        var seq = DOTween.Sequence();
        seq.Insert(0,
            taskCompletedObjCanvasGroup.DOFade(1, TASK_COMPLETED_FADE_TIME)
            );
        seq.Insert(0,
            taskCompletedObj.transform.DOScale(Vector3.one, TASK_COMPLETED_ANIMATION_TIME)
            .SetEase(Ease.OutBack)
            );
        seq.Insert(TASK_COMPLETED_FADE_TIME,
            taskCompletedCheckMark.DOFillAmount(1, TASK_COMPLETED_ANIMATION_TIME)
            .SetEase(Ease.InOutCubic)
            );
        // Fires when the finished sequence is killed by default, about 0.73 s in, and also if it
        // is killed early.
        seq.OnKill(() => { onComplete?.Invoke(); });
    }
}
