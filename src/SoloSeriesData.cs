/// <summary>
/// The player's solo series for the current day, saved as JSON by SoloSeriesManager. -1 marks a
/// value not set yet.
/// </summary>
public class SoloSeriesData
{
    public string ActiveGameId = string.Empty;
    public int ActiveGameLevel = -1;
    public int NoOfGamesToPlay;
    public bool IsSoloSeriesForTheDaySet;
    public bool AllGameLevelsComplete;
    public int BotDifficultyLevel = 1;
    public SoloSeriesBot BotOfTheDay = SoloSeriesBot.None;
    public int ConsecutiveLossesForTheDay;
    public int SoloBotTextIndex = -1;
    public int TotalGamesCreated;
}
