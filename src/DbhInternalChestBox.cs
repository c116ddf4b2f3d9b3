/*
 * Exposes parameterless public methods for the chest box: two of them forward to static events
 * that start the profile image animation and hide the chest box, and two play the chest shake and
 * open sounds through the sound controller.
 */
using System;
using UnityEngine;

public class DbhInternalChestBox : MonoBehaviour
{
    /// <summary>
    /// Static, so every subscriber hears the call from any chest box instance, and the Raise
    /// helpers do nothing when there are no listeners.
    /// </summary>
    public static Action TriggerProfileImageAnimation;
    public static Action TriggerHideChestBox;

    private static void RaiseTriggerProfileImageAnimation()
    {
        TriggerProfileImageAnimation?.Invoke();
    }

    private static void RaiseTriggerHideChestBox()
    {
        TriggerHideChestBox?.Invoke();
    }

    public void ShowProfileImageAnimation()
    {
        RaiseTriggerProfileImageAnimation();
    }

    public void HideChestBox()
    {
        RaiseTriggerHideChestBox();
    }

    public void PlayChestBoxShakeSound()
    {
        SoundController.instance.PlayDbhChestBoxShakeSound();
    }

    public void PlayChestOpeningSound()
    {
        SoundController.instance.PlayDbhChestBoxOpenSound();
    }
}
