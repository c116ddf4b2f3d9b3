/// <summary>
/// Groups of experiments whose variants are named.
/// </summary>
public static class AllExperimentGroups
{
    /// <summary>
    /// Experiments.AndroidNotifPermission: TEST asks for the notification permission in game.
    /// </summary>
    public enum AndroidNotifPermissionExperiments
    {
        CONTROL = 0,
        TEST = 1
    }
}
