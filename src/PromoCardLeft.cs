/*
 * Fills the left promo card from the daily quest list each time Init runs. It copies the list,
 * orders it by a priority that depends on days since install, and shows the first quest that is
 * neither claimed nor locked, with its reward, description and progress. When there is no such
 * quest or daily quests are locked, it hides the progress bar and shows the icon. The text is then
 * a countdown to the unlock day, a countdown to the next day's quests, or a fallback message.
 * ButtonCLicked only sends a tracking counter.
 */
using System;
using System.Collections.Generic;
using common_infra.Unity.Sytezo.DataModels;
using WELREREN;
using static Tracking;
using UnityEngine;

public class PromoCardLeft : MonoBehaviour
{
        #region Serialized Fields

        [SerializeField] private WELRERENImage _iconImage;
        [SerializeField] private WELRERENText _rewardsText;
        [SerializeField] private WELRERENText _descriptionText;
        [SerializeField] private ProgressBar _progressBar;
        [SerializeField] private WELRERENText _progressBarRewardsText;

    #endregion

    /// <summary>
    /// A lower enum value sorts first. The member names must match questType strings exactly for
    /// Enum.TryParse to map them.
    /// </summary>
    enum D1DailyQuestPriority
    {
        dailyQuestsUseSwaps,
        dailyQuestsWinGames,
        dailyQuestsPlayMoves
    }

    /// <summary>
    /// Days 2 to 7 put play-moves quests first and swap quests last; the day-8 order matches day 1.
    /// </summary>
    enum D2D7DailyQuestPriority
    {
        dailyQuestsPlayMoves,
        dailyQuestsWinGames,
        dailyQuestsUseSwaps
    }

    enum D8AndAboveDailyQuestPriority
    {
        dailyQuestsUseSwaps,
        dailyQuestsWinGames,
        dailyQuestsPlayMoves
    }

    #region Constants

    /// <summary>
    /// {REWARD} is replaced with the quest's coinReward in SetupQuestCardUi; the text before the
    /// newline is kept as is.
    /// </summary>
    private const string REWARDS_TEXT = "<sprite index=2>\n{REWARD}";
    private const string QUEST_UNLOCK_TEXT = "Quest unlocks in {TIME}";
    private const string NEW_QUESTS_TEXT = "New quests in {TIME}";
    private const string QUEST_NOT_AVAILABLE = "Quests will be here soon";
    /// <summary>
    /// The bottom margin of 30 applies only while a quest with progress is shown; each refresh
    /// first resets the margin to zero.
    /// </summary>
    private static readonly Vector4 DESC_MARGIN = new Vector4(0, 0, 0, 30);

    #endregion

    #region Member Variables

    private List<QuestViewData> _dailyQuestList;
    private int userCohort;
        #endregion

    #region Public APIs
    /// <summary>
    /// Copies the controller's list so sorting leaves the shared list's order alone. userCohort
    /// must be set before Sort because the comparator reads it.
    /// </summary>
    public void Init()
    {
        _dailyQuestList = new List<QuestViewData>(QuestCenterController.instance.DailyQuestList);
        userCohort = Game.GameInstance.CalculateDaysSinceInstall();
        _dailyQuestList.Sort(DailyQuestSurfaceComparator);
        SetupQuestCardUi();
    }

        #endregion

        #region Quest Card Cohort Implementation
        
        /// <summary>
        /// A questType that fails to parse becomes the enum's first member. Cohorts below 1 always
        /// return 0, so every quest compares as equal.
        /// </summary>
        private int DailyQuestSurfaceComparator(QuestViewData questObject1, QuestViewData questObject2)
        {
            // Example for cohort 1: dailyQuestsPlayMoves (value 2) against dailyQuestsUseSwaps
            // (value 0) returns a positive result, so the swaps quest sorts first.
            if (userCohort == 1)
            {
                Enum.TryParse(questObject1.questType, out D1DailyQuestPriority questType1);
                Enum.TryParse(questObject2.questType, out D1DailyQuestPriority questType2);
                return questType1.CompareTo(questType2);
            }

            if (userCohort >= 2 && userCohort <= 7)
            {
                Enum.TryParse(questObject1.questType, out D2D7DailyQuestPriority questType1);
                Enum.TryParse(questObject2.questType, out D2D7DailyQuestPriority questType2);
                return questType1.CompareTo(questType2);
            }

            if (userCohort >= 8)
            {
                Enum.TryParse(questObject1.questType, out D8AndAboveDailyQuestPriority questType1);
                Enum.TryParse(questObject2.questType, out D8AndAboveDailyQuestPriority questType2);
                return questType1.CompareTo(questType2);
            }

            return 0;
        }

