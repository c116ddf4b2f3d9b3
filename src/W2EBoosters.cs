/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct W2EBoosters
{
    public int maxW2EBoostersInOneDay;
}
