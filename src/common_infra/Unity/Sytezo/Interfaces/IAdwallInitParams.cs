namespace common_infra.Unity.Sytezo.Interfaces
{
    /// <summary>
    /// What the game tells the offer wall when it starts it.
    /// </summary>
    public interface IAdwallInitParams
    {
        string GetGameName();
        int GetGameId();
        int GetClientId();
        string GetNativeFlutterClass();
        string GetNativeFlutterMethod();
        bool IsTablet();
        string GetCountry();
        bool GetIsAdwallViewEnabled();
        bool GetIsPayer();
        int GetInstallTime();
        bool GetAutoTriggerEnabled();
        int GetBuildNumber();
        string GetEnvironment();
    }
}
