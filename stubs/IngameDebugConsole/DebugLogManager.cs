// Stand-in for the In-game Debug Console asset (IngameDebugConsole): the debug menu button's event.
using System;

namespace IngameDebugConsole
{
    public static class DebugLogManager
    {
        public static event Action OnDebugMenuClicked;

        // What the console's menu button does when tapped.
        public static void ClickDebugMenu()
        {
            OnDebugMenuClicked?.Invoke();
        }
    }
}
