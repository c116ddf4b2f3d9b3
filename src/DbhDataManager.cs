/*
 * Manages the daily bingo hunt feature for one player: a persistent progress record (DbhData), the
 * current day's single-player game (DbhSpGame) and a downloaded config that maps dates to racks.
 * Engine events drive it. Initialize subscribes to entity-read, day-change and sync-request
 * events, and a day change settles streak progress, grants any pending coin reward or profile
 * frame, clears the day's game and picks today's rack. SyncToServer maps an action-controller name
 * to a request builder, and HandleServerResponse routes the reply by its "a" field to handlers
 * that deserialize the server's game or data and save it. Content is saved in two slots: slot 0
 * holds this object's serialized state and slot 1 holds the config.
 */
using System.Text;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

#pragma warning disable CS0162 // Unreachable code detected

/// <summary>
/// Initialize stores the running object in the static instance property, which the save requests
/// and queued tasks below pass to the engine.
/// </summary>
public class DbhDataManager : BaseGameDataManager
{
    /// <summary>
    /// Rack that GetRackForTheDay returns until the feature's FTUE has been played, so every first
    /// game uses the same letters.
    /// </summary>
    private const string FTUE_RACK = "CHEERAT";

    public const string FTUE_DAILY_BINGO_HUNT = "dbhFtue";
    public const string FTUE_DAILY_BINGO_HUNT_ONE_TIME_VIEW = "dbhFtue_one_time_view";
    public const string DBH_FTUE_SEQUENCE_NAME = "DailyBingoHuntFTUESequence";
    /// <summary>
    /// Semicolon-separated rows of zeros, with row lengths 5, 5, 5, 6 and 7.
    /// </summary>
    public const string GAMEBOARD_GRID = "00000;00000;00000;000000;0000000";

    [JsonIgnore] private DbhDataManager _dbhDataManagerValue;

    /// <summary>
    /// Marked with JsonProperty so Newtonsoft can fill the private setter when RestoreContent
    /// deserializes slot 0.
    /// </summary>
    [JsonProperty]
    public DbhData DbhData { get; private set; }

    [JsonProperty]
    public DbhSpGame DbhSpGame { get; private set; }
    /// <summary>
    /// Static message set when a coin reward or frame is granted. Being static, it is not part of
    /// the serialized content.
    /// </summary>
    public static string toasterText { get; private set; }

    /// <summary>
    /// A struct, so it is never null, but rackList is null until a config has been restored or
    /// downloaded. A download replaces it only when its version is higher.
    /// </summary>
    [JsonIgnore] private  DbhConfigData _dbhConfigData;

    /// <summary>
    /// Today's rack, taken from the config by SetTodaysDbhRack and cleared to empty on every reset.
    /// </summary>
    [JsonIgnore] private string _rackToPlay;

    [JsonIgnore] public static DbhDataManager instance { get; private set; }


    /// <summary>
    /// Field names used inside the "d" payload of server requests and replies.
    /// </summary>
    private const string DBH_GAME = "dbh_game";
    private const string DBH_DATA = "dbh_data";
    /// <summary>
    /// Frame asset names are this prefix followed by a number.
    /// </summary>
    public const string PROFILE_FRAME_NAME_PRFEFIX = "ProfileFrame_";

    /// <summary>
    /// Payload field names shared with the server protocol. Only SYNC_ID, CREATED_TIMESTAMP and
    /// GAME_ID are written in this class.
    /// </summary>
    public const string SYNC_ID = "syncId";
    public const string ROUND_NO = "roundNo";
    public const string RACK = "rack";
    public const string ROW_TO_WORD_MAPPING = "rowToWordMapping";
    public const string ROW_TO_HINT_MAPPING = "rowToHintMapping";
    public const string GRID = "grid";
    public const string CREATED_TIMESTAMP = "createdTs";
    public const string TEMP_ID = "tempId";
    public const string GAME_ID = "gameId";
    public const string STATE = "state";
    public const string GAME_OVER = "gameOver";
    public const string HINT_ROW_INDEX = "hintIndex";
    public const string HINT_WORD_INDEX_USED = "hintWordIndexUsed";
    public const string HINT_WORD = "hintWord";
    public const string HINT_DICTIONARY = "hintDictionary";

    /// <summary>
    /// Templates whose %COINS% and %FRAME_NAME% tokens are replaced before being stored as
    /// toasterText.
    /// </summary>
    private const string COIN_REWARD_TEXT = "%COINS% Coins have been granted for completing Daily Bingo Hunt!";
    private const string FRAME_TEXT = "Congratulations! %FRAME_NAME% frame unlocked from Daily Bingo Hunt";
    public const string DBH_FEATURE_UNLOCK_FTUE = "DBH_Unlocked";
    /// <summary>
    /// Display names indexed by DbhData.CurrentCheckPointIndex and by frame position. There are
    /// seven entries.
    /// </summary>
    public static readonly string[] PROFILE_FRAME_NAMES = new[]
    {
        "WORDICIAN", "WORD WONDER", "WORD CASTER", "WORDSMITH", "WORDKEEPER", "WORDLOCK", "WORD WIZ"
    };
    /// <summary>
    /// Save actions queued while a reward is granted. CheckAndSyncPendingTasks runs and clears them
    /// after all entities have been read.
    /// </summary>
    [JsonIgnore] private List<Action> _pendindTasksList;

