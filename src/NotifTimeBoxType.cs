/// <summary>
/// The time slot a local notification is scheduled in (see
/// LocalNotificationsV2.GetScheduleTimeForTimeSlots for the hours).
/// </summary>
public enum NotifTimeBoxType
{
    None,
    ContinuousSlot1NextDay,
    ContinuousSlot2NextDay,
    ContinuousSlot3NextDay,
    ContinuousSlot4NextDay,
    ContinuousSlot2Today,
    ContinuousSlot3Today,
    LapserSlot1SingleDay,
    LapserSlot3SingleDay,
    LapserSlot1MultipleDays,
    LapserSlot3MultipleDays,
}
