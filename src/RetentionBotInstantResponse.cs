/// <summary>
/// Pairs an integer open games count with an integer bot response time.
/// </summary>
public struct RetentionBotInstantResponse
{
    public int openGamesCount;
    public int botResponseTime;
}
