/*
 * Holds one leaderboard's settings as string values keyed by schema fields. It answers time-window
 * questions by comparing them with the current timestamp, and it keeps the leaderboard's
 * state-machine state. Values come either from parallel value and schema arrays or from a JSON
 * object written by SaveContent, and the typed getters parse them on each call. The state machine
 * hands its current state to SaveCurrentState, which stores it in LeaderBoardStatus, raises a
 * change event and requests a server sync and a content save. LoadCurrentState returns that
 * status, and history states and events are neither stored nor loaded.
 */
using System.Collections.Generic;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Persistence;
using FirestoreLeaderboard;
using hardcoded;
using Newtonsoft.Json;
using StateMachine;
using static StateMachine.LeaderBoardStateMachineManager;
using StateMachine.Shared;

public class LeaderBoard :
        IStateMachineSaver<LeaderBoardStates, StateMachine.LeaderBoardStateMachineManager.Events>,
        IStateMachineLoader<LeaderBoardStates, StateMachine.LeaderBoardStateMachineManager.Events>
{
    #region Config Variables

    public const string LEADERBOARD_STATUS = "status";
    /// <summary>
    /// The member names are the keys matched in the incoming schema array and in the saved JSON, so
    /// renaming one stops existing data from being read into that field.
    /// </summary>
    public enum LeaderBoardSchema
    {
        eventId,
        st,
        et,
        pre_start_time,
        Name,
        totalplayers,
        btp,
        activedays
    }

    #endregion

    #region Private Variables

    /// <summary>
    /// Only fields present in the input become keys, and the typed getters throw
    /// KeyNotFoundException for an absent one.
    /// </summary>
    private Dictionary<LeaderBoardSchema, string> leaderboardData                 = new Dictionary<LeaderBoardSchema, string>();
    private LeaderBoardStateMachineManager.LeaderBoardStates _leaderBoardStatus   = LeaderBoardStates.NotSet;
    private bool _isUserAllocated                                                 = false;

    #endregion

    #region Public Functions

    public LeaderBoard()
    {

    }
    public LeaderBoard(string[] values, string[] schemas)
    {
        // When the arrays differ in length nothing is stored and the object stays empty, and a
        // schema named twice keeps its last value because the indexer overwrites.
        if (values.Length == schemas.Length)
        {
            for (int valueIndex = 0; valueIndex < schemas.Length; valueIndex++)
            {
                LeaderBoardSchema leaderBoardSchema;
                // An unrecognised schema name is skipped, so its value is not stored.
                if (System.Enum.TryParse(schemas[valueIndex], out leaderBoardSchema))
                {
                    leaderboardData[leaderBoardSchema] = values[valueIndex];
                }
            }
        }
    }

    public int GetLeaderBoardEventID()
    {
        // Values are kept as strings and parsed on every call, so a non-numeric value throws here
        // rather than at construction.
        return int.Parse(leaderboardData[LeaderBoardSchema.eventId]);
    }

    public long GetLeaderBoardStartTimeStamp()
    {
        return long.Parse(leaderboardData[LeaderBoardSchema.st]);
    }

    public int GetLeaderBoardEndTimeStamp()
    {
        return int.Parse(leaderboardData[LeaderBoardSchema.et]);
    }

    public string GetLeaderBoardName()
    {
        return leaderboardData[LeaderBoardSchema.Name];
    }

    public int GetLeaderBoardTotalPlayers()
    {
        return int.Parse(leaderboardData[LeaderBoardSchema.totalplayers]);
    }

    public int GetLeaderBoardBotPercentage()
    {
        return int.Parse(leaderboardData[LeaderBoardSchema.btp]);
    }

    public int GetLeaderBoardActiveDays()
    {
        return int.Parse(leaderboardData[LeaderBoardSchema.activedays]);
    }

    /// <summary>
    /// Measures against the active-period end, which is start plus activeDays days, not against et.
    /// It is true when now lies in the active period and the 12-hour allocation interval would run
    /// past its end, or when now plus that interval falls inside the active period. For example, a
    /// leaderboard starting 5 hours from now qualifies, while one starting 13 hours from now does
    /// not.
    /// </summary>
    public bool CanAllocateUser()
    {
        bool canAllocate = false;
        long diff        = PSUtil.GetCurrentTimestamp();
        long allocationIntervalInSeconds = (long)ALLOCATION_INTERVAL_VALUE * Constants.SECONDS_IN_AN_HOUR;
        long leaderboardStartTime  = GetLeaderBoardStartTimeStamp();
        long activeDays            = (long)GetLeaderBoardActiveDays();
        long leaderBoardEndTime    = leaderboardStartTime + (activeDays * Constants.twentyFourHoursInSeconds);
        if (diff >= leaderboardStartTime && diff <= leaderBoardEndTime && (diff + allocationIntervalInSeconds) > leaderBoardEndTime)
        {
            canAllocate = true;
        }
        else if ((diff + allocationIntervalInSeconds) >= leaderboardStartTime && ((diff + allocationIntervalInSeconds) <= leaderBoardEndTime))
        {
            canAllocate = true;
        }
        return canAllocate;
    }

    /// <summary>
    /// Compares against the stored et value, while IsLeaderBoardInActivePeriod compares against
    /// start plus activeDays days, so the two checks can give different answers.
    /// </summary>
    public bool IsLeaderBoardActive()
    {
        long diff = PSUtil.GetCurrentTimestamp();
        long leaderboardStartTime   = GetLeaderBoardStartTimeStamp();
        long leaderboardEndTimeStamp = GetLeaderBoardEndTimeStamp();
        if (diff >= leaderboardStartTime && diff <= leaderboardEndTimeStamp)
        {
            return true;
        }
        return false;
    }

    public bool IsLeaderBoardInActivePeriod()
    {
        long diff                 = PSUtil.GetCurrentTimestamp();
        long leaderboardStartTime = GetLeaderBoardStartTimeStamp();
        long activeDays           = (long)GetLeaderBoardActiveDays();
        long leaderboardEndTime   = leaderboardStartTime + (activeDays * Constants.twentyFourHoursInSeconds);
        if (diff >= leaderboardStartTime && diff <= leaderboardEndTime)
        {
            return true;
        }
        return false;
    }

    public long GetLeaderboardActivePeriodEndTime()
    {
        long leaderboardStartTime = GetLeaderBoardStartTimeStamp();
        long activeDays           = (long)GetLeaderBoardActiveDays();
        long leaderboardEndTime   = leaderboardStartTime + (activeDays * Constants.twentyFourHoursInSeconds);
        return leaderboardEndTime;
    }

    /// <summary>
    /// The rewards period runs from the end of the active period to the stored et value, and it is
    /// never true if et is not later than that point.
    /// </summary>
    public bool IsLeaderboardInRewardsPeriod()
    {
        long diff                  = PSUtil.GetCurrentTimestamp();
        long leaderboardStartTime  = GetLeaderBoardStartTimeStamp();
        long leaderboardEndTime    = GetLeaderBoardEndTimeStamp();
        long activeDays            = (long)GetLeaderBoardActiveDays();
        long leaderboardRewardTime = leaderboardStartTime + (activeDays * Constants.twentyFourHoursInSeconds);
        if (diff >= leaderboardRewardTime && diff <= leaderboardEndTime)
        {
            return true;
        }
        return false;
    }

    public bool IsLeaderBoardRewardPeriodEnded()
    {
        long diff                = PSUtil.GetCurrentTimestamp();
        long leaderboardEndTime  = GetLeaderBoardEndTimeStamp();
        // Sets the end of the reward period 43200 seconds before et, so with et at 100000 this
        // returns true from timestamp 56800 onward.
        long expirationThreshold = (long)ALLOCATION_INTERVAL_VALUE * 3600;
        long leaderboardRewardEndTime = leaderboardEndTime - expirationThreshold;
        if (diff >= leaderboardRewardEndTime)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region Setters Getters

    public LeaderBoardStateMachineManager.LeaderBoardStates LeaderBoardStatus
    {
        get { return _leaderBoardStatus; }
        set
        {
            _leaderBoardStatus = value;
        }
    }

    public bool IsUserAllocated
    {
        get { return _isUserAllocated; }
        set { _isUserAllocated = value;}
    }

    /// <summary>
    /// Counted in hours and converted to seconds where it is used.
    /// </summary>
    private const int ALLOCATION_INTERVAL_VALUE = 12;
    #endregion

    #region Delegate Callbacks

    /// <summary>
    /// ExtractOrThrow throws if the machine's state is not initialized. An incoming NotSet is
    /// ignored once the status is past NotSet in enum order, so it cannot overwrite a later state.
    /// Any other state is stored, announced with its old and new values, synced to the server and
    /// saved through LeaderBoardDataManager.Instance.
    /// </summary>
    public void SaveCurrentState(IInitializable<LeaderBoardStates> currentStateId)
    {
        LeaderBoardStates state         = currentStateId.ExtractOrThrow();
        LeaderBoardStates curLBStatus   = LeaderBoardStatus;
        if (state == LeaderBoardStates.NotSet && curLBStatus > LeaderBoardStates.NotSet)
        {
        }
        else
        {
            LeaderBoardStatus = state;
            GameEvents.RaiseOnLeaderboardStateChanged(curLBStatus, state);
            PSEngineEvents.RaiseSyncToServer(LeaderBoardDataManager.Instance, true, Constants.ActionController.syncLeaderboardData.ToString());
            PSGameUtil.RequestSaveContent(LeaderBoardDataManager.Instance);
        }
    }

    public void SaveHistoryStates(IReadOnlyDictionary<LeaderBoardStates, LeaderBoardStates> historyStates)
    {
    }

    public void SaveEvents(IReadOnlyCollection<Appccelerate.StateMachine.EventInformation<StateMachine.LeaderBoardStateMachineManager.Events>> events)
    {
    }

    public IInitializable<LeaderBoardStates> LoadCurrentState()
    {
        // Always reports the status as initialized, so the machine resumes from LeaderBoardStatus,
        // even when that status is NotSet.
        return Initializable<LeaderBoardStates>.Initialized(LeaderBoardStatus);
    }

    public IReadOnlyDictionary<LeaderBoardStates, LeaderBoardStates> LoadHistoryStates()
    {
        // No history states or events are kept, so both loads return null and both saves keep nothing.
        return null;
    }

    public IReadOnlyCollection<Appccelerate.StateMachine.EventInformation<StateMachine.LeaderBoardStateMachineManager.Events>> LoadEvents()
    {
        return null;
    }

    #endregion

    /// <summary>
    /// Writes each stored field under its enum name and the status under LEADERBOARD_STATUS, which
    /// are the same keys RestoreContent reads back.
    /// </summary>
    public JSONObject SaveContent()
    {
        JSONObject leaderboardObj = new JSONObject();
        foreach (var item in leaderboardData)
        {
            leaderboardObj.AddField(item.Key.ToString(), item.Value);
        }
        leaderboardObj.AddField(LEADERBOARD_STATUS, LeaderBoardStatus.ToString());
        return leaderboardObj;
    }

    public void RestoreContent(JSONObject obj)
    {
        // Replaces the data rather than merging it, and reads only fields named by
        // LeaderBoardSchema, so unknown JSON keys are dropped.
        leaderboardData = new System.Collections.Generic.Dictionary<LeaderBoardSchema, string>();
        foreach (LeaderBoardSchema item in System.Enum.GetValues(typeof(LeaderBoardSchema)))
        {
            string fieldName = item.ToString();
            if (obj.HasField(fieldName))
            {
                leaderboardData.Add(item, obj.GetField(fieldName).str);
            }
        }
        LeaderBoardStates leaderboardState;
        // If the status string does not parse, TryParse yields the enum's default value, which is
        // stored. The field is set directly, so no change event, sync or save follows.
        System.Enum.TryParse(obj.GetField(LEADERBOARD_STATUS).str, out leaderboardState);
        _leaderBoardStatus = leaderboardState;
    }
}
