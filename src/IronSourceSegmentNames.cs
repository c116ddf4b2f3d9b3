using System.Collections.Generic;

/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Segment names for each experiment variant.
/// </summary>
public struct IronSourceSegmentNames
{
    public Dictionary<int, List<string>> expVarToSegmentNamesMap;
}
