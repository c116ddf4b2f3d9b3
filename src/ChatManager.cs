/*
 * Manages one-to-one chat between the player and opponents. It listens to the player's own node in
 * a Firebase Realtime Database for new messages and files each one into a Chat keyed by the sorted
 * pair of sync ids. It keeps the mute lists in step with the game server and schedules local
 * notifications that make bot opponents appear to chat. ChatManagerLocalData holds the persisted
 * state, which SaveContent serializes with Newtonsoft and RestoreContent reads back; restored chat
 * ids become null placeholders that GetChatObj loads on first use. Initialize must run before
 * anything else, because it creates the maps and hooks app pause/resume, game start and mute
 * events.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Library.LocalNotifications;
using MEC;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using System;
using Firebase.Database;
using SimpleJSON;

/// <summary>
/// Persisted chat state, serialized under the JsonProperty names. The constructor starts the chat
/// id list empty and every timestamp at zero, and MutedByList starts empty through its initializer.
/// MutedPlayersList is left null, and HandleFetchMutedPlayers reads null as "no list loaded yet".
/// </summary>
[Serializable]
public class ChatManagerLocalData
{
    [JsonProperty("chatIdList")]
    public List<string> ChatIdList
    {
        get => _chatIdList;
        set => _chatIdList = value;
    }

    private List<string> _chatIdList;

    /// <summary>
    /// Highest server "st" value seen by OnChildAdded; SubscribeToChatDatabase starts its query
    /// just above it.
    /// </summary>
    [JsonProperty("lastMessageRecieved")]
    public long LastMessageRecieved
    {
        get => _lastMessageRecieved;
        set => _lastMessageRecieved = value;
    }

    private long _lastMessageRecieved;

    /// <summary>
    /// Set only when a wait message is delivered straight into the chat;
    /// CheckAndScheduleBotWaitMessage passes it to PassesBasicSyncChecks with a twenty-four-hour
    /// span before doing anything.
    /// </summary>
    [JsonProperty("lastWaitBotChatSentTs")]
    public long LastWaitBotChatSentTs
    {
        get => _lastWaitBotChatSentTs;
        set => _lastWaitBotChatSentTs = value;
    }

    private long _lastWaitBotChatSentTs;

    [JsonProperty("lastChatPromptOnTopHudViewTs")]
    public long LastChatPromptOnTopHudViewTs
    {
        get => _lastChatPromptOnTopHudViewTs;
        set => _lastChatPromptOnTopHudViewTs = value;
    }

    /// <summary>
    /// Players who muted this user; HandleFetchMutedPlayers replaces its contents whenever the
    /// server reply carries the field.
    /// </summary>
    [JsonProperty("mutedByList")]
    public List<string> MutedByList
    {
        get => _mutedByList;
        set => _mutedByList = value;
    }

    private List<string> _mutedByList = new List<string>();
    
    /// <summary>
    /// Players this user muted; incoming messages from these senders are dropped and bot
    /// notifications for them are skipped.
    /// </summary>
    [JsonProperty("mutedPlayersList")]
    public List<string> MutedPlayersList
    {
        get => _mutedPlayersList;
        set => _mutedPlayersList = value;
    }

    private long _lastChatPromptOnTopHudViewTs;
    private List<string> _mutedPlayersList;

    public ChatManagerLocalData()
    {
        this._chatIdList = new List<string>();
        this._lastMessageRecieved = 0L;
        this._lastWaitBotChatSentTs = 0L;
        this._lastChatPromptOnTopHudViewTs = 0L;
    }
}

public class ChatManager : BaseGameDataManager
{
    /// <summary>
    /// Root of the chat tree; both the subscription and the inbox deletion build their paths as
    /// CHAT_DB/&lt;own sync id&gt;.
    /// </summary>
    public const string CHAT_DB = CHAT_DB_STAGING;
    private const string CHAT_DB_STAGING = "chats/chat_st";
    private const string CHAT_DB_PROD = "chats/chat";

    private const string FIRST_BOT_MESSAGE = "Hi! 👋";
    /// <summary>
    /// Pool of texts for bot wait messages; one entry is drawn at random each time a wait message
    /// is scheduled or delivered.
    /// </summary>
    private static readonly string[] WAIT_BOT_MESSAGES = {
        "Your turn", "Please play your turn", "Play fast! 😅", "Why don't you play your move 😄",
        "Waiting...", "Your Move", "Hey, pls play your move", "lets finish this game ASAP 😊", "Can we play faster",
        "its ur turn, can u play pls? 😊", "Waiting for your word", "Hey, can you play a word?", "Waiting fr u 2 play",
        "Play 😋", "I want to finish this game, lets play!!! 😅"
    };

    /// <summary>
    /// Set by Initialize; SaveContent callers and UpdateMutedLists use it.
    /// </summary>
    public static ChatManager instance { get; private set; }
    /// <summary>
    /// Keys come from GetChatId. A value may be null after RestoreContent until GetChatObj loads
    /// that chat from local storage.
    /// </summary>
    private Dictionary<string, Chat> _chatsMap;

    [JsonIgnore]
    public Dictionary<string, Chat> ChatsMap
    {
        get => _chatsMap;
        set => _chatsMap = value;
    }

    public ChatManagerLocalData ChatManagerLocalData => _chatManagerLocalData;

    private ChatManagerLocalData _chatManagerLocalData;
    /// <summary>
    /// Per-opponent time of the last chat push request. It lives in memory only: SaveContent
    /// serializes just the local data, and ResetContent clears it.
    /// </summary>
    private Dictionary<string, long> _lastPushNotifSentMap;
    /// <summary>
    /// Only the key's presence is checked, so the first bot message is attempted at most once per
    /// PlayerPrefs store.
    /// </summary>
    private const string PLAYERPREF_KEY_FIRST_BOT_CHAT_NOTIF_SCHEDULED = "firstBotChatNotifScheduled";
    private const string PLAYER_SYNC_ID = "playerSyncId";
    private const string OPPONENT_SYNC_ID = "oppSyncId";
    public const string MUTED_BY_STRING = "mutedBy";
    public const string MUTED_PLAYERS_STRING = "mutedPlayers";

    public ChatManager(long syncDuration = 0L) : base(syncDuration)
    {
    }

    ~ChatManager()
    {
        // Detaches the mute handler that Initialize attached.
        ChatManager.OnMuteOrUnmuteOpponent -= CancelFirstBotMessage;
    }

    /// <summary>
    /// All maps and the local data stay null until this runs, so it must come before FetchProgress,
    /// RestoreContent or any chat call.
    /// </summary>
    public override void Initialize()
    {
        ChatManager.instance = this;
        this._chatsMap = new Dictionary<string, Chat>();
        this._chatManagerLocalData = new ChatManagerLocalData();
        this._lastPushNotifSentMap = new Dictionary<string, long>();
        PSAppLifecycleEvents.OnApplicationPaused += OnApplicationPaused;
        GameEvents.OnMultiplayerGameStarted += OnMultiplayerGameStarted;
        PSAppLifecycleEvents.OnApplicationResumed += this.OnApplicationResumed;
        OnMuteOrUnmuteOpponent += CancelFirstBotMessage;
        base.Initialize();
    }

    /// <summary>
    /// The mute-list reply returns asynchronously through HandleServerResponse under the
    /// fetchMutedPlayers action.
    /// </summary>
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
        JSONObject jsonForFetchAllMutedUsers = new JSONObject();
        jsonForFetchAllMutedUsers.AddField(PLAYER_SYNC_ID, UserWrapper.Instance.SyncId);
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, Constants.ActionController.fetchMutedPlayers.ToString(),
            Constants.NetworkController.chat.ToString(), jsonForFetchAllMutedUsers, true);
    }

    public static Action<Message> OnChatMessageRecieved;

    private static void RaiseOnChatMessageRecieved(Message message)
    {
        OnChatMessageRecieved?.Invoke(message);
    }

    public static Action<string> OnChatUnreadCountReset;

    private static void RaiseOnChatUnreadCountReset(string oppSyncId)
    {
        OnChatUnreadCountReset?.Invoke(oppSyncId);
    }

    public static Action<MuteType> OnMuteOrUnmuteOpponent;

    public static void RaiseOnMuteOrUnmuteOpponent(MuteType muteType)
    {
        OnMuteOrUnmuteOpponent?.Invoke(muteType);
    }

    /// <summary>
    /// Returns false when the local data or the list is null, so a missing list counts as "not
    /// muted by".
    /// </summary>
    public bool CheckIfPlayerExistsInMutedByList(string syncId)
    {
        if (_chatManagerLocalData != null && _chatManagerLocalData.MutedByList != null &&
            _chatManagerLocalData.MutedByList.Contains(syncId))
        {
            return true;
        }

        return false;
    }

    public bool CheckIfPlayerExistsInMutedPlayersList(string syncId)
    {
        if (_chatManagerLocalData != null && _chatManagerLocalData.MutedPlayersList != null &&
            _chatManagerLocalData.MutedPlayersList.Contains(syncId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null list gives Unmute, so an unknown mute state never blocks chat.
    /// </summary>
    public MuteType GetMuteTypeForOpponent(string syncId)
    {
        if (_chatManagerLocalData != null && _chatManagerLocalData.MutedPlayersList != null &&
            _chatManagerLocalData.MutedPlayersList.Contains(syncId))
        {
            return MuteType.Mute;
        }

        return MuteType.Unmute;
    }

    /// <summary>
    /// Expects MutedPlayersList to be non-null. The local list is updated, the event is raised, the
    /// state is saved, and only then is the server told, so the UI and CancelFirstBotMessage see
    /// the change at once.
    /// </summary>
    public void MuteOpponent(string oppSyncId)
    {
        if (!_chatManagerLocalData.MutedPlayersList.Contains(oppSyncId))
        {
            _chatManagerLocalData.MutedPlayersList.Add(oppSyncId);
        }

        RaiseOnMuteOrUnmuteOpponent(MuteType.Mute);
        PSGameUtil.RequestSaveContent(this, true);
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, Constants.ActionController.addMutedPlayers.ToString(),
            Constants.NetworkController.chat.ToString(), GetJsonForRequest(oppSyncId), true);
    }

    /// <summary>
    /// Mirrors MuteOpponent; when the id is absent, only the event, the save and the server request
    /// happen.
    /// </summary>
    public void UnmuteOpponent(string oppSyncId)
    {
        if (_chatManagerLocalData.MutedPlayersList.Contains(oppSyncId))
        {
            _chatManagerLocalData.MutedPlayersList.Remove(oppSyncId);
        }
        
        RaiseOnMuteOrUnmuteOpponent(MuteType.Unmute);
        PSGameUtil.RequestSaveContent(this, true);
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, Constants.ActionController.removeMutedPlayers.ToString(),
            Constants.NetworkController.chat.ToString(), GetJsonForRequest(oppSyncId), true);
    }

    /// <summary>
    /// Request body shared by the add and remove mute calls: the player's and the opponent's sync
    /// ids.
    /// </summary>
    private JSONObject GetJsonForRequest(string oppSyncId)
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField(PLAYER_SYNC_ID, UserWrapper.Instance.SyncId);
        jsonObject.AddField(OPPONENT_SYNC_ID, oppSyncId);
        return jsonObject;
    }

    /// <summary>
    /// The reply envelope carries "s" as the success flag, "a" as the action name and "d" as the
    /// payload.
    /// </summary>
    public override void HandleServerResponse(string data)
    {
        JSONObject jsonObj = new JSONObject(data);
        // A failed response sets the local muted-players list to empty only while it is still null,
        // and base handling is skipped for failures.
        if (!jsonObj.GetField("s").b)
        {
            _chatManagerLocalData.MutedPlayersList = _chatManagerLocalData.MutedPlayersList ?? new List<string>();
            PSGameUtil.LoggerError("ChatsManager", "HandleServerResponse",
                "Error in HandleServerResponse; Received success status as false;");
        }
        else
        {
            Constants.ActionController action;
            // If the name doesn't parse, action keeps the enum's zero value and is handled as
            // whichever case that value matches.
            Enum.TryParse(jsonObj.GetField("a").str, out action);
            jsonObj = jsonObj.GetField("d");
            switch (action)
            {
                // Acknowledgements need no local work, because the local lists were already
                // changed before these requests were sent.
                case Constants.ActionController.addMutedPlayers:
                case Constants.ActionController.removeMutedPlayers:
                case Constants.ActionController.sendChatNotif:
                    break;
                case Constants.ActionController.fetchMutedPlayers:
                    HandleFetchMutedPlayers(jsonObj);
                    break;
                default:

                    PSGameUtil.LoggerError("ChatsManager", "HandleServerResponse",
                        "action not found. Please check the request..");

                    break;
            }

            base.HandleServerResponse(data);
        }
    }

    /// <summary>
    /// The "data" field holds JSON encoded as a string, so it is destringified and then parsed
    /// again. MutedByList is replaced whenever the field exists. MutedPlayersList is taken from the
    /// server only when the local one is still null, so local changes win: local [A] with server
    /// [A,B] stays [A].
    /// </summary>
    private void HandleFetchMutedPlayers(JSONObject jObj)
    {
        string data = jObj.GetField("data").str;
        data = PSUtil.DestringifyInnerJsonString(data);
        JSONObject jsonObject = new JSONObject(data);
        
        if (jsonObject.HasField(MUTED_BY_STRING))
        {
            JSONObject mutedByObj = jsonObject.GetField(MUTED_BY_STRING);
            // Requires MutedByList to be non-null; Clear followed by Add makes the local list an
            // exact copy of the server array.
            _chatManagerLocalData.MutedByList.Clear();
            for (int i = 0; i < mutedByObj.Count; i++)
            {
                string mutedBy = mutedByObj[i].str;
                _chatManagerLocalData.MutedByList.Add(mutedBy);
            }
        }
        
        if (_chatManagerLocalData.MutedPlayersList == null)
        {
            _chatManagerLocalData.MutedPlayersList = new List<string>();
            if (jsonObject.HasField(MUTED_PLAYERS_STRING))
            {
                JSONObject mutedPlayersObj = jsonObject.GetField(MUTED_PLAYERS_STRING);
                for (int i = 0; i < mutedPlayersObj.Count; i++)
                {
                    string mutedUser = mutedPlayersObj[i].str;
                    _chatManagerLocalData.MutedPlayersList.Add(mutedUser);
                }
            }
        }
        
        PSGameUtil.RequestSaveContent(this, true);
    }

    /// <summary>
    /// Stores the caller's list objects directly, so later changes the caller makes to them show up
    /// here.
    /// </summary>
    public void UpdateMutedLists(List<string> updatedMutedByList, List<string> updatedMutedPlayersList)
    {
        _chatManagerLocalData.MutedByList = updatedMutedByList;
        _chatManagerLocalData.MutedPlayersList = updatedMutedPlayersList;
        PSGameUtil.RequestSaveContent(instance, true);
    }

    /// <summary>
    /// The player is back in the app, so the pending wait notification is dropped; the next pause
    /// may schedule a new one.
    /// </summary>
    private void OnApplicationResumed()
    {
        CancelBotWaitChatMessageNotif();
    }

    private void CancelBotWaitChatMessageNotif()
    {
        // Same id that CheckAndScheduleBotWaitMessage uses when scheduling the wait notification.
        LocalNotificationManager.instance.CancelNotification(-44);
    }

    /// <summary>
    /// Cancels the first bot message notification only on a Mute event, and only when the bot
    /// recorded by CheckAndSendFirstBotMessage is now in the muted list.
    /// </summary>
    private void CancelFirstBotMessage(MuteType muteType)
    {
        if (muteType == MuteType.Mute && !string.IsNullOrEmpty(_firstBotMessageSyncId) &&
            _chatManagerLocalData.MutedPlayersList.Contains(_firstBotMessageSyncId))
        {
            LocalNotificationManager.instance.CancelNotification(-43);
        }
    }

    /// <summary>
    /// On pause, the player's inbox node is cleared, a bot wait message may be scheduled, and all
    /// state is saved.
    /// </summary>
    private void OnApplicationPaused()
    {
        DeleteSelfChatForUser();
        CheckAndScheduleBotWaitMessage();
        PSGameUtil.RequestSaveContent(instance, true);
    }

    /// <summary>
    /// RefId of the bot whose first message was scheduled; it stays empty until
    /// CheckAndSendFirstBotMessage schedules one.
    /// </summary>
    private string _firstBotMessageSyncId = "";

    /// <summary>
    /// Current listener, kept so that its handler can be detached before a new subscription.
    /// </summary>
    private Query _chatQuery;

    #region Send & Recieve Chat Messages

    /// <summary>
    /// Does nothing until Firebase reports it is initialized. An empty sync id is logged, and both
    /// helpers then return early, so no listener is attached.
    /// </summary>
    public void SubscribeForNewData()
    {
        if (!FirebaseDynamicLinks.firebaseInitialized)
        {
            return;
        }

        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            PSGameUtil.LoggerError("ChatsManager", "SubscribeForNewData",
                "User syncid is empty or null when subscribing for chat data");
        }

        // Unsubscribing resets LastMessageRecieved to 0, so the new query starts at st 1 and
        // replays every message still under the node; OnChildAdded drops those already stored
        // under the same timestamp.
        UnsubscribeToChatDatabase();
        SubscribeToChatDatabase();
    }

    private void SubscribeToChatDatabase()
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }

        // Orders by server timestamp and starts one past the last one seen. For example,
        // LastMessageRecieved 1000 gives StartAt(1001), so only later messages raise ChildAdded.
        _chatQuery = FirebaseDatabase.DefaultInstance.GetReference(CHAT_DB + "/" + UserWrapper.Instance.SyncId)
            .OrderByChild("st").StartAt(_chatManagerLocalData.LastMessageRecieved + 1);
        _chatQuery.ChildAdded += OnChildAdded;
    }

    private void UnsubscribeToChatDatabase()
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }

        if (_chatQuery != null)
        {
            _chatQuery.ChildAdded -= OnChildAdded;
            _chatQuery = null;
        }
        _chatManagerLocalData.LastMessageRecieved = 0;
    }

    /// <summary>
    /// Each message must carry "st" as a boxed long, or the cast throws. The high-water mark moves
    /// before parsing and filtering, so dropped messages still advance it.
    /// </summary>
    private void OnChildAdded(object sender, ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            PSGameUtil.LoggerError("ChatsManager", "OnChildAdded", "Error is : " + args.DatabaseError.Message);
            return;
        }

        DataSnapshot dataSnapshot = args.Snapshot;
        Dictionary<string, object> data = (Dictionary<string, object>)dataSnapshot.Value;
        long st = (long)data["st"];

        if (st > _chatManagerLocalData.LastMessageRecieved)
        {
            _chatManagerLocalData.LastMessageRecieved = st;
        }

        Message message = Message.ParseMessageFromFirebaseData(data);

        if (message == null)
        {
            return;
        }

        message.Synced = true;
        // The chat is looked up by sender; for a sender never seen before, a new empty Chat is
        // created and recorded.
        Chat chat = GetChatObj(message.SenderSyncId);

        // The key becomes the server timestamp, so two messages with the same st keep only the
        // first.
        message.Ts = st;

        // A message is stored only if its timestamp is new, the muted list has been loaded and the
        // sender isn't muted. While MutedPlayersList is null, every incoming message is skipped.
        if (!chat.ChatLocalData.MsgList.ContainsKey(message.Ts) && _chatManagerLocalData.MutedPlayersList != null && !_chatManagerLocalData.MutedPlayersList.Contains(message.SenderSyncId))
        {
            // The player's own messages don't raise the unread count.
            if (!message.SenderSyncId.Equals(UserWrapper.Instance.SyncId))
            {
                chat.ChatLocalData.UnreadCount++;
            }

            chat.ChatLocalData.MsgList.Add(message.Ts, message);
            RaiseOnChatMessageRecieved(message);
        }
    }

    /// <summary>
    /// Three cases: an entry that is already loaded is returned; a null placeholder from
    /// RestoreContent is built and filled by LoadChatFromLocal; an unknown id goes to
    /// CreateNewChat, which starts empty without reading local storage.
    /// </summary>
    public Chat GetChatObj(string oppSyncId)
    {
        string chatId = GetChatId(oppSyncId);

        if (_chatsMap.ContainsKey(chatId))
        {
            Chat chat = _chatsMap[chatId];
            if (chat == null)
            {
                chat = new Chat(oppSyncId);
                chat.LoadChatFromLocal();
                _chatsMap[chatId] = chat;
            }

            return _chatsMap[chatId];
        }

        return CreateNewChat(oppSyncId);
    }

    private Chat CreateNewChat(string oppSyncId)
    {
        Chat chat = null;
        string chatId = GetChatId(oppSyncId);

        if (_chatsMap.ContainsKey(chatId))
        {
            return _chatsMap[chatId];
        }

        chat = new Chat(oppSyncId);
        RecordChatEntry(chatId, chat);

        return chat;
    }

    /// <summary>
    /// Adds to the map and to ChatIdList together, so the saved id list names every chat in the
    /// map; an id already present is ignored.
    /// </summary>
    private void RecordChatEntry(string chatId, Chat chat)
    {
        if (!_chatsMap.ContainsKey(chatId))
        {
            _chatsMap.Add(chatId, chat);
            _chatManagerLocalData.ChatIdList.Add(chatId);
        }
    }

    /// <summary>
    /// Sorting makes the id the same from both sides: own "m9" with opponent "b2", or the reverse,
    /// both give "b2,m9".
    /// </summary>
    public string GetChatId(string oppSyncId)
    {
        string[] chatUserIds = {UserWrapper.Instance.SyncId, oppSyncId};
        StringBuilder chatIdBuilder = new StringBuilder();
        Array.Sort(chatUserIds);
        for (var i = 0; i < chatUserIds.Length; i++)
        {
            // The test looks at the builder's contents, not at the index. If the first sorted id
            // is empty, no comma is added: "" and "x" give "x".
            if (string.IsNullOrEmpty(chatIdBuilder.ToString()))
            {
                chatIdBuilder.Append(chatUserIds[i]);
            }
            else
            {
                chatIdBuilder.Append(",");
                chatIdBuilder.Append(chatUserIds[i]);
            }
        }

        return chatIdBuilder.ToString();
    }

    /// <summary>
    /// Saves this chat at once, so the zero count survives even without a full SaveContent.
    /// </summary>
    public void ResetChatUnreadCount(string oppSyncId)
    {
        Chat chat = GetChatObj(oppSyncId);
        chat.ChatLocalData.UnreadCount = 0;
        RaiseOnChatUnreadCountReset(oppSyncId);
        chat.SaveChatLocally();
    }

    /// <summary>
    /// Writes every loaded chat to its own local store first, skipping null placeholders, and then
    /// returns only the manager's local data as JSON.
    /// </summary>
    public override JSONObject SaveContent(int index)
    {
        SaveChats();
        string data = JsonConvert.SerializeObject(_chatManagerLocalData);
        return new JSONObject(data);
    }

    private void SaveChats()
    {
        foreach (var chatEntry in _chatsMap)
        {
            Chat chatObj = chatEntry.Value;
            if (chatObj != null)
            {
                chatObj.SaveChatLocally();
            }
        }
    }

    /// <summary>
    /// Replaces the local data with the saved copy. Each listed chat id that has no map entry gets
    /// a null placeholder, which GetChatObj loads later.
    /// </summary>
    public override void RestoreContent(JSONObject obj, int index)
    {
        _chatManagerLocalData = JsonConvert.DeserializeObject<ChatManagerLocalData>(obj.Print(false));

        var chatCount = _chatManagerLocalData.ChatIdList.Count;

        for (var i = 0; i < chatCount; i++)
        {
            var chatId = _chatManagerLocalData.ChatIdList[i];
            if (!_chatsMap.ContainsKey(chatId))
            {
                RecordChatEntry(chatId, null);
            }
        }
    }

    /// <summary>
    /// Clears the chats, the local data and the push throttle map; the Firebase listener in
    /// _chatQuery is not touched.
    /// </summary>
    public override JSONObject ResetContent()
    {
        _chatsMap = new Dictionary<string, Chat>();
        _chatManagerLocalData = new ChatManagerLocalData();
        _lastPushNotifSentMap = new Dictionary<string, long>();
        return new JSONObject();
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, "none");
    }

    /// <summary>
    /// Removes the whole CHAT_DB/&lt;own sync id&gt; node without waiting; messages already
    /// received remain in the local chats.
    /// </summary>
    private void DeleteSelfChatForUser()
    {
        var databaseReference = FirebaseDB.getDBRef();

        if (!string.IsNullOrEmpty(UserWrapper.Instance.SyncId) && databaseReference != null)
        {
            databaseReference.Child(CHAT_DB).Child(UserWrapper.Instance.SyncId).RemoveValueAsync();
        }
    }

    #endregion

    private void OnMultiplayerGameStarted(MultiPlayerGame mpGame)
    {
        if (mpGame == null)
        {
            return;
        }

        CheckAndSendFirstBotMessage(mpGame);
    }

    /// <summary>
    /// When Experiments.NotificationsOptsV2 is 1, the text is only the message; otherwise it is
    /// "&lt;first name&gt; : &lt;message&gt;".
    /// </summary>
    private string GetChatNotifText(string chatMessage, string senderName)
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return chatMessage;
        }

        var notifText = new StringBuilder();
        notifText.Append(Util.GetFirstName(senderName));
        notifText.Append(" : ");
        notifText.Append(chatMessage);
        return notifText.ToString();
    }

    /// <summary>
    /// Leaves when the PlayerPrefs key exists, the game has no bot, it is an instant bot game or a
    /// BOT_START game, the FTUE step has been played, or the opponent is muted. Otherwise it
    /// schedules notification -43 with the value 2 and records the bot's RefId so that muting can
    /// cancel it.
    /// </summary>
    private void CheckAndSendFirstBotMessage(MultiPlayerGame mpGame)
    {
        if (PlayerPrefs.HasKey(PLAYERPREF_KEY_FIRST_BOT_CHAT_NOTIF_SCHEDULED) || !mpGame.Bot ||
            mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT ||
            mpGame.GetGameType == MultiPlayerGame.GameType.BOT_START || FTUEManager.Instance.isFTUEPlayed("botFirstChatMessage") || CheckIfPlayerExistsInMutedPlayersList(mpGame.OpponentPlayer.PlayerId))
        {
            return;
        }

        var opponentPlayer = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId(), false);

        // The key is set before scheduling, so later failures still count as the one attempt.
        PlayerPrefs.SetInt(PLAYERPREF_KEY_FIRST_BOT_CHAT_NOTIF_SCHEDULED, 0);
        PlayerPrefs.Save();
        BotChatNotif botChatNotif = new BotChatNotif(-43, 2,
            GetChatNotifText(FIRST_BOT_MESSAGE, opponentPlayer.Name),
            opponentPlayer.RefId, FIRST_BOT_MESSAGE, opponentPlayer.Name);
        LocalNotificationsV2.Instance.ScheduleLocalNotif(botChatNotif, true);
        CheckAndSetupBotChatMessageForIos(opponentPlayer.RefId, FIRST_BOT_MESSAGE, -43);
        _firstBotMessageSyncId = opponentPlayer.RefId;
    }

    /// <summary>
    /// Injects the bot's text as if the bot had sent it, using the local time in ms, and raises the
    /// chat's unread count.
    /// </summary>
    public void ProcessBotChatMessageFromLocalNotif(string oppSyncId, string message)
    {
        string chatId = GetChatId(oppSyncId);
        Message nMessage = new Message(oppSyncId, message, PSUtil.GetCurrentLocalTimestampInMs(), chatId);
        Chat chatObj = GetChatObj(oppSyncId);
        chatObj.SendChatMessage(nMessage);
        chatObj.ChatLocalData.UnreadCount++;
    }

    /// <summary>
    /// Throttles pushes per opponent using ChatPushNotifInterval.notifInterval in minutes; for
    /// example, 5 gives a 300-second window. A blocked push is counted by Track and not sent.
    /// </summary>
    public void SendChatPushNotif(string oppSyncId, string message)
    {
        var now = PSUtil.GetCurrentTimestamp();

        if (_lastPushNotifSentMap.ContainsKey(oppSyncId))
        {
            var lastPushNotifSentTime = _lastPushNotifSentMap[oppSyncId];

            if (!PSUtil.PassesBasicSyncChecks(lastPushNotifSentTime,
                    Constants.SECONDS_IN_A_MINUTE * RuntimeWrapper.ChatPushNotifInterval.notifInterval))
            {
                Track.TrackCounter("push", "not_sent", "", "chat", "sent_recently", "real_player", "text", "",
                    "");
                return;
            }
        }

        // The send time is recorded before the request, so a failed request still starts the
        // throttle window.
        if (_lastPushNotifSentMap.ContainsKey(oppSyncId))
        {
            _lastPushNotifSentMap[oppSyncId] = now;
        }
        else
        {
            _lastPushNotifSentMap.Add(oppSyncId, now);
        }

        JSONObject json = new JSONObject();
        json.AddField(OPPONENT_SYNC_ID, oppSyncId);
        json.AddField("message", message);
        json.AddField("senderSyncId", UserWrapper.Instance.SyncId);
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(Constants.GAME_SERVER, Constants.ActionController.sendChatNotif.ToString(),
            Constants.NetworkController.chat.ToString(), json, true);
    }

    /// <summary>
    /// Runs at most once per twenty-four hours after the last immediate delivery. Any pending wait
    /// notification is cancelled, and one eligible bot game is picked from those waiting on the
    /// player's move. The bot's message is then either scheduled for one hour after the player's
    /// last move or delivered at once.
    /// </summary>
    public void CheckAndScheduleBotWaitMessage()
    {
        if (!PSUtil.PassesBasicSyncChecks(_chatManagerLocalData.LastWaitBotChatSentTs, Constants.twentyFourHoursInSeconds))
        {
            return;
        }
        
        CancelBotWaitChatMessageNotif();
        List<MultiPlayerGame> mpGamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        if (mpGamesList == null || mpGamesList.Count == 0)
        {
            return;
        }

        var mpGamesCount = mpGamesList.Count;
        List<MultiPlayerGame> eligibleBotGamesList = new List<MultiPlayerGame>();

        for (var i = 0; i < mpGamesCount; i++)
        {
            var mpGame = mpGamesList[i];

            // Eligible games are bot games that have reached round 1 or later and are not instant
            // bot games.
            if (!mpGame.Bot || mpGame.RoundNo < 1 ||
                mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
            {
                continue;
            }

            eligibleBotGamesList.Add(mpGame);
        }

        if (eligibleBotGamesList == null || eligibleBotGamesList.Count == 0)
        {
            return;
        }

        string botSyncId = "";
        // After sorting with MultiPlayerGame.CompareToIncreasing, the first game is the one used.
        eligibleBotGamesList.Sort(MultiPlayerGame.CompareToIncreasing);
        MultiPlayerGame botGame = eligibleBotGamesList[0];
        botSyncId = botGame.GetOpponentRefId();
        long oneHourInSeconds = Constants.SECONDS_IN_AN_HOUR;
        // In seconds. Example: the last move was 1200 s ago, so 3600 - 1200 = 2400 s, which gives a
        // 40-minute delay.
        long lastPlayedTime = PSUtil.GetCurrentTimestamp() - botGame.CurrentPlayer.LastPlayedTimeStamp;
        var deltaInMins = 0;
        var secondsToTrigger = oneHourInSeconds - lastPlayedTime;

        if (secondsToTrigger < 0)
        {
            deltaInMins = 0;
        }
        else
        {
            // Integer division rounds down: 2400 s gives 40, but 59 s gives 0, which takes the
            // immediate-delivery path.
            deltaInMins = (int) (secondsToTrigger / Constants.SECONDS_IN_A_MINUTE);
        }

        var botProfile = ProfileManager.profileManager.GetProfile(botSyncId, false);

        if (botProfile == null)
        {
            PSGameUtil.LogException("ChatsManager", "CheckAndScheduleBotWaitMessage",
                "Opponent profile Data Was Null",
                new NullReferenceException());
            return;
        }

        // Drawn before the mute check, so a muted bot simply leaves the draw unused.
        var waitMessageForBot = WAIT_BOT_MESSAGES[PSUtil.GetRandomIntInRange(0, WAIT_BOT_MESSAGES.Length)];

        if (CheckIfPlayerExistsInMutedPlayersList(botProfile.RefId))
        {
            return;
        }

        // Uses the same notification id that OnApplicationResumed cancels, so returning to the app
        // before it fires suppresses it.
        if (deltaInMins > 0)
        {
            BotChatNotif botChatNotif = new BotChatNotif(-44, deltaInMins,
                GetChatNotifText(waitMessageForBot, botProfile.Name),
                botProfile.RefId, waitMessageForBot, botProfile.Name);
            LocalNotificationsV2.Instance.ScheduleLocalNotif(botChatNotif, true);
            CheckAndSetupBotChatMessageForIos(botSyncId, waitMessageForBot, -44);
        }
        else
        {
            // Only this path sets the twenty-four-hour gate; a scheduled notification leaves it
            // unchanged.
            _chatManagerLocalData.LastWaitBotChatSentTs = PSUtil.GetCurrentTimestamp();
            ProcessBotChatMessageFromLocalNotif(botSyncId, waitMessageForBot);
            ChatUIController.instance.CheckAndSendChatInGameNotif(botProfile.RefId);
        }

        // Reached only when a message was scheduled or delivered; afterwards the game is flagged
        // to force a bot move and the periodic update runs.
        botGame.ForceBotMovePerGame = true;
        MultiplayerGameDataManager.instance.OnPeriodicUpdate();
    }

    private void CheckAndSetupBotChatMessageForIos(string botSyncId, string botMessageText, int notifId)
    {
    }

    /// <summary>
    /// SOLO_BOT games never unlock chat. Otherwise chat is open when the versus stats say so, or
    /// when either the current player's last move or the game has passed round 0. LastPlayedMove
    /// must be non-null to reach that check.
    /// </summary>
    public bool IsChatUnlockedForUser(string oppSyncId, MultiPlayerGame mpGame)
    {
        if (mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            return false;
        }

        var versusStats = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(oppSyncId);

        if (versusStats != null && versusStats.PlayerChatUnlocked ||
            mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo > 0 || mpGame.RoundNo > 0)
        {
            return true;
        }

        return false;
    }

    public enum MuteType
    {
        Mute = 0,
        Unmute = 1
    }
}

/// <summary>
/// One chat line. It uses the same four keys for the JSON it writes and the database dictionary it
/// parses.
/// </summary>
public class Message
{
    private const string CHAT_ID = "chatId";
    private const string MESSAGE = "msg";
    private const string SENDER_SYNC_ID = "senderSyncId";
    private const string TIMESTAMP = "ts";

    public string SenderSyncId
    {
        get => _senderSyncId;
        set => _senderSyncId = value;
    }

    public string ChatId
    {
        get => _chatId;
        set => _chatId = value;
    }

    public string Msg
    {
        get => _msg;
        set => _msg = value;
    }

    public long Ts
    {
        get => _ts;
        set => _ts = value;
    }

    public bool Synced
    {
        get => _synced;
        set => _synced = value;
    }

    public object St
    {
        get => _st;
        set => _st = value;
    }

    private string _senderSyncId;
    private string _chatId;
    private string _msg;

    private long _ts;
    private bool _synced;
    private object _st;
    private bool _isChatUnlocked;

    public Message()
    {
    }

    /// <summary>
    /// The sender is always the current user, and ChatId stays null.
    /// </summary>
    public Message(string msg, long timestamp)
    {
        this._senderSyncId = UserWrapper.Instance.SyncId;
        this._msg = msg;
        this._ts = timestamp;
    }

    public Message(string refid, string msg, long timestamp, string chatId)
    {
        _chatId = chatId;
        this._senderSyncId = refid;
        this._msg = msg;
        this._ts = timestamp;
    }

    /// <summary>
    /// Writes into the JSONObject passed in and returns that same object, so callers can chain or
    /// add fields to it.
    /// </summary>
    public JSONObject ConvertToJsonObject(JSONObject jObj)
    {
        jObj.AddField(CHAT_ID, _chatId);
        jObj.AddField(SENDER_SYNC_ID, _senderSyncId);
        jObj.AddField(MESSAGE, _msg);
        jObj.AddField(TIMESTAMP, _ts);

        return jObj;
    }

    /// <summary>
    /// All four keys must be present, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public static Message ParseMessageFromFirebaseData(Dictionary<string, object> dict)
    {
        string chatId = dict[CHAT_ID].ToString();
        string msg = dict[MESSAGE].ToString();
        string refId = dict[SENDER_SYNC_ID].ToString();
        long timestamp = 0;
        // An unparsable timestamp leaves 0; OnChildAdded overwrites Ts with the server "st"
        // anyway.
        long.TryParse(dict[TIMESTAMP].ToString(), out timestamp);
        return new Message(refId, msg, timestamp, chatId);
    }
}
