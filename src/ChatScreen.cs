/*
 * Runs the chat popup for the opponent of the current multiplayer game. PostShow reads the game
 * from StateMachineManager and builds one of two views. The chat view has paged history bubbles, a
 * show-more button, preset replies, a say-hi prompt, a disclaimer, and either the input field or a
 * rematch button. The blocked view appears when the opponent is in the muted list; it shows an
 * unblock panel and destroys existing bubbles. Outgoing text goes through SendChatMessage,
 * incoming text arrives through a ChatManager event, and paging is driven by _index, which
 * ShowMoreButtonClicked and CheckAndShowChatMessages share. Static event subscriptions made in
 * Awake are removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInputFieldPlugin;
using DG.Tweening;
using MonsterLove.StateMachine;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using StateMachineManager = StateMachine.StateMachineManager;

public class ChatScreen : PopupScreen
{
    /// <summary>
    /// Page size for the first load, used while _index is 0; it is also the first step _index takes
    /// in ShowMoreButtonClicked.
    /// </summary>
    private const int MIN_MESSAGE_SHOW_LIMIT = 20;
    /// <summary>
    /// Page size for every later load, once _index is nonzero.
    /// </summary>
    private const int MIN_MESSAGE_INCREMENT_LIMIT = 10;
    /// <summary>
    /// Tag that marks the show-more button among the chat container's children; objects with it
    /// survive the blocked-view cleanup and get their own visibility when children are reattached.
    /// </summary>
    private const string TAG_SHOW_MORE_BUTTON = "ShowMoreChatButton";
    /// <summary>
    /// These templates are filled with string.Replace; {name} gets the opponent's first name from
    /// Util.GetFirstName and {x} gets whole minutes.
    /// </summary>
    private const string SAY_HI_TEXT = "Say “Hi” to {name} to get the coversation started";
    private const string UNBLOCK_TEXT = "Unblock {name} to continue chatting";
    private const string LAST_PLAYED_TEXT = "Played {x} min ago";
    /// <summary>
    /// Index 0 is the greeting. It becomes the single button in the mid panel and is left out of
    /// the preset row while the say-hi panel is active, so it is not offered twice.
    /// </summary>
    private static readonly string[] PRESET_MESSAGE_ARR = { "Hi! 👋", "Please play your turn", "LOL 🤣", "Good Luck!", "Good move", "Play fast! 😅", "Good Game 😄", "Rematch? 😋", "Amazing!" };

    [Space] [Header("GAMEOBJECT REFERENCES")] [SerializeField]
    private WELRERENInputField _welrerenInputfield;

    [SerializeField] private RectTransform _scrollViewRect;

    [SerializeField] private ScrollRect _chatScrollRect;

    [SerializeField] private Transform _chatContainerTransform;

    [SerializeField] private GameObject _showMoreButtonPanel;

    [SerializeField] private GameObject _inputfieldPanel;
    
    [SerializeField] private GameObject _rematchButtonPanel;

    [SerializeField] private GameObject _presetMessagePanel;

    [SerializeField] private Transform _presetMessagesContainerTransform;

    [SerializeField] private RectTransform _scrollViewViewportRT;

    [SerializeField] private RectTransform _bottomPanelRT;

    [SerializeField] private WELRERENImage _sendButtonImage;

    [SerializeField] private WELRERENImage _sendIconImage;

    [SerializeField] private Transform midMsgTransform;

    [SerializeField] private GameObject sayHiPanel;

    [SerializeField] private WELRERENText _sayHiText;

    [SerializeField] private GameObject disclaimerPanel;

    [SerializeField] private ProfileImage _profileImage;

    [SerializeField] private WELRERENText _oppName;

    [SerializeField] private WELRERENText _oppLastPlayedStatus;

    [SerializeField] private GameObject _unblockPanel;

    [SerializeField] private WELRERENText _unblockText;

    [Space] [Header("PREFAB REFERENCES")] [SerializeField]
    private GameObjectBundleReference _chatBubblePrefabReference;

    [SerializeField] private GameObjectBundleReference _chatPresetMessagePrefabReference;

    /// <summary>
    /// Set in PostShow; nearly every method reads the opponent id from it, so they all rely on
    /// PostShow having run first.
    /// </summary>
    private MultiPlayerGame _mpGame = null;

    /// <summary>
    /// Scratch list that holds the container's children between UnpopulateChatScreen and
    /// PopulateChatScreen.
    /// </summary>
    private List<GameObject> _chatPanelList;

    /// <summary>
    /// Set by Initialize; when true, PostShow sends _chatPromptPresetMessage once.
    /// </summary>
    private bool _forceSendChatMessageForPreset;

    private string _chatPromptPresetMessage;
    /// <summary>
    /// Passed to every tracking call; it stays null unless Initialize received one parameter or
    /// three or more.
    /// </summary>
    private string _screenOpenSource;

    /// <summary>
    /// Subscribes this instance to static events; OnDestroy removes the same handlers, so the two
    /// lists must stay in step.
    /// </summary>
    private void Awake()
    {
        ChatManager.OnChatMessageRecieved += OnChatMessageRecieved;
        ChatManager.OnMuteOrUnmuteOpponent += OnMuteOrUnmuteOpponent;
        PSAppLifecycleEvents.OnApplicationPaused += CloseKeyboard;
        PSAppLifecycleEvents.OnApplicationResumed += CloseKeyboard;

        _welrerenInputfield.OnEndEdit.AddListener(OnEndEdit);
        _welrerenInputfield.OnValueChanged.AddListener(CheckAndSetChatButtonState);

        // The native keyboard height listener is registered only on device, or in the editor when
        // mobile simulation is turned on.
        if (!Application.isEditor || Settings.SimulateMobileBehaviourInEditor)
        {
            NativeKeyboardManager.AddKeyboardHeightChangedListener(OnKeyboardHeightChanged);
        }
    }

    /// <summary>
    /// Accepted layouts are one item (the open source), two items (a preset message and whether to
    /// force-send it), or three items (those two plus the open source). For example, ("Good Luck!",
    /// true, "game_over") sends "Good Luck!" as soon as the screen is shown. The casts throw if an
    /// item has another type.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            if (parameters.Length >= 2)
            {
                _chatPromptPresetMessage = (string) parameters[0];
                _forceSendChatMessageForPreset = (bool) parameters[1];
                if (parameters.Length > 2)
                {
                    _screenOpenSource = (string)parameters[2];
                }
            }
            else if (parameters.Length == 1)
            {
                _screenOpenSource = (string)parameters[0];
            }
        }
        
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        // _index and _chatPanelList are reset here because OnMuteOrUnmuteOpponent calls PostShow
        // again on a screen that is already open.
        _mpGame = StateMachineManager.Instance.CurrentlyPlayedGame;
        _chatPanelList = new List<GameObject>();
        _index = 0;

        // The mute check uses the opponent's PlayerId, while chat data is looked up everywhere by
        // GetOpponentRefId.
        if (!ChatManager.instance.ChatManagerLocalData.MutedPlayersList.Contains(_mpGame.OpponentPlayer.PlayerId))
        {
            CheckAndUpdateChatVersusStats();
            // Show-more is turned on before messages load, so CheckAndShowChatMessages can hide it
            // again when all history fits in one page.
            CheckAndSetShowMoreButton();
            CheckAndShowChatMessages();
            MarkMessagesAsRead();
            SetupBottomPanelSection();
            // This must run before CheckAndShowPresetMessages, which reads sayHiPanel.activeSelf
            // to decide whether to skip the greeting preset.
            CheckAndShowMidMessage();
            CheckAndShowPresetMessages();
            // Runs at end of frame, after layout has sized the bottom panel that the viewport is
            // lifted above.
            StartCoroutine(CheckAndSetScrollViewViewportRect());
            CheckAndSetChatButtonState("");
            // Runs after the panels are set up, so a forced send hides the say-hi panel that
            // CheckAndShowMidMessage may have just shown.
            CheckAndShowChatPrmoptPresetMessage();
            CheckAndSetChatIntroPopupFtue();
            _unblockPanel.SetActive(false);
            // Hides the disclaimer after a configured delay; Invoke finds the method by its name
            // string, so renaming DismissDisclaimerPrompt would stop this call.
            Invoke("DismissDisclaimerPrompt", RuntimeWrapper.AutoPromptDismiss.autoPromptDismissDuration);
        }
        else
        {
            _inputfieldPanel.SetActive(false);
            disclaimerPanel.SetActive(false);
            sayHiPanel.SetActive(false);
            _unblockPanel.SetActive(true);
            _unblockText.text = UNBLOCK_TEXT.Replace("{name}", Util.GetFirstName(_mpGame.OpponentPlayer.PlayerName));
            _presetMessagePanel.SetActive(false);
            _showMoreButtonPanel.SetActive(false);
            // Every child except the show-more button is destroyed. Unity defers Destroy to the
            // end of the frame, so childCount and the indices stay stable during the loop.
            for (int i = 0; i < _chatContainerTransform.childCount; i++)
            {
                if (!_chatContainerTransform.GetChild(i).gameObject.CompareTag(TAG_SHOW_MORE_BUTTON))
                {
                    Destroy(_chatContainerTransform.GetChild(i).gameObject);
                }
            }
        }

        // Tracking and the profile header run in both the chat view and the blocked view.
        SendTracking("view");
        SetupProfileImage();
    }

    private void DismissDisclaimerPrompt()
    {
        disclaimerPanel.SetActive(false);
    }

    private void SetupProfileImage()
    {
        _profileImage.Setup(ProfileManager.profileManager.GetProfile(_mpGame.OpponentPlayer.PlayerId, false));
        _oppName.text = Util.GetFirstName(_mpGame.OpponentPlayer.PlayerName);
        // Shows whole minutes since the opponent's LastPlayedTimeStamp, truncated by the long
        // cast; for example, 125.9 minutes shows "Played 125 min ago".
        _oppLastPlayedStatus.text = LAST_PLAYED_TEXT.Replace("{x}", ((long)Util.SubtractTimestamps(Util.GetCurrentTimestamp(),_mpGame.OpponentPlayer.LastPlayedTimeStamp).TotalMinutes).ToString());
    }

    //checkIfHiorPresetMessageNeedsToBeShown
    private void CheckAndShowMidMessage()
    {
        // After game over the say-hi panel is hidden. Otherwise one greeting button is created and
        // the say-hi panel shows only while the chat has no messages.
        if (_mpGame.GameOver)
        {
            sayHiPanel.SetActive(false);
        }
        else
        {
            // The childCount check stops repeated PostShow calls from adding a second greeting
            // button.
            if (midMsgTransform.childCount == 0)
            {
                var msgObj = Instantiate(_chatPresetMessagePrefabReference.GetAsset(), midMsgTransform);
                
                // A zero pivot and zero anchored position place the button's bottom-left corner on
                // its anchor point.
                msgObj.GetComponent<RectTransform>().pivot = Vector2.zero;
                msgObj.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
                msgObj.GetComponent<ChatPresetMessage>().Init(PRESET_MESSAGE_ARR[0], _mpGame, SendChatMessage);
            }

            _sayHiText.text = SAY_HI_TEXT.Replace("{name}", Util.GetFirstName(_mpGame.OpponentPlayer.PlayerName));
            
            Chat chat = ChatManager.instance.GetChatObj(_mpGame.GetOpponentRefId());
            if (chat.ChatLocalData.MsgList.Count == 0)
            {
                sayHiPanel.SetActive(true);
            }
            else
            {
                sayHiPanel.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Only records the Chat FTUE as played; nothing is shown here.
    /// </summary>
    private void CheckAndSetChatIntroPopupFtue()
    {
        if (!FTUEManager.Instance.isFTUEPlayed("Chat"))
        {
            FTUEManager.Instance.SetFTUEPlayed("Chat");
        }
    }

    /// <summary>
    /// Also shows the disclaimer only the first time this chat is opened. The viewed flag is saved
    /// immediately, so the disclaimer stays hidden on later opens even if the timer dismissed it.
    /// </summary>
    private void CheckAndSetShowMoreButton()
    {
        Chat chat = ChatManager.instance.GetChatObj(_mpGame.GetOpponentRefId());
        if (chat.ChatLocalData.MsgList.Count == 0)
        {
            _showMoreButtonPanel.SetActive(false);
        }
        else
        {
            _showMoreButtonPanel.SetActive(true);
        }

        if (chat.ChatLocalData.IsDisclaimerPromptViewed)
        {
            disclaimerPanel.SetActive(false);
        }
        else
        {
            disclaimerPanel.SetActive(true);
            chat.ChatLocalData.IsDisclaimerPromptViewed = true;
            chat.SaveChatLocally();
        }
    }

    /// <summary>
    /// Lifts the viewport's bottom edge above the bottom panel. sizeDelta.y can be 0 when the panel
    /// stretches with its anchors, so rect.height is used in that case.
    /// </summary>
    private IEnumerator CheckAndSetScrollViewViewportRect()
    {
        yield return new WaitForEndOfFrame();
        
        float bottomPanelY = _bottomPanelRT.sizeDelta.y;
        if (bottomPanelY == 0.0f)
            bottomPanelY = _bottomPanelRT.rect.height;
        
        _scrollViewViewportRT.offsetMin = new Vector2(0,
            bottomPanelY);
    }

    /// <summary>
    /// On the first open, marks chat as unlocked in the opponent's versus stats and stores the
    /// entry back; nothing happens when no stats exist or chat is already unlocked.
    /// </summary>
    private void CheckAndUpdateChatVersusStats()
    {
        VersusStats versusStat = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_mpGame.GetOpponentRefId());
        if (versusStat != null && !versusStat.PlayerChatUnlocked)
        {
            versusStat.UpdateUserChatUnlocked();
            VersusStatsDataManager.instance.CheckAndAddEntryInVersusStatsMap(_mpGame.GetOpponentRefId(), versusStat);
        }
    }

    /// <summary>
    /// Loads one page from MsgList.Values, starting at _index. Each bubble is created as the first
    /// sibling, so the page appears above earlier pages, in reverse list order.
    /// </summary>
    private void CheckAndShowChatMessages()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollViewRect);
        Chat chat = ChatManager.instance.GetChatObj(_mpGame.GetOpponentRefId());
        int itemCountToShow = MIN_MESSAGE_SHOW_LIMIT;
        if (_index != 0)
        {
            itemCountToShow = MIN_MESSAGE_INCREMENT_LIMIT;
        }

        // Worked example with 27 messages. At _index 0, 27 > 20, so 20 bubbles are shown. After
        // show more, _index is 20; 7 is not greater than 10, so 7 bubbles are shown and the
        // show-more panel is hidden.
        if (!(chat.ChatLocalData.MsgList.Count - _index > itemCountToShow))
        {
            itemCountToShow = chat.ChatLocalData.MsgList.Count - _index;
            _showMoreButtonPanel.SetActive(false);
        }

        // Paging follows the enumeration order of MsgList.Values, copied into a list so GetRange
        // can slice it.
        List<Message> messagesToShow = new List<Message>(chat.ChatLocalData.MsgList.Values).GetRange(_index, itemCountToShow);
        int toShowLength = messagesToShow.Count;
        for (int i = 0; i < toShowLength; i++)
        {
            ShowChatMessage(messagesToShow[i], true);
        }
        // Moves the show-more button back to the top after new bubbles were inserted above it.
        _showMoreButtonPanel.transform.SetAsFirstSibling();
    }

    private void OnKeyboardHeightChanged(int keyboardHeight)
    {
        // Ignored unless this chat screen is the topmost screen.
        if (!(PSScreenManager.GetTopMostBaseScreen() is ChatScreen)) return;
        StartCoroutine(AdjustChatPopup(keyboardHeight));
    }

    /// <summary>
    /// Sets the scroll view's bottom offset for the given keyboard height. For a positive height
    /// the offset becomes the height in canvas units. For height 0 the sum keeps the current
    /// offset.
    /// </summary>
    IEnumerator AdjustChatPopup(int keyboardHeight)
    {
        yield return new WaitForEndOfFrame();

        float currentYOffsetMinValue = _scrollViewRect.offsetMin.y;
        float newYOffsetMinValue = 0.0f;
        if (keyboardHeight == 0)
        {
            newYOffsetMinValue = 0.0f;
        }
        else if (keyboardHeight > 0)
        {
            currentYOffsetMinValue = 0.0f;
        }

        Canvas canvas = ScreenManager.Instance.GetPopCanvas();
        // Dividing by the canvas scale factor converts pixels to canvas units; for example, 900 at
        // scale 2 gives 450.
        float kbh = keyboardHeight / canvas.scaleFactor;
        newYOffsetMinValue = currentYOffsetMinValue + kbh;
        // The zero-duration tween applies the value at once.
        DOTween.To(() => _scrollViewRect.offsetMin, x => _scrollViewRect.offsetMin = x, new Vector2(0, newYOffsetMinValue), 0f);
    }

    #region CHAT_INPUT_EVENTS

    /// <summary>
    /// The tap is tracked before the connectivity check, so offline taps are counted too; when
    /// offline, the typed text stays in the field.
    /// </summary>
    public void SendButtonClicked()
    {
        SendTracking("send_text");
        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                "You are offline. Please check your internet.");
            return;
        }

        // The raw text is tested here, before SendChatMessage trims it.
        if (!string.IsNullOrEmpty(_welrerenInputfield.text))
        {
            SoundController.instance.PlayChatMessageSendSound();
        }
        SendChatMessage();
    }

    /// <summary>
    /// An empty argument means "send the input field". Preset buttons and the forced prompt pass
    /// their own text, while the send button and the keyboard Done key pass nothing.
    /// </summary>
    private void SendChatMessage(string chatMessage = "")
    {
        Chat chat = ChatManager.instance.GetChatObj(_mpGame.GetOpponentRefId());
        if (string.IsNullOrEmpty(chatMessage))
        {
            chatMessage = _welrerenInputfield.text.Trim();
        }

        // Empty or whitespace-only input is not sent; the field is cleared and the button is
        // dimmed.
        if (string.IsNullOrEmpty(chatMessage))
        {
            _welrerenInputfield.text = "";
            CheckAndSetChatButtonState(_welrerenInputfield.text);
            return;
        }
        
        Message messageToSend = new Message(chatMessage, Util.GetCurrentLocalTimestampInMs());
        chat.SendChatMessage(messageToSend);
        // The message is shown locally right away at the bottom of the container; the scroll jumps
        // to it on the next frame.
        ShowChatMessage(messageToSend);
        _welrerenInputfield.text = "";
        CheckAndSetChatButtonState(_welrerenInputfield.text);
        StartCoroutine(ResetChatScroll());
        string oppRefId = _mpGame.GetOpponentRefId();
        // The push notification is skipped when the opponent id contains "%BOT%" or the opponent
        // is in MutedByList.
        if (!oppRefId.Contains("%BOT%") && !ChatManager.instance.ChatManagerLocalData.MutedByList.Contains(oppRefId))
        {
            ChatManager.instance.SendChatPushNotif(_mpGame.GetOpponentRefId(), GetChatPushNotifMessage(messageToSend.Msg));
        }

        sayHiPanel.SetActive(false);
    }

    /// <summary>
    /// Builds the push text as the local player's first name, " : ", then the message; for example,
    /// "&lt;first name&gt; : Good move".
    /// </summary>
    private string GetChatPushNotifMessage(string chatMessage)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append(Util.GetFirstName(Game.GameInstance.Name));
        builder.Append(" : ");
        builder.Append(chatMessage);
        return builder.ToString();
    }

    /// <summary>
    /// Waits one frame so the new bubble is laid out before scrolling to the bottom (normalized
    /// position 0).
    /// </summary>
    private IEnumerator ResetChatScroll()
    {
        yield return new WaitForEndOfFrame();
        _chatScrollRect.verticalNormalizedPosition = 0.0f;
    }

    private void OnChatMessageRecieved(Message message)
    {
        // Messages from anyone other than this game's opponent are ignored here.
        if (_mpGame.GetOpponentRefId().Equals(message.SenderSyncId))
        {
            SoundController.instance.PlayChatMessageRecieveSound();
            ShowChatMessage(message);
        }
    }

    private void OnMuteOrUnmuteOpponent(ChatManager.MuteType muteType)
    {
        // Rebuilding through PostShow switches between the chat view and the blocked view; it also
        // reruns base.PostShow and sends another "view" track.
        PostShow();
    }

    /// <summary>
    /// New bubbles are appended at the end unless setFirstSibling is set, which paging uses. Every
    /// shown bubble also resets the unread count.
    /// </summary>
    private void ShowChatMessage(Message message, bool setFirstSibling = false)
    {
        GameObject chatBubbleobj = Instantiate(_chatBubblePrefabReference.GetAsset(), _chatContainerTransform);
        if (setFirstSibling)
        {
            chatBubbleobj.transform.SetAsFirstSibling();
        }
        chatBubbleobj.GetComponent<ChatBubble>().Init(message);
        MarkMessagesAsRead();
    }

    #endregion CHAT_INPUT_EVENTS


    public void ShowMoreButtonClicked()
    {
        SendTracking("show_more");
        // Advances _index past the page just shown: 20 after the first page, then 10 each time.
        if (_index == 0)
        {
            _index += MIN_MESSAGE_SHOW_LIMIT;
        }
        else
        {
            _index += MIN_MESSAGE_INCREMENT_LIMIT;
        }

        CheckAndShowChatMessages();
        // Reorders the children half a second later, through Invoke with the method name held in a
        // field.
        Invoke(METHOD_REPOPULATE_CHAT_SCREEN, TIME_TO_INVOKE_REPOPULATE_CHAT_SCREEN);
    }

    /// <summary>
    /// Detaches every child and reattaches it in the same order.
    /// </summary>
    private void RepopulateChatScreen()
    {
        UnpopulateChatScreen();
        PopulateChatScreen();
    }

    private void UnpopulateChatScreen()
    {
        // Children are collected first because SetParent(null) during the walk would shift the
        // child indices.
        int childCount = _chatContainerTransform.childCount;
        _chatPanelList.Clear();
        GameObject currentChatObject = null;
        for (int i = 0; i < childCount; i++)
        {
            currentChatObject = _chatContainerTransform.GetChild(i).gameObject;
            _chatPanelList.Add(currentChatObject);
        }

        for (int i = 0; i < childCount; i++)
        {
            currentChatObject = _chatPanelList[i];
            currentChatObject.transform.SetParent(null, false);
            
            // The show-more button stays active while detached; PopulateChatScreen sets its state
            // when it is reattached.
            if (currentChatObject.CompareTag(TAG_SHOW_MORE_BUTTON))
            {
                //do not disable the show more button here
            }
            else
            {
                currentChatObject.SetActive(false);
            }
        }
    }

    private void PopulateChatScreen()
    {
        // Captured before reattaching; the tagged button's visibility is restored from this flag,
        // which CheckAndShowChatMessages sets.
        bool showMoreButtonPanel = _showMoreButtonPanel.activeSelf;
        int panelCount = _chatPanelList.Count;
        GameObject currentChatObject = null;
        for (int i = 0; i < panelCount; i++)
        {
            currentChatObject = _chatPanelList[i];
            currentChatObject.transform.SetParent(_chatContainerTransform, false);

            if (currentChatObject.CompareTag(TAG_SHOW_MORE_BUTTON))
            {
                currentChatObject.SetActive(showMoreButtonPanel);
            }
            else
            {
                currentChatObject.SetActive(true);
            }

            // Calling SetAsLastSibling on each object in list order rebuilds the original order.
            currentChatObject.transform.SetAsLastSibling();
        }
    }

    private void MarkMessagesAsRead()
    {
        ChatManager.instance.ResetChatUnreadCount(_mpGame.GetOpponentRefId());
    }

    #region keyboardhandling

    public void OnKeyboardOpening()
    {
        // After an app pause or resume, the next opening is cancelled: focus is dropped, the
        // offset is reset to zero and the flag is cleared.
        if (_hideKeyboard)
        {
            _welrerenInputfield.ManualDeselect();
            _scrollViewRect.offsetMin = Vector2.zero;
            _hideKeyboard = false;
            return;
        }

        if (NativeKeyboardManager.isKeyboardHeightSet)
        {
            var currentYOffsetMinValue = _scrollViewRect.offsetMin.y;

            Canvas canvas = ScreenManager.Instance.GetPopCanvas();
            float kbh = NativeKeyboardManager.KeyboardHeight / canvas.scaleFactor;
            // Adds the keyboard height in canvas units to the current offset and tweens to it over
            // 0.5 s.
            float newYOffsetMinValue = currentYOffsetMinValue + kbh;
            DOTween.To(() => _scrollViewRect.offsetMin, x => _scrollViewRect.offsetMin = x, new Vector2(0, newYOffsetMinValue), 0.5f);
        }

        if (sayHiPanel.activeSelf)
        {
            sayHiPanel.SetActive(false);
        }
    }

    public void OnKeyboardClosing()
    {
        var currentYOffsetMinValue = _scrollViewRect.offsetMin.y;
        Canvas canvas = ScreenManager.Instance.GetPopCanvas();
        float kbh = NativeKeyboardManager.KeyboardHeight / canvas.scaleFactor;
        float newYOffsetMinValue = currentYOffsetMinValue + kbh;
        // Tweens the bottom offset back to zero over 0.5 s.
        DOTween.To(() => _scrollViewRect.offsetMin, x => _scrollViewRect.offsetMin = x, new Vector2(0, 0), 0.5f);

        Chat chat = ChatManager.instance.GetChatObj(_mpGame.GetOpponentRefId());
        // The say-hi panel comes back if the chat still has no messages.
        if (chat.ChatLocalData.MsgList.Count == 0)
        {
            sayHiPanel.SetActive(true);
        }
    }

    #endregion keyboardhandling

    #region REMATCH_AND_PRESET_MSG

    public void RematchButtonClicked()
    {
        SendTracking("rematch_to_chat");
        SoundController.instance.PlayTapSound();
        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                "You are offline. Please check your internet.");
        }
        else
        {
            // Starts a new game against the same opponent profile; with no profile, the screen
            // stays open and nothing happens.
            ProfileData bot = ProfileManager.profileManager.GetProfile(_mpGame.OpponentPlayer.PlayerId);
            if (bot == null) return;

            string channel = "rematch";
            string subChannel = "game_over";
            string handleTag = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_mpGame.GetOpponentRefIdForTracking());

            MultiPlayerGame.GameType gameType = bot.IsBot
                ? MultiPlayerGame.GameType.BOT
                : MultiPlayerGame.GameType.REAL;
            MultiPlayerGame.GameboardGridType gridType = MultiPlayerGame.GameboardGridType.GbDefault;
            MultiPlayerGame.BotGameType botGameType = MultiPlayerGame.BotGameType.NONE;

            // For FTUE games, the bot ref id selects a fixed board grid and an instant bot. Any
            // other id keeps the default grid and NONE.
            if (_mpGame.IsFTUEGame)
            {
                switch (bot.RefId)
                {
                    case "%BOT%^1":
                        gridType = MultiPlayerGame.GameboardGridType.Gb1;
                        botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                        break;
                    case "%BOT%^2":
                        gridType = MultiPlayerGame.GameboardGridType.Gb2;
                        botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                        break;
                    case "%BOT%^3":
                        gridType = MultiPlayerGame.GameboardGridType.Gb3;
                        botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                        break;
                }
            }

            MultiPlayerGame.CreateNewGame(bot, gameType, botGameType, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL,
                false, false, gridType, false, false, new object[]{channel, subChannel, handleTag});
            // Checks the finished game; if it was an instant bot game, the time is stamped and
            // today's count goes up by one.
            if (_mpGame.Bot && _mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
            {
                Game.GameInstance.LastInstantBotStartedGamesFromGameOverScreenCountUpdated =
                    Util.GetCurrentTimestamp();
                Game.GameInstance.InstantBotGamesStartedFromGameOverScreenToday += 1;
            }

            // The chat closes after the new game is created.
            CheckHide();
        }
    }

    private void SetupBottomPanelSection()
    {
        // After game over, the input field is replaced by the rematch button.
        if (_mpGame.GameOver)
        {
            _rematchButtonPanel.SetActive(true);
            _inputfieldPanel.SetActive(false);
        }
        else
        {
            _rematchButtonPanel.SetActive(false);
            _inputfieldPanel.SetActive(true);
        }
    }

    private void CheckAndShowPresetMessages()
    {
        if (_mpGame.GameOver)
        {
            _presetMessagePanel.SetActive(false);
        }
        else
        {
            _presetMessagePanel.SetActive(true);

            // Preset buttons are built only once per screen object, so whether the greeting is
            // skipped depends on the say-hi state at that first build.
            if (_presetMessagesContainerTransform.childCount != 0)
            {
                return;
            }

            int startIndex = 0;
            if (sayHiPanel.activeSelf)
            {
                startIndex = 1;
            }
            
            for(int i = startIndex; i < PRESET_MESSAGE_ARR.Length; i++)
            {
                var msgObj = Instantiate(_chatPresetMessagePrefabReference.GetAsset(),
                                        _presetMessagesContainerTransform);
                msgObj.GetComponent<ChatPresetMessage>().Init(PRESET_MESSAGE_ARR[i], _mpGame, SendChatMessage);
            }
        }
    }

    private void OnEndEdit(string text, EndEditReason endEditReason)
    {
        // Only the keyboard Done key sends; other end-edit reasons leave the text in place.
        if (endEditReason == EndEditReason.KEYBOARD_DONE)
        {
            if (!string.IsNullOrEmpty(_welrerenInputfield.text))
            {
                SoundController.instance.PlayChatMessageSendSound();
            }
            SendChatMessage();
        }
    }

    private void CheckAndSetChatButtonState(string text)
    {
        _sendButtonImage.useTheme = true;
        _sendButtonImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);//Green3
        // While empty, the send button is drawn at 70% alpha with a Neutrals 12 icon; with text,
        // it uses full alpha and a Neutrals 10 icon. OnThemedSetup then applies the colors.
        if (string.IsNullOrEmpty(text))
        {
            _sendButtonImage.themedColor.overrideAlphaValue = true;
            _sendButtonImage.themedColor.alphaPercent = 70;
            _sendIconImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._12);
        }
        else
        {
            _sendButtonImage.themedColor.overrideAlphaValue = false;
            _sendIconImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._10);
        }
        _sendButtonImage.OnThemedSetup();
        _sendIconImage.OnThemedSetup();
    }

    #endregion

    private void CheckAndShowChatPrmoptPresetMessage()
    {
        if (_forceSendChatMessageForPreset)
        {
            // The flag is cleared before sending, so a later PostShow on the same instance does
            // not send the message again.
            _forceSendChatMessageForPreset = false;
            SendChatMessage(_chatPromptPresetMessage);
        }
    }

    private void SendTracking(string track_f = "")
    {
        // Every screen event uses the same counter layout; only the action name passed in track_f
        // changes.
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "chat", track_f, _screenOpenSource,
                           _mpGame.GetOpponentRefIdForTracking());
    }

    #region BUTTON_CLICKS

    public void BackButtonClicked()
    {
        SendTracking("back");
        SoundController.instance.PlayTapSound();
        HardwareBackButtonPressed();
    }

    public void OptionsButtonClicked()
    {
        // Experiments.PopupUi below 1 shows ChatBlockOrReportPopup; any other value shows
        // ChatBlockOrReportPopupNew.
        if (Experiments.PopupUi < 1)
        {
            PSScreenManager.ShowPopup<ChatBlockOrReportPopup>(_mpGame);
        }
        else
        {
            PSScreenManager.ShowPopup<ChatBlockOrReportPopupNew>(_mpGame);
        }
    }

    public void UnblockButtonClicked()
    {
        // Unblocks by PlayerId, the same key the muted-list check in PostShow uses.
        ChatManager.instance.UnmuteOpponent(_mpGame.OpponentPlayer.PlayerId);
        SendTracking("unblock");
    }

    public void DisclaimerAreaClicked()
    {
        DismissDisclaimerPrompt();
    }

    public override void HardwareBackButtonPressed()
    {
        // Raises the close event and drops input focus before closing.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnChatScreenClosed);
        _welrerenInputfield.ManualDeselect();
        if (_mpGame.GameOver)
        {
            // After game over, GameOverScreenV2 is reopened only if the result screen was already
            // viewed and the rematch panel is showing.
            if (_mpGame.CurrentPlayer.PlayerResultScreenView > 0)
            {
                if (_rematchButtonPanel.activeSelf)
                    PSScreenManager.ShowPopup<GameOverScreenV2>(_mpGame,false);
            }
        }
        base.HardwareBackButtonPressed();
    }

    #endregion

    private void CloseKeyboard()
    {
        // Handles both pause and resume; the next OnKeyboardOpening consumes the flag.
        _hideKeyboard = true;
    }

    private new void OnDestroy()
    {
        // Undoes every subscription made in Awake, so the static events stop calling this screen
        // once it is destroyed.
        NativeKeyboardManager.RemoveKeyboardHeightChangedListener(OnKeyboardHeightChanged);
        ChatManager.OnChatMessageRecieved -= OnChatMessageRecieved;
        ChatManager.OnMuteOrUnmuteOpponent -= OnMuteOrUnmuteOpponent;
        PSAppLifecycleEvents.OnApplicationPaused -= CloseKeyboard;
        PSAppLifecycleEvents.OnApplicationResumed -= CloseKeyboard;

        _welrerenInputfield.OnEndEdit.RemoveListener(OnEndEdit);
        _welrerenInputfield.OnValueChanged.RemoveListener(CheckAndSetChatButtonState);
    }

    #region Fields

    /// <summary>
    /// Start position in MsgList of the page that CheckAndShowChatMessages loads next; only
    /// ShowMoreButtonClicked advances it.
    /// </summary>
    private int _index = 0;

    private bool _hideKeyboard = false;

    /// <summary>
    /// Method name used by Invoke; it must match RepopulateChatScreen exactly.
    /// </summary>
    private string METHOD_REPOPULATE_CHAT_SCREEN = "RepopulateChatScreen";

    /// <summary>
    /// Delay in seconds between loading a page and reordering the container.
    /// </summary>
    private float TIME_TO_INVOKE_REPOPULATE_CHAT_SCREEN = 0.5f;

    #endregion
}
