/// <summary>
/// Plain holder for the outcome of the last solo series game; every property just reads and writes
/// its backing field.
/// </summary>
public class SoloSeriesLastGameData
{
    private int playerFinalScore;

    /// <summary>
    /// Player final score
    /// </summary>
    public int PlayerFinalScore
    {
        get => playerFinalScore;
        set => playerFinalScore = value;
    }

    private int botFinalScore;

    /// <summary>
    /// Bot final score
    /// </summary>
    public int BotFinalScore
    {
        get => botFinalScore;
        set => botFinalScore = value;
    }

    /// <summary>
    /// Holds the win, loss or draw result, as the enum is described.
    /// </summary>
    private MultiPlayerGame.GameCompletionType gameCompletionType;

    /// <summary>
    /// Type of game completion (W/L/D)
    /// </summary>
    public MultiPlayerGame.GameCompletionType GameCompletionType
    {
        get => gameCompletionType;
        set => gameCompletionType = value;
    }

    /// <summary>
    /// Set by the caller; this class neither checks nor fills it, so it can be null until assigned.
    /// </summary>
    private string gameIdForTracking;

    /// <summary>
    /// GameId to send to analytics
    /// </summary>
    public string GameIdForTracking
    {
        get => gameIdForTracking;
        set => gameIdForTracking = value;
    }

    private string opponentRefIdForTracking;

    /// <summary>
    /// OpponentId to send to analytics
    /// </summary>
    public string OpponentRefIdForTracking
    {
        get => opponentRefIdForTracking;
        set => opponentRefIdForTracking = value;
    }
}
