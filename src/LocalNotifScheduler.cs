/// <summary>
/// Fixed ids of the local notifications that do not take theirs from a game; negative so they
/// never meet the ids NotifIdGenerator counts up for games, and apart from the fixed ids the
/// notification classes return themselves.
/// </summary>
public class LocalNotifScheduler
{
    public enum LocalNotifIds
    {
        Chat = -11,
        Forfeit1 = -19,
        DailyRewardsPreviousMilestone = -36,
        DailyRewardsPreviousMilestoneLapser = -37,
        LapserL14 = -43,
        DqProgress = -87,
        DqReset = -89,
        DqReminder = -90,
        DqReminderV2 = -91,
    }
}
