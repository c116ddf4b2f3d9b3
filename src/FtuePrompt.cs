/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct FtuePrompt
{
    public int ftueIntro;
    public int ftueSwap;
    public int ftuePlay;
}
