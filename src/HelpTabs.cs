/// <summary>
/// Slides of the how-to-play popup, by their 1-based number.
/// </summary>
public enum HelpTabs
{
    BINGO = 4
}
