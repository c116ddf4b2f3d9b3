/*
 * Schedules local notifications that invite the player to start games against bots, creating each
 * bot game up front and registering it with the multiplayer data manager before the notification
 * is sent. Update polls PlayerPrefs each frame so that, once a first launch has been recorded, the
 * opening batch of three invitations at 30 minutes, 4 hours and 1 day is scheduled a single time.
 * Whenever the app pauses, a later batch is scheduled, starting 36 hours out on the first run and
 * 12 hours out after that, and ending with a repeating notification. A day-change event sets the
 * game's player level back to 1.
 */
using System;
using System.Text;
using UnityEngine;
using Playsimple;
using Library.LocalNotifications;

public class BotGameManager : MonoBehaviour
{
    /// <summary>
    /// Number of start games scheduled in ScheduleMpBotStartGame; it indexes the three-entry times
    /// and notificationIds arrays, so a value above 3 would throw IndexOutOfRangeException.
    /// </summary>
    public static int MPGAMES_TO_SCHEDULE_ATSTART = 3;
    /// <summary>
    /// Holds the component assigned in Awake; a later Awake replaces it.
    /// </summary>
    public static BotGameManager instance;

    void Awake()
    {
        instance = this;
        // Paired with the unregistration in OnDestroy, so the handler is not kept registered after
        // this component is destroyed.
        PSEngineEvents.RegisterForDayChange(ResetBotLevel);
    }

    private void OnDestroy()
    {
        PSEngineEvents.UnregisterFromDayChange(ResetBotLevel);
    }

    /// <summary>
    /// Runs on every day change; if no Game instance exists it logs an error and leaves the level
    /// untouched.
    /// </summary>
    private void ResetBotLevel(int dayChange)
    {
        if (Game.GameInstance == null)
        {
            PSGameUtil.LoggerError("BotGameManager", "ResetBotLevel", "Unable to reset bot level");
            return;
        }

        Game.GameInstance.PlayerLevel = 1;
    }

    // Update is called once per frame
    void Update()
    {
        // Cheap each frame, because ScheduleBotGameStarts does work only while the start key is
        // absent.
        ScheduleBotGameStarts();
    }

