/*
 * Options popup for the Dbh game board, with a sound switch, how-to-play, support and close. Awake
 * subscribes the switch's OnTrue and OnFalse to EnableSound and DisableSound, and OnDestroy
 * removes those handlers. PostShow sets the switch from SoundController's current state. Every
 * close path goes through the HardwareBackButtonPressed override, which raises
 * OnGameboardOptionsPopupClosed and records a close event.
 */
using System.Text;
using WELREREN;
using TMPro;
using UnityEngine;

public class DbhGameBoardOptionsPopupNew : BaseSystemPopup
{
    [SerializeField] private WELRERENToggleSwitchV2 soundToggle;

    private void Awake()
    {
        soundToggle.OnTrue += EnableSound;
        soundToggle.OnFalse += DisableSound;
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        trackO = "more_dbh";
        return base.Initialize(parameters);
    }
    
    public override void PostShow()
    {
        base.PostShow();
        InitUI();
        Track.TrackCounter("dialog", "", "", "more_dbh", "view", "", "");
    }

    private void InitUI()
    {
        InitSoundButton();
    }

    private void InitSoundButton()
    {
        // Brings the switch into line with the stored sound state each time the popup is shown.
        if (SoundController.instance.GetSoundsState())
        {
            soundToggle.ToggleState(true);
        }
        else
        {
            soundToggle.ToggleState(false);
        }
    }
    
    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        HardwareBackButtonPressed();
    }

    private void EnableSound()
    {
        // Returns early when sound is already on, so a request for the current state changes
        // nothing and records no tracking event. DisableSound follows the same rule.
        if(SoundController.instance.GetSoundsState() == true)
            return;
        SoundController.instance.ChangeSoundState((int)SoundState.On);
        Track.TrackCounter("dialog", "", "", "more_dbh", "sound", "on", "");
    }

    private void DisableSound()
    {
        if (SoundController.instance.GetSoundsState() == false)
            return;
        SoundController.instance.ChangeSoundState((int)SoundState.Off);
        Track.TrackCounter("dialog", "", "", "more_dbh", "sound", "off", "");
    }

    public void SoundToggleClicked()
    {
        SoundController.instance.PlayTapSound();
        // Sets the switch to the inverse of the current sound state. SoundController itself is
        // changed only in EnableSound or DisableSound.
        soundToggle.ToggleState(!SoundController.instance.GetSoundsState());
    }
    
    public void HowToPlayButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        PSScreenManager.ShowPopup<DbhHowToPlayPopup>();
        Track.TrackCounter("dialog", "", "", "more_dbh", "how_to_play_dbh", "", "");
        // Closing goes through CloseButtonClicked, so this path plays a second tap sound and also
        // records the close event and game action from HardwareBackButtonPressed.
        CloseButtonClicked();
    }
    
    public void SupportButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more_dbh", "contact_us",
            "", "");
        SoundController.instance.PlayTapSound();
        StringBuilder customDeskCommunicationStringBuilder = new StringBuilder();
        // Passes a string such as "game_id-G;" built from the current Dbh game's id to the help
        // center.
        customDeskCommunicationStringBuilder.Append("game_id-").Append(DbhDataManager.instance.DbhSpGame.GameId).Append(";");
        Util.ShowHelpCenter("Feedback", false, true, customDeskCommunicationStringBuilder);
    }
    
    public override void HardwareBackButtonPressed()
    {
        // Raised before base closes the popup, so listeners hear about it on every close path,
        // including the back button.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameboardOptionsPopupClosed);
        Track.TrackCounter("dialog", "", "", "more_dbh", "close", "", "");
        base.HardwareBackButtonPressed();
    }

    private void OnDestroy()
    {
        soundToggle.OnTrue -= EnableSound;
        soundToggle.OnFalse -= DisableSound;
    }
}
