/// <summary>
/// Editor switches; off outside the editor.
/// </summary>
public static class Settings
{
    /// <summary>
    /// In the editor, behave as on a device (e.g. the on-screen keyboard flow).
    /// </summary>
    public static bool SimulateMobileBehaviourInEditor = false;
}
