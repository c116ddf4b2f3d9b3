/*
 * Shows the shared back button and a fixed text area, but only while the RandomPlayersDataManager
 * singleton exists and the item is still rendering.
 */
using UnityEngine;

public class DebugRandomPlayerManager : PSGenericItem
{
    private RandomPlayersDataManager _randomPlayersData;
    public void OnGUI()
    {
        _randomPlayersData = RandomPlayersDataManager.instance;
        // Skips drawing, including the back button, once the back button or the global debug
        // switch has turned RenderItem off.
        if (RenderItem == false)
            return;
        CreateLayout();
    }
    public override void CreateLayout()
    {
        base.CreateLayout();
        if (_randomPlayersData != null && RenderItem)
        {
            GUILayout.BeginVertical();
            GUILayout.TextArea("Random player data set");
            GUILayout.EndVertical();
        }
    }
}
