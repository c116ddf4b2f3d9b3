using System.Collections.Generic;

/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Move-count buckets and the number of solo series games for each bucket.
/// </summary>
public struct SoloSeriesLevelByMovesBucketRuntime
{
    public int minMoveCount;
    public int medianMoveCount;
    public int maxMoveCount;
    public List<int> gameLevelsCount;
}
