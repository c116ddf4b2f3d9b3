/*
 * Holds a variant's buckets by key and its minimum build number.
 */
using System.Collections.Generic;
namespace common_infra.Unity.Sytezo.DataModels.MockQuests
{
    public class QuestsVariantInfo
    {
        public Dictionary<string,BucketInfo> buckets;
        public int min_build;
    }
}
