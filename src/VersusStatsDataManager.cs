/*
 * Keeps head-to-head records per opponent id: wins each way, game count, summed scores, chat
 * unlock and last-played time. It persists them locally and syncs them with S3. The constructor
 * wires three events: finished multiplayer games other than solo-bot ones go to UpdateVersusStats,
 * app pause uploads the whole map, and login completion downloads the remote copy and merges it
 * through SetVersusStats. Local saves and uploads share one JSON shape, a lastSync timestamp plus
 * a stats object keyed by opponent id. The PlayerPrefs key versusStatsSyncRequired marks that a
 * remote fetch has not yet succeeded.
 */
using Newtonsoft.Json;
using ObsaRio.Common;
using ObsaRio.Scripts;
using System.Collections.Generic;
using UnityEngine;
using Match3;
using DG.Tweening;
using System;

public class VersusStatsDataManager : BaseGameDataManager
{
    /// <summary>
    /// Holds the most recently constructed manager; VersusStats.UpdateLastPlayedWithTimeStamp saves
    /// through it.
    /// </summary>
    public static VersusStatsDataManager instance;

    /// <summary>
    /// Passed with lastSync to PSUtil.PassesBasicSyncChecks to throttle uploads.
    /// </summary>
    private const int SYNC_INTERVAL = 60; // In seconds
    private const string LAST_SYNC_STRING = "lastSync";
    private const string STATS_STRING = "stats";

    private Dictionary<string, VersusStats> versusStatsMap = new Dictionary<string, VersusStats>();
    /// <summary>
    /// Timestamp from PSUtil.GetCurrentTimestamp of the last upload attempt; it is saved and
    /// restored along with the stats.
    /// </summary>
    private long lastSync = 0;

    /// <summary>
    /// Lets only one download run at a time; both download callbacks clear it.
    /// </summary>
    private bool fetchInprogress = false;

    /// <summary>
    /// Initialising callbacks which need to be called during start
    /// </summary>
    public VersusStatsDataManager(long syncDuration = 0) : base(syncDuration)
    {
        instance = this;
        // The sync flag is raised on every construction. It is cleared only when stats are
        // applied, when a download returns non-empty data, or on a 403 response.
        PlayerPrefs.SetInt("versusStatsSyncRequired", 1);
        PSAppLifecycleEvents.OnApplicationPaused += UploadVersusStatsToS3;
        GameEvents.onMultiPlayerGameCompleted += OnMultiplayergameCompleted;
        PSEngineEvents.onLoginFlowComplete += GetVersusStatsFromS3;
    }

    /// <summary>
    /// Clearing callbacks on quit
    /// </summary>
    ~VersusStatsDataManager()
    {
        PSAppLifecycleEvents.OnApplicationPaused -= UploadVersusStatsToS3;
        GameEvents.onMultiPlayerGameCompleted -= OnMultiplayergameCompleted;
        PSEngineEvents.onLoginFlowComplete -= GetVersusStatsFromS3;
    }

    /// <summary>
    /// Version stat update on multiplayer game finish
    /// </summary>
    /// <param name="args"></param>
    public void OnMultiplayergameCompleted(params object[] args)
    {
        MultiPlayerGame mp = null;
        if (args.Length > 0 && args[0] is MultiPlayerGame)
        {
            mp = args[0] as MultiPlayerGame;
        }

        // Solo-bot games are kept out of the head-to-head record.
        if (mp.GetGameType != MultiPlayerGame.GameType.SOLO_BOT)
        {
            UpdateVersusStats(mp);
        }
    }

    /// <summary>
    /// Update the corresponding stats bact on win loss
    /// </summary>
    /// <param name="mp"></param>
    public void UpdateVersusStats(MultiPlayerGame mp)
    {
        // Games that were never accepted change nothing and trigger no save.
        if (mp.IsAcceptedGame() == false)
        {
            return;
        }

        string opponentRefId = mp.GetOpponentRefId();
        // An opponent seen for the first time gets a fresh zeroed entry before the result is
        // applied, so the first game makes TotalGames 1.
        if (versusStatsMap.ContainsKey(opponentRefId))
        {
            versusStatsMap[opponentRefId].UpdateStat(mp);
        }
        else
        {
            var sss = new VersusStats();
            sss.UpdateStat(mp);
            versusStatsMap.Add(opponentRefId, sss);
        }
        PSGameUtil.RequestSaveContent(this);
    }

