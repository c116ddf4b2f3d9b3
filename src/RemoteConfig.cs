/*
 * Plain structs with public fields, plus one enum, that hold configuration values. Newtonsoft.Json
 * is in scope, and Json.NET binds public fields to JSON keys by name by default. Renaming a field
 * therefore changes which key fills it, and a missing key leaves the field at its default value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public struct WotdUnlock
{
    public int UnlockCohortDays;
}

public struct GameboardW2eUnlockStruct
{
    public int moves;
}

public struct W2ESurfacingValues {
    public int resetTime;
    public int nonPayerW2eCap;
    public int payerW2eCap;
}

public struct NoAdsCap
{
    /// <summary>
    /// Each map is keyed by NoAdsPackageType, with separate limits for payers and non-payers. In a
    /// default-constructed struct both maps are null.
    /// </summary>
    public Dictionary<NoAdsPackageType,int> NonPayerPackageTypeToPopupViewLimitMap;
    public Dictionary<NoAdsPackageType,int> PayerPackageTypeToPopupViewLimitMap;
}
public struct FtueGamePrompt
{
    public int PvpPrompt;
    public int BingoPrompt;
    public int FtueOutro;
}

public struct ScorePromptTimingOcNew
{
    public float Button_1;
    public float Button_2_6; 
    public float Button_7_15;
    public float Button_16_Plus;
    public float Hand_1;
    public float Hand_2_6;
    public float Hand_7_15;
    public float Hand_16_Plus;

}
public struct GhostPrompt
{
    public int Move_1;
    public int Move_2_6;
    public int Move_7_15;
    public int Move_16_Plus;
}

public struct ITAdsTriggerOnDBH {
    public int DBHAdsTriggerValue;
}

public struct ITAdsTriggerOnGameOutroHomeButtonClick {
    /// <summary>
    /// An int flag, not a bool, so the JSON value is expected to be a number.
    /// </summary>
    public int ShouldTriggerITAd;
}

public struct NotifGameAccept
{
    public int value;
}

public struct EasyTileRackCount
{
    public int rackLimit;
}

public struct ProfileFetchBatchSize{
    public int size;
}

public struct LeaderboardTicketToGridLength
{
    /// <summary>
    /// Maps an int key to an int length. The field is null until assigned.
    /// </summary>
    public Dictionary<int, int> TicketToGridLengthMapping;
}

public enum DLRSoftStreakProgressLevels
{
    /// <summary>
    /// Underlying values start at zero: Level1 is 0 and Level5 is 4.
    /// </summary>
    Level1,
    Level2,
    Level3,
    Level4,
    Level5,
}

public struct GameStartInGameNotifStruct
{
    public int ShowGameStartInGameNotif;
}

public struct GbCohort
{
    /// <summary>
    /// Reference-type arrays, so they are null in a default struct until filled.
    /// </summary>
    public int[] D8_D15;
    public int[] D16_D30;
    public int[] D31Plus;
}

public struct SoloBotControl
{
    public int BotDifficultyChange;
    public int BotDifficultyLevelLoss;
}
