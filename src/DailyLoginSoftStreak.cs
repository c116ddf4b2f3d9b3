/*
 * Drives the daily-login streak meter: a progress bar, five checkpoint markers at streak days 3,
 * 8, 15, 22 and 30, and a gift box for each checkpoint. SetProgressBar snaps the whole view to a
 * streak value with no animation. PlayProgressbarFillAnimation plays a one-day advance instead:
 * stars fly from a given point to the calendar icon, then the bar fills. A checkpoint landed on
 * exactly that day pulses before its gift box opens. checkPointEnabled and giftBoxes are both
 * indexed by checkpoint position, so each serialized array needs at least five entries in the same
 * order as checkPointDays.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using WELREREN;

public class DailyLoginSoftStreak : MonoBehaviour
{
    [SerializeField] private ProgressBar progressBar = null;
    [SerializeField] private WELRERENImage[] checkPointEnabled = null;
    [SerializeField] private DailyLoginSoftStreakGiftBox[] giftBoxes = null;
    [SerializeField] private WELRERENImage calenderIcon = null;
    [SerializeField] private GameObject starPrefab = null;
    [SerializeField] private WELRERENText resetDayText = null;

    /// <summary>
    /// Streak days at which checkpoints unlock; index i here pairs with checkPointEnabled[i] and
    /// giftBoxes[i].
    /// </summary>
    private readonly List<int> checkPointDays = new List<int> { 3, 8, 15, 22, 30 };
    /// <summary>
    /// SetResetDayText swaps the "{}" token for the day count, so 5 gives "Resets in 5 days".
    /// </summary>
    private const string RESETS_DAYS_TEXT = "Resets in {} days";
      private const string DLR_CALENDER_SPRITE_NAME = "DLRCalender";
    private const float ANIMATION_START_DELAY = 0.1f;
    private const float STARS_FLY_DURATION = 0.2f;
    private const int NUMBER_OF_STARS = 35;
    /// <summary>
    /// Converts streak days to a fill value of about 3.333 per day: day 15 gives 50 and day 30
    /// gives 100.
    /// </summary>
    private const float PROGRESS_BAR_FILL_FACTOR = 1f / 0.3f;
    private const float PROGRESS_BAR_FILL_DURATION = 0.5f;
    private const float PROGRESS_BAR_SET_DELAY = 0.3f;
    private readonly Vector3 CHECKPOINT_FINAL_SCALE = new Vector3(1.2f, 1.2f);

    private Sprite _calenderSprite = null;
    private Sprite CalenderSprite
    {
        get
        {
            // Loaded on first read and then cached; a null load result is tried again on the next
            // read.
            if (_calenderSprite == null)
            {
                _calenderSprite = WordOnAssetLoader.LoadAsset(_calenderSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, DLR_CALENDER_SPRITE_NAME, "common") as Sprite;
            }
            return _calenderSprite;
        }
    }

    public void PlayProgressbarFillAnimation(Vector2 coinTransformPos, int progressbarInitialValue)
    {
        var starsEndPos = calenderIcon.transform.position;
        // Timeline in seconds: the stars burst at 0.1, the bar starts its 0.5-second fill at 0.3,
        // and the checkpoint check runs at 0.6.
        Sequence sequence = DOTween.Sequence();
        sequence.InsertCallback(ANIMATION_START_DELAY, () =>
        {
            SoundController.instance.PlayDLRStarParticlesSound();
            AnimationManager.instance.BurstAnimation(
                starPrefab,
                ScreenManager.GetAnimationCanvasTransform(),
                coinTransformPos, starsEndPos, NUMBER_OF_STARS, STARS_FLY_DURATION, 150f, 0.4f, 0.5f, 0f, 1f, true);
        });
        sequence.InsertCallback(ANIMATION_START_DELAY + STARS_FLY_DURATION, () => 
        {
            // Fills to the next day's value; with progressbarInitialValue 7 the target is 8 ×
            // 3.333, about 26.7.
            StartCoroutine(progressBar.PlayFillAnimation((progressbarInitialValue + 1) * PROGRESS_BAR_FILL_FACTOR, PROGRESS_BAR_FILL_DURATION));
        });
        sequence.InsertCallback(ANIMATION_START_DELAY + STARS_FLY_DURATION + PROGRESS_BAR_SET_DELAY, () => 
        { 
            // Passes the new streak value, so reaching day 8 here pulses checkpoint index 1.
            CheckAndPlayCheckPointScaleAnimation(progressbarInitialValue + 1);
        });
        sequence.AppendInterval(0.6f);
    }

    /// <summary>
    /// Every checkpoint whose day is at or below softStreak gets its marker shown and its gift box
    /// opened; later ones get closed boxes, but their markers are not hidden here. Example: a
    /// streak of 10 opens boxes 0 and 1 and closes boxes 2 to 4.
    /// </summary>
    public void SetProgressBar(int softStreak)
    {
        var animationVal = softStreak * PROGRESS_BAR_FILL_FACTOR;
        progressBar.SetFillAmount(animationVal);

        for (int i = 0; i < checkPointDays.Count; i++)
        {
            calenderIcon.sprite = CalenderSprite;
            if (checkPointDays[i] <= softStreak)
            {
                checkPointEnabled[i].gameObject.SetActive(true);
                giftBoxes[i].SetGiftBoxState(true);
            }
            else
            {
                giftBoxes[i].SetGiftBoxState(false);
            }
        }
    }

    private void CheckAndPlayCheckPointScaleAnimation(int softStreak)
    {
        var animationVal = softStreak * PROGRESS_BAR_FILL_FACTOR;
        // Snaps the bar to the final value, overriding wherever the running fill coroutine has
        // reached at this moment.
        progressBar.SetFillAmount(animationVal);

        int checkpointIcIndex = 0;
        bool scaleAnimRequired = false;
        for (checkpointIcIndex = 0; checkpointIcIndex < checkPointDays.Count; checkpointIcIndex++)
        {
            // Only an exact match counts, so a streak that passes a checkpoint day without landing
            // on it plays no pulse.
            if (checkPointDays[checkpointIcIndex] == softStreak)
            {
                checkPointEnabled[checkpointIcIndex].gameObject.SetActive(true);
                scaleAnimRequired = true;
                break;
            }
        }
        
        if (scaleAnimRequired)
        {
            StartCoroutine(PlayCheckPointScaleAnimation(checkPointEnabled[checkpointIcIndex].gameObject.transform, checkpointIcIndex));
        }
    }

    private IEnumerator PlayCheckPointScaleAnimation(Transform checkPointTransform, int giftBoxNumber)
    {
        // Scales up to 1.2 over 0.3 s and back to 1 over 0.2 s; the gift box then opens 0.5 s
        // after the shrink starts.
        checkPointTransform.DOScale(CHECKPOINT_FINAL_SCALE, PROGRESS_BAR_SET_DELAY);
        yield return new WaitForSeconds(PROGRESS_BAR_SET_DELAY);

        checkPointTransform.DOScale(Vector3.one, STARS_FLY_DURATION);
        yield return new WaitForSeconds(0.5f);

        giftBoxes[giftBoxNumber].SetGiftBoxState(true);
    }

    public void SetResetDayText(int days)
    {
        resetDayText.text = RESETS_DAYS_TEXT.Replace("{}", days.ToString());
        // The "Tomorrow" wording replaces the count only when exactly one day is left; zero or
        // negative values still use the numeric template.
        if (days == 1)
        {
            resetDayText.text = "Resets Tomorrow";
        }
    }

    /// <summary>
    /// giftBoxIndex indexes giftBoxes directly, so it must lie in range.
    /// </summary>
    public RectTransform GetRectTransformForGiftbox(int giftBoxIndex)
    {
        return giftBoxes[giftBoxIndex].GiftBoxRT;
    }
}
