/*
 * Builds a reminder that a leaderboard is about to end, aimed at a leaderboard whose end lies a
 * set number of whole days away. The time-box slot decides three things: the ID, the day gap
 * Initialize looks for and, through the shared scheduler, the fire time. CheckRequirementsForNotif
 * guards the data manager and the map, then lets Initialize choose a leaderboard, and allows the
 * notification only if one matched. Because Initialize reads NotifTimeBoxType, the slot must be
 * set before the check runs.
 */
using Library.LocalNotifications;
using System;
using Newtonsoft.Json.Linq;

public class LeaderboardEndReminderNotif : BaseLocalNotif
{
    private LeaderBoard _leaderboard;

    private const string TITLE = "Hurry! It’s not won yet!";
    private const string TEXT = "Continue playing to make the cut before the leaderboard ends!";

    private const string TITLE_VARIANT = "Word Rush ending soon!";
    private const string TEXT_VARIANT = "Don’t give up just yet. Play and reach the top!";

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
            return TITLE_VARIANT;
        }
       return TITLE;
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return TEXT_VARIANT;
        }
        return TEXT;
    }

    public override int GetNotifId()
    {
        // The today slot and every other slot get separate IDs, so they never share an ID.
        if(NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot3Today)
        {
            return -93;
        }
        return -94;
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
        data.Add("notif", "END_REMINDER");
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType);
    }

    public override void Initialize()
    {
        // As in the other leaderboard notifications, the search runs only while nothing is stored,
        // and the first match in map order wins and is kept.
        if (_leaderboard == null)
        {
            foreach (var keyValuePairs in LeaderBoardDataManager.Instance.LeaderBoardMap)
            {
                var leaderboardEndTime = PSUtil.ConvertTimestampToDateTime(keyValuePairs.Value.GetLeaderboardActivePeriodEndTime());

                var now = DateTime.Now;
                // TimeSpan.Days counts whole days and drops the remainder. For example, 1 day 20
                // hours gives 1, and 23 hours gives 0, which the next check skips.
                long totalDayDiff = (leaderboardEndTime - now).Days;

                if (totalDayDiff <= 0)
                {
                    continue;
                }

                // Next-day slots look one day further out, needing a gap of 2 where the other
                // slots need 1. For example, an end 2 days 5 hours away matches only a next-day
                // slot.
                if (NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot3NextDay ||
                    NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot4NextDay)
                {
                    if (totalDayDiff == 2)
                    {
                        _leaderboard = keyValuePairs.Value;

                        break;
                    }
                }
                else
                {
                    if (totalDayDiff == 1)
                    {
                        _leaderboard = keyValuePairs.Value;

                        break;
                    }
                }
            }
        }
    }

    public override bool ScheduleDebugNotif()
    {
        return true;
    }
}
