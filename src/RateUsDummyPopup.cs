/// <summary>
/// Decides whether the rate-us popup may show. It returns false when a required singleton is
/// missing. Otherwise it requires at least one game won and one turn played today, a passing sync
/// check on the last shown time, an older rated build and at least one day since install.
/// </summary>
public class RateUsDummyPopup
{
    public const string TOGGLE_PANEL_UNIQUE_ID_PREFIX = "RATEUS";
    
    public static bool CheckPopupRequirements()
    {
        if (LastScreenShownTimes.Instance == null)
        {
            return false;
        }

        long lastShownTs = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RateUsPopupV2>();
        return EngagementMetrics.Instance != null && Game.GameInstance != null &&
               EngagementMetrics.Instance.GetTotalGamesWonToday() >= 1 &&
               EngagementMetrics.Instance.GetTotalTurnsPlayedToday() >= 1 &&
               PSUtil.PassesBasicSyncChecks(lastShownTs, 259200L) &&
               Game.GameInstance.LastRatedBuildVersion < Util.GetVersionCode() &&
               Game.GameInstance.CalculateDaysSinceInstall() >= 1;
    }

    public static void TriggerAlternateCallback()
    {
        PSScreenManager.ShowPopup<RateUsPopupV2>();
    }
}
