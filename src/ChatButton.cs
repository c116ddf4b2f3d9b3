/*
 * Chat button for the current multiplayer game. Init stores the game, hides the preset prompt and
 * sets the unread marker. The marker is recomputed from this game's opponent chat whenever any
 * message arrives or any unread count is reset, whichever chat it belongs to. The preset prompt
 * hides itself after a runtime-configured interval, and both the button and the preset choices
 * hide it before opening the chat screen.
 */
using WELREREN;
using UnityEngine;

/// <summary>
/// Chat button on the game board. It marks unread messages from the opponent, opens the chat, and
/// can offer a prompt of preset messages that dismisses itself after the configured interval.
/// </summary>
public class ChatButton : MonoBehaviour
{
    private const string TRACK_G_GAME = "game";
    private const float DEFAULT_PROMPT_DISMISS_SECONDS = 5f;

    [SerializeField] private GameObject _unreadMarker;
    [SerializeField] private GameObject _presetMessagesPrompt;
    [SerializeField] private WELRERENText[] _presetMessageTexts;

    private MultiPlayerGame _mpGame;

    /// <summary>
    /// Events that arrive while the button is disabled are missed; the marker is only recomputed on
    /// the next event or the next Init.
    /// </summary>
    private void OnEnable()
    {
        ChatManager.OnChatUnreadCountReset += OnChatUnreadCountReset;
        ChatManager.OnChatMessageRecieved += OnChatMessageReceived;
    }

    private void OnDisable()
    {
        ChatManager.OnChatUnreadCountReset -= OnChatUnreadCountReset;
        ChatManager.OnChatMessageRecieved -= OnChatMessageReceived;
        // Drops any pending auto-hide so that a later re-enable starts without an old timer.
        CancelInvoke(nameof(HidePresetMessagesPrompt));
    }

    public void Init(MultiPlayerGame mpGame)
    {
        _mpGame = mpGame;
        HidePresetMessagesPrompt();
        UpdateUnreadMarker();
    }

    private void OnChatMessageReceived(Message message)
    {
        UpdateUnreadMarker();
    }

    /// <summary>
    /// The opponent id is ignored: any reset re-reads this game's chat.
    /// </summary>
    private void OnChatUnreadCountReset(string oppSyncId)
    {
        UpdateUnreadMarker();
    }

    private void UpdateUnreadMarker()
    {
        if (_unreadMarker == null)
        {
            return;
        }
        bool hasUnread = false;
        if (_mpGame != null && ChatManager.instance != null)
        {
            // Before Init, or with no chat manager, hasUnread stays false and the marker stays
            // hidden.
            Chat chat = ChatManager.instance.GetChatObj(_mpGame.GetOpponentRefId());
            hasUnread = chat != null && chat.ChatLocalData.UnreadCount > 0;
        }
        _unreadMarker.SetActive(hasUnread);
    }

    public void ChatButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        HidePresetMessagesPrompt();
        ChatUIController.instance.ShowChatScreen(TRACK_G_GAME);
    }

    /// <summary>
    /// Shows the preset messages next to the button; tapping one sends it through the chat screen.
    /// </summary>
    public void ShowChatPromptWithPresetMessages()
    {
        if (_presetMessagesPrompt == null)
        {
            return;
        }
        _presetMessagesPrompt.SetActive(true);
        // Cancelling first restarts the timer when the prompt is shown again, so it hides one full
        // interval after the latest show.
        CancelInvoke(nameof(HidePresetMessagesPrompt));
        int dismissInterval = RuntimeWrapper.ChatPresetPromptAutoDismissInterval.dismissInterval;
        // A non-positive configured interval falls back to 5 seconds: 0 gives 5, and 8 gives 8.
        Invoke(nameof(HidePresetMessagesPrompt), dismissInterval > 0 ? dismissInterval : DEFAULT_PROMPT_DISMISS_SECONDS);
    }

    public void PresetMessageClicked(int presetIndex)
    {
        // An index outside the text array, or a missing array, is ignored; the chat screen gets
        // the preset's displayed text, not its index.
        if (_presetMessageTexts == null || presetIndex < 0 || presetIndex >= _presetMessageTexts.Length)
        {
            return;
        }
        HidePresetMessagesPrompt();
        ChatUIController.instance.ShowChatScreen(_presetMessageTexts[presetIndex].text, true, TRACK_G_GAME);
    }

    private void HidePresetMessagesPrompt()
    {
        if (_presetMessagesPrompt != null)
        {
            _presetMessagesPrompt.SetActive(false);
        }
    }
}
