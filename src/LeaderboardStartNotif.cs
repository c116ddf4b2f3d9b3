/*
 * Builds the notification announcing a new leaderboard, timed to that leaderboard's start.
 * CheckRequirementsForNotif requires the data manager, unlocked leaderboards and a non-empty map.
 * Initialize then picks the first leaderboard, in map order, whose start timestamp is later than
 * the current one; without such an upcoming leaderboard, the notification is refused.
 * GetScheduleTime converts the stored start timestamp, so it must follow a successful check.
 */
using Library.LocalNotifications;
using System;
using Newtonsoft.Json.Linq;

public class LeaderboardStartNotif : BaseLocalNotif
{
    private LeaderBoard _leaderBoard;

    private const string LEADERBOARD_START_NOTIF_TITLE = "A brand new leaderboard is live!";
    private const string LEADERBOARD_START_NOTIF_SUB_TITLE = "Start playing now to emerge on top!";

    private const string LEADERBOARD_START_NOTIF_TITLE_NOTIF_OPTS_VAR = "Word Rush is live!";
    private const string LEADERBOARD_START_NOTIF_SUB_TITLE_NOTIF_OPTS_VAR = "Be the Word Rush Champion and win awesome rewards!";

    protected override bool CheckRequirementsForNotif()
    {
        if (LeaderBoardDataManager.Instance == null || !LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() || LeaderBoardDataManager.Instance.LeaderBoardMap == null
            || LeaderBoardDataManager.Instance.LeaderBoardMap.Count == 0)
        {
            return false;
        }

        Initialize();
        if (_leaderBoard != null)
        {
            return true;
        }

        return false;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return LEADERBOARD_START_NOTIF_TITLE_NOTIF_OPTS_VAR;
        }
        return LEADERBOARD_START_NOTIF_TITLE;
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return LEADERBOARD_START_NOTIF_SUB_TITLE_NOTIF_OPTS_VAR;
        }
        return LEADERBOARD_START_NOTIF_SUB_TITLE;
    }

    public override int GetNotifId()
    {
        return -78;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lbReminder;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel3;
    }

    public override JObject GetExtraData()
    {
        JObject data = new JObject();
        data.Add("notifType", GetLocalNotifType().ToString());
        data.Add("notif", "START");
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        // The fire time is exactly the leaderboard's start as converted by PSUtil, with no
        // time-slot lookup or day rounding.
        return PSUtil.ConvertTimestampToDateTime(_leaderBoard.GetLeaderBoardStartTimeStamp());
    }

    public override void Initialize()
    {
        long startTime = 0;
        // A stored leaderboard is never replaced. After its start has passed, later checks still
        // succeed and GetScheduleTime keeps returning the same time.
        if (_leaderBoard == null)
        {
            foreach (var keyValuePairs in LeaderBoardDataManager.Instance.LeaderBoardMap)
            {
                startTime = keyValuePairs.Value.GetLeaderBoardStartTimeStamp();
                // A strictly later start is required, so a leaderboard that has already started,
                // or that starts at exactly the current timestamp, is skipped.
                if (startTime > PSUtil.GetCurrentTimestamp())
                {
                    _leaderBoard = keyValuePairs.Value;
                    break;
                }
            }
        }
    }

    public override bool ScheduleDebugNotif()
    {
        return true;
    }
}
