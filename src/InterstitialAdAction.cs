/*
 * Shows an interstitial ad on the gameboard, but only when the action-sequence manager exists and
 * the focused screen is a gameboard screen. The action completes right after the request and does
 * not wait for the ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InterstitialAdAction : GameAction
{
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        ActionSequenceManager actionSequence = ActionSequenceManager.Instance;
        if (actionSequence == null)
        {
            return;
        }

        if (!(ScreenManager.Instance.Focus is BaseGameboardScreen))
        {
            return;
        }
        
        GamesAdsManager.instance.ShowInterstitialAdOnGameboard();
    }
}