    public DbhDataManager(long syncDuration = 0) : base(syncDuration)
    {
    }

    /// <summary>
    /// Removes the handlers added in Initialize and the game-over handler of the current DbhSpGame.
    /// </summary>
    ~DbhDataManager()
    {
        DbhSpGame.OnGameOver -= OnDbhGameOver;
        OnDbhDataLoaded -= CheckAndAssignRewardAndFrame;
        PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;
        PSEngineEvents.UnregisterFromDayChange(OnDayChanged);
        PSEngineEvents.OnSyncToServer -= RequestServerSync;
    }
    /// <summary>
    /// Raised after slot 0 is restored. Initialize subscribes CheckAndAssignRewardAndFrame, so a
    /// completed day loaded from disk still gets its reward or frame.
    /// </summary>
    public static Action OnDbhDataLoaded;

    private static void RaiseOnDbhDataLoaded()
    {
        OnDbhDataLoaded?.Invoke();
    }
    /// <summary>
    /// The pending-task list must exist before base.Initialize runs, because a restore can raise
    /// OnDbhDataLoaded and CheckAndAssignRewardAndFrame adds to that list.
    /// </summary>
    public override void Initialize()
    {
        instance = this;
        DbhData = new DbhData();
        DbhSpGame = new DbhSpGame();
        PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
        PSEngineEvents.RegisterForDayChange(OnDayChanged);
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        OnDbhDataLoaded += CheckAndAssignRewardAndFrame;
        _pendindTasksList = new List<Action>();
        base.Initialize();
    }

    /// <summary>
    /// Subscribed whenever a game is started, fetched or restored unfinished, so finishing the game
    /// records completion in DbhData.
    /// </summary>
    private void OnDbhGameOver()
    {
        DbhData.SetDbhGameCompleteParams();
    }
    
