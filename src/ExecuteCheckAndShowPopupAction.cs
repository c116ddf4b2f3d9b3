/*
 * Asks the popup system to queue prioritised popups, choosing the tweened-screen state from
 * param2. It uses the base enumerator, so it reports completion right after raising the event.
 */
using UnityEngine;

public class ExecuteCheckAndShowPopupAction : GameAction
{
    const string GAMEBOARD = "Gameboard";

    const string HOME_SCREEN = "HomeScreen";

    public override void GameActionLogic()
    {
        Constants.ShowPrioritisedPopupScreen screenToQueue = Constants.ShowPrioritisedPopupScreen.Gameboard;
        switch (param1)
        {
            case GAMEBOARD:
                screenToQueue = Constants.ShowPrioritisedPopupScreen.Gameboard;
                break;
            case HOME_SCREEN:
                screenToQueue = Constants.ShowPrioritisedPopupScreen.Homescreen;
                break;
        }

        // An empty param2 raises the queue with State1; any non-empty value, even "false", uses
        // State2.
        bool forceInQueue = string.IsNullOrEmpty(param2);
        if (forceInQueue)
        {
            PSEngineEvents.RaiseOnQueuePopups(TweenedScreenState.State1);
        }
        else
        {
            PSEngineEvents.RaiseOnQueuePopups(TweenedScreenState.State2);
        }
    }
}
