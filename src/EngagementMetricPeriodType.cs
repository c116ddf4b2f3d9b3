/// <summary>
/// Period an engagement metric is tracked over: a calendar day or an app session.
/// </summary>
public enum EngagementMetricPeriodType
{
    Day,
    Session
}
