/// <summary>
/// Per-player state of one classic event, saved and synced as JSON by ClassicEvent.
/// </summary>
public class ClassicEventServerData
{
    public EventStatus status = EventStatus.NOT_STARTED;
    public long EventStartedDateTimeStamp;
    public int ActiveStreakDay;
    public bool ClaimedRewardForTheDay;
}
