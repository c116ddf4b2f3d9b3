/// <summary>
/// Quest status numbers, to compare with QuestViewData.status.
/// </summary>
public static class QuestDataController
{
    public static class QuestStatus
    {
        public const int NotStarted = (int)global::QuestStatus.NOT_STARTED;
        public const int Running = (int)global::QuestStatus.RUNNING;
        public const int Completed = (int)global::QuestStatus.COMPLETED;
        public const int Claimed = (int)global::QuestStatus.CLAIMED;
    }
}
