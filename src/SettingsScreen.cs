/*
 * Runs a settings popup that slides in from the side. Each time it is shown it fills in the
 * profile image, the Facebook button and the sound switch, and it logs a "settings" tracking
 * counter for each view and each button action. IntroAnimation and OutroAnimation hand the
 * serialized panel and overlay to OpenRightPanel and CloseRightPanel. Those helpers build DOTween
 * tweens for the panel and fade the overlay beside them. Sound state is read again from
 * SoundController each time it is needed and never kept on this screen.
 */
using System;
using Facebook.Unity;
using Playsimple.Ads;
using Playsimple.Ads.Ads.Runtime;
using Playsimple.Ads.Core.PAS;
using Playsimple.Ads.Platforms.Mopub;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using common_infra.Unity;
using DG.Tweening;
using PlaySimpleCommon;

public class SettingsScreen : PopupScreen
{
    [SerializeField] private RectTransform panel;
    [SerializeField] private WELRERENImage backgroundOverlay;
    [SerializeField] private ProfileImage playerProfileImage;
    [SerializeField] private WELRERENToggleSwitch soundToggle;
    [SerializeField] private WELRERENImage soundIcon;
    [SerializeField] private FacebookButton facebookButton;

    /// <summary>
    /// Passed as the offset to both panel helpers: the open tween ends at local x -offset/2, which
    /// is -75 for 150, and the close target uses +offset/2.
    /// </summary>
    private const float SCREEN_OFFSET = 150;
    private const float INTRO_OUTRO_DURATION = 0.25f;
    /// <summary>
    /// Overlay alpha reached at the end of the intro, and the alpha the outro starts from before
    /// fading to zero.
    /// </summary>
    private const float PANEL_FADE_PERCENTAGE = 0.75f;
    private const float EASE_OVERSHOOT = 0.5f;

    public override BaseScreen Initialize(params object[] parameters)
    {
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        OpenRightPanel(panel, backgroundOverlay, SCREEN_OFFSET);
    }

