/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct GameCompleteReward
{
    public int won;
    public int loss;
    public int draw;
}
