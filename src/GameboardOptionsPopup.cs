/*
 * In-game options menu for the multiplayer game passed as the first Initialize parameter. PostShow
 * sets every control from current state. Skip turn and resign are enabled or greyed from the turn
 * and game-over flags, and the sound and chat-profanity toggles mirror SoundController and
 * ChatUIController. Button handlers record a tracking counter, then change a setting in place or
 * raise a gameboard event and close. The close button and the back button both go through
 * HardwareBackButtonPressed, which raises the options-closed action event before the base
 * handling.
 */
using DG.Tweening;
using WELREREN;
using WellaLor;
using StateMachine;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GameboardOptionsPopup : PopupScreen
{
    /// <summary>
    /// Both colors share the same RGB; the disabled one differs only in alpha, 102/255, about 40%
    /// opacity.
    /// </summary>
    private readonly Color32 ENABLE_COLOR = new Color32(76, 78, 125, 255);
    private readonly Color32 DISABLE_COLOR = new Color32(76, 78, 125, 102);

    private const string CHAT_PROFANITY_ON_SPRITE = "chat_profanity_on_icon";
    private const string CHAT_PROFANITY_OFF_SPRITE = "chat_profanity_off_icon";

    [Space]
    [Header("FOR ANIMATION")]

    [SerializeField] private GameObject popupPanel;
    [SerializeField] private WELRERENImage backgroundImage;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField] private WELRERENToggleSwitch soundToggle;
    [SerializeField] private WELRERENImage soundIcon;
    [SerializeField] private WELRERENText skipTurnText;
    [SerializeField] private Image skipTurnImage;
    [SerializeField] private Button skipTurnButton;
    [SerializeField] private WELRERENText resignGameText;
    [SerializeField] private Image resignGameImage;
    [SerializeField] private Button resignGameButton;

    [SerializeField] private WELRERENImage _chatProfanityIconImage;
    [SerializeField] private WELRERENToggleSwitch _chatProfanityToggle;
    [SerializeField] private GameObject _chatProfanityPanel;

    /// <summary>
    /// Later methods read this directly, so Initialize is expected to receive a MultiPlayerGame
    /// first.
    /// </summary>
    private MultiPlayerGame mpGame;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] is read without a length check, so at least one parameter must be passed.
        if (parameters[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame)parameters[0];
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // The base PostShow runs before the controls are set up.
        base.PostShow();

        InitUI();

        Track.TrackCounter("dialog", "", "", "more", "view", "", "", mpGame.GetOpponentRefIdForTracking());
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
        // The profanity panel is switched on every time the popup shows.
        _chatProfanityPanel.SetActive(true);
        if (ChatUIController.instance.IsProfanityFilterOn())
        {
            _chatProfanityIconImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(CHAT_PROFANITY_ON_SPRITE, false);
            _chatProfanityToggle.ToggleState(true);
        }
        else
        {
            _chatProfanityIconImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(CHAT_PROFANITY_OFF_SPRITE, false);
            _chatProfanityToggle.ToggleState(false);
        }
    }

    public void ChatProfanityButtonClicked()
    {
        string status = "";
        SoundController.instance.PlayTapSound();
        // The filter is flipped first and then read back, so the icon, toggle and tracked status
        // follow the controller's actual state.
        ChatUIController.instance.ChangeProfanityState();
        if (ChatUIController.instance.IsProfanityFilterOn())
        {
            _chatProfanityIconImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(CHAT_PROFANITY_ON_SPRITE, false);
            _chatProfanityToggle.ToggleState(true);
            status = "on";
        }
        else
        {
            _chatProfanityIconImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(CHAT_PROFANITY_OFF_SPRITE, false);
            _chatProfanityToggle.ToggleState(false);
            status = "off";
        }

        Track.TrackCounter("dialog", "", "", "more", "chat_profanity", status);
    }

    private void InitSoundButton()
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

    private void InitSkipTurnButton()
    {
        // Skip is allowed only on the player's own turn in an unfinished game; on the opponent's
        // turn the button is greyed and not interactive.
        if (!mpGame.IsMyTurn() || mpGame.GameOver)
        {
            skipTurnImage.color = DISABLE_COLOR;
            skipTurnText.color = DISABLE_COLOR;
            skipTurnButton.interactable = false;
            return;
        }

        skipTurnButton.interactable = true;
        skipTurnImage.color = ENABLE_COLOR;
        skipTurnText.color = ENABLE_COLOR;
    }

    private void InitResignGameButton()
    {
        // Resign depends only on game over, so it stays enabled on the opponent's turn.
        if (mpGame.GameOver)
        {
            resignGameImage.color = DISABLE_COLOR;
            resignGameText.color = DISABLE_COLOR;
            resignGameButton.interactable = false;
            return;
        }

        resignGameButton.interactable = true;
        resignGameImage.color = ENABLE_COLOR;
        resignGameText.color = ENABLE_COLOR;
    }

    public override void IntroAnimation()
    {
        base.IntroAnimation();
        AnimationManager.instance.AnimateSlideupPopupNew(popupPanel, backgroundImage);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        // The caller's outro callback runs when the close sequence is killed.
        Sequence seq = AnimationManager.instance.CloseSlideupPopupNew(popupPanel, backgroundImage);
        seq.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }
    public void ResignButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "resign", "", "", mpGame.GetOpponentRefIdForTracking());

        // Resign raises its event before closing.
        BaseGameboardScreen.RaiseOnResignClicked();
        CloseButtonClicked();
    }

    public void SkipTurnButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "pass", "", "", mpGame.GetOpponentRefIdForTracking());

        // Skip turn closes first and raises its event afterwards, the reverse of the resign order.
        CloseButtonClicked();

        BaseGameboardScreen.RaiseOnSkipTurnClicked();
    }

    public void CloseButtonClicked()
    {
        HardwareBackButtonPressed();
    }

    public void SoundButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Passes 0 when sound is currently on and 1 when it is off.
        if (SoundController.instance.GetSoundsState())
        {
            SoundController.instance.ChangeSoundState(0);
        }
        else
        {
            SoundController.instance.ChangeSoundState(1);
        }
        // The state is read again after the change, so the toggle, icon and tracking all use the
        // new value.
        soundToggle.ToggleState(SoundController.instance.GetSoundsState());
        if (SoundController.instance.GetSoundsState())
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_on", false);
            Track.TrackCounter("dialog", "", "", "more", "sound", "on");
        }
        else
        {
            soundIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("icon_sound_off", false);
            Track.TrackCounter("dialog", "", "", "more", "sound", "off");
        }
    }

    public void HowToPlayButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "how_to_play", "", "", mpGame.GetOpponentRefIdForTracking());

        SoundController.instance.PlayTapSound();

        // Solo bot games get the series help popup only when the SoloOpts experiment is not NONE;
        // every other case gets the mini popup.
        if (Experiments.SoloOpts != (int)Experiments.SoloOptionsValues.NONE && mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            PSScreenManager.ShowPopup<SoloSeriesHowToPlayPopup>();
        }
        else
        {
            PSScreenManager.ShowPopup<HowToPlayMiniPopup>();
        }

        // The options popup closes after the help popup has been requested.
        CloseButtonClicked();
    }

    public void SupportButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "more", "contact_us");

        SoundController.instance.PlayTapSound();

        StringBuilder sb = new StringBuilder();

        string gameId = "";
        // Without a current game the id stays empty, which yields "game_id-;".
        if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            gameId = StateMachineManager.Instance.CurrentlyPlayedGame.GameId;
        }

        // For example, a game id of G1 gives "game_id-G1;".
        sb.Append("game_id-").Append(gameId).Append(";");

        Util.ShowHelpCenter("Feedback", false, true, sb);
    }

    public override void HardwareBackButtonPressed()
    {
        // Because resign, skip, how-to-play and close all end here, each of them notifies the
        // board that the options popup closed.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameboardOptionsPopupClosed);

        Track.TrackCounter("dialog", "", "", "more", "close");

        base.HardwareBackButtonPressed();
    }
}
