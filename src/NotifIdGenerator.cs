/*
 * Hands out stable integer ids for local notifications, one per game id and notification type,
 * from a singleton created on first use. A new key takes the next counter value, so with the
 * default start of 11 the first id is 12. The mapping is kept, so later calls for the same key
 * return the same id. The counter and mapping are written into, and read back from, a JSON object
 * under one field.
 */
using System.Collections.Generic;

public class NotifIdGenerator
{
    /// <summary>
    /// The counter is raised before each use, so ids from a fresh counter begin one above this
    /// value.
    /// </summary>
    private const int NOTIF_ID_LOWER_BOUND = 11;
    private static NotifIdGenerator instance;
    private int notifIdCounter = NOTIF_ID_LOWER_BOUND;

    /// <summary>
    /// Maps game id to notif id, bind notifId lower bound e.g 12
    /// GameIdNotifIdDictionary[gameId] = notifId
    /// </summary>
    private Dictionary<string, int> gameIdNotifIdDictionary = new Dictionary<string, int>();
    private const string NOTIFID_COUNTER_KEY = "nidc";
    private const string GAMEID_NOTIFID_KEY = "gidnid";
    private const string LOCAL_NOTIF_KEY = "localNotifications";
    public static NotifIdGenerator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NotifIdGenerator();
            }
            return instance;
        }
    }

    /// <summary>
    /// Incremental number needs to be persisted
    /// </summary>
    /// <value>The notif identifier counter.</value>
    public int NotifIdCounter
    {
        get
        {
            return notifIdCounter;
        }

        set
        {
            notifIdCounter = value;
        }
    }

    /// <summary>
    /// needs to be persisted
    /// </summary>
    /// <value>The game identifier notif identifier dictionary.</value>
    public Dictionary<string, int> GameIdNotifIdDictionary
    {
        get
        {
            return gameIdNotifIdDictionary;
        }
    }

    /// <summary>
    /// Handle saving data in local jsonobject
    /// </summary>
    /// <returns>The local notification identifier data.</returns>
    /// <param name="jobj">Jobj.</param>
    public JSONObject AddLocalNotificationIdData(JSONObject jobj)
    {
        JSONObject notifJsonObj = new JSONObject();
        notifJsonObj.AddField(NOTIFID_COUNTER_KEY, notifIdCounter);
        // The dictionary is flattened to a string with these two separator tokens;
        // SetLocalNotificationsIdData must parse it with the same tokens.
        notifJsonObj.AddField(GAMEID_NOTIFID_KEY, PSUtil.ConvertAnyDictToString<string, int>(gameIdNotifIdDictionary, "[:]", "[*]"));
        jobj.AddField(LOCAL_NOTIF_KEY, notifJsonObj);
        return jobj;
    }

    public void SetLocalNotificationsIdData(JSONObject jobj)
    {
        // Without the field, the current counter and mapping stay as they are; with it, both are
        // replaced outright.
        if (jobj.HasField(LOCAL_NOTIF_KEY))
        {
            JSONObject localNotifJSONObj = jobj.GetField(LOCAL_NOTIF_KEY);
            notifIdCounter = (int)localNotifJSONObj.GetField(NOTIFID_COUNTER_KEY).i;
            gameIdNotifIdDictionary = PSUtil.ConvertStringToIntValDictionary(localNotifJSONObj.GetField(GAMEID_NOTIFID_KEY).str, "[:]", "[*]");
        }
    }

    public int GetNotifIDForGameID(string gameId, NotifIdGenerator.MpGameNotifType notifType)
    {

        string key = GetNotifKeyForGameId(gameId, notifType);
        if (gameIdNotifIdDictionary.ContainsKey(key))
        {
            return gameIdNotifIdDictionary[key];
        }
        else
        {
            // Raised before storing: with the counter at 11, the new key gets 12 and the counter
            // stays at 12.
            NotifIdCounter = NotifIdCounter + 1;
            gameIdNotifIdDictionary.Add(key, NotifIdCounter);
            // Asks for a save of Game.GameInstance after each new id is assigned.
            PSGameUtil.RequestSaveContent(Game.GameInstance, false);
            return NotifIdCounter;
        }
    }

    public int GetNotifIdIfExists(string gameId, NotifIdGenerator.MpGameNotifType notifType)
    {

        string key = GetNotifKeyForGameId(gameId, notifType);
        if (gameIdNotifIdDictionary.ContainsKey(key))
        {
            return gameIdNotifIdDictionary[key];
        }
        // 0 means no id yet and cannot clash with ids from the default counter, which start at 12.
        return 0;
    }

    private string GetNotifKeyForGameId(string gameId, NotifIdGenerator.MpGameNotifType notifType)
    {
        // The key is the type name, an underscore, then the game id: Move and g7 give Move_g7, so
        // each game holds one id per type.
        return notifType.ToString() + "_" + gameId;
    }

    public enum MpGameNotifType
    {
        Move = 0,
        GameOver = 1,
    }
}
