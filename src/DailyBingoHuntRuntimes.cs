using System.Collections.Generic;

/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct DailyBingoHuntRuntimes
{
    public List<int> frameDayList;
    public float wrongLengthPromptDuration;
    public float dbhHintPromptDuration;
    public int hintCoins;
    public int dbhUnlock;
    public int dbhHomeScreen;
    public int dbhFrameClaim;
}
