/// <summary>
/// Takes a snapshot of connectivity, payer status, platform, user sync id and advertiser id when
/// Initialize runs, together with a fixed game id, name and bucket. GetJson writes these as flat
/// fields. It reads only the stored fields, so calling it before Initialize sends the defaults of
/// -1 and empty strings.
/// </summary>
public class SytezoQuestsAdwallState
{
    private bool _isOnline = false;
    private bool _isPayer = false;
    private int _adwallBucket = -1;
    private int _gameId = -1;
    private int _clientId = -1;
    private string _refId = "";
    private string _adId = "";
    private int adwallBucket = -1;
    private string _gameName = "";

    private bool IsPayer()
    {
        // A missing game instance counts as a non-payer rather than throwing.
        return Game.GameInstance != null && Game.GameInstance.IsPayer;
    }

    public void Initialize()
    {
        _isOnline      = UIController.instance.CheckForInternet(false);
        _isPayer       = IsPayer();
        _adwallBucket  = 121;
        _gameId        = 20;
        _clientId      = PSUtil.GetPlatform();
        _refId         = User.UserInstance.SyncId;
        _adId          = PSUtil.getAdvertiserOrAdjustId();
	_gameName      = "Word Bingo";
    }

    public JSONObject GetJson()
    {
        JSONObject json = new JSONObject();
        json.AddField("gameId"          , _gameId);
	json.AddField("gameName"        , _gameName);
        json.AddField("clientId"        , _clientId);
        json.AddField("refId"           , _refId);
        json.AddField("adId"            , _adId);
        json.AddField("adwallBucket"    , _adwallBucket);
        json.AddField("isPayer"         , _isPayer);
        json.AddField("isOnline"        , _isOnline);
        return json;
    }
}
