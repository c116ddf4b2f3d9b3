/*
 * Gathers identifiers, tracking flags, build and quest configuration into fields during
 * Initialize, and GetJson serialises them along with nested tables of callback routes. Initialize
 * reads User.UserInstance directly, so a user must exist before it runs; the engagement metric
 * falls back to 0 when there are no metrics. Callback entries are built by the static GetCallBack,
 * which prefixes each route name and pairs it with an exit flag. GetFlutterFeatureCallBacks nests
 * its entries one level deeper, under questRuntimes and adwall, each keyed "initialise".
 */
using System;

public class SytezoQuestsInitState
{
    private int _gameId = 0;
    private int _clientId = 0;
    private string _refId = "";
    private string _adId = "";
    private bool _isLat = false;
    private bool _isLatWithoutAdjust = false;
    private string _nativeAdId = "";
    private string _xpromoId = "";
    private bool _attEligible = false;
    private string _country = "";
    private int _build = -1;
    private int _maxCoins = -1;
    private string _baseFile = "";
    private JSONObject _questVersion = null;
    private string _questAllocation = "";
    private int _minPayout = -1;
    private int _payoutRoundOff = -1;
    private int _dqTargetBucketMetric = 0;

    /// <summary>
    /// Returns the average turns per played day over the last nDays using integer division, so 45
    /// turns over 4 days played gives 11. With no metrics instance or no days played it returns 0,
    /// which also avoids dividing by zero.
    /// </summary>
    private int GetEngagementValueForLastNDays(int nDays)
    {
        int metricForLastNDays = 0;
        if (EngagementMetrics.Instance != null)
        {
            int totalTurnsPlayed = EngagementMetrics.Instance.GetTotalTurnsPlayedInLastNDays(nDays, false);
            int totalDaysPlayed  = EngagementMetrics.Instance.GetNumberOfDaysPlayedInLastNDays(nDays, false);
            if(totalDaysPlayed > 0)
            {
                metricForLastNDays = totalTurnsPlayed / totalDaysPlayed;
            }
        }
        return metricForLastNDays;
    }

    public void Initialize()
    {
        _gameId           = 20;
        _clientId         = PSUtil.GetPlatform();
        _refId            = User.UserInstance.SyncId;
        _adId             = PSUtil.getAdvertiserOrAdjustId();
        // isLat comes from the advertiser id: a null or empty id counts as limited tracking,
        // separately from the platform flag read on the next line.
        _isLat            = String.IsNullOrEmpty(_adId);
        _isLatWithoutAdjust = PSUtil.IsLimitTracking();
        _nativeAdId       = PSUtil.getAdvertiserId();
        _xpromoId         = PSUtil.getXpromoId();
        _attEligible      = PSUtil.isAppTrackingTransparencyEligible();
        _country          = Util.getCountry();
        _build            = Util.GetVersionCode();
        // A seven-day window feeds the turns-per-day value sent as dqTargetBucketMetric.
        _dqTargetBucketMetric = GetEngagementValueForLastNDays(7);
        _maxCoins         = 35000;
        _baseFile         = "wordon_quests.json";
        _questVersion     = Runtime.SYTEZOQuestVersion;
        // A variant of 0 or less maps to "control", and a positive variant n maps to "var"
        // followed by n, so 3 becomes "var3".
        string questAllocation = "control";
        int questVariant = Experiments.SYTEZOQuestVariant;
        if (questVariant > 0)
        {
            questAllocation = $"var{questVariant}";
        }
        _questAllocation = questAllocation;
        _minPayout       = -1;
        _payoutRoundOff  = -1;
    }

    public JSONObject GetJson()
    {
        JSONObject json = new JSONObject();
        json.AddField("gameId"            , _gameId);
        json.AddField("clientId"          , _clientId);
	json.AddField("refId"             , _refId);
        json.AddField("adId"              , _adId);
        json.AddField("isLat"             , _isLat);
        json.AddField("isLatWithoutAdjust", _isLatWithoutAdjust);
        json.AddField("nativeAdId"        , _nativeAdId);
        json.AddField("xpromoId"          , _xpromoId);
        json.AddField("isAttEligible"     , _attEligible);
        json.AddField("country"           , _country);
        json.AddField("build"             , _build);
        json.AddField("maxCoins"          , _maxCoins);
        json.AddField("baseFile"          , _baseFile);
        json.AddField("questVersion"      , _questVersion);
        json.AddField("questAllocation"   , _questAllocation);
        json.AddField("minPayout"         , _minPayout);
        json.AddField("payoutRoundOff"    , _payoutRoundOff);
        json.AddField("dqTargetBucketMetric", _dqTargetBucketMetric);
        // Both callback tables are rebuilt on each GetJson call rather than kept in fields.
        json.AddField("callbacks"         , GetFlutterCallBacks());
        json.AddField("featureCallbacks"  , GetFlutterFeatureCallBacks());
        return json;
    }

    /// <summary>
    /// Maps each outgoing key to a route object from GetCallBack, and only the last two are built
    /// with exit true. Some keys differ from their route names, for example exitQuestCenter points
    /// to FlutterActionExitQuestAnim.
    /// </summary>
    private JSONObject GetFlutterCallBacks() 
    {
        JSONObject json = new JSONObject();
        json.AddField("updateEligibleGames", GetCallBack("FlutterActionUpdateEligibleGames" , false));
        json.AddField("updateNotifs"       , GetCallBack("FlutterActionUpdateNotifSurfacing", false));
        json.AddField("showQuestAnim"      , GetCallBack("FlutterActionShowQuestAnim"       , false));
        json.AddField("exitQuestCenter"    , GetCallBack("FlutterActionExitQuestAnim"       , false));
        json.AddField("addCash"            , GetCallBack("FlutterActionAddCash"             , false));
        json.AddField("resetDailyQuests"   , GetCallBack("FlutterResetDailyQuests"          , false));
        json.AddField("fbConnect"          , GetCallBack("FlutterActionConnectToFB"         , true));
        json.AddField("inviteFbMessenger"  , GetCallBack("FlutterActionShareOnFB"           , true));
        return json;
    }

    /// <summary>
    /// Produces {"questRuntimes":{"initialise":…},"adwall":{"initialise":…}}: one initialise route
    /// per feature, both with exit false.
    /// </summary>
    private JSONObject GetFlutterFeatureCallBacks()
    {
        JSONObject json = new JSONObject();
        JSONObject questRunTimesJson = new JSONObject();
        questRunTimesJson.AddField("initialise", GetCallBack("FlutterInitializeQuestRuntimes" , false));
        json.AddField("questRuntimes", questRunTimesJson);
        
        JSONObject adwallJson = new JSONObject();
        adwallJson.AddField("initialise", GetCallBack("FlutterInitializeAdwallQuests" , false));
        json.AddField("adwall", adwallJson);
        return json;
    }

    /// <summary>
    /// Route names get the "sytezo." prefix, so "FlutterActionAddCash" is sent as
    /// "sytezo.FlutterActionAddCash". Only the Facebook connect and Messenger invite routes are built
    /// with exit set to true.
    /// </summary>
    public static JSONObject GetCallBack(string callbackString, bool exit)
    {
        // Each route object carries exactly two keys, callback and exit.
        JSONObject json = new JSONObject();
        json.AddField("callback",  "sytezo." + callbackString);
        json.AddField("exit", exit);
        return json;
    }
}
