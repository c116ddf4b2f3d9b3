/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Cohort window, completed-game count, minimum OS version and popup cap for the tracking-consent prompt.
/// </summary>
public struct ATTFrameworkRuntime
{
    public int minCohortEligibility;
    public int maxCohortEligibility;
    public int gameCompleteCount;
    public float minOsVersion;
    public int maxPopupCount;
}
