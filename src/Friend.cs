/*
 * Holds a friend's name, ids, network, picture id and creation time, converted to and from a
 * JSONObject. RestoreContent reads the same six keys that SaveContent writes, so saved output can
 * be read back.
 */
using Obsario.DataEntities;
using Obsario.EventSystem;
using Obsario.Util;

/// <summary>
/// The Friend class declares variable and methods specific to a Friend.
/// </summary>
public class Friend
{
    const string NAME = "name";
    const string PS_ID = "psId";
    const string NETWORK = "network";
    const string PIC_ID = "picId";
    const string CREATED_AT = "createdAt";
    const string SYNC_ID = "syncId";

    public int network;
    public string psId;
    public string name;
    public string picId;
    public long createdAt;
    public string syncId;

    /// <summary>
    /// Expects all six fields; network is narrowed from the JSON integer to int.
    /// </summary>
    public void RestoreContent(JSONObject jObj)
    {
        name = jObj.GetField(NAME).str;
        network = (int)jObj.GetField(NETWORK).i;
        psId = jObj.GetField(PS_ID).str;
        picId = jObj.GetField(PIC_ID).str;
        createdAt = jObj.GetField(CREATED_AT).i;
        syncId = jObj.GetField(SYNC_ID).str;
    }

    public JSONObject SaveContent()
    {
        JSONObject jObj = new JSONObject();
        jObj.SetField(NAME, name);
        jObj.SetField(NETWORK, network);
        jObj.SetField(PS_ID, psId);
        jObj.SetField(PIC_ID, picId);
        jObj.SetField(CREATED_AT, createdAt);
        jObj.SetField(SYNC_ID, syncId);
        return jObj;
    }
}
