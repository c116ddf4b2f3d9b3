/*
 * Declares private bindings to native functions resolved from the app's own binary, next to public
 * static methods whose signatures mirror them. The public methods shown make no native calls. The
 * getters return fixed values and the void methods have empty bodies, so callers get the same
 * result on any device. The class keeps no shared state and needs no call order.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Every member is static, so nothing has to be created or initialized before a call.
/// </summary>
public class IOSBridge
{
    [DllImport("__Internal")]
    private static extern int _GetATTStatus();

    [DllImport("__Internal")]
    private static extern void _TriggerATTPopup();
    
    [DllImport("__Internal")]
    private static extern void _SetFacebookAudienceNetworkATEFlag(bool value);
    
    [DllImport("__Internal")]
    private static extern void _IOS_ShareSimpleText(string message);
    
    [DllImport("__Internal")]
    private static extern string _IOS_GetCountryCode();
    
    [DllImport("__Internal")]
    private static extern bool _IOS_IsFacebookInstalled();
    
    [DllImport("__Internal")]
    private static extern bool _IOS_IsAppInstalled(string appName);

    [DllImport("__Internal")]
    private static extern void _IOS_OpenHelpCenter(string syncId, string trackingId, string psId, string name, string email, bool isPayer, string issueType, string version, string country, string operatingSystem, string deviceModel, string advertiserId, string gameUserInfoHash, string created, string extraData);
    
    /// <summary>
    /// EntryPoint repeats the method name, so the symbol that is looked up is the same as when
    /// EntryPoint is left out.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "_IOS_PerformStatusCheck")]
    private static extern void _IOS_PerformStatusCheck();
    
    [DllImport("__Internal")]
    private static extern void _IOS_TriggerCancelDeletion();
    
    [DllImport("__Internal")]
    private static extern void _IOS_SendDataToFlutterModule(string data, bool isActivity);
    
    [DllImport("__Internal", EntryPoint = "_UpdateAdNetworkConsentStatus")]
    private static extern void _UpdateAdNetworkConsentStatus(bool consentStatus);

    [DllImport("__Internal", EntryPoint = "_GetOsVersion")]
    private static extern string _GetOsVersion();
    
    /// <summary>
    /// Returns 0 whatever the device state, so any caller comparing against other status values
    /// always sees this one value.
    /// </summary>
    public static int GetATTStatus()
    {
        return 0;
    }

    public static void TriggerATTPopup()
    {
    }
    
    public static void SetFacebookAudienceNetworkATEFlag(bool value)
    {
    }
    
    public static void SendDataToFlutterModule(string data, bool isActivity)
    {
    }

    public static void PerformStatusCheck()
    {
    }
    
    public static void TriggerCancelDeletion()
    {
    }

    /// <summary>
    /// Accepts any arguments, nulls included, and ignores all of them; nothing is opened and no
    /// exception is raised.
    /// </summary>
    public static void OpenHelpCenter(string syncId, string trackingId, string psId, string name, string email, bool isPayer, string issueType, string version, string country, string operatingSystem, string deviceModel, string advertiserId, string gameUserInfoHash, string created, string extraData)
    {
    }

    public static void ShareText(string message)
    {
    }

    /// <summary>
    /// Always returns lowercase "us", whatever the device's region settings are.
    /// </summary>
    public static string GetCountryCode()
    {
        return "us";
    }

    public static bool isFbInstalled()
    {
        return false;
    }
    

    /// <summary>
    /// Returns false for any appName, null included, so checks built on it always take the false
    /// branch.
    /// </summary>
    public static bool isAppInstalled(string appName)
    {
        return false;
    }

    public static void UpdateAdNetworkConsentStatus(bool value)
    {
    }

    /// <summary>
    /// Returns the fixed string "14.5", so code that parses it gets the same value on every device.
    /// </summary>
    public static string GetOsVersion()
    {
        return "14.5";
    }
}
