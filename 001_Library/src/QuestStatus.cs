/// <summary>
/// A quest's status number as the quest module sends it (QuestViewData.status): 0 and 1 in
/// progress, 2 completed and not claimed, 3 claimed.
/// </summary>
public enum QuestStatus
{
    NOT_STARTED = 0,
    RUNNING = 1,
    COMPLETED = 2,
    CLAIMED = 3,
}
