namespace common_infra.Unity.Sytezo
{
    /// <summary>
    /// Quest states as the quest module numbers them.
    /// </summary>
    public class SytezoQuestStatus
    {
        public enum EnumValue
        {
            Locked = 0,
            Running = 1,
            Completed = 2,
            Claimed = 3,
        }
    }
}
