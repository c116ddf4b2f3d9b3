/*
 * Options popup for the game board. PostShow syncs the sound toggle and icon with SoundController
 * and logs a view. The sound button switches between NONE and SFX, then re-reads the state to
 * refresh the UI. The intro and outro use shared slide-up animations. Close and How-to-play both
 * go through HardwareBackButtonPressed, which raises the options-closed game action and logs the
 * close before the base handling.
 */
using UnityEngine;
using DG.Tweening;
using WELREREN;
using UnityEngine.UI;

public class DbhGameboardOptionsPopup : WellaLor.PopupScreen
{
    [Space, Header("FOR ANIMATION")]
    [SerializeField] GameObject popupPanel = null;
    [SerializeField] WELRERENImage backgroundImage = null;

    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] WELRERENToggleSwitch soundToggle = null;
    [SerializeField] WELRERENImage soundIcon = null;
    
    public override void PostShow()
    {
        base.PostShow();
        InitUI();
        Track.TrackCounter("dialog", "", "", "more_dbh", "view");
    }

    void InitUI()
    {
        InitSoundButton();
    }

    void InitSoundButton()
    {
        if (SoundController.instance.GetSoundsState())
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_on", false);
            soundToggle.ToggleState(true);
        }
        else
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_off", false);
            soundToggle.ToggleState(false);
        }
    }

    public override void IntroAnimation()
    {
        base.IntroAnimation();
        AnimationManager.instance.AnimateSlideupPopupNew(popupPanel, backgroundImage);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        Sequence outroSeq = AnimationManager.instance.CloseSlideupPopupNew(popupPanel, backgroundImage);
        // OnKill rather than OnComplete, so the screen manager's callback also runs if the close
        // sequence is killed before it finishes.
        outroSeq.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        HardwareBackButtonPressed();
    }

    public void SoundButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        if (SoundController.instance.GetSoundsState())
        {
            SoundController.instance.ChangeSoundState(TypeSounds.NONE);
        }
        else
        {
            SoundController.instance.ChangeSoundState(TypeSounds.SFX);
        }
        // The toggle and icon follow the re-read state rather than an assumed inverse, so they
        // match whatever ChangeSoundState actually produced.
        soundToggle.ToggleState(SoundController.instance.GetSoundsState());
        if (SoundController.instance.GetSoundsState())
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_on", false);
            Track.TrackCounter("dialog", "", "", "more_dbh", "sound", "on");
        }
        else
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_off", false);
            Track.TrackCounter("dialog", "", "", "more_dbh", "sound", "off");
        }
    }

    public void HowToPlayButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The how-to-play popup is requested first, and this popup closes afterwards through the
        // same path as the close button.
        PSScreenManager.ShowPopup<DbhHowToPlayPopup>();
        Track.TrackCounter("dialog", "", "", "more_dbh", "how_to_play_dbh");
        CloseButtonClicked();
    }

    public void SupportButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more_dbh", "contact_us");
        SoundController.instance.PlayTapSound();
        var paramText = new System.Text.StringBuilder();
        // Produces a parameter string of the form "game_id-<id>;" for the help center.
        paramText.Append("game_id-").Append(DbhDataManager.instance.DbhSpGame.GameId).Append(";");
        Util.ShowHelpCenter("Feedback", false, true, paramText);
    }

    public override void HardwareBackButtonPressed()
    {
        // Runs for the close button, for How-to-play and for the device back button, since all
        // three end here.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameboardOptionsPopupClosed);
        Track.TrackCounter("dialog", "", "", "more_dbh", "close");
        base.HardwareBackButtonPressed();
    }
}
