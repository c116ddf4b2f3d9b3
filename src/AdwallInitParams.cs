using common_infra.Unity.Sytezo.Interfaces;
using UnityEngine;

public class AdwallInitParams : IAdwallInitParams
{
    public AdwallInitParams()
    {

    }
    
    public string GetGameName()
    {
        return "Word Bingo";
    }

    public int GetGameId()
    {
        return 20;
    }

    public int GetClientId()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return 0;
            case RuntimePlatform.IPhonePlayer:
                return 1;
        }
        return 0;
    }

    public string GetNativeFlutterClass()
    {
        return "in.obsario.common.flutter.FlutterBridge";
    }

    public string GetNativeFlutterMethod()
    {
        return "sendDataToFlutterModule";
    }

    public bool IsTablet()
    {
        return Util.IsTablet();
    }

    public string GetCountry()
    {
        return UserWrapper.Instance.ChosenCountry;
    }

    public bool GetIsAdwallViewEnabled()
    {
        return false;
    }

    public bool GetIsPayer()
    {
        return Game.GameInstance != null && Game.GameInstance.IsPayer;
    }

    public int GetInstallTime()
    {
        if (Game.GameInstance == null) return 0;
        return (int)Game.GameInstance.Created;
    }

    public bool GetAutoTriggerEnabled()
    {
        return false;
    }

    public bool GetShouldRelayAdwallStateInfo()
    {
        return false;
    }

    public int GetBuildNumber()
            => Util.GetVersionCode();

    public string GetEnvironment()
    {
#if STAGING
        return "staging";
#else
        return "production";
#endif
    }
}