        #endregion
        
    #region Quest Card UI Methods
    
    private void SetupQuestCardUi()
    {
        QuestViewData lowestReqDailyQuest = null;
        
        // The first eligible quest in sorted order is surfaced, so the cohort priority decides
        // which quest the card shows.
        for (int i = 0; i < _dailyQuestList.Count; i++)
        {
            if ( _dailyQuestList[i].status != (int) QuestViewStatus.CLAIMED
                 && _dailyQuestList[i].status != (int) QuestViewStatus.LOCKED )
            {
                lowestReqDailyQuest = _dailyQuestList[i];
                break;
            }
        }
        _descriptionText.margin = Vector4.zero;
        if ( lowestReqDailyQuest!= null && QuestCenterController.instance.IsDailyQuestUnlocked() )
        {
            _progressBar.gameObject.SetActive(true);
            _iconImage.gameObject.SetActive( false);
            _rewardsText.gameObject.SetActive( true);
            _rewardsText.text = REWARDS_TEXT.Replace("{REWARD}", lowestReqDailyQuest.coinReward.ToString());
            
            //Quest Description
            _descriptionText.margin = DESC_MARGIN;
            _descriptionText.text = lowestReqDailyQuest.description;
            _progressBarRewardsText.text = lowestReqDailyQuest.curProgress + "/" + lowestReqDailyQuest.reqProgress;
            // Passes progress as a percentage; for example, 3 of 4 gives 300 / 4 = 75.
            _progressBar.SetFillAmount( (lowestReqDailyQuest.curProgress * 100) / lowestReqDailyQuest.reqProgress);
        }
        else
        {
            _progressBar.gameObject.SetActive(false);
            _iconImage.gameObject.SetActive(true);
            _rewardsText.gameObject.SetActive( false);

            string textToBeShown = string.Empty;
            // The unlock moment is the midnight that starts the day lying (unlock day minus
            // current cohort) days ahead. Example: cohort 2, unlock day 3, at 18:30 gives
            // tonight's midnight, 5.5 hours away, and (int) truncation shows "5hr".
            if (!QuestCenterController.instance.IsDailyQuestUnlocked() &&
                RuntimeWrapper.DailyQuestUnlockDay > 0)
            {
                int currentCohort = Game.GameInstance.CalculateDaysSinceInstall();
                int unlockCohort = RuntimeWrapper.DailyQuestUnlockDay;
                
                var currentDateTime = DateTime.Now;
                var unlockDate = DateTime.Now.AddDays(unlockCohort - currentCohort).Date;
                var diffDateTime = unlockDate - currentDateTime;
                
                if (diffDateTime.TotalHours > 0)
                {
                    textToBeShown = QUEST_UNLOCK_TEXT.Replace("{TIME}", ((int)diffDateTime.TotalHours) + "hr");
                }
                else
                {
                    textToBeShown = QUEST_UNLOCK_TEXT.Replace("{TIME}", (diffDateTime.Minutes) + "min");
                }
            }
            else if (QuestCenterController.instance.IsDailyQuestUnlocked() && _dailyQuestList.Count > 0 &&
                     QuestCenterController.instance.AreAllDailyQuestsForTodayCompletedOrClaimed())
            {
                var currentDateTime = DateTime.Now;
                var newQuestsArrivalDate = DateTime.Now.AddDays(1).Date;
                var diffDateTime = newQuestsArrivalDate - currentDateTime;
                if (diffDateTime.Hours > 0)
                {
                    textToBeShown = NEW_QUESTS_TEXT.Replace("{TIME}", diffDateTime.Hours + "hr");
                }
                else
                {
                    textToBeShown = NEW_QUESTS_TEXT.Replace("{TIME}", (diffDateTime.Minutes) + "min");
                }
            }
            else
            {
                // Reached when quests are unlocked but the list is empty or still has unfinished
                // quests, or when they are locked with no unlock day above 0.
                textToBeShown = QUEST_NOT_AVAILABLE;
            }
            
            _descriptionText.text = textToBeShown;
        }
    }
        
    #endregion

    #region Click Callbacks

    public void ButtonCLicked()
        {
            Track.TrackCounter("main", "footer", "game", "quests_panel");
        }

        #endregion


}
