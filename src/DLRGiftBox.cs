/*
 * Exposes four static events for the gift box animation's stages and pairs each with a private
 * parameterless instance method that forwards to the event's static raiser, so any subscriber,
 * such as the gift box popup, hears from whichever box instance fires without holding a reference
 * to it.
 */
using UnityEngine;

public class DLRGiftBox : MonoBehaviour
{
    public static event System.Action OnCoinEmissionEffectStarted;

    private static void RaiseOnCoinEmissionEffectStarted()
    {
        OnCoinEmissionEffectStarted?.Invoke();
    }

    public static event System.Action OnGiftBoxAnimationComplete;

    private static void RaiseOnGiftBoxAnimationComplete()
    {
        OnGiftBoxAnimationComplete?.Invoke();
    }

    public static event System.Action ShowTextOnPopup;

    private static void RaiseOnShowTextOnPopup()
    {
        ShowTextOnPopup?.Invoke();
    }

    public static event System.Action HideTextOnPopup;

    private static void RaiseOnHideTextOnPopup()
    {
        HideTextOnPopup?.Invoke();
    }

    /// <summary>
    /// Each wrapper only forwards to its static raiser, so a call on any instance notifies every
    /// subscriber of that shared event; a null-conditional invoke makes a call with no subscribers
    /// do nothing.
    /// </summary>
    private void RaiseGiftBoxAnimationCompleteEvent()
    {
        RaiseOnGiftBoxAnimationComplete();
    }

    private void RaiseCoinEmmisionEffectStartedEvent()
    {
        RaiseOnCoinEmissionEffectStarted();
    }

    private void RaiseShowTextOnPopupEvent()
    {
        RaiseOnShowTextOnPopup();
    }

    private void RaiseHideTextOnPopupEvent()
    {
        RaiseOnHideTextOnPopup();
    }
}
