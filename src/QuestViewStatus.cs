/// <summary>
/// Quest states as the quest list reports them: 3 is claimed, 4 a quest not yet unlocked.
/// </summary>
public enum QuestViewStatus
{
    CLAIMED = 3,
    LOCKED = 4
}
