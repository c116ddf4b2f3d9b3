/// <summary>
/// A quest's status number as the quest module sends it (QuestViewData.status): 0 and 1 in
/// progress, 2 completed and not claimed, 3 claimed.
/// </summary>
public enum QuestStatus
{
    COMPLETED = 2,
    CLAIMED = 3,
}
