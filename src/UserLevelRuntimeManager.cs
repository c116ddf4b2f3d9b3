/*
 * After the base sync, asks the runtime service for user-level runtime data through a URL built
 * from the current sync id. Server replies go to RuntimeWrapper only while live testing is
 * switched on.
 */
using Newtonsoft.Json;

public class UserLevelRuntimeManager : BaseGameDataManager
{
    public UserLevelRuntimeManager(long syncDuration = 0) : base(syncDuration)
    {
    }

    public override void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        base.SyncToServer(actionController, forceSync);

        // The request URL needs the sync id, so users without one skip the runtime fetch.
        if (!string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            SyncWithUserLevelRuntimes();
        }
    }

    void SyncWithUserLevelRuntimes()
    {
        var userInfo = new JSONObject();
        UserWrapper.Instance.GetUserInfo(userInfo);

        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }

        // For example, a sync id "u1" turns "{SyncId}" in the template into "u1".
        string url = Constants.RUNTIME_DOWNLOAD_USER_LEVEL_URL.Replace("{SyncId}", UserWrapper.Instance.SyncId);

        var obj = new JSONObject();
        obj.AddField("d", userInfo);
        obj.AddField("a", Constants.ActionController.gur.ToString());//Get User level.
        obj.AddField("c", Constants.NetworkController.runtime.ToString());
        ConnectionWrapper.Conn.SendRequest(url, obj, true);
    }

    public override void HandleServerResponse(string data)
    {
        base.HandleServerResponse(data);
        // The reply is forwarded to RuntimeWrapper only when Experiments.LiveTesting is above
        // zero.
        if (Experiments.LiveTesting > 0)
        {
            RuntimeWrapper.Instance.HandleServerResponse(data);
        }
    }

    public override void FetchProgress()
    {
        // Passes an empty reply to the base handler instead of sending any request.
        base.HandleServerResponse("");
    }
}
