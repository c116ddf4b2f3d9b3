/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct MotdBucketCountNew
{
    public int var1;
    public int var2;
    public int control;
}
