/*
 * Builds the leaderboard-ended notification, which fires at midnight of the day after the chosen
 * leaderboard's active period ends. CheckRequirementsForNotif first needs the data manager to
 * exist, leaderboards to be unlocked and the map to be non-empty. It then calls Initialize to pick
 * the first leaderboard, in map order, whose end is still in the future, and allows the
 * notification only if one was found. GetScheduleTime reads that stored leaderboard, so a
 * successful check must come first.
 */
using Library.LocalNotifications;
using System;
using Newtonsoft.Json.Linq;

public class LeaderboardEndNotif : BaseLocalNotif
{
    private LeaderBoard _leaderboard;

    private const string LEADERBOARD_END_NOTIF_TITLE = "Well fought for the title! Leaderboard is over.";
    private const string LEADERBOARD_END_NOTIF_SUB_TITLE = "Tap to see the final standings!";

    private const string LEADERBOARD_END_NOTIF_TITLE_NOTIF_OPTS_VAR = "Word Rush has ended";
    private const string LEADERBOARD_END_NOTIF_SUB_TITLE_NOTIF_OPTS_VAR = "Word Rush is over! Did you finish at the top?";

    protected override bool CheckRequirementsForNotif()
    {
        if(LeaderBoardDataManager.Instance == null || !LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() || LeaderBoardDataManager.Instance.LeaderBoardMap == null
             || LeaderBoardDataManager.Instance.LeaderBoardMap.Count == 0)
        {
            return false;
        }

        // The guard above must come first, because Initialize walks the map without checking it
        // for null.
        Initialize();
        if(_leaderboard != null)
        {
            return true;
        }

        return false;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return LEADERBOARD_END_NOTIF_TITLE_NOTIF_OPTS_VAR;
        }
        return LEADERBOARD_END_NOTIF_TITLE;
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return LEADERBOARD_END_NOTIF_SUB_TITLE_NOTIF_OPTS_VAR;
        }
        return LEADERBOARD_END_NOTIF_SUB_TITLE;
    }

    public override int GetNotifId()
    {
        return -81;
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
        // The "END" value is what tells this notification apart from the other leaderboard
        // notifications, which share the lbReminder type and channel three.
        data.Add("notif", "END");
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        var localScheduleTime = PSUtil.ConvertTimestampToDateTime(_leaderboard.GetLeaderboardActivePeriodEndTime());
        // Adding a day and then taking Date gives the start of the following day. For example, an
        // end at 14:30 on day D becomes 00:00 on day D+1.
        localScheduleTime = localScheduleTime.AddDays(1);

        return localScheduleTime.Date;
    }

    public override void Initialize()
    {
        long endTime = 0;
        // The search runs only while nothing is stored, so a leaderboard found once is kept on
        // later calls, even after it has ended.
        if (_leaderboard == null)
        {
            foreach (var keyValuePairs in LeaderBoardDataManager.Instance.LeaderBoardMap)
            {
                endTime = keyValuePairs.Value.GetLeaderboardActivePeriodEndTime();
                if (endTime > PSUtil.GetCurrentTimestamp())
                {
                    _leaderboard = keyValuePairs.Value;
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
