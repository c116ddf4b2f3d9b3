/*
 * Turns each incoming chat message into a rate-limited sound and, unless the player is already on
 * the board with that sender, an in-game notification. It also opens the chat popups, decides when
 * the chat intro popup and the top-HUD chat prompt may appear, and stores the profanity filter
 * setting. Awake records the instance, subscribes to ChatManager's message event and makes sure
 * the profanity preference exists; OnDestroy removes the subscription. Tapping a notification and
 * tapping a push or local notification both end in OnChatButtonClicked, which finds the open game
 * for that opponent and raises the game-clicked event.
 */
using System;
using System.Text;
using WellaLor;
using StateMachine;
using UnityEngine;

public class ChatUIController : MonoBehaviour
{
    private const string CHAT_TEXT                              = "%PLAYER_NAME% messaged you!";
    private const string PLAYER_NAME                            = "%PLAYER_NAME%";
    /// <summary>
    /// Multiplied by 60 in CheckAndPlayChatSound, so 10 becomes a window of 600, in the same units
    /// as the twenty-four-hours-in-seconds value passed to the same check.
    /// </summary>
    private const int CHAT_SOUND_INTERVAL                       = 10;
    private const string PLAYERPREF_KEY_CHAT_PROFANITY          = "CHAT_PROFANITY";
    private const int CHAT_PROFANITY_ON                         = 1;
    private const int CHAT_PROFANITY_OFF                        = 0;

    /// <summary>
    /// Chat prompt on top hud will be shown only if the current round no on mpgame is greater than or equals this
    /// </summary>
    private const int MIN_ROUND_TO_SHOW_CHAT_PROMPT_ON_TOP_HUD  = 1;

    /// <summary>
    /// Zero until the first sound plays; after that it holds the time of the last played chat
    /// sound.
    /// </summary>
    private long   _chatSoundLastPlayedTs = 0;

    /// <summary>
    /// Assigned in Awake, so if several instances exist the most recently awakened one is what
    /// callers reach.
    /// </summary>
    public static ChatUIController instance { get; private set; }

    /// <summary>
    /// Cleared when the plain ShowChatScreen opens the popup and again in OnDestroy.
    /// </summary>
    private bool _openChatScreenDirectly = false;

    public bool OpenChatScreenDirectly
    {
        get => _openChatScreenDirectly;
        set => _openChatScreenDirectly = value;
    }

    private void Awake()
    {
        instance = this;

        // Subscribing to a static event keeps this object referenced, so OnDestroy must remove the
        // same handler.
        ChatManager.OnChatMessageRecieved += OnChatMessageRecieved;

        CheckAndSetupChatProfanityKey();
    }

    public void ShowChatScreen(string track_g = "")
    {
        PSScreenManager.ShowPopup<ChatScreen>(track_g);

        // Reset if already set & player opens chat through popup
        if (_openChatScreenDirectly)
        {
            _openChatScreenDirectly = false;
        }
    }

    public void ShowChatScreen(string chatMessage, bool sendForceChatMessage, string track_g = "")
    {
        PSScreenManager.ShowPopup<ChatScreen>(chatMessage, sendForceChatMessage, track_g);
    }

    private void OnChatMessageRecieved(Message message)
    {
        CheckAndPlayChatSound();

        CheckAndSendChatInGameNotif(message.SenderSyncId);
    }

