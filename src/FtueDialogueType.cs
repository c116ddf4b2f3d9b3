/// <summary>
/// Which tutorial dialogue a dialogue box shows.
/// </summary>
public enum FtueDialogueType
{
    SWAP,
    LAST_MOVE
}
