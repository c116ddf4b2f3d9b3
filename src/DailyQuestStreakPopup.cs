/*
 * Shows the daily-quest streak popup for a given streak day and, on the last day, plays the reward
 * sequence. Initialize reads the day, picks the headline texts and sets up the StreakCalendar.
 * IntroAnimation fades the popup in and then asks the calendar to animate today's panel, whose
 * completion calls CheckAndAwardStreakCompletionReward. The quest count is kept at 3 here, so the
 * reward runs on day 6 whenever that chain reaches its end.
 */
using System;
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestStreakPopup : PopupScreen
{
    /// <summary>
    /// Target scale for the mystery box when it flies out of the calendar to the animation anchor.
    /// </summary>
    private Vector3 MYSTER_BOX_FINAL_SCALE = new Vector3(3.4f, 2.7f, 1);
    private Vector3 COINS_PREFABS_START_POSITION_OFFSET = new Vector3(0, 195, 0);
    private float THANKS_BUTTON_FADE_IN_DELAY = 2.5f;
    private float THANKS_BUTTON_FADE_IN_DURATION = 0.3f;

    /// <summary>
    /// Set to 3 and never changed in this class, so both checks against 3 below hold.
    /// </summary>
    private int nQuestsCompletedToday = 3;

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private TextMeshProUGUI mainText;
    [SerializeField] private TextMeshProUGUI subText;
    [SerializeField] private StreakCalendar streakCalendar;
    [SerializeField] private TextMeshProUGUI coinsWonText;
    [SerializeField] private Image fireImage;
    [SerializeField] private GameObject mysteryBoxPrefab;
    [SerializeField] private GameObject mysteryBoxAnimationParent;
    [SerializeField] private CanvasGroup thanksButtonCanvasGroup;
    [SerializeField] private GameObject particles;
    [SerializeField] private CoinsCounter coinsCounter;
    [SerializeField] private CanvasGroup glowBGCanvasGroup;

    private float MYSTERY_BOX_LERP_ANIMATION_TIME = 0.5f;
    private float MYSTERY_BOX_OPEN_ANIMATION_TIME = 1.5f;
    private float STREAK_CALENDAR_FADE_DELAY = 0.2f;
    private float STREAK_CALENDAR_FADE_DURATION = 0.5f;
    private float COINS_EARNED_FADE_DELAY = 0.3f;
    private float COINS_EARNED_FADE_DURATION = 0.5f;
    private float GLOW_BG_FADE_DELAY = 0.5f;

    private int streakDay;

    private const string STREAK_STARTED_MAIN_TEXT = "Well done! Streak started!";
    private const string STREAK_PROGRESS_MAIN_TEXT = "A step closer!";
    private const string STREAK_COMPLETED_MAIN_TEXT = "Congratulations!";

    private const string STREAK_STARTED_SUB_TEXT = "Achieve daily goals on all days to earn the mega reward!";
    private const string STREAK_PROGRESS_SUB_TEXT = "Play everyday to maintain the streak for the mega reward.";
    private const string STREAK_COMPLETED_SUB_TEXT = "Daily Quest streak completed!";

    private const string COINS_EARNED_TEXT = "%COINS% coins earned";

    public override BaseScreen Initialize(params object[] parameters)
    {
        streakDay = 0;  // Defaulting to first streak day.
        // Only an int in the first slot is accepted; anything else, or a value such as 7 or -1,
        // ends up as day 0 with an error logged.
        if (parameters.Length > 0 && parameters[0] is int)
        {
            streakDay = (int)parameters[0];
            if (streakDay < 0 || streakDay > 6)
            {
                // Defaulting to first day if streakDay is outside [0, 6] range.
                streakDay = 0;
                PSGameUtil.LoggerError("DailyQuestStreakPopup", "Initialize", "Invalid or no params passed. Defaulting to FIRST streak day");
            }
        }
        else
        {
            PSGameUtil.LoggerError("DailyQuestStreakPopup", "Initialize", "Invalid or no params passed. Defaulting to FIRST streak day");
        }
        // Texts are chosen before the calendar is set up, and base.Initialize runs last.
        SetupPopup();

        // The literal 3 with animation on makes today's panel show a full bar and prepare its
        // completed mark for the animation IntroAnimation plays later.
        streakCalendar.Initialize(streakDay, 3, true);

        return base.Initialize(parameters);
    }

    private void SetupPopup()
    {
        // Day 0 starts the streak, days 1 to 5 are progress and day 6 completes it; on day 6 the
        // thanks button is hidden so the reward sequence can fade it in.
        if (streakDay == 0)
        {
            mainText.text = STREAK_STARTED_MAIN_TEXT;
            subText.text = STREAK_STARTED_SUB_TEXT;
        }
        else if (streakDay > 0 && streakDay < 6)
        {
            mainText.text = STREAK_PROGRESS_MAIN_TEXT;
            subText.text = STREAK_PROGRESS_SUB_TEXT;
        }
        else if (streakDay == 6)
        {
            mainText.text = STREAK_COMPLETED_MAIN_TEXT;
            subText.text = STREAK_COMPLETED_SUB_TEXT;

            if (nQuestsCompletedToday == 3)
            {
                thanksButtonCanvasGroup.alpha = 0;
            }
        }
    }

    public override void IntroAnimation()
    {
        canvasGroup.alpha = 0;
        // The reward check is the calendar's completion callback, so it runs only after this fade
        // and today's panel animation, and not at all if the calendar has no panel for today.
        canvasGroup.DOFade(1f, 0.7f)
            .OnComplete(() => streakCalendar.PlayDailyTasksCompletedAnimation(CheckAndAwardStreakCompletionReward));
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        // OnKill also fires when the fade is killed early; a fade that finishes is killed by
        // DOTween by default, so it ends the same way.
        canvasGroup.DOFade(0f, 0.7f).OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    private void CheckAndAwardStreakCompletionReward()
    {
        // Coins are added before any animation, so the balance changes at once. Timeline in
        // seconds: box moves and grows 0 to 0.5, fire and days fade 0.2 to 0.7, coins text fades
        // in 0.3 to 0.8, glow fades in 0.5 to 1.0 while the box is swapped for the prefab and
        // particles start, coins burst at 1.5, thanks button fades in 2.5 to 2.8.
        if (streakDay == 6 && nQuestsCompletedToday == 3)
        {
            coinsCounter.Init(-1);
            Economy.instance.AddCoins(Runtime.DailyQuestStreakCompletionReward, "", "", "");

            Sequence seq = DOTween.Sequence();
            thanksButtonCanvasGroup.alpha = 0;
            glowBGCanvasGroup.gameObject.SetActive(true);

            seq.Insert(0,
                streakCalendar.MysteryBox.transform.DOMove(
                    mysteryBoxAnimationParent.transform.position,
                    MYSTERY_BOX_LERP_ANIMATION_TIME).SetEase(Ease.InOutCubic)
                );
            seq.Insert(0,
                streakCalendar.MysteryBox.transform.DOScale(MYSTER_BOX_FINAL_SCALE, MYSTERY_BOX_LERP_ANIMATION_TIME)
                );
            seq.InsertCallback(MYSTERY_BOX_LERP_ANIMATION_TIME, () =>
            {
                mysteryBoxAnimationParent.SetActive(true);
                // The calendar's own box is hidden once the instantiated prefab takes its place at
                // the anchor.
                Instantiate(mysteryBoxPrefab, mysteryBoxAnimationParent.transform);
                streakCalendar.MysteryBox.gameObject.SetActive(false);
            });

            seq.Insert(STREAK_CALENDAR_FADE_DELAY,
                fireImage.DOFade(0, STREAK_CALENDAR_FADE_DURATION)
                );
            seq.InsertCallback(STREAK_CALENDAR_FADE_DELAY, () => streakCalendar.HideDaysPanel(STREAK_CALENDAR_FADE_DURATION));

            // For a reward of 500 this reads "500 coins earned".
            coinsWonText.text = COINS_EARNED_TEXT.Replace("%COINS%", Runtime.DailyQuestStreakCompletionReward.ToString());
            coinsWonText.gameObject.SetActive(true);
            seq.Insert(COINS_EARNED_FADE_DELAY, 
                coinsWonText.DOFade(1, COINS_EARNED_FADE_DURATION)
                );

            // GLOW_BG_FADE_DELAY serves as the fade's length here; the fade starts when the box
            // arrives.
            seq.Insert(MYSTERY_BOX_LERP_ANIMATION_TIME,
                glowBGCanvasGroup.DOFade(1, GLOW_BG_FADE_DELAY)
                );
            seq.InsertCallback(MYSTERY_BOX_LERP_ANIMATION_TIME, () => particles.SetActive(true));

            seq.InsertCallback(MYSTERY_BOX_OPEN_ANIMATION_TIME, () =>
            {
                coinsCounter.gameObject.SetActive(true);
                // Bursts 20 coins from 195 units above the anchor toward the counter.
                CoinsCounter.RaiseCoinBurstAnimation(
                    20,
                    mysteryBoxAnimationParent.transform.position + COINS_PREFABS_START_POSITION_OFFSET,
                    coinsCounter,
                    null,
                    true,
                    1f,
                    true);
            });

            seq.InsertCallback(
                THANKS_BUTTON_FADE_IN_DELAY,
                () =>
                {
                    thanksButtonCanvasGroup.DOFade(1, THANKS_BUTTON_FADE_IN_DURATION);
                });
        }
    }

    public void ThanksButtonClicked()
    {
        // Closes the popup the same way as the hardware back button.
        HardwareBackButtonPressed();
    }
}
