/*
 * Game-board options popup: it takes the current MultiPlayerGame through Initialize, then on
 * PostShow sets the skip, resign, sound and chat-filter controls from that game and from the sound
 * and chat controller singletons. The two toggle switches are wired to enable/disable handlers in
 * Awake and unwired in OnDestroy, and those handlers change the global setting and send tracking
 * only when the state really changes. Action buttons send a tracking counter and then close
 * through HardwareBackButtonPressed, which raises the options-closed game event.
 */
using System.Text;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class GameBoardOptionsPopupNew : BaseSystemPopup
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENToggleSwitchV2 soundToggle;
    [SerializeField] private Button skipTurnButton;
    [SerializeField] private Button resignGameButton;
    [SerializeField] private WELRERENToggleSwitchV2 chatProfanityToggle;
    [SerializeField] private GameObject chatProfanityPanel;
    [SerializeField] private WELRERENImage skipTurnDisabledOverlay;
    [SerializeField] private WELRERENImage resignDisabledOverlay;
    
    /// <summary>
    /// Set only in Initialize, but PostShow, the init methods and the tracking calls all read it,
    /// so Initialize must run first with a MultiPlayerGame as the first parameter.
    /// </summary>
    private MultiPlayerGame _mpGame;

    private void Awake()
    {
        // Each pair maps the switch's two states onto the handlers below; OnDestroy removes these
        // same subscriptions.
        chatProfanityToggle.OnTrue += EnableChatProfanity;
        chatProfanityToggle.OnFalse += DisableChatProfanity;
        
        soundToggle.OnTrue += EnableSound;
        soundToggle.OnFalse += DisableSound;
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // A first parameter of any other type leaves _mpGame unchanged.
        if (parameters[0] is MultiPlayerGame)
        {
            _mpGame = (MultiPlayerGame) parameters[0];
        }
        
        trackO = "more";

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        
        // Controls are set after the base PostShow, so they match the game and the settings at the
        // moment the popup appears.
        InitUI();
        
        Track.TrackCounter("dialog", "", "", "more", "view", "", "", _mpGame.GetOpponentRefIdForTracking());
    }

    private void InitUI()
    {
        InitSkipTurnButton();
        InitResignGameButton();
        InitSoundButton();
        InitHideProfanityButton();
    }

    private void InitHideProfanityButton()
    {
        chatProfanityPanel.SetActive(true);
        // The switch is set from the chat controller's current filter state, not from any value
        // stored in this popup.
        if (ChatUIController.instance.IsProfanityFilterOn())
        {
            chatProfanityToggle.ToggleState(true);
        }
        else
        {
            chatProfanityToggle.ToggleState(false);
        }
    }
    
    public void ChatProfanityButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Asks the switch for the opposite of the current filter state; the setting itself only
        // changes in EnableChatProfanity or DisableChatProfanity.
        chatProfanityToggle.ToggleState(!ChatUIController.instance.IsProfanityFilterOn());
    }

    private void EnableChatProfanity()
    {
        // ChangeProfanityState takes no argument and is used for both directions, so this guard
        // stops it running, and logging "on", when the filter is already on.
        if (ChatUIController.instance.IsProfanityFilterOn()) return;
        ChatUIController.instance.ChangeProfanityState();
        Track.TrackCounter("dialog", "", "", "more", "chat_profanity", "on");
    }
    
    private void DisableChatProfanity()
    {
        if (!ChatUIController.instance.IsProfanityFilterOn()) return;
        ChatUIController.instance.ChangeProfanityState();
        Track.TrackCounter("dialog", "", "", "more", "chat_profanity", "off");
    }
    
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

    private void InitSkipTurnButton()
    {
        // Skip is allowed only on the local player's turn in an unfinished game; otherwise the
        // button is made non-interactable and the overlay is shown over it.
        if (!_mpGame.IsMyTurn() || _mpGame.GameOver)
        {
            skipTurnButton.interactable = false;
            skipTurnDisabledOverlay.gameObject.SetActive(true);
        }
        else
        {
            skipTurnButton.interactable = true;
            skipTurnDisabledOverlay.gameObject.SetActive(false);
        }
    }

    private void InitResignGameButton()
    {
        // Resign depends only on the game being unfinished, so it stays available on the
        // opponent's turn.
        if (_mpGame.GameOver)
        {
            resignGameButton.interactable = false;
            resignDisabledOverlay.gameObject.SetActive(true);
        }
        else
        {
            resignGameButton.interactable = true;
            resignDisabledOverlay.gameObject.SetActive(false);
        }
    }

    public void ResignButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "resign", "", "", _mpGame.GetOpponentRefIdForTracking());
        // The resign event is raised before the popup closes; SkipTurnButtonClicked uses the
        // reverse order.
        BaseGameboardScreen.RaiseOnResignClicked();
        CloseButtonClicked();
    }

    public void SkipTurnButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "pass", "", "", _mpGame.GetOpponentRefIdForTracking());
        CloseButtonClicked();
        BaseGameboardScreen.RaiseOnSkipTurnClicked();
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "close");
        // Routing through HardwareBackButtonPressed means every button-driven close also raises
        // the options-closed event.
        HardwareBackButtonPressed();
    }

    private void EnableSound()
    {
        if (SoundController.instance.GetSoundsState()) return;
        // Sound state is passed as an int, 1 for on and 0 for off, and the guard above skips the
        // call when sound is already on.
        SoundController.instance.ChangeSoundState(1);
        Track.TrackCounter("dialog", "", "", "more", "sound", "on");
    }
    
    private void DisableSound()
    {
        if (!SoundController.instance.GetSoundsState()) return;
        SoundController.instance.ChangeSoundState(0);
        Track.TrackCounter("dialog", "", "", "more", "sound", "off");
    }

    public void SoundButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        soundToggle.ToggleState(!SoundController.instance.GetSoundsState());
    }

    public void HowToPlayButtonClicked()
    {
		Track.TrackCounter("dialog", "", "", "more", "how_to_play", "", "", _mpGame.GetOpponentRefIdForTracking());
        SoundController.instance.PlayTapSound();
        // The solo-series tutorial appears only for solo-bot games when the SoloOpts experiment is
        // not in its control group; every other case gets the mini how-to-play popup.
        if(Experiments.SoloOpts != Experiments.SoloOptsData.CONTROL && _mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
            PSScreenManager.ShowPopup<SoloSeriesHowToPlayPopup>();
        else
            PSScreenManager.ShowPopup<HowToPlayMiniPopup>();
        // This popup closes after the other one has been opened.
        CloseButtonClicked();
    }
    
    public void SupportButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "contact_us");
        SoundController.instance.PlayTapSound();

        var sb = new StringBuilder();
        // Stays empty when there is no state machine or no current game; for a game id of 42 the
        // tag built below is game_id-42;.
        var gameId = "";
        if (StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            gameId = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GameId;
        }
        
        sb.Append("game_id-").Append(gameId).Append(";");
        Util.ShowHelpCenter("Feedback", false, true, sb);
    }

    public override void HardwareBackButtonPressed()
    {
        // The closed event is raised before the base close runs.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameboardOptionsPopupClosed);
        base.HardwareBackButtonPressed();
    }

    private void OnDestroy()
    {
        chatProfanityToggle.OnTrue -= EnableChatProfanity;
        chatProfanityToggle.OnFalse -= DisableChatProfanity;
        soundToggle.OnTrue -= EnableSound;
        soundToggle.OnFalse -= DisableSound;
    }
}
