/*
 * Holds one bucket of a quest variant: its type, priority, content list and per-key override
 * dictionaries.
 */
using System.Collections.Generic;
namespace common_infra.Unity.Sytezo.DataModels.MockQuests
{
    public class BucketInfo
    {
        public string bucketType;
        public int priority;
        public List<string> contents;
        public Dictionary<string, Dictionary<string, object>> overrides;
    }
}
