/// <summary>
/// When a manager marked with GenerateManagerAttribute is created: with the game's managers.
/// </summary>
public enum EManagerOccurence
{
    GAME
}
