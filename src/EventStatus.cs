/// <summary>
/// Progress of a classic event for this player; saved with the event's server data.
/// </summary>
public enum EventStatus
{
    NOT_STARTED = 0,
    STARTED = 1,
    COMPLETED = 2
}
