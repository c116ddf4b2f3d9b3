/*
 * Base for the debug screens: it holds the RenderItem flag and draws a back button that hides the
 * screen and shows the main debug list again.
 */
using UnityEngine;

public class PSGenericItem : MonoBehaviour

{
    public bool RenderItem;
    public virtual void CreateLayout()
    {
        // A global debug switch-off also turns this item off.
        if (MainDebugMenu.DisableAllDebug)
        {
            RenderItem = false;
        }
        // Subclasses call this first, so the back button draws above their content and RenderItem
        // is settled before they check it.
        OnBackPressed();
    }

    public void Awake()
    {
        RenderItem = true;
    }

    public void OnBackPressed()
    {
        if (RenderItem == false)
            return;

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("On Back Pressed", new GUILayoutOption[]
            {
                GUILayout.Width(400),
                GUILayout.Height(50)
            }))
        {
            // Only sets flags; the component stays attached and simply stops drawing.
            RenderItem = false;
            MainDebugMenu.RenderMain = true;
        }
        GUILayout.EndHorizontal();
    }
}
