/*
 * Forwards TriggerCoinRewardAnimation calls to the static OnCoinRewardAnimationEventTriggered
 * action; with no subscribers, nothing happens.
 */
using UnityEngine;
using System;

public class MysteryBoxEvent : MonoBehaviour
{
    public static Action OnCoinRewardAnimationEventTriggered;

    private static void RaiseOnCoinRewardAnimationEventTriggered()
    {
        OnCoinRewardAnimationEventTriggered?.Invoke();
    }

    private void TriggerCoinRewardAnimation()
    {
        RaiseOnCoinRewardAnimationEventTriggered();
    }
}
