/// <summary>
/// Reports a single daily-quest unlock flag copied into three keys, so all three daily quests show
/// as unlocked or locked together; without the controller, all three are false.
/// </summary>
public class SytezoQuestsUnlockStates
{
    private bool IsDailyQuestUnlocked()
    {
        return QuestCenterController.instance != null && QuestCenterController.instance.IsDailyQuestUnlocked();
    }

    public JSONObject GetJson()
    {
        bool isDailyQuestUnlocked = IsDailyQuestUnlocked();
        JSONObject json = new JSONObject();
        json.AddField("dailyQuestsUseSwaps", isDailyQuestUnlocked);
        json.AddField("dailyQuestsWinGames", isDailyQuestUnlocked);
        json.AddField("dailyQuestsPlayMoves", isDailyQuestUnlocked);
        return json;
    }
}
