/*
 * Keeps a set of placeholder bot-started games in the multiplayer data, each paired with a
 * scheduled local notification. When the notification system asks for a schedule,
 * CheckAndScheduleBotGameStartNotifications tops the placeholders up to a configured count. It
 * then schedules one BotGameStartNotif per placeholder and records each schedule time against the
 * game id in _notifInfo. On app resume, CheckAndMoveDummyBotStartedGamesToYourMoveSection reads
 * that record and moves placeholders whose time has passed into the your-move list. SaveContent
 * and RestoreContent persist both _notifInfo and the placeholder games, so the pairing survives a
 * restart.
 */
using Library.LocalNotifications;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class BotGameStartManager : BaseGameDataManager
{
    #region Instancing
    private static BotGameStartManager _instance;
    /// <summary>
    /// Created lazily on first access, and the constructor's two registrations happen at that same
    /// moment. The scheduling callback and the resume handler therefore run only after something
    /// has touched Instance.
    /// </summary>
    public static BotGameStartManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BotGameStartManager();
            }
            return _instance;
        }
    }
    #endregion Instancing

    #region Constructors & Destructors
    /// <summary>
    /// Hooks the scheduling pass into the local notification system and the move pass into the
    /// app-resumed event.
    /// </summary>
    private BotGameStartManager(long syncDuration = 0L) : base(syncDuration)
    {
        LocalNotificationsV2.RegisterToScheduleNotifications(CheckAndScheduleBotGameStartNotifications);
        PSAppLifecycleEvents.OnApplicationResumed += CheckAndMoveDummyBotStartedGamesToYourMoveSection;
    }

    /// <summary>
    /// Undoes both registrations made in the constructor.
    /// </summary>
    ~BotGameStartManager()
    {
        LocalNotificationsV2.UnRegisterToScheduleNotifications(CheckAndScheduleBotGameStartNotifications);
        PSAppLifecycleEvents.OnApplicationResumed -= CheckAndMoveDummyBotStartedGamesToYourMoveSection;
    }
    #endregion Constructors & Destructors

    #region Private Methods

    private void CheckAndScheduleBotGameStartNotifications()
    {
        // Bails out before anything is cancelled if the notification manager is missing, entities
        // are not yet read, or the onboarding FTUE has not been played.
        if (LocalNotificationManager.instance == null || PSGameManager.gameManager.AllEntitiesRead == false || FTUEManager.Instance.isFTUEPlayed("OnboardingFtue") == false)
        {
            return;
        }

        // These ids are cancelled before the multiplayer data-manager check, so they are cleared
        // even when nothing gets rescheduled afterwards.
        LocalNotificationManager.instance.CancelNotification(98);
        LocalNotificationManager.instance.CancelNotification(100);
        LocalNotificationManager.instance.CancelNotification(101);
        LocalNotificationManager.instance.CancelNotification(102);

        if (MultiplayerGameDataManager.instance == null)
        {
            return;
        }

        int openYourMoveGamesCount = MultiplayerGameDataManager.instance.GetOpenYourMoveBotGamesCount();
        // When the open your-move bot games already reach NewBotGameRepeatCount, the method
        // returns here. Existing placeholders, _notifInfo and their notifications are left
        // untouched.
        if (openYourMoveGamesCount >= RuntimeWrapper.NewBotGameRepeatCount)
        {
            //no notfications to schedule
            return;
        }

        // The cap is MAX_POSSIBLE_GAME_STARTS. For example, a repeat count of 5 with 2 open games
        // gives min(8,5)=5 slots and 3 new placeholders. A repeat count of 12 with 2 open games
        // gives 8-2=6.
        int totalDummySlotsAvailable = Mathf.Min(MAX_POSSIBLE_GAME_STARTS, RuntimeWrapper.NewBotGameRepeatCount);
        int dummyGamesToCreate = totalDummySlotsAvailable - openYourMoveGamesCount;
        CreateBotStartDummyGames(dummyGamesToCreate);

        // The list is read back after recreation, so each loop index i is also the notification's
        // index, which sets its id and its delay.
        var dummyGames = MultiplayerGameDataManager.instance.GetBotStartedDummyGamesList();
        _notifInfo.Clear();

        for (int i = 0; i < dummyGames.Count; i++)
        {
            var botGameNotif = new BotGameStartNotif(dummyGames[i], i);
            // The key is the schedule time in Unix seconds: index 0 gives now+3h and index 1 gives
            // now+1 day. Distinct indices give distinct keys, so Add never meets a duplicate after
            // the Clear above. The resume pass compares these keys with
            // PSUtil.GetCurrentTimestamp, so both must be in the same unit.
            var key = new System.DateTimeOffset(botGameNotif.GetScheduleTime()).ToUnixTimeSeconds();
            _notifInfo.Add(key, dummyGames[i].GameId);
            LocalNotificationsV2.Instance.ScheduleLocalNotif(botGameNotif, true);
            Track.TrackCounter("local", "alarm_scheduled", dummyGames[i].GameId, "new_game_other", (botGameNotif.GetScheduleTime() - DateTime.Now).TotalMinutes.ToString(), "mp_bot", "", "", "");
        }

        // Persists the fresh _notifInfo map and the new placeholder games.
        PSGameUtil.RequestSaveContent(Instance);
        Track.TrackCounter("local", "scheduler_run_complete", "", "new_game_other", "", "", "", "", "");
    }

    /// <summary>
    /// Always clears the old placeholders first, so a zero or negative count leaves none at all.
    /// </summary>
    private void CreateBotStartDummyGames(int gameStarts)
    {
        //clear all dummy started games first
        MultiplayerGameDataManager.instance.ClearDummyBotStartedGames();

        if (gameStarts <= 0)
        {
            return;
        }

        for (int i = 0; i < gameStarts; i++)
        {
            // Alternates the bot type by index: 3 starts give REGULAR_BOT, BOT_START, REGULAR_BOT.
            MultiPlayerGame.BotGameType botGameType = (i & 1) == 0 ? MultiPlayerGame.BotGameType.REGULAR_BOT : MultiPlayerGame.BotGameType.BOT_START;
            var game = MultiPlayerGame.CreateBotStartGame(botGameType);
            MultiplayerGameDataManager.instance.UpdateAssociatedLists(game, MultiplayerGameDataManager.OpponentCategory.BOT_START);
        }
    }

    /// <summary>
    /// Runs on every app resume and moves at most three placeholders whose notification time has
    /// passed.
    /// </summary>
    public void CheckAndMoveDummyBotStartedGamesToYourMoveSection()
    {
        if (MultiplayerGameDataManager.instance == null)
        {
            return;
        }

        if (_notifInfo == null || _notifInfo.Count <= 0)
        {
            return;
        }

        List<string> notifsToBeMovedToYourMoveSection = new List<string>();
        long currentTimestamp = PSUtil.GetCurrentTimestamp();

        foreach(var info in _notifInfo)
        {
            if (info.Key < currentTimestamp)
            {
                notifsToBeMovedToYourMoveSection.Add(info.Value);
            }
        }

        // Keeps only the last three due ids in _notifInfo's enumeration order. For example, 5 due
        // ids drop the first 2.
        if(notifsToBeMovedToYourMoveSection.Count > 3)
        {
            int count = notifsToBeMovedToYourMoveSection.Count - 3;
            notifsToBeMovedToYourMoveSection.RemoveRange(0, count);
        }

        var botStartedGamesList = MultiplayerGameDataManager.instance.GetBotStartedDummyGamesList();
        List <MultiPlayerGame> gamesToMove = new List <MultiPlayerGame>();

        if (notifsToBeMovedToYourMoveSection.Count > 0)
        {
            foreach (var game in botStartedGamesList)
            {
                if (notifsToBeMovedToYourMoveSection.Contains(game.GameId))
                {
                    // Stamps the game and both players with the same current time, so the moved
                    // game sorts as just played.
                    game.LastPlayed = PSUtil.GetCurrentTimestamp();
                    if (game.OpponentPlayer != null && game.CurrentPlayer != null)
                    {
                        game.OpponentPlayer.LastPlayedTimeStamp = game.LastPlayed;
                        game.CurrentPlayer.LastPlayedTimeStamp = game.LastPlayed;
                    }
                    game.SaveAndSyncGame(false);
                    gamesToMove.Add(game);
                }
            }
        }

        // Moves happen after the loop, so botStartedGamesList is not being enumerated while
        // UpdateAssociatedLists changes the lists.
        foreach(var game in gamesToMove)
        {
            MultiplayerGameDataManager.instance.UpdateAssociatedLists(game, MultiplayerGameDataManager.OpponentCategory.YOUR_MOVE);
        }        
    }
    #endregion Private Methods

    #region Implementation of abstract methods
    /// <summary>
    /// Maps schedule time in Unix seconds to placeholder GameId. It is private but still serialized
    /// through the JsonProperty attribute when SaveContent serializes the manager.
    /// </summary>
    [JsonPropertyAttribute("notifInfo")] private Dictionary<long, string> _notifInfo = new Dictionary<long, string>();
    private const int MAX_POSSIBLE_GAME_STARTS = 8;
    private const string NOTIF_DATA_KEY = "notifData";
    private const string MP_GAMES_KEY = "mpGames";

    public override void RestoreContent(JSONObject obj, int index)
    {
        if (obj.HasField(NOTIF_DATA_KEY))
        {
            // Fills the singleton's JSON-mapped members, including _notifInfo, from the
            // stringified notifData.
            JsonConvert.PopulateObject(PSUtil.DestringifyInnerJsonString(obj[NOTIF_DATA_KEY].str), _instance);
        }

        if (obj.HasField(MP_GAMES_KEY))
        {
            var mpGamesObj = obj[MP_GAMES_KEY];
            var savedGames = mpGamesObj.ToDictionaryJson();

            // Rebuilds each saved placeholder and registers it again under BOT_START.
            foreach (var savedGame in savedGames)
            {
                MultiPlayerGame mpgame = new MultiPlayerGame();
                mpgame.RestoreContent(savedGame.Value, index, (int)MultiPlayerGame.OpponentCategory.BOT_START);
                MultiplayerGameDataManager.instance.UpdateAssociatedLists(mpgame, MultiplayerGameDataManager.OpponentCategory.BOT_START);
            }
        }
    }

    public override JSONObject SaveContent(int index)
    {
        JSONObject obj = new JSONObject();
        // Serializes the whole manager with Newtonsoft, then stores it as a stringified inner JSON
        // under notifData.
        var saveContentJsonObject = new JSONObject(JsonConvert.SerializeObject(_instance), -2, false, false);
        obj.AddField(NOTIF_DATA_KEY, PSUtil.StringifyInnerJson(saveContentJsonObject));

        JSONObject gameSaveData = new JSONObject();
        var mpGames = MultiplayerGameDataManager.instance.GetBotStartedDummyGamesList();
        // Placeholder games are keyed by GameId inside mpGames, matching what RestoreContent
        // iterates.
        foreach (var mpGame in mpGames)
        {
            gameSaveData.AddField(mpGame.GameId, mpGame.SaveContent(index));
        }

        obj.AddField(MP_GAMES_KEY, gameSaveData);

        return obj;
    }

    /// <summary>
    /// Clears only the schedule map; placeholder games in the multiplayer data stay as they are.
    /// </summary>
    public override JSONObject ResetContent()
    {
        _notifInfo.Clear();
        return new JSONObject();
    }

    public override void FetchProgress()
    {
        // No server data exists for this manager, so progress fetch completes at once with an
        // empty response.
        HandleServerResponse(string.Empty);
    }

    public override bool IsInitialSyncRequired()
    {
        // Completes the sync locally and reports that no initial sync is needed.
        HandleServerResponse(string.Empty);
        return  false;
    }
    #endregion Implementation of abstract methods
}
