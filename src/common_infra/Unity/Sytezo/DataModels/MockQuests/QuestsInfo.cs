/*
 * Maps variant keys to variant data, alongside raw quest dictionaries keyed by string.
 */
using System.Collections.Generic;
namespace common_infra.Unity.Sytezo.DataModels.MockQuests
{
    public class QuestsInfo
    {
        public Dictionary<string, QuestsVariantInfo> qc;
        public Dictionary<string, Dictionary<string, object>> quests;
    }
}
