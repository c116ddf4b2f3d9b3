/*
 * Game action that branches on param1. "Reset" plays the daily quest reset animation, records the
 * reset-seen time and tracks it. "Progress" reinitialises the quest progress bar. Any other value
 * does nothing.
 */
using StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class DQAnimationAction : GameAction
{
    #region GameAction Implementations
    public override void GameActionLogic()
    {
        if (this.param1.Equals("Reset"))
        {
            GameboardTopHUDQuestCenterButton.RaiseOnPlayResetAnimation();
            SytezoQuestsManager.Instance.UpdateDailyQuestResetFlowSeenTimeStamp();
            Track.TrackCounter("dq", StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(), "reset_animation");
        }
        else if (this.param1.Equals("Progress"))
        {
            GameboardTopHUDQuestCenterButton.RaiseOnReintProgressBar();
        }
    }
    #endregion GameAction Implementations
}
