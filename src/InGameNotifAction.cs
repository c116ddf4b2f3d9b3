/*
 * Game action that tells InGameNotifController either to store in-game notifications ("STORE") or
 * to stop storing them ("SHOW"). It completes within its first step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InGameNotifAction : GameAction
{
    #region GameAction Implementations

    private const string SHOW = "SHOW";
    private const string STORE = "STORE";
    /// <summary>
    /// Runs the logic, marks completion and fires OnGameActionCompleted before the single yield, so
    /// the action is done on its first step.
    /// </summary>
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        this.isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }
    
    public override void GameActionLogic()
    {
        switch (this.param1)
        {
            case SHOW:
                InGameNotifController.RaiseOnStoreInGameNotifs(false);
                break;
            case STORE:
                InGameNotifController.RaiseOnStoreInGameNotifs(true);
                break;
            // Any other param1 changes nothing, but the action still completes normally.
            default:
                break;
        }
    }
    #endregion GameAction Implementations
}
