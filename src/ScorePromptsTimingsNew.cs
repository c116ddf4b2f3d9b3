/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// ScorePromptsTimings with a third band for moves twenty and above.
/// </summary>
public struct ScorePromptsTimingsNew
{
    public float buttonDelayTillMove10;
    public float handIconDelayTillMove10;
    public float buttonDelayMove10Above;
    public float handIconDelayMove10Above;
    public float buttonDelayMove20Above;
    public float handIconDelayMove20Above;
}
