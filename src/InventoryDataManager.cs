/*
 * Keeps the player's owned frame names and moves them between local save data and the game server.
 * InventoryDataManager holds one InventoryData record and serializes it with Json.NET, both for
 * local saves and for server packets, and restores it from either source. GrantFrame adds a name,
 * saves locally and raises a save sync; FetchProgress raises a fetch sync. SyncToServer turns
 * either action name into a request on the inventory controller. Replies come back through
 * HandleServerResponse, where a successful fetch replaces InventoryData and triggers a local save.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class InventoryData
{
    /// <summary>
    /// This attribute lets Json.NET assign through the private setter, so restored data fills
    /// Frames; because it is a set, a frame name is stored once however often it is granted.
    /// </summary>
    [JsonProperty]
    public HashSet<string> Frames { get; private set; }

    public InventoryData()
    {
        // Starts empty so a freshly created record never has a null set.
        Frames = new HashSet<string>();
    }
}

public class InventoryDataManager : BaseGameDataManager
{
    const string INVENTORY_DATA = "inventoryData";

    public static InventoryDataManager instance { get; private set; }

    public InventoryDataManager(long syncDuration = 0) : base(syncDuration)
    {}

    [JsonProperty]
    public InventoryData InventoryData { get; private set; }

    public override void Initialize()
    {
        // The static instance and a non-null InventoryData are both set before base.Initialize
        // runs, and later save and sync requests pass this instance.
        instance = this;
        InventoryData = new InventoryData();
        base.Initialize();
    }

    public override JSONObject SaveContent(int index)
    {
        // The index is not used; the whole record is written as one JSON object, and
        // RestoreContent reads it back the same way.
        var data = JsonConvert.SerializeObject(InventoryData);
        return new JSONObject(data);
    }

    public override void RestoreContent(JSONObject obj, int index)
    {
        InventoryData = JsonConvert.DeserializeObject<InventoryData>(obj.Print());
    }

    public override void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        Constants.ActionController action;
        System.Enum.TryParse(actionController, out action);
        // Action names that match neither inventory action send nothing.
        if (action == Constants.ActionController.saveInventoryData)
        {
            SaveInventoryData();
        }
        else if (action == Constants.ActionController.fetchInventoryData)
        {
            FetchInventoryData();
        }
    }

    private void FetchInventoryData()
    {
        var packetData = new JSONObject();
        var jsonRequest = new JSONObject();
        jsonRequest.AddField("d", packetData);
        jsonRequest.AddField("c", Constants.NetworkController.inventory.ToString());
        jsonRequest.AddField("a", Constants.ActionController.fetchInventoryData.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, jsonRequest, true);
    }

    private void SaveInventoryData()
    {
        var packetData = new JSONObject();

        // The record is serialized and then stringified, so it travels as a single string under
        // inventoryData; HandleFetchInventoryData reads that same key from the reply.
        var contentData = new JSONObject(JsonConvert.SerializeObject(InventoryData));
        var contentString = PSUtil.StringifyInnerJson(contentData);
        packetData.AddField(INVENTORY_DATA, contentString);
        var jsonRequest = new JSONObject();
        jsonRequest.AddField("d", packetData);
        jsonRequest.AddField("c", Constants.NetworkController.inventory.ToString());
        jsonRequest.AddField("a", Constants.ActionController.saveInventoryData.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, jsonRequest, true);
    }

    public override void HandleServerResponse(string data)
    {
        var json = new JSONObject(data);
        var status = json.GetField("s").b;
        // Replies whose "s" flag is false are dropped before the action is read.
        if (!status)
            return;
        
        string action = json.GetField("a").str;
        var resultJson = json.GetField("d");

        Constants.ActionController act;
        System.Enum.TryParse(action, out act);
        switch (act)
        {
            case Constants.ActionController.fetchInventoryData:
                HandleFetchInventoryData(resultJson);
                break;
            // A save acknowledgement needs no local change.
            case Constants.ActionController.saveInventoryData:
                break;
            default:
                PSGameUtil.LoggerError("DbhDataManager", "HandleServerResponse", "action not found. Please check the request..");
                break;
        }
    }

    public override void FetchProgress()
    {
        base.HandleServerResponse("");

        // The fetch goes out through the sync event, and its reply reaches HandleServerResponse
        // and then HandleFetchInventoryData.
        PSEngineEvents.RaiseSyncToServer(instance, true, Constants.ActionController.fetchInventoryData.ToString());
    }

    void HandleFetchInventoryData(JSONObject serverData)
    {
        // Backslashes are stripped from the stringified payload before Json.NET parses it; the
        // parsed record replaces the current one and is then saved locally.
        var jsonString = serverData.GetField(INVENTORY_DATA).str.Replace("\\", "");
        InventoryData = JsonConvert.DeserializeObject<InventoryData>(jsonString);
        PSGameUtil.RequestSaveContent(instance, true);
    }

    public void GrantFrame(string frameName)
    {
        // Adding a name that is already held leaves the set unchanged but still saves and syncs.
        InventoryData.Frames.Add(frameName);
        PSGameUtil.RequestSaveContent(instance, true);
        PSEngineEvents.RaiseSyncToServer(instance, true, Constants.ActionController.saveInventoryData.ToString());
    }
}
