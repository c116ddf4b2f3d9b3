/// <summary>
/// Quest status numbers, to compare with QuestViewData.status.
/// </summary>
public static class QuestDataController
{
    public static class QuestStatus
    {
        public const int Completed = (int)global::QuestStatus.COMPLETED;
    }
}