    /// <summary>
    /// Looks up the profile stored for the current user's sync id; when none is returned the
    /// profile image keeps whatever it already showed.
    /// </summary>
    void InitProfileSection()
    {
        var profileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId,false);
        if (profileData != null)
        {
            playerProfileImage.Setup(profileData, true, false);
        }
    }

    /// <summary>
    /// UI is rebuilt on every show, so changes made elsewhere, such as a Facebook login or a sound
    /// change, appear the next time the popup opens.
    /// </summary>
    public override void PostShow()
    {
        InitUI();
        Track.TrackCounter("dialog", "", "", "settings", "view");
    }

    void InitUI()
    {
        InitProfileSection();
        InitFacebookButton();
        InitSoundButton();
    }

    void InitSoundButton()
    {
        // Icon sprite and switch position are both taken from the same stored sound state, so the
        // two always agree when the popup opens.
        if (SoundController.instance.GetSoundsState())
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_on");
            soundToggle.ToggleState(true);
        }
        else
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_off");
            soundToggle.ToggleState(false);
        }
    }

    void InitFacebookButton()
    {
        // Hidden once logged in; otherwise shown, and its two callbacks only log tracking
        // counters.
        if (Util.IsFbLoggedIn())
        {
            facebookButton.gameObject.SetActive(false);
        }
        else
        {
            facebookButton.gameObject.SetActive(true);
            facebookButton.Init(() =>
            {
                Track.TrackCounter("dialog", "", "", "settings", "fb_connect");
            }, () =>
            {
                Track.TrackCounter("main", "", "", "settings", "friends");
            });
        }
    }

    public void SoundToggleClicked()
    {
        // Tap sound is played before the state changes.
        SoundController.instance.PlayTapSound();
        // Flips the state: when sound is on, 0 is passed, and when it is off, 1 is passed.
        if (SoundController.instance.GetSoundsState())
        {
            SoundController.instance.ChangeSoundState(0);
        }
        else
        {
            SoundController.instance.ChangeSoundState(1);
        }
        
        // The switch and icon re-read the state from SoundController instead of assuming the flip
        // above took effect.
        soundToggle.ToggleState(SoundController.instance.GetSoundsState());
        
        if (SoundController.instance.GetSoundsState())
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_on");
        }
        else
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_off");
        }
        
         Track.TrackCounter("dialog", "", "", "settings", "sound");
    }

    public void HowToPlayClicked()
    {
        SoundController.instance.PlayTapSound();
        PSScreenManager.ShowPopup<HowToPlayMiniPopup>();
        // Runs this screen's back-button handling after the how-to-play popup has been requested.
        HardwareBackButtonPressed();
        Track.TrackCounter("dialog", "", "", "settings", "how_to_play");
    }
    public void SupportButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // When offline, a notification is raised and the method returns before the jewel flag, the
        // help center or the tracking call are touched.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        // The flag is cleared before the help center opens.
        PSPrivacyHelper.ShowJewelNotifForHelpCenter = false;
        Util.ShowHelpCenter("Feedback",false);
        Track.TrackCounter("dialog", "", "", "settings", "faq");
        CheckHide();
    }
    
    public void ViewProfileClicked()
    {
        SoundController.instance.PlayTapSound();
        PSScreenManager.ShowScreen<ProfileScreen>();
        Track.TrackCounter("dialog", "", "", "settings", "profile");
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The returned sequence holds only the panel tween, so outroCallback waits for the panel
        // move; the overlay fade runs separately with the same duration.
        Sequence closePanelSequence = CloseRightPanel(panel, backgroundOverlay, SCREEN_OFFSET);
        closePanelSequence.OnComplete(() => outroCallback());
    }

    /// <summary>
    /// Moves the panel off to the left by offsets, then tweens its local x to -offset/2. With
    /// offset 150 and Screen.width 1080, offsetMin.x becomes -930 and offsetMax.x becomes -1080
    /// before the move. Returns the panel sequence only.
    /// </summary>
    Sequence OpenRightPanel(RectTransform panel, WELRERENImage backgroundOverlay = null, float offset = 0f)
    {
        //Setup
        panel.offsetMin = new Vector2(offset - Screen.width, 0f);
        panel.offsetMax = new Vector2(-Screen.width, 0f);

        //Sequence & Tweens
        Sequence sequence = DOTween.Sequence();

        sequence.Join(
            panel.DOLocalMoveX(-offset / 2, INTRO_OUTRO_DURATION).SetEase(Ease.InOutCubic, EASE_OVERSHOOT)
        );

        if (backgroundOverlay != null)
        {
            // Alpha is zeroed instantly before activation, so the overlay fades in from
            // transparent rather than its last alpha.
            backgroundOverlay.DOFade(0f, 0f);
            backgroundOverlay.gameObject.SetActive(true);
            backgroundOverlay.DOFade(PANEL_FADE_PERCENTAGE, INTRO_OUTRO_DURATION);
        }
            

        return sequence;
    }

    /// <summary>
    /// Slides the panel to local x -width + offset/2 at a linear rate. For a 900-wide panel with
    /// offset 150 the target is -825. When the tween completes, the offsets are set to offset +
    /// Screen.width and Screen.width, which gives 1230 and 1080 on a 1080 screen.
    /// </summary>
    Sequence CloseRightPanel(RectTransform panel, WELRERENImage backgroundOverlay = null, float offset = 0f)
    {
        //Setup
        float width = panel.GetComponent<RectTransform>().rect.width;
        
        //Sequence & Tweens
        Sequence sequence = DOTween.Sequence();
        sequence.Join(
            panel.DOLocalMoveX(-width + offset / 2, INTRO_OUTRO_DURATION).OnComplete(
                () =>
                {
                    //Reset panel position
                    panel.offsetMin = new Vector2(offset + Screen.width, 0f);
                    panel.offsetMax = new Vector2(Screen.width, 0f);
                }
            ).SetEase(Ease.Linear)
        );

        if (backgroundOverlay != null)
        {
            // The overlay is activated and forced to 0.75 alpha, then fades to zero; it is left
            // active here.
            backgroundOverlay.gameObject.SetActive(true);
            backgroundOverlay.DOFade(PANEL_FADE_PERCENTAGE, 0f);
            backgroundOverlay.DOFade(0f, INTRO_OUTRO_DURATION);
        }
         
        return sequence;
    }
}
