/*
 * Builds a mid-contest reminder for a leaderboard due to end in one whole day.
 * CheckRequirementsForNotif needs the data manager, unlocked leaderboards and a non-empty map
 * before Initialize looks for such a leaderboard; the notification is allowed only when one is
 * found. The fire time comes from the shared time-slot scheduler and the current slot, not from
 * the leaderboard, so the stored leaderboard only decides whether the notification is sent.
 */
using Library.LocalNotifications;
using System;
using Newtonsoft.Json.Linq;

public class LeaderboardProgressNotif : BaseLocalNotif
{
    private LeaderBoard _leaderboard;

    private const string TITLE = "The battle is getting fierce!";
    private const string SUBHEADING = "Keep scoring to outplay your opponents on the leaderboard!";

    private const string LEADERBOARD_PROGRESS_NOTIF_TITLE_NOTIF_OPTS_VAR = "Word Rush: War is on 🔥";
    private const string LEADERBOARD_PROGRESS_NOTIF_SUB_TITLE_NOTIF_OPTS_VAR = "Everyone is rising up! Don’t let them win!";
     
    protected override bool CheckRequirementsForNotif()
    {
        if (LeaderBoardDataManager.Instance == null || !LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() || LeaderBoardDataManager.Instance.LeaderBoardMap == null
             || LeaderBoardDataManager.Instance.LeaderBoardMap.Count == 0)
        {
            return false;
        }

        Initialize();
        if (_leaderboard != null)
        {
            return true;
        }

        return false;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return LEADERBOARD_PROGRESS_NOTIF_TITLE_NOTIF_OPTS_VAR;
        }
        return TITLE;
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return LEADERBOARD_PROGRESS_NOTIF_SUB_TITLE_NOTIF_OPTS_VAR;
        }
        return SUBHEADING;
    }

    public override int GetNotifId()
    {
        return -79;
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
        // The "REMINDER" value separates this notification from the start, end and end-reminder
        // ones, which share the lbReminder type and channel three.
        data.Add("notif", "REMINDER");
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType);
    }

    public override void Initialize()
    {
        // The search runs only when nothing is stored yet, so the first match in map order stays
        // chosen on later calls.
        if (_leaderboard == null)
        {
            foreach (var keyValuePairs in LeaderBoardDataManager.Instance.LeaderBoardMap)
            {
                var leaderboardEndTime = PSUtil.ConvertTimestampToDateTime(keyValuePairs.Value.GetLeaderboardActivePeriodEndTime());

                var now = DateTime.Now;
                // Only whole days count. An end 1 day 6 hours away gives 1 and matches, while 2
                // days 1 hour gives 2 and does not.
                long totalDayDiff = (leaderboardEndTime - now).Days;
                if (totalDayDiff == 1)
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