    public void CheckAndSendChatInGameNotif(string oppSyncId)
    {
        // Only the topmost tweened screen counts, so a popup over the gameboard makes this false
        // and the notification is sent.
        bool onMpGameScreen = PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen;
        bool sendInGameNotif = true;

        // Check if user is currently on the gameboard of the game against this opponent
        if (onMpGameScreen)
        {
            MultiPlayerGame chatScreenMpGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;

            // Suppressed only when the game being played is against the sender; a message from any
            // other opponent still notifies.
            if (chatScreenMpGame != null &&
                chatScreenMpGame.GetOpponentRefId().Equals(oppSyncId))
            {
                sendInGameNotif = false;
            }
        }

        if (sendInGameNotif)
        {
            // With no profile for the sender, no notification is raised.
            ProfileData oppProfile = ProfileManager.profileManager.GetProfile(oppSyncId);

            // Send event to in game notif - chat button to be shown
            if (oppProfile != null)
            {
                StringBuilder sb = new StringBuilder(CHAT_TEXT);
                sb.Replace(PLAYER_NAME, Util.GetFirstName(oppProfile.Name));

                // The lambda captures oppSyncId, so tapping the notification opens the game with
                // that sender.
                GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Chat, sb.ToString(),
                    () =>
                    {
                        OnChatButtonClicked(oppSyncId);
                    }, oppProfile);
            }
        }
    }

    private void CheckAndPlayChatSound()
    {
        // The sound plays only when the sync check passes for the last play time with a window of
        // 600; messages arriving inside that window are silent.
        if (PSUtil.PassesBasicSyncChecks(_chatSoundLastPlayedTs, 60L * CHAT_SOUND_INTERVAL))
        {
            SoundController.instance.PlayChatMessageSound();
            _chatSoundLastPlayedTs = PSUtil.GetCurrentTimestamp();
        }
    }

    public void OnChatPushOrLocalNotifClicked(string oppSyncId)
    {
        OnChatButtonClicked(oppSyncId);
    }

    private void OnChatButtonClicked(string oppSyncId)
    {
        MultiPlayerGame mpGame = MultiplayerGameDataManager.instance.GetMpGameFromOpenGamesListFromOppSyncId(oppSyncId);
        GameEvents.RaiseOnMultiplayerGameClicked(mpGame);
    }

    private void CheckAndSetupChatProfanityKey()
    {
        // Written only when the key is missing, so the player's later choice survives restarts; a
        // new install starts with the filter on.
        if (!PlayerPrefs.HasKey(PLAYERPREF_KEY_CHAT_PROFANITY))
        {
            PlayerPrefs.SetInt(PLAYERPREF_KEY_CHAT_PROFANITY, CHAT_PROFANITY_ON);
            PlayerPrefs.Save();
        }
    }

    public bool IsProfanityFilterOn()
    {
        if (PlayerPrefs.HasKey(PLAYERPREF_KEY_CHAT_PROFANITY))
        {
            return PlayerPrefs.GetInt(PLAYERPREF_KEY_CHAT_PROFANITY) == CHAT_PROFANITY_ON;
        }
        // A missing key reads as off, although Awake normally creates it first.
        return false;
    }

    public void ChangeProfanityState()
    {
        // Flips whatever is stored: on becomes 0 and anything else becomes 1.
        if (IsProfanityFilterOn())
        {
            PlayerPrefs.SetInt(PLAYERPREF_KEY_CHAT_PROFANITY, CHAT_PROFANITY_OFF);
        }
        else
        {
            PlayerPrefs.SetInt(PLAYERPREF_KEY_CHAT_PROFANITY, CHAT_PROFANITY_ON);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Chat introduction popup will be shown only if user has not played any chat in the history of game & opponent is human
    /// </summary>
    /// <param name="mpGame"></param>
    /// <returns></returns>
    public bool CanShowChatIntroPopup(MultiPlayerGame mpGame)
    {
        // Both conditions are needed: the "Chat" FTUE not yet played and a human opponent.
        if (!FTUEManager.Instance.isFTUEPlayed("Chat") &&
            !mpGame.Bot)
        {
            return true;
        }
        return false;
    }

    public void ShowChatIntroPopup()
    {
        PSScreenManager.ShowPopup<ChatIntroPopup>();
    }

    public bool CanShowChatPromptOnTopHud(MultiPlayerGame mpGame)
    {
        // All five must hold: game still running, human opponent, round at least 1, the 24-hour
        // check passing for the last prompt view, and the opponent not muted.
        if (!mpGame.GameOver &&
            !mpGame.Bot &&
            mpGame.RoundNo >= MIN_ROUND_TO_SHOW_CHAT_PROMPT_ON_TOP_HUD &&
            PSUtil.PassesBasicSyncChecks(ChatManager.instance.ChatManagerLocalData.LastChatPromptOnTopHudViewTs, Constants.twentyFourHoursInSeconds) &&
            !ChatManager.instance.CheckIfPlayerExistsInMutedPlayersList(mpGame.OpponentPlayer.PlayerId))
        {
            return true;
        }
        return false;
    }

    public void ShowChatPromptOnTopHUD()
    {
        GameboardTopHUD.Instance.ShowChatPropmtWithPresetMessage();
    }

    private void OnDestroy()
    {
        ChatManager.OnChatMessageRecieved -= OnChatMessageRecieved;

        // Resets the flag so it does not carry over to a new instance.
        _openChatScreenDirectly = false;
    }
}
