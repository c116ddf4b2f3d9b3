using System.Collections.Generic;

/// <summary>
/// Consumables granted on one reward day of a classic event.
/// </summary>
public class ClassicEventReward
{
    public Dictionary<string, int> consumables = new Dictionary<string, int>();
    public int day;
}