    //Handle application pause
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Runs only when the app goes into the background, not when it resumes.
            CheckAndScheduleRepeatedBotStartNotifs();
        }
    }

    /// <summary>
    /// Schedules notification to start a bot game
    /// </summary>
    void ScheduleBotGameStarts()
    {
        // The start key is written before scheduling, so later frames skip this block; it stays
        // set even when ScheduleMpBotStartGame returns early for an empty SyncId, so the opening
        // batch is not retried.
        if (PlayerPrefs.HasKey("FIRST_LAUNCH") && !PlayerPrefs.HasKey(LocalNotifs.PLAYERPREF_MPBOT_START))
        {
            PlayerPrefs.SetInt(LocalNotifs.PLAYERPREF_MPBOT_START, 1);
            PlayerPrefs.Save();
            ScheduleMpBotStartGame();
        }
    }

    /// <summary>
    /// Schedules notifications to ping the user to start a new game right on start of the game
    /// </summary>
    public void ScheduleMpBotStartGame()
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }

        MultiplayerGameDataManager gameMPDataManager = MultiplayerGameDataManager.instance;
        MultiPlayerGameNotifDataManager notifDataManager = MultiPlayerGameNotifDataManager.instance;

        JSONObject notifObject = new JSONObject();
        notifObject.AddField("notifType", "MP_BOT_GAME_START");
        // Offsets in seconds (1800, 14400, 86400), matched by index with notification ids 100, 101
        // and 102.
        long[] times = { 30 * 60, 4 * 3600, 1 * 24 * 60 * 60 };
        int[] notificationIds = { 100, 101, 102 };
        // With a null data manager, or 10 or more open your-move bot games, nothing is scheduled
        // and no save is requested.
        if (gameMPDataManager != null && gameMPDataManager.GetOpenYourMoveBotGamesCount() < 10)
        {
            for (int indexOfGame = 0; indexOfGame < MPGAMES_TO_SCHEDULE_ATSTART; ++indexOfGame)
            {
                string notifComments = string.Empty;
                MultiPlayerGame game = MultiPlayerGame.CreateBotStartGame();
                long pendingTime = 0;
                DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime dateTime = DateTime.Now;
                // A null game skips its slot, so that slot's offset and id go unused.
                if (game == null)
                {
                    continue;
                }

                // The same JSON object is refilled for each game and printed once per
                // notification.
                notifObject.SetField("name", game.GetOpponentName());
                notifObject.SetField("gameId", game.GameId);
                notifObject.SetField("d1", "true");
                notifObject.SetField("refId", game.GetOpponentRefId());
                Stat botInfo = Stat.GetMultiBotInfo(game.GetOpponentRefId());
                notifObject.SetField("botPic", botInfo.botImageBase64String);

                notifComments = game.GetOpponentName() + " invited you to play";
                gameMPDataManager.UpdateAssociatedLists(game); //Do the accounting here itself
                long nextOffset = times[indexOfGame];

                // Unix seconds now plus the slot offset; for example, slot 0 gives now + 1800, and
                // the result is converted to a local DateTime for the scheduler.
                pendingTime = PSUtil.GetCurrentTimestamp() + nextOffset;
                dateTime = epochStart.AddSeconds(pendingTime).ToLocalTime();
                int notificationId = notificationIds[indexOfGame];
                // The pending time and payload are stored with the data manager before the
                // notification is sent.
                gameMPDataManager.StoreNotifInfo(pendingTime, notifObject.Print(false));
                string channelString = LocalNotifs.Instance.IsNotifChannelingEnabled() ?
                                        LocalNotifChannelID.WordBingoChannel1.ToString() :
                                        LocalNotifChannelID.WordBingo.ToString();
                LocalNotificationManager.instance.SendNotification("Word Bingo", notifComments, dateTime, notificationId, notifObject.Print(false), long.MinValue, channelString);
                Track.TrackCounter("local", "scheduler_run_complete", "", "new_game_d0", "", "", "", "", "");
            }

            // One save request covers every game registered in the loop.
            PSGameUtil.RequestSaveContent(notifDataManager); //Update some accounting
        }
    }
    #region CheckAndScheduleRepeatedBotStartNotifs
    /// <summary>
    /// Registers up to ten more bot games and, on iPhone, schedules one-shot invites for them; it
    /// then schedules one repeating invite and records when it last ran.
    /// </summary>
    public void CheckAndScheduleRepeatedBotStartNotifs()
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }

        MultiplayerGameDataManager gameMPDataManager = MultiplayerGameDataManager.instance;
        MultiPlayerGameNotifDataManager notifDataManager = MultiPlayerGameNotifDataManager.instance;
        if (gameMPDataManager == null)
        {
            return;
        }

        string channelString =  LocalNotifs.Instance.IsNotifChannelingEnabled() ?
                                 LocalNotifChannelID.WordBingoChannel1.ToString() :
                                 LocalNotifChannelID.WordBingo.ToString();

        int numWaitingForBotGames = gameMPDataManager.GetOpenYourMoveBotGamesCount();
        long currentTimeInterval = PSUtil.GetCurrentTimestamp();
        long nextOffset = 0;
        int numHoursToStart = 0;

        JSONObject notifObject = new JSONObject();
        notifObject.AddField("notifType", "MP_BOT_GAME_START");
        // The 36-hour start applies only until this key exists, and the key is written at the end
        // of every run.
        if (!PlayerPrefs.HasKey("LAST_12_HOUR_NOTIF_SCHEDULED"))
        {
            numHoursToStart = 36;
        }
        else
        {
            numHoursToStart = 12;
        }

        string notifComments = "";
        if (numWaitingForBotGames < RuntimeWrapper.NewBotGameRepeatCount && gameMPDataManager.AllowCreateNewDummyGames())
        {
            MultiPlayerGame game = null;
            int numOfHours = 0;
            // Games are created and registered on all platforms, but notifications are sent only
            // on iPhone, using ids 98 down to 89 (98 − index).
            for (int index = 0; index < 10; ++index)
            {
                // For example, with a start of 36 and a repeat interval of 24, the offsets are 36,
                // 60, 84 … up to 36 + 9·24 = 252 hours.
                numOfHours = numHoursToStart + (index * RuntimeWrapper.NewBotGameRepeatInterval);
                nextOffset = Constants.SECONDS_IN_AN_HOUR * numOfHours;

                game = MultiPlayerGame.CreateBotStartGame();
                if (game == null)
                {
                    continue;
                }

                gameMPDataManager.UpdateAssociatedLists(game); //Do the accounting here itself
                notifObject.SetField("name", game.GetOpponentName());
                notifObject.SetField("gameId", game.GameId);
                notifObject.SetField("refId", game.GetOpponentRefId());
                Stat botInfo = Stat.GetMultiBotInfo(game.GetOpponentRefId());
                notifObject.SetField("botPic", botInfo.botImageBase64String);

                DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                long pendingTime = PSUtil.GetCurrentTimestamp() + nextOffset;
                DateTime dateTime = epochStart.AddSeconds(pendingTime).ToLocalTime();

                int notificationId = 98;

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    notifComments = game.GetOpponentName() + " invited you to play";
                    gameMPDataManager.StoreNotifInfo(pendingTime, notifObject.Print(false));
                    LocalNotificationManager.instance.SendNotification("Word Bingo", notifComments, dateTime, notificationId - index, notifObject.Print(false), long.MinValue, channelString);
                    Track.TrackCounter("local", "scheduler_run_complete", "", "new_game_other", "", "", "", "", "");
                }
            }

            // Depends on the last loop iteration; if that final CreateBotStartGame returned null,
            // no repeating notification is scheduled even when earlier games were created.
            if (game != null)
            {
                notifComments = game.GetOpponentName() + " invited you to play";
                // Starts 12 hours after the first loop slot, for example 48 hours when
                // numHoursToStart is 36.
                nextOffset = Constants.SECONDS_IN_AN_HOUR * (numHoursToStart + 12);
                DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                long pendingTime = PSUtil.GetCurrentTimestamp() + nextOffset;
                DateTime dateTime = epochStart.AddSeconds(pendingTime).ToLocalTime();

                int notificationId = 98;

                // Repeat interval in seconds, passed where the one-shot sends use long.MinValue.
                long interval = Constants.SECONDS_IN_AN_HOUR * RuntimeWrapper.NewBotGameRepeatInterval;

                StringBuilder track_scheduleinterval = new StringBuilder();
                // The tracking label has the form offsetMinutes_intervalMinutes.
                long nextoffset_mins = nextOffset / Constants.SECONDS_IN_A_MINUTE;
                track_scheduleinterval.Append(nextoffset_mins);
                                
                track_scheduleinterval.Append("_");
                track_scheduleinterval.Append(RuntimeWrapper.NewBotGameRepeatInterval*60);
                Track.TrackCounter("local", "alarm_scheduled", "", "new_game", track_scheduleinterval.ToString(), "mp_bot", "", "", "");

                LocalNotificationManager.instance.SendNotification("Word Bingo", notifComments, dateTime, notificationId, notifObject.Print(false), interval, channelString);
                Track.TrackCounter("local", "scheduler_run_complete", "", "new_game_other", "", "", "", "", "");
            }
        }

        // Runs even when no game was created, so any later run starts from the 12-hour offset.
        PSGameUtil.RequestSaveContent(notifDataManager); //Update some accounting
        PlayerPrefs.SetString("LAST_12_HOUR_NOTIF_SCHEDULED", currentTimeInterval.ToString());
        PlayerPrefs.Save();
    }
    #endregion
}
