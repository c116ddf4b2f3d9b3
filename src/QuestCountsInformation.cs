/// <summary>
/// Holds counts and id lists for completed, active and claimed quests; it stores data only and runs
/// no checks.
/// </summary>
public class QuestCountsInformation
{
    public int completedQuests {get; set;}
    public int activeQuests { get; set; }
    public int claimedQuests { get; set; }
    public string [] completedQuestIds { get; set; }
    public string [] activeQuestIds { get; set; }
    public string [] claimedQuestIds { get; set; }
}