    /// <summary>
    /// For adding or updating stat on if found
    /// </summary>
    /// <param name="oppSyncId"></param>
    /// <param name="versusStats"></param>
    public void CheckAndAddEntryInVersusStatsMap(string oppSyncId, VersusStats versusStats)
    {
        // The incoming object replaces the whole stored entry; fields are not merged.
        if (versusStatsMap.ContainsKey(oppSyncId))
        {
            versusStatsMap[oppSyncId] = versusStats;
        }
        else
        {
            versusStatsMap.Add(oppSyncId, versusStats);
        }
        PSGameUtil.RequestSaveContent(this, true);
    }

    /// <summary>
    /// For getting stat from opponent refId
    /// </summary>
    /// <param name="opponentRefId"></param>
    /// <returns></returns>
    public VersusStats GetVersusStatForOpponentRefId(string opponentRefId)
    {
        // An unknown opponent yields a new zeroed instance that is not added to the map, so
        // changes made to it are not kept or saved.
        if (versusStatsMap.ContainsKey(opponentRefId))
        {
            return versusStatsMap[opponentRefId];
        }
        else
        {
            return new VersusStats();
        }
    }

	/// <summary>
	/// True once at least one game against this opponent has been recorded. For an unknown id the
	/// fresh entry has TotalGames 0, so the answer is false.
	/// </summary>
	public bool IsStreakAvailableForOpponent(string oppSyncId) 
	{
		VersusStats versusStats = GetVersusStatForOpponentRefId(oppSyncId);
		if (versusStats == null) return false;
		return versusStats.TotalGames > 0;
	}
    #region Save and restore
    /// <summary>
    /// save versus stat
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public override JSONObject SaveContent(int index)
    {
        return GetVersusStatsJsonObject();
    }

    /// <summary>
    /// restore versus stat
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="index"></param>
    public override void RestoreContent(JSONObject obj, int index)
    {
        // Saved data without a stats object leaves the in-memory map and lastSync untouched.
        if (!obj.HasField(STATS_STRING))
        {
            return;
        }
        SetVersusStats(obj);
    }

    /// <summary>
    /// Returns an empty object; the in-memory map and lastSync are not cleared here.
    /// </summary>
    public override JSONObject ResetContent()
    {
        return new JSONObject();
    }

    /// <summary>
    /// Builds an object with lastSync and a stats object keyed by opponent id, each value from
    /// GetVersusStatJsonObject. This one shape is used for local saves and uploads, and
    /// SetVersusStats reads it back.
    /// </summary>
    private JSONObject GetVersusStatsJsonObject()
    {
        JSONObject parentVersusStatsJsonObject = new JSONObject();
        parentVersusStatsJsonObject.AddField(LAST_SYNC_STRING, lastSync);

        JSONObject statsJsonObject = new JSONObject();
        foreach (KeyValuePair<string, VersusStats> stat in versusStatsMap)
        {
            statsJsonObject.AddField(stat.Key, stat.Value.GetVersusStatJsonObject());
        }

        parentVersusStatsJsonObject.AddField(STATS_STRING, statsJsonObject);

        return parentVersusStatsJsonObject;
    }

    /// <summary>
    /// Merges rather than replaces: each incoming entry overwrites the local one for that opponent,
    /// and opponents present only locally are kept. lastSync is read before the emptiness check, so
    /// it is adopted even when stats is empty.
    /// </summary>
    private void SetVersusStats(JSONObject data)
    {
        lastSync = data.GetField(LAST_SYNC_STRING).i;
        JSONObject statsJsonObject = data.GetField(STATS_STRING);

        if (PSUtil.IsJsonObjectNull(statsJsonObject) || statsJsonObject.Count == 0)
        {
            return;
        }

        foreach (string opponentRefId in statsJsonObject.keys)
        {
            if (versusStatsMap.ContainsKey(opponentRefId))
            {
                VersusStats versusStatFromS3 = new VersusStats(statsJsonObject.GetField(opponentRefId));
                versusStatsMap[opponentRefId] = versusStatFromS3;
            }
            else
            {
                VersusStats versusStatFromS3 = new VersusStats(statsJsonObject.GetField(opponentRefId));
                versusStatsMap.Add(opponentRefId, versusStatFromS3);
            }
        }
        // Reached only when at least one entry was applied, so an empty stats object leaves the
        // pending-sync flag set.
        if (PlayerPrefs.HasKey("versusStatsSyncRequired"))
        {
            PlayerPrefs.DeleteKey("versusStatsSyncRequired");
        }
    }
    #endregion

