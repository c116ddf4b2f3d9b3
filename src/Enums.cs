/// <summary>
/// Status values for word-of-the-day progress, tiles and instruction scrolling.
/// </summary>
public enum WotdProgressStatus {
    None,InProgress,Collected,Played
}
public enum WotdTileStatus 
{
    None,Used,Unused
}

public enum WotdInstructionSectionScrollPosition 
{
    None,Step1,Step2
}
