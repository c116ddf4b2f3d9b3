/// <summary>
/// Holds the user data carried by a dynamic link: name, Facebook id, sync id, multiplayer game
/// version, tracker and campaign. All six are set once in the constructor and exposed only through
/// read-only properties.
/// </summary>
public class FirebaseDynamicLinkUser
{
    private readonly string _name;
    public string Name => _name;
    
    private readonly string _fbId;
    public string FbId => _fbId;
    
    private readonly string _syncId;
    public string SyncId => _syncId;

    private readonly int _mpGameVersion;
    public int MpGameVersion => _mpGameVersion;

    private readonly string _tracker;
    public string Tracker => _tracker;

    private readonly string _campaign;
    public string Campaign => _campaign;

    public FirebaseDynamicLinkUser(string name, string fbId, string syncId, int mpGameVersion, string tracker, string campaign)
    {
        _name = name;
        _fbId = fbId;
        _syncId = syncId;
        _mpGameVersion = mpGameVersion;
        _tracker = tracker;
        _campaign = campaign;
    }
}
