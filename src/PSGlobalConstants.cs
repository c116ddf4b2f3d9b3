/// <summary>
/// Platform numbers, the same as PSConstants.CLIENT_*.
/// </summary>
public class PSGlobalConstants
{
    public enum Platform
    {
        ANDROID = PSConstants.CLIENT_ANDROID,
        IOS = PSConstants.CLIENT_IOS,
    }
}