    #region File handeling
    /// <summary>
    /// Upload file to S3
    /// </summary>
    public void UploadVersusStatsToS3()
    {
        // Runs on every app pause but is throttled by the shared sync check against lastSync and
        // the 60-second interval.
        if (!PSUtil.PassesBasicSyncChecks(lastSync, SYNC_INTERVAL))
        {
            return;
        }

        // The timestamp is set before the payload is built, so the uploaded JSON carries the time
        // of this upload.
        lastSync = PSUtil.GetCurrentTimestamp();
        if (GetVersusStatsJsonObject()[STATS_STRING].keys == null)
            return;
        string dataToBeUploaded = GetVersusStatsJsonObject().Print();
        // The file name comes from the user's SyncId, the same name GetVersusStatsFromS3
        // downloads, so upload and download address one file per user.
        string fileName = UserWrapper.Instance.SyncId + ".txt";
        S3Uploader.UploadTextFileToS3(dataToBeUploaded, fileName, Constants.S3_VERSUS_STATS_FOLDER);
    }

    public void GetVersusStatsFromS3(params object[] args)
    {
        if (fetchInprogress)
        {
            return;
        }

        fetchInprogress = true;
        // The path uses the same folder constant and SyncId-based file name as the upload.
        string fileUrl = "https://storage.example/gameteams/" + Constants.S3_VERSUS_STATS_FOLDER + "/" + UserWrapper.Instance.SyncId + ".txt";
        ConnectionWrapper.Conn.downloadNormalFile(fileUrl, "", VersusStatsDownloadCompleteCallback, VersusStatsDownloadFailureCallback);
    }

    private void VersusStatsDownloadCompleteCallback(string data, string version)
    {
        fetchInprogress = false;

        // Empty data keeps the local stats and also leaves the sync flag set.
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        JSONObject tempVersusStatusObj = new JSONObject(data);
        // Any non-empty response clears the pending-sync flag, even one that turns out to have no
        // stats object.
        if (PlayerPrefs.HasKey("versusStatsSyncRequired"))
        {
            PlayerPrefs.DeleteKey("versusStatsSyncRequired");
        }

        if (!tempVersusStatusObj.HasField(STATS_STRING))
        {
            return;
        }
        SetVersusStats(tempVersusStatusObj);
    }
    void VersusStatsDownloadFailureCallback(long responseCode, string error)
    {
        fetchInprogress = false;

        // A 403 is logged as the file not existing and clears the flag. Any other failure sets the
        // flag again.
        if (responseCode == 403)
        {
            PSGameUtil.LoggerError("VersusStatsDataManager", "VersusStatsDownloadFailureCallback", "File Not Found on S3 : " + error);
            if (PlayerPrefs.HasKey("versusStatsSyncRequired"))
            {
                PlayerPrefs.DeleteKey("versusStatsSyncRequired");
            }
            return;
        }
        PSGameUtil.LoggerError("VersusStatsDataManager", "VersusStatsDownloadFailureCallback", "Error occured while fetching file from S3 " + error);
        PlayerPrefs.SetInt("versusStatsSyncRequired", 1);
    }

    #endregion

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string action)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, action);
    }

    /// <summary>
    /// Forwards an empty response to the base class handler.
    /// </summary>
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }

}

/// <summary>
/// Running totals against one opponent, seen from the local player's side, with conversion to and
/// from JSON for storage.
/// </summary>
public class VersusStats
{
    private int playerWins = 0;
    private int opponentWins = 0;

    private int totalGames = 0;

    private int playerTotalGameScore = 0;
    private int opponentTotalGameScore = 0;

    private bool _playerChatUnlocked = false;
    private long _lastPlayedWithTimeStamp = 0;


    public int PlayerWins
    {
        get { return playerWins; }
    }
    public int OpponentWins
    {
        get { return opponentWins; }

    }

    public int TotalGames
    {
        get { return totalGames; }
    }

    public int PlayerAverageGameScore
    {
        get
        {
            // Integer division happens before FloorToInt, so the result is already truncated: a
            // total of 250 over 3 games gives 83.
            int averageGameScore = UnityEngine.Mathf.FloorToInt(playerTotalGameScore / totalGames);
            return averageGameScore;
        }
    }

    public int OpponentAverageGameScore
    {
        get
        {
            int averageGameScore = UnityEngine.Mathf.FloorToInt(opponentTotalGameScore / totalGames);
            return averageGameScore;
        }
    }

    public bool PlayerChatUnlocked
    {
        get { return _playerChatUnlocked; }
    }

    public long LastPlayedWithTimeStamp
    {
        get { return _lastPlayedWithTimeStamp; }
    }

