using System.Collections.Generic;

/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct BotTuningRuntimeData
{
    public bool botOnlyDictionary;
    public int paid_swaps;
    public int total_game_score;
    public Dictionary<int, float[]> probabilities;
}
