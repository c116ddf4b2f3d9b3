/// <summary>
/// What a game modes button opens.
/// </summary>
public enum GameModesButtonType
{
    GameModes,
    QuickGame,
    DailyShowdown
}