    #region Save and restore
    /// <summary>
    /// For getting jsonOject from VersusStat object
    /// </summary>
    /// <returns></returns>
    public JSONObject GetVersusStatJsonObject()
    {
        JSONObject versusStatsJsonObject = new JSONObject();
        versusStatsJsonObject.AddField(PLAYER_WINS_STRING, playerWins);
        versusStatsJsonObject.AddField(OPPONENT_WINS_STRING, opponentWins);
        versusStatsJsonObject.AddField(TOTAL_GAMES_STRING, totalGames);
        versusStatsJsonObject.AddField(PLAYER_GAME_SCORE_STRING, playerTotalGameScore);
        versusStatsJsonObject.AddField(OPPONENT_GAME_SCORE_STRING, opponentTotalGameScore);
        versusStatsJsonObject.AddField(PLAYER_CHAT_UNLOCKED, _playerChatUnlocked);
        versusStatsJsonObject.AddField(LAST_PLAYED_WITH_TIMESTAMP, _lastPlayedWithTimeStamp);
        return versusStatsJsonObject;
    }

    /// <summary>
    /// The five counters must be present. The chat flag and timestamp are optional and default to
    /// false and 0 when their keys are absent. Each long is narrowed with Convert.ToInt32, which
    /// throws OverflowException outside the int range.
    /// </summary>
    public VersusStats(JSONObject obj)
    {
        playerWins = System.Convert.ToInt32(obj.GetField(PLAYER_WINS_STRING).i);
        opponentWins = System.Convert.ToInt32(obj.GetField(OPPONENT_WINS_STRING).i);
        totalGames = System.Convert.ToInt32(obj.GetField(TOTAL_GAMES_STRING).i);
        playerTotalGameScore = System.Convert.ToInt32(obj.GetField(PLAYER_GAME_SCORE_STRING).i);
        opponentTotalGameScore = System.Convert.ToInt32(obj.GetField(OPPONENT_GAME_SCORE_STRING).i);
        _playerChatUnlocked = obj.HasField(PLAYER_CHAT_UNLOCKED) ? obj.GetField(PLAYER_CHAT_UNLOCKED).b : false;
        _lastPlayedWithTimeStamp = obj.HasField(LAST_PLAYED_WITH_TIMESTAMP) ? obj.GetField(LAST_PLAYED_WITH_TIMESTAMP).i : 0;
    }
    #endregion

    /// <summary>
    /// Key names shared by GetVersusStatJsonObject and the parsing constructor; changing one stops
    /// stored data from being read back.
    /// </summary>
    private const string PLAYER_WINS_STRING = "playerWins";
    private const string OPPONENT_WINS_STRING = "opponentWins";
    private const string TOTAL_GAMES_STRING = "totalGame";
    private const string PLAYER_GAME_SCORE_STRING = "playerTotalGameScore";
    private const string OPPONENT_GAME_SCORE_STRING = "opponentTotalGameScore";
    private const string PLAYER_CHAT_UNLOCKED = "playerChatUnlocked";
    private const string LAST_PLAYED_WITH_TIMESTAMP = "lastPlayedWithTimeStamp";

    /// <summary>
    /// Initial values in one place
    /// </summary>
    public VersusStats()
    {
        opponentWins = 0;
        playerWins = 0;
        opponentTotalGameScore = 0;
        playerTotalGameScore = 0;
        totalGames = 0;
        _playerChatUnlocked = false;
        _lastPlayedWithTimeStamp = 0;
    }

    /// <summary>
    /// For updating win loss on game completion
    /// </summary>
    /// <param name="mp"></param>
    public void UpdateStat(MultiPlayerGame mp)
    {
        // Wins and losses each come in three forms. Any other completion status counts toward
        // TotalGames only, so TotalGames can exceed PlayerWins plus OpponentWins.
        if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON
            || mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN
            || mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT)
        {
            playerWins++;
        }
        else if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST
            || mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOSS_BY_RESIGN
            || mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOSS_BY_TIMEOUT)
        {
            opponentWins++;
        }

        totalGames++;

        // Both overall scores are added for every recorded game whatever the outcome; the average
        // properties divide these sums by TotalGames.
        playerTotalGameScore += mp.CalculateOverallScore(mp.CurrentPlayer, false);
        opponentTotalGameScore += mp.CalculateOverallScore(mp.OpponentPlayer, false);
    }

    /// <summary>
    /// Only sets the flag; unlike UpdateLastPlayedWithTimeStamp, no save is requested here.
    /// </summary>
    public void UpdateUserChatUnlocked()
    {
        _playerChatUnlocked = true;
    }

    /// <summary>
    /// Check for Capability of time stamp updation and save it in save data after updation.
    /// </summary>
    public void UpdateLastPlayedWithTimeStamp()
    {
        // Saves through the static manager instance, so VersusStatsDataManager must have been
        // constructed first.
        _lastPlayedWithTimeStamp = PSUtil.GetCurrentTimestamp();
        PSGameUtil.RequestSaveContent(VersusStatsDataManager.instance);
    }
}
