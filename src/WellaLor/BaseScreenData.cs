using System;

namespace WellaLor
{
    /// <summary>
    /// Per-screen settings set on the screen prefab.
    /// </summary>
    [Serializable]
    public class BaseScreenData
    {
        // Reported as the current screen when this screen is shown.
        public int screenId;
        // Screens that set this are not recorded for the back button.
        public bool excludeFromHistoryStack;
    }
}
