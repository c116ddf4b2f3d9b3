/*
 * Runs the settings popup: a sound toggle, how-to-play, help center and close. Toggle events are
 * subscribed in Awake and removed in OnDestroy, and PostShow syncs the toggle to SoundController's
 * state. The enable and disable handlers return early when the state already matches, so only
 * actual changes reach SoundController and tracking.
 */
using WELREREN;
using Analytics;
using WellaLor.Utilities.PPS;
using UnityEngine;

/// <summary>
/// Popup used to provide settings and features to change
/// </summary>

public class SettingsPopup : BaseSystemPopup
{
    [SerializeField] private WELRERENToggleSwitchV2 soundToggle;

    /// <summary>
    /// Subscribed once per object lifetime and removed in OnDestroy, so reopening the popup doesn't
    /// stack handlers.
    /// </summary>
    private void Awake()
    {
        soundToggle.OnTrue += EnableSound;
        soundToggle.OnFalse += DisableSound;
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        trackO = "settings";
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        InitSoundButton();
        Track.TrackCounter("dialog", "", "", "settings", "view", "", "", "", "");
    }

    /// <summary>
    /// Syncs the toggle to the stored sound state each time the popup is shown.
    /// </summary>
    private void InitSoundButton()
    {
        if (SoundController.instance.GetSoundsState())
        {
            soundToggle.ToggleState(true);
        }
        else
        {
            soundToggle.ToggleState(false);
        }
    }

    private void EnableSound()
    {
        // Returning when sound is already on keeps toggle syncs and repeat events from re-saving
        // the state or logging a duplicate event.
        if(SoundController.instance.GetSoundsState())
        {
            return;
        }

        SoundController.instance.ChangeSoundState(SoundController.SOUND_ON);

        Track.TrackCounter("dialog", "", "", "settings", "sound", "on", "", "", "");
    }

    private void DisableSound()
    {
        if (!SoundController.instance.GetSoundsState())
        {
            return;
        }

        SoundController.instance.ChangeSoundState(SoundController.SOUND_OFF);

        Track.TrackCounter("dialog", "", "", "settings", "sound", "off", "", "", "");
    }

    public void SoundToggleClicked()
    {
        SoundController.instance.PlayTapSound();
        
        // Sets the toggle to the opposite of the current sound state; the resulting OnTrue or
        // OnFalse handler applies the change.
        soundToggle.ToggleState(!SoundController.instance.GetSoundsState());
    }

    public void HowToPlayClicked()
    {
        SoundController.instance.PlayTapSound();
        // Opens how-to-play first, then closes settings.
        PSScreenManager.ShowPopup<HowToPlayMiniPopup>();
        HardwareBackButtonPressed();
        Track.TrackCounter("dialog", "", "", "settings", "how_to_play", "", "", "", "");
    }

    public void HelpCenterButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Offline players get a notification and the popup stays open.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        
        // Clears the help center jewel notification flag once the help center is opened.
        common_infra.Unity.PSPrivacyHelper.ShowJewelNotifForHelpCenter = false;
        Util.ShowHelpCenter("Feedback", false);
        Track.TrackCounter("dialog", "", "", "settings", "faq", "", "", "", "");

        CheckHide();
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "settings", "tap_out_close", "", "", "", "");
        HardwareBackButtonPressed();
    }

    private void OnDestroy()
    {
        soundToggle.OnTrue -= EnableSound;
        soundToggle.OnFalse -= DisableSound;
    }
}
