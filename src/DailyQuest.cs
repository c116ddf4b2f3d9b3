/*
 * Holds one daily quest's id, text, progress, target, coin reward and status, built either from
 * explicit values or from a DailyQuestHelper read from JSON. The integer status is kept beside its
 * DAILY_QUEST_STATUS cast, and the status checks read only the cast. ClaimReward hands the quest
 * id to SytezoQuestsManager and then marks the quest claimed locally. GetDailyQuestIcon maps the
 * quest type to a sprite name in the current atlas.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DailyQuest
{
    private const string PLAY_MOVES_ICON = "DQPlayMovesIcon";
    private const string COMPLETE_GAMES_ICON = "DQCompleteGameIcon";
    private const string SWAP_ICON = "DQSwapIcon";
    
    private string questId;
    private string questDescription;
    private int questTarget;
    private int questProgress;
    private int questReward;
    private int questStatus;
    private DAILY_QUEST_STATUS questCompletionStatus;
    private DAILY_QUEST_TYPES dailyQuestType;

    /// <summary>
    /// Only the three playable types have entries, so the lookup in GetDailyQuestIcon throws
    /// KeyNotFoundException for NONE or any other type.
    /// </summary>
    private static readonly Dictionary<DAILY_QUEST_TYPES, string> dailyQuestIconMap = new Dictionary<DAILY_QUEST_TYPES, string>
    {
        {DAILY_QUEST_TYPES.PLAY_MOVES, PLAY_MOVES_ICON},
        {DAILY_QUEST_TYPES.USE_SWAPS, SWAP_ICON},
        {DAILY_QUEST_TYPES.WIN_GAMES, COMPLETE_GAMES_ICON},
    };

    public string QuestId => questId;
    public string QuestDescription => questDescription;
    public int QuestTarget => questTarget;
    public int QuestProgress => questProgress;
    public int QuestReward => questReward;

    public DAILY_QUEST_TYPES DailyQuestType => dailyQuestType;

    public DailyQuest(DAILY_QUEST_TYPES dailyQuestType , string questId, string questDescription, int questProgress, int questTarget, int questReward, int  questStatus)
    {
        this.questId = questId;
        this.dailyQuestType = dailyQuestType;
        this.questDescription = questDescription;
        this.questProgress = questProgress;
        this.questTarget = questTarget;
        this.questStatus = questStatus;
        this.questCompletionStatus = (DAILY_QUEST_STATUS) questStatus;
        this.questReward = questReward;
    }

    public DailyQuest(DailyQuestHelper dailyQuestHelper)
    {
        questId = dailyQuestHelper.ID;

        // Matches the questType string exactly; any other value, including null, becomes NONE. For
        // example, "dailyQuestsWinGames" gives WIN_GAMES.
        switch (dailyQuestHelper.QuestType)
        {
            case "dailyQuestsUseSwaps":
                dailyQuestType = DAILY_QUEST_TYPES.USE_SWAPS;
                break;
            
            case "dailyQuestsWinGames":
                dailyQuestType = DAILY_QUEST_TYPES.WIN_GAMES;
                break;
            
            case "dailyQuestsPlayMoves":
                dailyQuestType = DAILY_QUEST_TYPES.PLAY_MOVES;
                break;
                            
            default:
                dailyQuestType = DAILY_QUEST_TYPES.NONE;
                break;
        }
        questDescription = dailyQuestHelper.Description;
        questProgress = dailyQuestHelper.Progress;
        questTarget = dailyQuestHelper.Target;
        questStatus = dailyQuestHelper.Status;
        questCompletionStatus = (DAILY_QUEST_STATUS) questStatus;
        questReward = dailyQuestHelper.Reward;
    }

    public Sprite GetDailyQuestIcon()
    {
        return WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(dailyQuestIconMap[dailyQuestType], false);
    }
    public bool IsCompleted()
    {
        // A claimed quest still counts as completed, while CanClaimReward is true only before the
        // claim.
        return questCompletionStatus == DAILY_QUEST_STATUS.COMPLETED || questCompletionStatus == DAILY_QUEST_STATUS.CLAIMED;
    }
    
    public bool CanClaimReward()
    {
        return questCompletionStatus == DAILY_QUEST_STATUS.COMPLETED;
    }
    
    public bool IsClaimed()
    {
        return questCompletionStatus == DAILY_QUEST_STATUS.CLAIMED;
    }

    public void ClaimReward()
    {
        SytezoQuestsManager sytezoQuestsManager = SytezoQuestsManager.Instance;
        // ClaimQuests takes a list, so the single id is wrapped in one.
        List<string> claimedQuests = new List<string>();
        claimedQuests.Add(questId);
        sytezoQuestsManager.ClaimQuests(claimedQuests);
        // Local status changes only after the claim call, and questStatus is rewritten from the
        // enum so the two stay equal.
        questCompletionStatus = DAILY_QUEST_STATUS.CLAIMED;
        questStatus = (int) questCompletionStatus;
    }
}
