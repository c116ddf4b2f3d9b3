using System.Collections.Generic;

namespace common_infra.Unity.Sytezo.Interfaces
{
    /// <summary>
    /// The game's progress counters and the per-quest-type unlock states and overrides.
    /// </summary>
    public interface IQuestsGameProgressParams
    {
        Dictionary<string, int> GetGameProgress();
        Dictionary<string, bool> GetQuestUnlockStateByType();
        Dictionary<string, string> GetQuestDescOverridesByType();
        Dictionary<string, int> GetQuestRewardOverridesByType();
    }
}