    /// <summary>
    /// Acts only on requests aimed at this manager. Forced requests are not handled here.
    /// </summary>
    private void RequestServerSync(PSGameManager.IGameDataManager manager, bool forcesave,
        string actioncontroller)
    {
        if (manager == this && !forcesave)
        {
            PSGameUtil.RequestedSyncToServer(this, actioncontroller);
        }
    }
    /// <summary>
    /// Day changes are ignored until the user has a sync id.
    /// </summary>
    private void OnDayChanged(int dayChangeCount)
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
        }
        else
        {
            ResetData(dayChangeCount);
            CheckAndAssignBucketsForFramesToBots();
        }
    }

    /// <summary>
    /// dayChangeCount is 0 when called after server data is adopted, which skips the reclaim and
    /// streak checks. The reward check runs before the game and flags are cleared, so a game
    /// finished yesterday still has its state and completion when rewards are decided.
    /// </summary>
    private void ResetData(int dayChangeCount = 0)
    {
        if (dayChangeCount > 0)
        {
            // Once the streak popup has been shown at least once, a later day change marks the
            // free streak reclaim as used.
            var totalShownCount = LastScreenShownTimes.Instance.GetTotalShownCountForScreen<DbhStreakFirstTimePopup>();
            if (totalShownCount > 0)
            {
                DbhData.SetFreeReclaimStreakUsed();
            }
        }
        CheckAndAssignRewardAndFrame();
        CheckAndSetProgress(dayChangeCount);    
        DbhSpGame = new DbhSpGame();
        _rackToPlay = "";
        DbhData.SetCurrentGameId("");
        DbhData.SetCurrentCreatedTs(0);
        DbhData.SetDbhForTheDayCompleted(false);
        DbhData.SetIsFrameCollectedForTheDay(false);
        DbhData.SetRewardCollectedForTheDay(false);
        // The rack is set after _rackToPlay is cleared, so it stays empty if the config has no
        // entry for today.
        SetTodaysDbhRack();
        PSGameUtil.RequestSaveContent(instance, false);
        SendDbhAssignTracking();
    }

    /// <summary>
    /// Sends an "assign" tracking event stamped with local time as year-month-day
    /// hour:minute:second, each part zero-padded (month 3 becomes "03").
    /// </summary>
    private void SendDbhAssignTracking()
    {
        var parameter = "";
        var date = DateTime.Now;
        var sb = new StringBuilder();
        sb.Append(date.Year.ToString("0000"));
        sb.Append("-");
        sb.Append(date.Month.ToString("00"));
        sb.Append("-");
        sb.Append(date.Day.ToString("00"));
        sb.Append(" ");
        sb.Append(date.Hour.ToString("00"));
        sb.Append(":");
        sb.Append(date.Minute.ToString("00"));
        sb.Append(":");
        sb.Append(date.Second.ToString("00"));
        parameter = sb.ToString();
        Track.TrackCounter("dbh", "", "assign", "", "", parameter, "", "", "");
    }

    /// <summary>
    /// Grants the day's prize only when DbhData says the hunt is completed. On a frame day a frame
    /// is granted if it is not yet collected or the game sits in the Frame state, and coins are
    /// also granted if not already collected. Otherwise coins are granted if the game is in the
    /// Reward state or the reward is not yet collected. Both paths move the state machine to End,
    /// set toasterText and queue two saves.
    /// </summary>
    private void CheckAndAssignRewardAndFrame()
    {
        if(DbhData.IsDbhCompleted)
        {
            if (IsFrameDay(GetCurrentProgress()) && 
                (!IsFrameCollectedForTheDay() 
                 || (DbhSpGame != null && DbhSpGame.CurrentState == DbhStateMachine.States.Frame)))
            {
                var newFrameName = new StringBuilder(PROFILE_FRAME_NAME_PRFEFIX);
                // Position of today's progress in frameDayList. A progress equal to the second
                // listed day gives index 1, so the frame name becomes the prefix plus "2".
                var indexValue = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList.IndexOf(GetCurrentProgress());
                newFrameName.Append(indexValue + 1);
                Game.GameInstance.ProfilePicFrameName = newFrameName.ToString();
                SetFrameCollectedForTheDay(true);
                InventoryDataManager.instance.GrantFrame(newFrameName.ToString());
                // Sends the previous frame's display name (empty for the first frame) and the
                // current one.
                Track.TrackCounter("perks", "earn", "frames", "dbh",
                    indexValue > 0
                        ? PROFILE_FRAME_NAMES[indexValue - 1]
                        : "", PROFILE_FRAME_NAMES[indexValue], "", "", "");
                PSGameUtil.RequestSaveContent(Game.GameInstance, true);
                PSEngineEvents.RaiseSyncToServer(Game.GameInstance, true, "none");
                GameEvents.RaiseOnProfileDataChanged(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false));
                // The reward flag keeps coins from being granted twice on the same day.
                if (!IsRewardCollectedForTheDay())
                {
                    SetRewardCollectedForTheDay(true);
                    var amount = RuntimeWrapper.GameCompleteReward.won;
                    amount = Economy.Instance.GetValueForNewEconomy(amount);
                    Economy.instance.AddCoins(amount, "", "", "");
                }
                DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.End);
                var stringBuilder = new StringBuilder(FRAME_TEXT);
                stringBuilder.Replace("%FRAME_NAME%", GetCurrentFrameName());
                SetToasterString(stringBuilder.ToString());
                // These saves are deferred to CheckAndSyncPendingTasks, which runs them after all
                // entities have been read.
                _pendindTasksList.Add(() =>
                {
                    PSGameUtil.RequestSaveContent(Game.GameInstance, true);
                });
                _pendindTasksList.Add(() =>
                {
                    PSGameUtil.RequestSaveContent(instance, true);
                });
            }
            else if ((DbhSpGame != null && DbhSpGame.CurrentState == DbhStateMachine.States.Reward) ||
                     !IsRewardCollectedForTheDay())
            {
                // Non-frame path. Unlike the frame path, the coins here carry
                // "earn"/"game_over_dbh"/"dbh" tracking labels.
                DbhData.SetRewardCollectedForTheDay(true);
                DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.End);
                var amount = RuntimeWrapper.GameCompleteReward.won;
                amount = Economy.Instance.GetValueForNewEconomy(amount);
                Economy.instance.AddCoins(amount, "earn", "game_over_dbh", "dbh");
                var stringBuilder = new StringBuilder(COIN_REWARD_TEXT);
                stringBuilder.Replace("%COINS%", amount.ToString());
                SetToasterString(stringBuilder.ToString());
                _pendindTasksList.Add(() =>
                {
                    PSGameUtil.RequestSaveContent(Game.GameInstance, true);
                });
                _pendindTasksList.Add(() =>
                {
                    PSGameUtil.RequestSaveContent(instance, true);
                });
            }
        }
    }

    public static void SetToasterString(string value)
    {
        toasterText = value;
    }

    /// <summary>
    /// Adjusts streak progress only on a day change. Precedence makes the test (one day passed and
    /// not completed) or (more than one day passed), so a single day after a finished hunt keeps
    /// the streak. For example, with frameDayList [3, 7], checkpoint index 0 and progress 5, a
    /// missed day with experiment value 0 sets progress to 3, and index -1 sets it to 0.
    /// </summary>
    private void CheckAndSetProgress(int dayChangeCount)
    {
        if (dayChangeCount > 0)
        {
            if(dayChangeCount == 1 && !DbhData.IsDbhCompleted || dayChangeCount > 1)
            {
                if (Experiments.DbhStreakFeedback == 0)
                {
                    var index = DbhData.CurrentCheckPointIndex;
                    var newProgress = index >= 0 ? RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[index] : 0;
                    DbhData.SetDbhDataProgress(newProgress);
                }
                else
                {
                    if (DbhData.Progress > 0)
                    {
                        var index = DbhData.CurrentCheckPointIndex;
                        var newProgress = index >= 0 ? RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[index] : 0;
                        // In the feedback variant the drop is not applied at once. If it would
                        // change progress and the popup is not yet viewed, the streak is flagged
                        // broken and the old progress is kept for the popup. If the popup was
                        // viewed with no action taken, the drop is applied and the flags are
                        // cleared.
                        if (newProgress != GetCurrentProgress() && !DbhData.IsPopupViewedForThatDay)
                        {
                            DbhData.SetStreakBroken(true);
                            DbhData.SetActionDoneOnPopup(false);
                            DbhData.SetStreakBrokenDayCurrentProgress(GetCurrentProgress());
                        }
                        else if (DbhData.IsPopupViewedForThatDay && !DbhData.IsAnyActionDoneOnPopup)
                        {
                            DbhData.SetDbhDataProgress(newProgress);
                            DbhData.SetStreakBroken(false);
                            DbhData.SetPopupViewed(false);
                        }
                    }
                }
            }
        }
    }
    
    
    /// <summary>
    /// An empty or missing rack list triggers a forced config download. Pending saves are flushed
    /// either way.
    /// </summary>
    private void OnAllEntitiesRead(object[] args)
    {
        if (_dbhConfigData.rackList == null
            || _dbhConfigData.rackList.Count == 0)
        {
            PSEngineEvents.RaiseSyncToServer(instance, true,
                Constants.ActionController.downloadDailyBingoHuntConfig.ToString());
        }
        CheckAndSyncPendingTasks();
    }

    /// <summary>
    /// Runs queued actions in insertion order, then empties the list so each runs once.
    /// </summary>
    private void CheckAndSyncPendingTasks()
    {
        for (int i = 0; i < _pendindTasksList.Count; i++)
        {
            _pendindTasksList[i]?.Invoke();
        }
        _pendindTasksList.Clear();
    }

    /// <summary>
    /// Gives bot profiles frames spread according to how long the feature has been unlocked.
    /// IsDailyBingoHuntUnlocked runs first and stamps the unlock time, then the day difference maps
    /// to a bucket from 0 to 7. Counts above 365 days, or a locked feature, fall back to bucket 0.
    /// Bots are reassigned only when the bucket differs from the stored one.
    /// </summary>
    private void CheckAndAssignBucketsForFramesToBots()
    {
        var isDbhUnlocked = IsDailyBingoHuntUnlocked();
        int index = 0;
        long days = PSUtil.GetDaysDiffBetweenTimestamps(DbhData.DbhUnlockedTimeStamp,  PSUtil.GetCurrentTimestamp(),true);
        if (!isDbhUnlocked)
        {
            days = 0;
        }
        if (days == 0)
        {
            index = 0;
        }
        else if (days == 1)
        {
            index = 1;
        }
        else if (days >= 2 && days <= 4)
        {
            index = 2;
        }
        else if (days >= 5 && days <= 10)
        {
            index = 3;
        }
        else if (days >= 11 && days <= 25)
        {
            index = 4;
        }
        else if (days >= 26 && days <= 90)
        {
            index = 5;
            
        }
        else if (days >= 91 && days <= 180)
        {
            index = 6;
        }
        else if (days >= 181 && days <= 365)
        {
            index = 7;
        }
     
        if (DbhData.DbhUnlockDiffBucket != index)
        {
            // Shares come from [0] followed by frameDayList, each as value*100/sum, rounded.
            // Positions from the bucket index onward read the list mirrored. For frameDayList [3,
            // 7], the list is [0, 3, 7] with sum 10: bucket 0 gives [70, 30, 0] and bucket 1 gives
            // [0, 70, 30].
            var percentageList = new List<double>();
            var dayValueList = new List<int>(RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList);
            dayValueList.Insert(0, 0);
            var totalFrameValue = dayValueList.Sum();
            for (int i = 0; i < dayValueList.Count; i++)
            {
                if (i >= index)
                {
                    var newIndex = (dayValueList.Count - 1 - i + index);
                    var share = ((float)dayValueList[newIndex] * 100) / totalFrameValue;
                    percentageList.Add(Math.Round(share));
                }
                else
                {
                    var share = ((float)dayValueList[i] * 100) / totalFrameValue;
                    percentageList.Add(Math.Round(share));
                }
            }

            var lastIndex = 0;
            // Bots are taken in list order and handed out in consecutive runs. With 50 bots and
            // shares [70, 30, 0], bots 0 to 34 get frame 0 and bots 35 to 49 get frame 1. Zero
            // shares are skipped, and integer truncation can leave trailing bots with their
            // existing frame.
            var instance = WordOnAssetLoader.instance.BotStatsScriptableObject;
            var totalCount = instance.stats.Count;
            for (int i = 0; i < percentageList.Count; i++)
            {
                var valueInInt = (int) percentageList[i];
                if (valueInInt == 0)
                {
                    continue;
                }
                var valueInBotsCount = (totalCount) * valueInInt / 100;
                var endIndex = Math.Min(totalCount, lastIndex + valueInBotsCount);
                int j = lastIndex;
                for (; j < endIndex; j++)
                {
                    CheckAndAssignFrame(instance.stats[j].refId, i);
                }

                lastIndex = j;
            }
            DbhData.UpdateDbhUnlockedDiffBucket(index);
            PSGameUtil.RequestSaveContent(ProfileManager.profileManager, true);
        }
        
    }

    /// <summary>
    /// Only bot profiles change. The name is the prefix plus the raw frameIndex, with no +1 offset.
    /// </summary>
    public void CheckAndAssignFrame(string refid, int frameIndex)
    {
        var profile = ProfileManager.profileManager.GetProfile(refid, false);
        if (!profile.IsBot)
        {
            return;
        }
        StringBuilder profileFrameName = new StringBuilder(PROFILE_FRAME_NAME_PRFEFIX);
        profileFrameName.Append(frameIndex);
        profile.ProfilePicFrameName = profileFrameName.ToString();
    }
    /// <summary>
    /// Slot 0 serializes this object and slot 1 the config. Any other index returns an empty
    /// JSONObject.
    /// </summary>
    public override JSONObject SaveContent(int index)
    {
        var obj = new JSONObject();
        if (index == 0)
        {
            var outputJsonString = JsonConvert.SerializeObject(this);
            var tempJSONObject = new JSONObject(outputJsonString, -2, false, false);
            obj = tempJSONObject;
        }
        else if (index == 1)
        {
            var configJsonString = JsonConvert.SerializeObject(_dbhConfigData);
            var tempJSONObject = new JSONObject(configJsonString, -2, false, false);
            obj = tempJSONObject;
        }

        return obj;
    }

    /// <summary>
    /// Clears player state but keeps _dbhConfigData, so the downloaded racks survive a content
    /// reset.
    /// </summary>
    public override JSONObject ResetContent()
    {
        DbhData = new DbhData();
        DbhSpGame = new DbhSpGame();
        _rackToPlay = "";
        return new JSONObject();
    }

    /// <summary>
    /// Uses GetRackForTheDay, so the FTUE rack is used before the FTUE is played.
    /// </summary>
    public void ResetDbhSinglePlayerGame()
    {
        DbhSpGame.ResetSpGameForFtue(GetRackForTheDay());
    }

    /// <summary>
    /// Slot 0 is deserialized into a temporary manager built through its constructor (Initialize is
    /// not called, so nothing is subscribed), and only its two state properties are copied over. An
    /// unfinished game with an id gets the game-over handler again before listeners are told the
    /// data loaded.
    /// </summary>
    public override void RestoreContent(JSONObject obj, int index)
    {
        if (index == 0)
        {
            var deserializedData = JsonConvert.DeserializeObject<DbhDataManager>(obj.Print(false));
            DbhData = deserializedData.DbhData;
            DbhSpGame = deserializedData.DbhSpGame;
            if (!string.IsNullOrEmpty(DbhSpGame.GameId) && !DbhSpGame.GameOver)
            {
                DbhSpGame.OnGameOver += OnDbhGameOver;
            }
            RaiseOnDbhDataLoaded();
        }
        else if (index == 1)
        {
            _dbhConfigData = JsonConvert.DeserializeObject<DbhConfigData>(obj.Print(false));
        }
    }

    /// <summary>
    /// Does nothing without a sync id. An action name that fails to parse leaves the enum at its
    /// default value, and any action without a case reaches the error log.
    /// </summary>
    public override void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
        }
        else
        {
            Enum.TryParse(actionController, out Constants.ActionController actionControllerEnum);
            switch (actionControllerEnum)
            {
                case Constants.ActionController.startDailyBingoHuntGame:
                {
                    StartDailyBingoHuntGame();
                    return;
                }
                case Constants.ActionController.downloadDailyBingoHuntConfig:
                {
                    DownloadDailyBingoHuntConfig();
                    return;
                }
                case Constants.ActionController.updateDailyBingoHuntGame:
                {
                    UpdateDailyBingoHuntGame();
                    return;
                }
                case Constants.ActionController.fetchDailyBingoHuntGame:
                {
                    FetchDailyBingoHuntGame();
                    return;
                }
                case Constants.ActionController.saveDailyBingoHuntData:
                {
                    SaveDailyBingoHuntData();
                    return;
                }
                case Constants.ActionController.fetchDailyBingoHuntData:
                {
                    FetchDailyBingoHuntData();
                    return;
                }
			}
		   PSGameUtil.LoggerError("DbhDataManager", "SyncToServer", "wrong action passed : " + actionController);
        }
    }

    /// <summary>
    /// Existing users, and players who have played neither onboarding FTUE, finish the load at once
    /// with an empty response. Everyone else fetches the saved feature data from the server first.
    /// </summary>
    public override void FetchProgress()
    {
        if (UserWrapper.Instance.IsExistingUser()
            || (!FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_1") &&
                !FTUEManager.Instance.isFTUEPlayed("OnboardingFtue")))
        {
            base.HandleServerResponse("");
        }
        else
        {
            PSEngineEvents.RaiseSyncToServer(instance, true,
                Constants.ActionController.fetchDailyBingoHuntData.ToString());
        }
    }

    /// <summary>
    /// Replies carry a success flag "s", the action name "a" and the data "d". A failed reply is
    /// dropped. Update and save replies are only acknowledged.
    /// </summary>
    public override void HandleServerResponse(string data)
    {
        var serverResponse = new JSONObject(data, -2, false, false);
        var success = serverResponse.GetField("s").b;
        if (!success)
        {
        }
        else
        {
            var actionType = serverResponse.GetField("a").str;
            var serverData = serverResponse.GetField("d");
            Enum.TryParse(actionType, out Constants.ActionController actionController);
            switch (actionController)
            {
                case Constants.ActionController.startDailyBingoHuntGame:
                {
                    HandleStartDailyBingoHuntGame(serverData);
                    return;
                }
                case Constants.ActionController.updateDailyBingoHuntGame:
                {
                    return;
                }
                case Constants.ActionController.fetchDailyBingoHuntGame:
                {
                    HandleFetchDailyBingoHuntGame(serverData);
                    return;
                }
                case Constants.ActionController.saveDailyBingoHuntData:
                {
                    return;
                }
                case Constants.ActionController.fetchDailyBingoHuntData:
                {
                    HandleFetchDailyBingoHuntData(serverData);
                    return;
                }
			}
		   PSGameUtil.LoggerError(typeof(DbhDataManager).Name, nameof(HandleServerResponse), "action not found. Please check the request..");
        }
    }

    /// <summary>
    /// Every request uses the same envelope: "d" for the payload, "c" for the network controller
    /// and "a" for the action. Here the payload is DbhData serialized and stringified under
    /// dbh_data.
    /// </summary>
    private void SaveDailyBingoHuntData()
    {
        var data = new JSONObject();
        var tempDbhDataJsonObject =
            new JSONObject(JsonConvert.SerializeObject(DbhData), -2, false, false);
        var innerDataString = PSUtil.StringifyInnerJson(tempDbhDataJsonObject);
        data.AddField(DBH_DATA, innerDataString);
        var request = new JSONObject();
        request.AddField("d", data);
        request.AddField("c", Constants.NetworkController.dailyBingoHunt.ToString());
        request.AddField("a", Constants.ActionController.saveDailyBingoHuntData.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, request, true);
    }

    /// <summary>
    /// Asks the server for the stored feature data. The reply goes to
    /// HandleFetchDailyBingoHuntData.
    /// </summary>
    private void FetchDailyBingoHuntData()
    {
        var data = new JSONObject();
        var request = new JSONObject();
        request.AddField("d", data);
        request.AddField("c", Constants.NetworkController.dailyBingoHunt.ToString());
        request.AddField("a", Constants.ActionController.fetchDailyBingoHuntData.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, request, true);
    }

    /// <summary>
    /// The server's game replaces the local one, gets the game-over handler, and has its id and
    /// creation time recorded and pushed to the server. It then enters Ftue or InProgress depending
    /// on whether the FTUE has been played.
    /// </summary>
    private void HandleStartDailyBingoHuntGame(JSONObject serverData)
    {
        if (DbhSpGame == null)
        {
            DbhSpGame = new DbhSpGame();
        }
        // The game arrives as an escaped JSON string, so backslashes are removed before
        // deserializing.
        var dbhGameString = serverData.GetField(DBH_GAME).str.Replace("\\", "");
        DbhSpGame = JsonConvert.DeserializeObject<DbhSpGame>(dbhGameString);
        DbhSpGame.OnGameOver += OnDbhGameOver;
        SetCurrentDbhSpGameParams(DbhSpGame.GameId, DbhSpGame.CreatedTs);
        var gameState = FTUEManager.Instance.isFTUEPlayed(DbhDataManager.FTUE_DAILY_BINGO_HUNT) ? DbhStateMachine.States.InProgress : DbhStateMachine.States.Ftue;
        DbhStateMachine.Instance.ChangeState(gameState);
        Track.TrackCounter("game", DbhSpGame.GameId,
            "rack_assign", DbhSpGame.RoundNo.ToString(), DbhSpGame.Rack);
    }

    /// <summary>
    /// Adopts the fetched game, saves it, and completes the pending load through the base handler.
    /// </summary>
    private void HandleFetchDailyBingoHuntGame(JSONObject serverData)
    {
        var dbhGameString = serverData.GetField(DBH_GAME).str.Replace("\\", "");
        DbhSpGame = JsonConvert.DeserializeObject<DbhSpGame>(dbhGameString);
        DbhSpGame.OnGameOver += OnDbhGameOver;
        PSGameUtil.RequestSaveContent(instance, true);
        base.HandleServerResponse("");
    }

    /// <summary>
    /// Server data is adopted only when the local copy has no progress and no game id, so local
    /// progress is never overwritten. If the adopted data names a game from today and no local game
    /// exists, the game is fetched, and its handler completes the load. Otherwise the load
    /// completes here and a reset with dayChangeCount 0 prepares today.
    /// </summary>
    private void HandleFetchDailyBingoHuntData(JSONObject serverData)
    {
        var dbhDataString = serverData.GetField(DBH_DATA).str.Replace("\\", "");
        if (this.DbhData.Progress == 0 &&
            string.IsNullOrEmpty(this.DbhData.CurrentDbhGameId))
        {
            DbhData = JsonConvert.DeserializeObject<DbhData>(dbhDataString);
            if (!string.IsNullOrEmpty(DbhData.CurrentDbhGameId) && string.IsNullOrEmpty(DbhSpGame.GameId)
                                                                && IsLastPlayedToday())
            {
                PSEngineEvents.RaiseSyncToServer(instance, true,
                    Constants.ActionController.fetchDailyBingoHuntGame.ToString());
            }
            else
            {
                base.HandleServerResponse("");
                ResetData();
            }
            PSGameUtil.RequestSaveContent(instance, true);
        }
        else
        {
            base.HandleServerResponse("");
        }
    }

    /// <summary>
    /// Compares calendar dates only, so any creation time earlier on the same day counts.
    /// </summary>
    private bool IsLastPlayedToday()
    {
        var currentTimestampDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        var lastDbhPlayedDate = PSUtil.ConvertTimestampToDateTime(DbhData.CurrentDbhCreatedTs);
        return currentTimestampDate.Date == lastDbhPlayedDate.Date;
    }

    /// <summary>
    /// Saves locally and forces a saveDailyBingoHuntData sync so the server also knows the current
    /// game.
    /// </summary>
    private void SetCurrentDbhSpGameParams(string gameId, long createdTs)
    {
        DbhData.SetCurrentGameId(gameId);
        DbhData.SetCurrentCreatedTs(createdTs);
        PSGameUtil.RequestSaveContent(instance, true);
        PSEngineEvents.RaiseSyncToServer(instance, true,
            Constants.ActionController.saveDailyBingoHuntData.ToString());
    }

    /// <summary>
    /// Returns null and shows an in-game notice when offline. Otherwise the new game sends its own
    /// start request, whose reply reaches HandleStartDailyBingoHuntGame.
    /// </summary>
    public DbhSpGame CreateDailyBingoHuntGame()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                "You are offline. Please check your internet.",
                null, null);
            return null;
        }
        else
        {
            DbhSpGame = new DbhSpGame().CreateNewGame(GetRackForTheDay());
            DbhSpGame.SyncToServer(Constants.ActionController.startDailyBingoHuntGame, true);
            return DbhSpGame;
        }
    }

    private void SaveDataToServer()
    {
        
    }

    private void FetchDataFromServer()
    {
        PSEngineEvents.RaiseSyncToServer(this, true,
            Constants.ActionController.fetchDailyBingoHuntData.ToString());
    }
    
    /// <summary>
    /// Sends the current game and sync id so the server can register it.
    /// </summary>
    private void StartDailyBingoHuntGame()
    {
        var data = new JSONObject();
        var tempDbhSpGameJsonObject =
            new JSONObject(JsonConvert.SerializeObject(DbhSpGame), -2, false, false);
        var innerDataString = PSUtil.StringifyInnerJson(tempDbhSpGameJsonObject);
        data.AddField(DBH_GAME, innerDataString);
        data.AddField(SYNC_ID, UserWrapper.Instance.SyncId);
        var request = new JSONObject();
        request.AddField("d", data);
        request.AddField("c", Constants.NetworkController.dailyBingoHunt.ToString());
        request.AddField("a", Constants.ActionController.startDailyBingoHuntGame.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, request, true);
    }

    /// <summary>
    /// Before the FTUE is played the fixed FTUE rack is returned. Afterwards it is _rackToPlay,
    /// which is empty when the config had no rack for today.
    /// </summary>
    public string GetRackForTheDay()
    {
        var rack = "";
        if (!FTUEManager.Instance.isFTUEPlayed(DbhDataManager.FTUE_DAILY_BINGO_HUNT))
        {
            rack = DbhDataManager.FTUE_RACK;
        }
        else
        {
            rack = _rackToPlay;
        }
        return rack;
    }

    /// <summary>
    /// Pushes the whole current game together with its creation time.
    /// </summary>
    public void UpdateDailyBingoHuntGame()
    {
        var data = new JSONObject();
        var tempDbhSpGameJsonObject =
            new JSONObject(JsonConvert.SerializeObject(DbhSpGame), -2, false, false);
        var innerDataString = PSUtil.StringifyInnerJson(tempDbhSpGameJsonObject);
        data.AddField(DBH_GAME, innerDataString);
        data.AddField(SYNC_ID, UserWrapper.Instance.SyncId);
        data.AddField(CREATED_TIMESTAMP, DbhSpGame.CreatedTs.ToString());
        var request = new JSONObject();
        request.AddField("d", data);
        request.AddField("c", Constants.NetworkController.dailyBingoHunt.ToString());
        request.AddField("a", Constants.ActionController.updateDailyBingoHuntGame.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, request, true);
    }

    /// <summary>
    /// The game is identified by the id and creation time stored in DbhData, not by the in-memory
    /// game.
    /// </summary>
    public void FetchDailyBingoHuntGame()
    {
        var data = new JSONObject();
        data.AddField(SYNC_ID, UserWrapper.Instance.SyncId);
        data.AddField(CREATED_TIMESTAMP, DbhData.CurrentDbhCreatedTs.ToString());
        data.AddField(GAME_ID, DbhData.CurrentDbhGameId);
        var request = new JSONObject();
        request.AddField("d", data);
        request.AddField("c", Constants.NetworkController.dailyBingoHunt.ToString());
        request.AddField("a", Constants.ActionController.fetchDailyBingoHuntGame.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, request, true);
    }

    /// <summary>
    /// Reply data goes to HandleConfigDownload.
    /// </summary>
    private void DownloadDailyBingoHuntConfig()
    {
        var connWrapper = ConnectionWrapper.Conn;
        connWrapper.DownloadSmallFile("https://content.example/misc_web_server/wordon/configs/staging/dailyBingoHuntConfig.json", HandleConfigDownload);
    }

    /// <summary>
    /// Empty data is ignored. A config replaces the current one only when its version is strictly
    /// higher, after which today's rack is reselected and saved.
    /// </summary>
    private void HandleConfigDownload(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            var cachedDbhConfigData = JsonConvert.DeserializeObject<DbhConfigData>(data);
            if (cachedDbhConfigData.version > _dbhConfigData.version)
            {
                Track.TrackCounter("content", "dbh", cachedDbhConfigData.version.ToString());
                _dbhConfigData = cachedDbhConfigData;
                SetTodaysDbhRack();
                PSGameUtil.RequestSaveContent(instance, true);
            }
        }
    }

    /// <summary>
    /// Looks up today's date as a day-month-four-digit-year key. A missing key leaves _rackToPlay
    /// unchanged, and a missing rack list only sends tracking.
    /// </summary>
    public void SetTodaysDbhRack()
    {
        if (_dbhConfigData.rackList != null)
        {
            var currentTimestampDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
            string stringDateFormat = currentTimestampDate.ToString("dd-MM-yyyy");
            if (_dbhConfigData.rackList.ContainsKey(stringDateFormat))
            {
                _rackToPlay = _dbhConfigData.rackList[stringDateFormat].ToUpper();
            }
        }
        else
        {
            Track.TrackCounter("content", "local_json_not_found");
        }
    }

    public int GetCurrentProgress()
    {
        return DbhData.Progress;
    }

    public int GetNextProgress()
    {
        return DbhData.Progress + 1;
    }

    public bool IsDailyBingoHuntCompletedForTheDay()
    {
        return DbhData.IsDbhCompleted;
    }

    /// <summary>
    /// Besides answering, calls SetDbhUnlockedTimeStamp each time the turn-count threshold is met.
    /// </summary>
    public bool IsDailyBingoHuntUnlocked()
    {
        var isTurnCountReached = Game.GameInstance.TotalTurnCount >= RuntimeWrapper.DailyBingoHuntRuntimes.dbhUnlock;
        if (isTurnCountReached)
        {
            DbhData.SetDbhUnlockedTimeStamp();
        }
        return isTurnCountReached;
    }

    /// <summary>
    /// Returns the PSUtil.GetEODTimestamp value directly.
    /// </summary>
    public long GetTimeLeftForDbhToRestart()
    {
        return PSUtil.GetEODTimestamp();
    }

    public bool IsFtueFinished()
    {
        return FTUEManager.Instance.isFTUEPlayed(DbhDataManager.FTUE_DAILY_BINGO_HUNT);
    }

    /// <summary>
    /// Reports true once the FTUE is finished, so an unused free hint counts only during the FTUE.
    /// </summary>
    public bool IsFreeHintUsed()
    {
        if (IsFtueFinished() || DbhData.FreeHintUsed)
        {
            return true;
        }

        return false;
    }

    public void CheckAndSetFreeHintUsed()
    {
        DbhData.SetFreeHintUsed();
    }

    /// <summary>
    /// The default -1 stands for the current progress.
    /// </summary>
    public bool IsFrameDay(int day = -1)
    {
        if (day == -1)
        {
            day = GetCurrentProgress();
        }
        if (RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList.Contains(day))
        {
            return true;
        }
        return false;
    }

    public int GetPreviousFrameDay()
    {
        return 0;
    }

    public bool IsRewardCollectedForTheDay()
    {
        return DbhData.IsRewardCollectedForTheDay;
    }

    public bool IsFrameCollectedForTheDay()
    {
        return DbhData.IsFrameCollectedForTheDay;
    }

    public void SetRewardCollectedForTheDay(bool rewardGranted)
    {
        DbhData.SetRewardCollectedForTheDay(rewardGranted);
    }

    /// <summary>
    /// Returns the first listed frame day strictly above current progress, or 0 past the last one.
    /// With [3, 7], progress 3 gives 7.
    /// </summary>
    public int GetNextRewardDay()
    {
        int currentProgress = GetCurrentProgress();
        int nextRewardDay = 0;
        for (int i = 0, length = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList.Count; i < length; i++)
        {
            if (currentProgress < RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[i])
            {
                nextRewardDay = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[i];
                break;
            }
        }
        return nextRewardDay;
    }

    /// <summary>
    /// An index of -1 gives an empty name.
    /// </summary>
    public string GetCurrentFrameName()
    {
        return DbhData.CurrentCheckPointIndex >= 0 ? PROFILE_FRAME_NAMES[DbhData.CurrentCheckPointIndex] : "";
    }

    /// <summary>
    /// Index 0 gives the first name. Standing exactly on the checkpoint's frame day gives the name
    /// before it. Any other index gives the checkpoint's own name. For example, with index 1,
    /// frameDayList [3, 7] and progress 7, it returns the first name.
    /// </summary>
    public string GetPreviousFrameName()
    {
        string frameName = "";
        int currentFrameIndex = DbhData.CurrentCheckPointIndex;
        int frameIndex = -1;
        if (currentFrameIndex == 0)
        {
            frameIndex = 0;
        } else if (currentFrameIndex > 0 && GetCurrentProgress() == RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[currentFrameIndex] && IsFrameDay())
        {
            frameIndex = currentFrameIndex - 1;
        }
        else
        {
            frameIndex = currentFrameIndex;
        }
        if (frameIndex >= 0)
        {
            frameName = PROFILE_FRAME_NAMES[frameIndex];
        }
        return frameName;
    }
    
    public void  SetFrameCollectedForTheDay(bool frameCollected)
    {
        DbhData.SetFrameCollectedForTheDay(frameCollected);
    }

    /// <summary>
    /// Returns 0 while no checkpoint has been reached (index -1).
    /// </summary>
    public int GetCurrentCheckPointDay()
    {
        int day = 0;
        if (DbhData.CurrentCheckPointIndex >= 0)
        {
            day = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[DbhData.CurrentCheckPointIndex];
        }

        return day;
    }

    /// <summary>
    /// Shape of the downloaded and slot-1 config: a version number and racks keyed by date string.
    /// </summary>
    [Serializable]
    public struct DbhConfigData
    {
        public int version;
        public Dictionary<string, string> rackList;
    }
}

#pragma warning restore CS0162 // Unreachable code detected
