/*
 * Connects the game to Firebase Cloud Messaging and turns incoming push payloads into game-state
 * updates or screen changes. Once Firebase is ready, InitializeFirebaseNotifs attaches the
 * messaging handlers and asks for the current token. Each token is stored on the game instance,
 * saved and synced to the server. Data payloads (from foreground messages or from lists raised
 * through onNotifDataReceived) are routed by key to handlers that update multiplayer games, chat
 * mutes, friends or in-game notifications. Click payloads either navigate at once or wait in
 * pushNotifClickData until RaiseOnPostProcessPushNotifClick replays them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StateMachine;
using UnityEngine;
using Firebase;
using Firebase.Analytics;
using Firebase.Extensions;
using Firebase.Messaging;
using Obsario.DataEntities;
using Obsario.Util;
using PSSocialIntegration;
using UnityEngine.Events;
using DG.Tweening;

public class FirebaseNotificationInitializer : BaseMonoGameDataManager
{
    /// <summary>
    /// Carries a list of JSON object strings, a callback to run after the list is handled, and
    /// whether click payloads act now or are stored. Awake subscribes NotifDataHandler to it.
    /// </summary>
    public static Action<List<string>, Action, bool> onNotifDataReceived;
    public static Action onPostProcessNotifClick;
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened component.
    /// </summary>
    public static FirebaseNotificationInitializer instance { get; private set; }
    /// <summary>
    /// Static so it outlives any single instance; once it is cleared, a later
    /// InitializeFirebaseNotifs does nothing until OnDestroy detaches the handlers and sets it
    /// again, so the messaging handlers are never attached twice.
    /// </summary>
    public static bool initializationNeeded = true;

    //Data Keys
    readonly string NO_INTENT = "noIntent";
    readonly string NUDGE_DATA = "nudgeData";
    readonly string MOVE_DATA = "moveData";
    readonly string START_GAME_DATA = "startGameData";
    readonly string MP_GAME_VERSION = "mpv";
    readonly string SHOW_GAMEBOARD = "showGameboard";
    readonly string GAME_OVER_DATA = "gameOverData";
    readonly string ERROR_INFO = "infoNotifData";
    /// <summary>
    /// Game ids in payload JSON are read from "id" first and from "Id" (ALT_ID) only when "id" is
    /// absent.
    /// </summary>
    readonly string GAME_ID = "gameId";
    readonly string ID = "id";
    readonly string ALT_ID = "Id";
    readonly string MESSAGE = "message";
    readonly string DISPLAY_TYPE = "displayType";
    /// <summary>
    /// Compared against the displayType value of an info payload to pick the photo-upload failure
    /// path instead of an error notif.
    /// </summary>
    readonly string PROFILE_UPLOAD_ERROR_TYPE = "profileimage_upload_error";
    readonly string GAME_TO_LAUNCH = "gameToLaunch";
    readonly string SHOW_CHAT_SENDER_GAMEBOARD = "showChatSenderGameboard";
    readonly string SHOW_FRIENDS_SCREEN = "showFriendsScreen";
    /// <summary>
    /// Holds a Base64 string of UTF-8 JSON for a whole game; DecodeAndUpdateMpGameFromEncodedJson
    /// decodes it.
    /// </summary>
    readonly string ENCODED_MPGAME_DATA = "MpGame";
    readonly string MUTE_DATA = "mute";
    readonly string FRIEND_DATA = "friendData";
    readonly string PROFILE_DATA = "profileData";

    /// <summary>
    /// Holds one deferred click payload. A later deferred click replaces it rather than merging,
    /// and it is emptied after PostProcessNotifClick runs it.
    /// </summary>
    private Dictionary<string, string> pushNotifClickData = new Dictionary<string, string>();
    /// <summary>
    /// Only called from InitializeFirebaseNotifs behind the initializationNeeded guard, so the
    /// handlers are attached once per OnDestroy cycle.
    /// </summary>
    private void InitFirebaseMessagingEvents()
    {
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }

    /// <summary>
    /// Requests the current token directly, and on success routes it through OnTokenReceived with a
    /// null sender, so a fetched token and a pushed token share the same store, save and sync path.
    /// ContinueWithOnMainThread runs the callback on Unity's main thread, where game objects may be
    /// touched.
    /// </summary>
    private void GetFirebasePushIdToken()
    {
        FirebaseMessaging.GetTokenAsync().ContinueWithOnMainThread(task =>
        {
            // IsCompleted is also true for canceled and faulted tasks, so both must be excluded
            // before reading Result.
            if (task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
            {
                OnTokenReceived(null, new TokenReceivedEventArgs(task.Result));
            }

            if (task.IsCanceled)
            {
                PSGameUtil.LoggerError("FirebaseNotificationInitializer", "GetFirebasePushIdToken", "task to get the firebase push id token is canceled");
            }

            if (task.IsFaulted)
            {
                PSGameUtil.LoggerError("FirebaseNotificationInitializer", "GetFirebasePushIdToken", "task to get the firebase push id token is faulted");
            }
        });
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Does nothing while FirebaseDynamicLinks.firebaseInitialized is false, so a caller must call
    /// again once Firebase is ready. Handlers are attached before the token request so a token
    /// pushed meanwhile is not missed.
    /// </summary>
    public void InitializeFirebaseNotifs()
    {
        if (initializationNeeded && FirebaseDynamicLinks.firebaseInitialized)
        {
            InitFirebaseMessagingEvents();

            GetFirebasePushIdToken();

            initializationNeeded = false;
        }
    }

    /// <summary>
    /// Defaults processClicks to true; NotifDataHandler's own default of false never applies here
    /// because the delegate always passes the value.
    /// </summary>
    public static void RaiseOnNotifDataReceived(List<string> data, Action postNotifHandlerExecution, bool processClicks = true)
    {
        onNotifDataReceived?.Invoke(data, postNotifHandlerExecution, processClicks);
    }

    public static void RaiseOnPostProcessPushNotifClick()
    {
        onPostProcessNotifClick?.Invoke();
    }

    /// <summary>
    /// The delegates are static, so each Awake adds another subscription to them.
    /// </summary>
    void Awake()
    {
        instance = this;
        onNotifDataReceived += NotifDataHandler;
        onPostProcessNotifClick += PostProcessNotifClick;
    }

    /// <summary>
    /// When nothing was stored, ProcessPushNotifClick matches no key and does nothing. Clearing
    /// afterwards makes IsPushNotifClickToBeProcessed report false again.
    /// </summary>
    void PostProcessNotifClick()
    {
        ProcessPushNotifClick(pushNotifClickData);
        pushNotifClickData.Clear();
    }

    /// <summary>
    /// Entries are checked for click keys first, so an entry with both click and data keys is
    /// treated only as a click. Data entries are handled only when the app is loaded and visible
    /// and are otherwise skipped. With processClicks false, several click entries leave only the
    /// last one stored. The callback runs after the loop even if every entry is skipped, but a null
    /// or empty list returns before reaching it.
    /// </summary>
    void NotifDataHandler(List<string> notifDataList, Action postNotifHandlerExecution = null, bool processClicks = false)
    {
        if (notifDataList == null || (notifDataList.Count == 0)) return;
        int dataCount = notifDataList.Count;
        for (int i = 0; i < dataCount; i++)
        {
            string notifDataDictStr = notifDataList[i];

            // "noIntent" marks an entry with no payload to act on.
            if (string.IsNullOrEmpty(notifDataDictStr) || notifDataDictStr.Equals(NO_INTENT)) continue;
            JSONObject notifDataJson = new JSONObject(notifDataDictStr);
            var dataDict = notifDataJson.ToDictionary();

            if (dataDict == null)
            {
                PSGameUtil.LogException("FirebaseNotificationInitializer", "NotifDataHandler", "Data dictionary was null", new Exception("Notif data was null"));
                continue;
            }

            if (dataDict.ContainsKey(SHOW_GAMEBOARD) || dataDict.ContainsKey(GAME_TO_LAUNCH) || dataDict.ContainsKey(SHOW_CHAT_SENDER_GAMEBOARD) || dataDict.ContainsKey(SHOW_FRIENDS_SCREEN))
            {
                if (processClicks)
                {
                    ProcessPushNotifClick(dataDict);
                }
                else
                {
                    // The parsed dictionary itself is stored, so the Clear in
                    // PostProcessNotifClick empties that same object.
                    pushNotifClickData = dataDict;
                }
            }
            else if (UIController.AppLoaded && PSAppLifecycleEvents.instance.AppVisible)
            {
                ProcessPushNotifData(dataDict);
            }
        }
        if (postNotifHandlerExecution != null)
            postNotifHandlerExecution.Invoke();
    }

    public bool IsPushNotifClickToBeProcessed
    {
        get
        {
            return pushNotifClickData.Keys.Count > 0;
        }
    }

    /// <summary>
    /// With no Game.GameInstance the token is not stored anywhere. Otherwise the PushId is saved
    /// locally with a forced save before the server sync is raised.
    /// </summary>
    private void OnTokenReceived(object sender, TokenReceivedEventArgs e)
    {
        if (Game.GameInstance == null)
            return;

        Game.GameInstance.PushId = e.Token;
        PSEngineEvents.RaiseForceSave(Game.GameInstance, true);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
    }

    /// <summary>
    /// The payload is copied into a new dictionary before handling. Messages arriving before
    /// UIController.AppLoaded are not handled; unlike NotifDataHandler, visibility is not checked.
    /// </summary>
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Dictionary<string, string> d = new Dictionary<string, string>(e.Message.Data);
        
        if (UIController.AppLoaded)
        {
            ProcessPushNotifData(d);
        }
    }

    /// <summary>
    /// Keys are tested in a fixed priority order and only the first match is handled; a payload
    /// with none of them is ignored. Any exception is logged with the whole payload flattened using
    /// "[:]" and "[*]" as separators.
    /// </summary>
    public void ProcessPushNotifData(Dictionary<string, string> d)
    {
        try
        {
            if (d.ContainsKey(NUDGE_DATA))
                ProcessNudgeData(d);
            else if (d.ContainsKey(START_GAME_DATA))
                ProcessGameStart(d);
            else if (d.ContainsKey(MOVE_DATA))
                ProcessMoveData(d);
            else if (d.ContainsKey(GAME_OVER_DATA))
                ProcessGameOverData(d);
            else if (d.ContainsKey(ERROR_INFO))
                ProcessKeyInfoNotifData(d);
            else if (d.ContainsKey(MUTE_DATA))
                ProcessMutePlayers(d);
            else if (d.ContainsKey(FRIEND_DATA))
                ProcessFriendData(d);
        }
        catch (Exception e)
        {
            string message = PSUtil.ConvertAnyDictToString(d, "[:]", "[*]");
            PSGameUtil.LogException("FirebaseNotificationInitializer", "HandleNotifData", "Error in handling firebase notif data :" + message, e);
        }
    }

    /// <summary>
    /// The friend's profile arrives as Base64-encoded UTF-8 JSON. Backslashes are stripped before
    /// parsing, the profile is added to ProfileManager's map, and its RefId is inserted at the
    /// front of FriendedByList unless already present. This keeps the newest first and avoids
    /// duplicates. A payload without profileData changes nothing.
    /// </summary>
    private void ProcessFriendData(Dictionary<string, string> data)
    {
        try
        {
            if (data.ContainsKey(PROFILE_DATA))
            {
                string encodedProfileData = data[PROFILE_DATA];
                var bytes = Convert.FromBase64String(encodedProfileData);
                var decodedProfile = System.Text.Encoding.UTF8.GetString(bytes);

                ProfileData profileData = new ProfileData("", "", "", (int)SocialNetwork.ObsaRio);
                JSONObject profileDataJson = new JSONObject(decodedProfile.Replace("\\", ""));
                profileData.SetProfileData(profileDataJson);
                ProfileManager.profileManager.AddProfileToMap(profileData, true);

                if (FriendsDataManager.FriendsDataManagerInstance != null && FriendsDataManager.FriendsDataManagerInstance.FriendedByList != null && !FriendsDataManager.FriendsDataManagerInstance.FriendedByList.Contains(profileData.RefId))
                {
                    FriendsDataManager.FriendsDataManagerInstance.FriendedByList.Insert(0, profileData.RefId);
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessFriendData", "Error in processing add friend data : " + PSUtil.ConvertAnyDictToString(data, "[:]", "[*]"), e);
        }   
    }

    /// <summary>
    /// Uses the same click keys, in the same order, that NotifDataHandler checks.
    /// ProcessShowGameboard, ProcessGameToLaunch and ProcessAddFriendNotif have no catch of their
    /// own, so exceptions they throw reach this method's caller.
    /// </summary>
    public void ProcessPushNotifClick(Dictionary<string, string> data)
    {
        if (data.ContainsKey(SHOW_GAMEBOARD))
            ProcessShowGameboard(data);
        else if (data.ContainsKey(GAME_TO_LAUNCH))
            ProcessGameToLaunch(data);
        else if (data.ContainsKey(SHOW_CHAT_SENDER_GAMEBOARD))
            ProcessChatPushNotif(data);
        else if (data.ContainsKey(SHOW_FRIENDS_SCREEN))
            ProcessAddFriendNotif(data);
    }

    private void ProcessAddFriendNotif(Dictionary<string, string> d)
    {
        FriendsUIController.instance.ShowFriendsScreen();
    }

    /// <summary>
    /// The game is looked up in the open list, then the completed list. Its data comes from the
    /// first available source. An inline payload with both "pm" and "opm" is restored directly.
    /// Failing that, a Base64 game under "MpGame" is decoded. Otherwise the game is fetched from
    /// the server, by object if known or by id if not.
    /// </summary>
    private void ProcessGameStart(Dictionary<string, string> data)
    {
        try
        {
            string gameStartDataStr = data[START_GAME_DATA];
            // Removes escaping from JSON nested inside a string, so {\"id\":\"g1\"} parses as
            // {"id":"g1"}; every backslash is removed, including any inside a value.
            gameStartDataStr = gameStartDataStr.Replace("\\", "");

            JSONObject gameStartDataObj = new JSONObject(gameStartDataStr);
            string gameId = "";

            if (gameStartDataObj.HasField(ID))
                gameId = gameStartDataObj.GetField(ID).str;
            else
                gameId = gameStartDataObj.HasField("Id") ? gameStartDataObj.GetField("Id").str : "";

            MultiPlayerGame mpGame = MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(gameId);
            if (mpGame == null)
                mpGame = MultiplayerGameDataManager.instance.GetMpgameFromCompletedGamesList(gameId);

            if (gameStartDataObj.HasField("pm") && gameStartDataObj.HasField("opm"))
            {
                if (mpGame != null)
                {
                    mpGame.RestoreContent(gameStartDataObj, 0, 2, false, false);
                    MultiplayerGameDataManager.instance.UpdateAssociatedLists(mpGame, 0);
                }
                else
                {
                    // An unknown game with inline data becomes a new MultiPlayerGame; a save is
                    // requested before it is added to the associated lists.
                    mpGame = new MultiPlayerGame();
                    mpGame.RestoreContent(gameStartDataObj, -1, 2, false, false);
                    PSGameUtil.RequestSaveContent(MultiplayerGameDataManager.instance, false);
                    MultiplayerGameDataManager.instance.UpdateAssociatedLists(mpGame, 0);
                }
            }
            else
            {
                if (data.ContainsKey(ENCODED_MPGAME_DATA))
                {
                    var encodedMpGameJson = data[ENCODED_MPGAME_DATA];
                    DecodeAndUpdateMpGameFromEncodedJson(mpGame, encodedMpGameJson);
                }
                else
                {
                    if (mpGame != null)
                        MultiplayerGameDataManager.FetchGame(mpGame, (int)Constants.GameActionType.UnityOnNotifDataReceived);
                    else
                        MultiplayerGameDataManager.FetchNewGame(gameId, (int)Constants.GameActionType.UnityOnNotifDataReceived);
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessGameStart", "Error in processing game start data : " +
                PSUtil.ConvertAnyDictToString(data, "[:]", "[*]"), e);
        }
    }

    /// <summary>
    /// The mute value is destringified, split on "[*]", and its first piece is destringified again
    /// and parsed as JSON. Its "mutedBy" and "mutedPlayers" arrays become lists, each empty when
    /// its array is missing, and both go to ChatManager. If the split yields no pieces the index
    /// throws and the exception is logged.
    /// </summary>
    private void ProcessMutePlayers(Dictionary<string, string> d)
    {
        try
        {
            string stringifiedString = PSUtil.DestringifyInnerJsonString(d[MUTE_DATA]);
            List<string> dataKeyStringList = PSUtil.ConvertStringToStringList(stringifiedString, "[*]");

            string mutedPlayersString = PSUtil.DestringifyInnerJsonString(dataKeyStringList[0]);

            JSONObject mutedPlayersJson = new JSONObject(mutedPlayersString);
            List<string> mutedByList = new List<string>();
            List<string> mutedPlayerList = new List<string>();

            if (mutedPlayersJson.HasField("mutedBy"))
            {
                JSONObject mutedByJson = mutedPlayersJson.GetField("mutedBy");

                for (int i = 0; i < mutedByJson.Count; i++)
                {
                    JSONObject mutedByElement = mutedByJson[i];
                    mutedByList.Add(mutedByElement.str);
                }
            }

            if (mutedPlayersJson.HasField("mutedPlayers"))
            {
                JSONObject mutedPlayersArrayJson = mutedPlayersJson.GetField("mutedPlayers");

                for (int i = 0; i < mutedPlayersArrayJson.Count; i++)
                {
                    JSONObject mutedPlayerElement = mutedPlayersArrayJson[i];
                    mutedPlayerList.Add(mutedPlayerElement.str);
                }
            }
            
            ChatManager.instance.UpdateMutedLists(mutedByList, mutedPlayerList);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessMutePlayers", "Error in processing mute players data : " + PSUtil.ConvertAnyDictToString(d, "[:]", "[*]"), e);
        }
    }

    /// <summary>
    /// Has no catch of its own; invalid Base64 or JSON throws to the calling handler's catch. A
    /// null game is replaced by a new one, added to the lists and a save is requested; an existing
    /// game is updated without requesting a save here.
    /// </summary>
    private void DecodeAndUpdateMpGameFromEncodedJson(MultiPlayerGame multiPlayerGame, string encodedJson)
    {
        var bytes = Convert.FromBase64String(encodedJson);
        var decodedJson = System.Text.Encoding.UTF8.GetString(bytes);
        JSONObject decodedJsonObj = new JSONObject(decodedJson);

        if (multiPlayerGame != null)
        {
            multiPlayerGame.RestoreContent(decodedJsonObj, 0, 3, false, true);
            MultiplayerGameDataManager.instance.UpdateAssociatedLists(multiPlayerGame, 0);
        }
        else
        {
            multiPlayerGame = new MultiPlayerGame();
            multiPlayerGame.RestoreContent(decodedJsonObj, 0, 3, false, true);
            MultiplayerGameDataManager.instance.UpdateAssociatedLists(multiPlayerGame, 0);
            PSGameUtil.RequestSaveContent(MultiplayerGameDataManager.instance, true);
        }
    } 

    /// <summary>
    /// Only games in the open list get a nudge. The opponent profile comes from ProfileManager or,
    /// if missing, is built from the game's opponent fields. The shown name is whatever
    /// Util.GetFirstName returns for that profile's Name. Clicking the in-game notif opens the
    /// game.
    /// </summary>
    private void ProcessNudgeData(Dictionary<string, string> data)
    {
        try
        {
            string nudgeData = data[NUDGE_DATA];
            if (string.IsNullOrEmpty(nudgeData)) return;

            nudgeData = nudgeData.Replace("\\", "");
            JSONObject nudgeDataObj = new JSONObject(nudgeData);
            var gameId = nudgeDataObj.HasField(GAME_ID) ? nudgeDataObj.GetField(GAME_ID).str : "";

            MultiPlayerGame mpGame = MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(gameId);

            if (mpGame == null) return;

            ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId());
            if (opponentProfile == null)
            {
                opponentProfile = new ProfileData(mpGame.GetOpponentRefId(), mpGame.GetOpponentFbId(), mpGame.GetOpponentName(), (int)SocialNetwork.FeatureChallenges);
            }

            var nudgeMsg = new System.Text.StringBuilder("%NAME% nudged you! Play your turn");
            nudgeMsg.Replace("%NAME%", Util.GetFirstName(opponentProfile.Name));
                  
            if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen 
                && StateMachineManager.Instance.CurrentlyPlayedGame != null 
                && StateMachineManager.Instance.CurrentlyPlayedGame.GameId.Equals(mpGame.GameId))
            {
                ///ignore Nudges for the game that is currently being played.
                return;
            }

            UnityAction onSuccess = () =>
            {
                GameEvents.RaiseOnMultiplayerGameClicked(mpGame);
            };

            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Nudge, nudgeMsg.ToString(), onSuccess, opponentProfile);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessNudgeData", "Error in processing nudge data : " + PSUtil.ConvertAnyDictToString(data, "[:]", "[*]"), e);
        }
    }

    /// <summary>
    /// The payload value is the game id. An empty id, an id not in the open list, or a game that is
    /// not accepted all lead to the home screen.
    /// </summary>
    private void ProcessShowGameboard(Dictionary<string, string> data)
    {
        string gameId = data[SHOW_GAMEBOARD];
        if (string.IsNullOrEmpty(gameId))
        {
            UIController.instance.ShowHomeScreen();
            return;
        }

        MultiPlayerGame mpGame = MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(gameId);
        if (mpGame != null && mpGame.IsAcceptedGame())
        {
            GameEvents.RaiseOnMultiplayerGameClicked(mpGame);
        }
        else
        {
            UIController.instance.ShowHomeScreen();
        }
    }

    /// <summary>
    /// Looks up the game by id in the open list, then the completed list, and returns if it is not
    /// found, so mpGame is non-null from the guard on. Inline "pm"/"opm" data is restored directly;
    /// otherwise an encoded game is decoded; otherwise the game is fetched from the server.
    /// </summary>
    private void ProcessMoveData(Dictionary<string, string> data)
    {
        try
        {
            string moveDataString = data[MOVE_DATA];

            if (string.IsNullOrEmpty(moveDataString)) return;
            moveDataString = moveDataString.Replace("\\", "");
            JSONObject moveJson = new JSONObject(moveDataString);

            string gameId = "";
            if (moveJson.HasField(ID))
                gameId = moveJson.GetField(ID).str;
            else if (moveJson.HasField(ALT_ID))
                gameId = moveJson.GetField(ALT_ID).str;

            MultiPlayerGame mpGame = MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(gameId);
            if (mpGame == null) mpGame = MultiplayerGameDataManager.instance.GetMpgameFromCompletedGamesList(gameId);

            ///Do not process moves when 
            ///1. Game for which move is received is not found
            ///2. Current game being played is null and BaseGameboardScreen is shown
            if (mpGame == null || (PSScreenManager.IsTopTweenedScreenOfType(typeof(BaseGameboardScreen)) && StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame == null))
                return;

            if (moveJson.HasField("pm") && moveJson.HasField("opm"))
            {
                if (mpGame != null)
                {
                    mpGame.RestoreContent(moveJson, 0, 2, false, false);
                    MultiplayerGameDataManager.instance.UpdateAssociatedLists(mpGame, 0);
                }
            }
            else if (data.ContainsKey(ENCODED_MPGAME_DATA))
            {
                var encodedMpGameJson = data[ENCODED_MPGAME_DATA];

                // When the moved game is the one being played, the decoded data is applied to
                // StateMachineManager's CurrentlyPlayedGame object instead of the list entry found
                // above.
                if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null && mpGame != null && mpGame.GameId.Equals(StateMachineManager.Instance.CurrentlyPlayedGame.GameId))
                {
                    DecodeAndUpdateMpGameFromEncodedJson(StateMachineManager.Instance.CurrentlyPlayedGame, encodedMpGameJson);
                }
                else
                {
                    DecodeAndUpdateMpGameFromEncodedJson(mpGame, encodedMpGameJson);
                }
            }
            else
            {
                if (mpGame != null)
                {
                    MultiplayerGameDataManager.FetchGame(mpGame, (int)Constants.GameActionType.UnityOnNotifDataReceived);
                }
                else
                {
                    MultiplayerGameDataManager.FetchNewGame(gameId, (int)Constants.GameActionType.UnityOnNotifDataReceived);
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessMoveData", "Error in processing move data : " +
                PSUtil.ConvertAnyDictToString(data, "[:]", "[*]"), e);
        }
    }

    /// <summary>
    /// Same source order as ProcessGameStart, except inline "pm"/"opm" data for a game not found
    /// locally is not applied at all.
    /// </summary>
    private void ProcessGameOverData(Dictionary<string, string> data)
    {
        try
        {
            string gameOverDataString = data[GAME_OVER_DATA];
            if (string.IsNullOrEmpty(gameOverDataString)) return;

            gameOverDataString = gameOverDataString.Replace("\\", "");
            JSONObject gameOverDataJson = new JSONObject(gameOverDataString);

            string gameId = "";
            if (gameOverDataJson.HasField(ID))
                gameId = gameOverDataJson.GetField(ID).str;
            else
                gameId = gameOverDataJson.HasField("Id") ? gameOverDataJson.GetField("Id").str : "";

            MultiPlayerGame mpGame = MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(gameId);
            if (mpGame == null) mpGame = MultiplayerGameDataManager.instance.GetMpgameFromCompletedGamesList(gameId);

            if (gameOverDataJson.HasField("pm") && gameOverDataJson.HasField("opm"))
            {
                if (mpGame != null)
                {
                    mpGame.RestoreContent(gameOverDataJson, 0, 2, false, false);
                    MultiplayerGameDataManager.instance.UpdateAssociatedLists(mpGame, 0);
                }
            }
            else
            {
                if (data.ContainsKey(ENCODED_MPGAME_DATA))
                {
                    var encodedMpGameJson = data[ENCODED_MPGAME_DATA];
                    DecodeAndUpdateMpGameFromEncodedJson(mpGame, encodedMpGameJson);
                }
                else
                {
                    if (mpGame != null)
                        MultiplayerGameDataManager.FetchGame(mpGame, (int)Constants.GameActionType.UnityOnNotifDataReceived);
                    else
                        MultiplayerGameDataManager.FetchNewGame(gameId, (int)Constants.GameActionType.UnityOnNotifDataReceived);
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessGameOverData", "Error in processing game over data : " + PSUtil.ConvertAnyDictToString(data, "[:]", "[*]"), e);
        }
    }

    /// <summary>
    /// The payload's "message" and "displayType" are read after stripping backslashes. A profile
    /// image upload error goes to ImageDataSet; any other type shows the message as an error
    /// in-game notif.
    /// </summary>
    private void ProcessKeyInfoNotifData(Dictionary<string, string> d)
    {
        try
        {
            string errorInfoDataString = d[ERROR_INFO];

            errorInfoDataString = errorInfoDataString.Replace("\\", "");

            JSONObject errorInfoDataJson = new JSONObject(errorInfoDataString);

            string infoMessage = errorInfoDataJson.GetField(MESSAGE).str;
            string displayType = errorInfoDataJson.GetField(DISPLAY_TYPE).str;

            if (displayType == PROFILE_UPLOAD_ERROR_TYPE)
            {
                ImageDataSet.imageDataSet.InappropriatePhotoUploadFailed();
            }
            else
            {
                GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Error, infoMessage);
            }
            
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessKeyInfoNotifData", "Error in processing key info data : " + PSUtil.ConvertAnyDictToString(d, "[:]", "[*]"), e);
        }
    }

    /// <summary>
    /// The payload value is a game id; only an accepted game in the open list is opened, and every
    /// other case shows the home screen.
    /// </summary>
    private void ProcessGameToLaunch(Dictionary<string, string> d)
    {
        string gameId = d[GAME_TO_LAUNCH];
        MultiPlayerGame game = MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(gameId);
        if (game != null)
        {
            if (!game.IsAcceptedGame())
            {
                UIController.instance.ShowHomeScreen();
            }
            else
            {
                GameEvents.RaiseOnMultiplayerGameClicked(game);
            }
        }
        else
        {
            UIController.instance.ShowHomeScreen();
        }
    }

    /// <summary>
    /// The payload value is the opponent's sync id, not a game id, so the game is found through
    /// GetMpGameFromOpenGamesListFromOppSyncId. On an exception the payload is logged as key/value
    /// pairs and the user is still sent to the home screen.
    /// </summary>
    private void ProcessChatPushNotif(Dictionary<string, string> data)
    {
        //Go to active game board in which chat was initiated
        try
        {
            string gameSyncIdString = data[SHOW_CHAT_SENDER_GAMEBOARD];
            MultiPlayerGame game = MultiplayerGameDataManager.instance.GetMpGameFromOpenGamesListFromOppSyncId(gameSyncIdString);
            if (game != null)
            {
                if (!game.IsAcceptedGame())
                {
                    UIController.instance.ShowHomeScreen();
                }
                else
                {
                    GameEvents.RaiseOnMultiplayerGameClicked(game);
                }
            }
            else
            {
                UIController.instance.ShowHomeScreen();
            }
        }
        catch (Exception e)
        {
            string loadData = "";
            foreach (var item in data)
            {
                loadData += "key: " + item.Key + " => value: " + item.Value + "{}";
            }
            PSGameUtil.LogException("FirebaseNotificationInitializer", "ProcessChatPushNotif", "Exception while processing chat push notif data " + loadData, e);

            UIController.instance.ShowHomeScreen();
        }
    }

    /// <summary>
    /// Detaches the messaging handlers and resets initializationNeeded, so the next instance's
    /// InitializeFirebaseNotifs attaches them again.
    /// </summary>
    private void OnDestroy()
    {
        onNotifDataReceived -= NotifDataHandler;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        initializationNeeded = true;
    }

    /// <summary>
    /// Has no server data to fetch and completes at once by passing an empty response to
    /// base.HandleServerResponse.
    /// </summary>
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }
}
