/*
 * Singleton that finds the player's country once and caches it in PlayerPrefs. Initialize triggers
 * SyncToServer, which uses the cached country when present and otherwise sends a location request.
 * HandleServerResponse reads d.country from the reply, stores it in Country and PlayerPrefs, and
 * then passes the data on to the base handler.
 */
using UnityEngine;

public class LocationInfo : BaseGameSyncManager
{
    #region Constants
    private const string ACTION = "getLocationInfo";
    private const string CONTROLLER = "ipWorker";

    /// <summary>
    /// Serves both as the PlayerPrefs key and as the field name read from the reply.
    /// </summary>
    public const string PLAYER_PREF_COUNTRY = "country";
    #endregion Constants

    #region Instancing
    private static LocationInfo _instance;
    #endregion Instancing

    #region Public Properties
    public string Country { get; private set; }

    public static LocationInfo Instance
    {
        get {
            if(_instance == null)
            { 
                _instance = new LocationInfo();
            }

            return _instance;
        }
    }
    #endregion Public Properties

    #region Constructor & Destructor
    private LocationInfo(long syncDuration = 0) : base(syncDuration)
    {
    }
    #endregion Constructor & Destructor

    #region BaseGameSyncManager implementation
    public override void Initialize()
    {
        base.Initialize();
        SyncToServer();
    }

    public override void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        // Ignores calls while a sync is running, so only one request is outstanding at a time.
        if (GetIsSyncInProgress())
        {
            return;
        }

        // With a cached country, the sync completes through the base handler without any request.
        if (PlayerPrefs.HasKey(PLAYER_PREF_COUNTRY))
        {
            Country = PlayerPrefs.GetString(PLAYER_PREF_COUNTRY);
            base.HandleServerResponse(string.Empty);
            return;
        }

        ConnectionWrapper.Conn.SendRequest("https://ipworker.example", ACTION, CONTROLLER, new JSONObject(), false);
        // The request goes out before the base sync is started.
        base.SyncToServer(actionController, forceSync);
    }

    public override void HandleServerResponse(string data)
    {
        // A reply without d or d.country leaves Country and PlayerPrefs unchanged, and the base
        // handler still runs.
        JSONObject obj = new JSONObject(data);
        if (obj.HasField("d"))
        {
            JSONObject locationObj = obj["d"];
            if (locationObj.HasField(PLAYER_PREF_COUNTRY))
            {
                Country = locationObj[PLAYER_PREF_COUNTRY].str;
                PlayerPrefs.SetString(PLAYER_PREF_COUNTRY, Country);
                PlayerPrefs.Save();
            }
        }

        base.HandleServerResponse(data);
    }

    #endregion
}
