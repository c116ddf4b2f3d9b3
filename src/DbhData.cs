/*
 * Keeps one player's daily bingo hunt state in an object that Json.NET serializes, and other code
 * changes it only through setter methods. Most setters write one field, ask PSGameUtil to save
 * content for DbhDataManager.instance, and then call SyncToServer, which raises a sync event
 * tagged with the saveDailyBingoHuntData action. Finishing a day marks it done, adds one to
 * Progress, and recomputes CurrentCheckPointIndex from the runtime frameDayList milestones. A few
 * setters skip steps: SetIsFrameCollectedForTheDay only assigns, SetDbhDataProgress saves without
 * syncing, and the game id and created-timestamp setters sync without saving.
 */
using System;
using Newtonsoft.Json;
using ObsaRio;
public class DbhData
{
    /// <summary>
    /// With [JsonProperty], Json.NET can fill these private-setter properties when it deserializes,
    /// while other code still has to go through the setters.
    /// </summary>
    [JsonProperty]
    public int Progress { get; private set; }
    [JsonProperty]
    public bool IsDbhCompleted { get; private set; }
    [JsonProperty]
    public string CurrentDbhGameId { get; private set; }
    [JsonProperty]
    public long CurrentDbhCreatedTs { get; private set; }
    [JsonProperty]
    public bool FreeHintUsed { get; private set; }
    [JsonProperty]
    public bool IsRewardCollectedForTheDay { get; private set; }
    [JsonProperty]
    public bool IsFrameCollectedForTheDay { get; private set; }
    [JsonProperty]
    public long DbhUnlockedTimeStamp { get; private set; }
    [JsonProperty]
    public int DbhUnlockDiffBucket { get; private set; }
    [JsonProperty]
    public int CurrentCheckPointIndex { get; private set; }
    [JsonProperty]
    public bool IsStreakBroken { get; private set; }
    [JsonProperty]
    public bool IsFreeStreakReclaimUsed { get; private set; }
    [JsonProperty]
    public bool IsPopupViewedForThatDay { get; private set; }
    [JsonProperty]
    public bool IsAnyActionDoneOnPopup { get; private set; }
    [JsonProperty]
    public int StreakBrokenDayCurrentProgress { get; private set; }
    /// <summary>
    /// The value -1 for the bucket and the checkpoint index means unset or no milestone reached
    /// yet. StreakBrokenDayCurrentProgress keeps the int default of 0.
    /// </summary>
    public DbhData()
    {
        Progress = 0;
        IsDbhCompleted = false;
        CurrentDbhGameId = "";
        CurrentDbhCreatedTs = 0;
        FreeHintUsed = false;
        IsRewardCollectedForTheDay = false;
        IsFrameCollectedForTheDay = false;
        DbhUnlockedTimeStamp = 0;
        DbhUnlockDiffBucket = -1;
        CurrentCheckPointIndex = -1;
        IsStreakBroken = false;
        IsFreeStreakReclaimUsed = false;
        IsPopupViewedForThatDay = false;
        IsAnyActionDoneOnPopup = false;
    }
    public void SetFreeHintUsed()
    {
        FreeHintUsed = true;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    public void SetCurrentGameId(string gameId)
    {
        CurrentDbhGameId = gameId;
        SyncToServer(true);
    }
    public void SetCurrentCreatedTs(long createdTs)
    {
        CurrentDbhCreatedTs = createdTs;
        SyncToServer();
    }
    /// <summary>
    /// SetDbhForTheDayCompleted already saves and syncs. The second save and sync here send the new
    /// Progress and checkpoint index, because those change after that call.
    /// </summary>
    public void SetDbhGameCompleteParams()
    {
        SetDbhForTheDayCompleted(true);
        Progress++;
        CheckAndSetCurrentCheckPointIndex();
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    /// <summary>
    /// Recomputes CurrentCheckPointIndex from Progress on every call, so lowering Progress can move
    /// the index back.
    /// </summary>
    private void CheckAndSetCurrentCheckPointIndex()
    {
        // Reading element [0] needs frameDayList to hold at least one day. The search below relies
        // on the list being in ascending order.
        if (Progress >= RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[0])
        {
            if (CurrentCheckPointIndex < 0)
            {
                CurrentCheckPointIndex = 0; //This is to initialise initial days.
            }
            // The index becomes the last milestone day at or below Progress. Example: with list
            // [3,7,14], Progress 7 gives 1, then Progress 8 and 9 stay at 1.
            int index = -1;
            var frameDays = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList;
            for (int i = 0; i < frameDays.Count; i++)
            {
                if (Progress >= frameDays[i])
                {
                    index = i;
                }
            }

            int currentIndex = CurrentCheckPointIndex;
            if (index == -1)
            {
                index = currentIndex;
            }
            CurrentCheckPointIndex = index;

            if (CurrentCheckPointIndex < 0)
            {
                PSGameUtil.LogException("DbhDataManager", "CheckAndSetCurrentCheckPointIndex", "Data issue in Dbhdata.Progress : " + Progress, new Exception("Issue when setting current checkpoint value. Check Dbh Progress value"));
                CurrentCheckPointIndex = -1;
            }
        }
        else
        {
            // Progress is below the first milestone. With list [3,7,14] and Progress 2, the index
            // resets to -1.
            CurrentCheckPointIndex = -1;
        }
    }
    /// <summary>
    /// Sets Progress directly instead of incrementing it, then recomputes the checkpoint. It passes
    /// false to RequestSaveContent and does not call SyncToServer.
    /// </summary>
    public void SetDbhDataProgress(int progress)
    {
        Progress = progress;
        CheckAndSetCurrentCheckPointIndex();
        PSGameUtil.RequestSaveContent(DbhDataManager.instance,false);
    }
    public void SetDbhForTheDayCompleted(bool completed)
    {
        IsDbhCompleted = completed;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    /// <summary>
    /// Changes only the in-memory flag. SetFrameCollectedForTheDay sets the same field and also
    /// saves and syncs.
    /// </summary>
    public void SetIsFrameCollectedForTheDay(bool collected)
    {
        IsFrameCollectedForTheDay = collected;
    }
    public void SetRewardCollectedForTheDay(bool rewardGranted)
    {
        IsRewardCollectedForTheDay = rewardGranted;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    public void SetFrameCollectedForTheDay(bool frameCollected)
    {
        IsFrameCollectedForTheDay = frameCollected;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    /// <summary>
    /// Only the first call records a time. After that the stamp is non-zero, so later calls save
    /// nothing and sync nothing.
    /// </summary>
    public void SetDbhUnlockedTimeStamp()
    {
        if (DbhUnlockedTimeStamp == 0)
        {
            DbhUnlockedTimeStamp = PSUtil.GetCurrentTimestamp();
            PSGameUtil.RequestSaveContent(DbhDataManager.instance);
            SyncToServer(true);
        }
    }
    /// <summary>
    /// The bucket is stored exactly as given, with no range check.
    /// </summary>
    public void UpdateDbhUnlockedDiffBucket(int newBucket)
    {
        DbhUnlockDiffBucket = newBucket;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    /// <summary>
    /// foreSync is passed through to RaiseSyncToServer. SetCurrentCreatedTs is the only caller in
    /// this class that leaves it at the default false.
    /// </summary>
    public void SyncToServer(bool foreSync = false)
    {
        PSEngineEvents.RaiseSyncToServer(DbhDataManager.instance, foreSync, Constants.ActionController.saveDailyBingoHuntData.ToString());
    }

    public void SetStreakBroken(bool streakBroken)
    {
        IsStreakBroken = streakBroken;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    /// <summary>
    /// Once set, this flag cannot be turned back off through this class.
    /// </summary>
    public void SetFreeReclaimStreakUsed()
    {
        IsFreeStreakReclaimUsed = true;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }

    public void SetPopupViewed(bool value)
    {
        IsPopupViewedForThatDay = value;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    public void SetActionDoneOnPopup(bool value)
    {
        IsAnyActionDoneOnPopup = value;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
    /// <summary>
    /// daysDiff is stored as given, without checking sign or range.
    /// </summary>
    public void SetStreakBrokenDayCurrentProgress(int daysDiff)
    {
        StreakBrokenDayCurrentProgress = daysDiff;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(true);
    }
}
