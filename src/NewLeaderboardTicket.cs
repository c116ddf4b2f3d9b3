using System.Collections.Generic;

/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct NewLeaderboardTicket
{
    public Dictionary<int, int> ticketToRowMapping;
}
