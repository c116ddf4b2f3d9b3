/*
 * Collects user profile and account state into fields during Initialize, and GetJson serialises
 * them. Two helpers are null-safe, but Initialize reads Game.GameInstance, User.UserInstance,
 * UIController.instance and Economy.Instance directly, so those must exist before it is called.
 * GetJson only copies the stored fields, so it shows the state as of the last Initialize.
 */
using System;

public class SytezoQuestsGameState
{
    private int _userLevel = 0;
    private int _consLogins = 0;
    private int _lastSevenDaysLogins = 0;
    private int _appVersion = 0;
    private int _ratedVersion = -1;
    private int _userCreated = 0;
    private bool _fbConnected = false;
    private bool _notifPerms = false;
    private bool _isOnline = false;
    private bool _isPayer = false;
    private int  _coins = 0;
    private string _trackingPhylum = "";
    private string _trackingClass = "";
    private int _fbConnectCoins = 0;
    private int _inviteCoins = 0;
    private int _dollarOverride = 0;

    private bool IsPayer()
    {
        return Game.GameInstance != null && Game.GameInstance.IsPayer;
    }

    private int GetAppVersion()
    {
        return Util.GetVersionCode();
    }

    private int GetConsecutiveDaysPlayed()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.ConsecutiveDaysPlayed : 0;
    }

    public void Initialize()
    {
        // userLevel is filled with the total win count, not with a separate level value.
        _userLevel             = Game.GameInstance.TotalWins;
        _consLogins            = GetConsecutiveDaysPlayed();
        _appVersion            = GetAppVersion();
        // The rated version, notification permission, tracking strings and the coin and override
        // values below are constants reset on every call, not read from any state.
        _ratedVersion          = -1;
        // Created is parsed as an integer: null or empty gives 0, while non-numeric text makes
        // Int32.Parse throw and stops Initialize part way through.
        _userCreated           = String.IsNullOrEmpty(User.UserInstance.Created) ? 0 : Int32.Parse(User.UserInstance.Created);
        _fbConnected           = Util.IsFbLoggedIn();
        _notifPerms            = false;
        _isOnline              = UIController.instance.CheckForInternet(false);
        _isPayer               = IsPayer();
        _coins                 = Economy.Instance.TotalCoins;
        _trackingClass         = "";
        _trackingPhylum        = "";
        _fbConnectCoins        = 50;
        _inviteCoins           = 0;
        _dollarOverride        = 0;
    }

    /// <summary>
    /// Keys mirror the field names without the underscore, and each is written from whatever the
    /// field last held.
    /// </summary>
    public JSONObject GetJson()
    {
        JSONObject json = new JSONObject();
        json.AddField("userLevel"             , _userLevel);
        json.AddField("consLogins"             , _consLogins);
        json.AddField("lastSevenDaysLogins"    , _lastSevenDaysLogins);
        json.AddField("appVersion"             , _appVersion);
        json.AddField("ratedVersion"           , _ratedVersion);
        json.AddField("userCreated"            , _userCreated);
        json.AddField("fbConnected"            , _fbConnected);
        json.AddField("notifPerms"             , _notifPerms);
        json.AddField("isOnline"               , _isOnline);
        json.AddField("isPayer"                , _isPayer);
        json.AddField("coins"                  , _coins);
        json.AddField("trackingPhylum"         , _trackingPhylum);
        json.AddField("trackingClass"          , _trackingClass);
        json.AddField("fbConnectCoins"         , _fbConnectCoins);
        json.AddField("inviteCoins"            , _inviteCoins);
        json.AddField("dollarOverride"        , _dollarOverride);
        return json;
    }
}
