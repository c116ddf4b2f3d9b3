/*
 * Plays one animation chosen by param1: the thinking animation through a gameboard HUD event, or
 * the post-turn hand animation on the FTUE screen when that screen is the active one. Other names
 * do nothing, and the action completes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayAnimationAction :GameAction
{
    private const string THINKING_ANIMATION = "ThinkingAnimation";
    
    private const string FTUE_HAND_ANIMATION = "FtueHandAnimation";
    
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
       switch (param1)
       {
           case THINKING_ANIMATION:
               GameboardTopHUD.RaiseOnPlayThinkingAnimation();
               break;
           case FTUE_HAND_ANIMATION:
               if (ActionSequenceManager.Instance.CurrentlyActiveScreen is GameboardFtueScreenV2 screen)
               {
                   screen.ShowHandAnimationPostTurn();
               }

               break;
       }
    }
}
