namespace common_infra.Unity.Sytezo
{
    /// <summary>
    /// Quest states as the quest module numbers them.
    /// </summary>
    public class SytezoQuestStatus
    {
        public enum EnumValue
        {
            Running = 1,
            Claimed = 3,
        }
    }
}
