/// <summary>
/// Wraps a single integer time value in its own struct type.
/// </summary>
public struct UnlimitedSwapsTimer
{
    public int time;
}
