/*
 * Sends a prefix search for users to the game server and turns the reply into a list of profile
 * sync ids, which it hands to subscribers of the static OnSearchComplete callback. SearchUser puts
 * the lowercased prefix under "d", with the controller in "c" and the action in "a".
 * HandleServerResponse drops empty or unsuccessful replies and passes only searchUser replies on
 * to HandleSearchUserResponse. That method caches every returned mini profile and leaves out the
 * current user's own id before raising the callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SearchDataManager : BaseGameDataManager
{
    public static Action<List<string>> OnSearchComplete;

    /// <summary>
    /// Hides the base class's instance with a typed one; each construction overwrites it, so the
    /// most recently created manager is the one reachable here.
    /// </summary>
    public new static SearchDataManager instance { get; private set; }

    public SearchDataManager(long syncDuration = 0) : base(syncDuration)
    {
        instance = this;
    }

    /// <summary>
    /// Raised only when someone is subscribed; a search with no matches still raises it with an
    /// empty list.
    /// </summary>
    static void RaiseOnSearchComplete(List<string> searchResultProfiles)
    {
        if (OnSearchComplete != null)
        {
            OnSearchComplete(searchResultProfiles);
        }
    }

    public void SearchUser(string prefixString)
    {
        JSONObject searchData = new JSONObject();
        // The prefix is lowercased before sending, so "Ann" and "ann" produce the same request.
        searchData.AddField("prefixToSearch", prefixString.ToLower());

        JSONObject obj = new JSONObject();
        obj.AddField("d", searchData);
        obj.AddField("c", Constants.NetworkController.search.ToString());
        obj.AddField("a", Constants.ActionController.searchUser.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, obj, true);
    }

    public override void HandleServerResponse(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        var searchData = new JSONObject(data);

        // Replies whose "s" flag is false end here, so subscribers get no callback for a failed
        // search.
        bool success = searchData.GetField("s").b;
        if (!success)
        {
            return;
        }

        string actionCode = searchData.GetField("a").str;
        Constants.ActionController action;
        Enum.TryParse(actionCode, out action);
        switch (action)
        {
            case Constants.ActionController.searchUser:
                {
                    var serverData = searchData.GetField("d");
                    HandleSearchUserResponse(serverData);
                    break;
                }
        }
    }

    void HandleSearchUserResponse(JSONObject serverData)
    {
        string profilesStr = serverData.GetField("searchData").str.Replace("\\", "");
        if (profilesStr != null)
        {
            List<ProfileData.MiniProfile> miniProfiles = JsonConvert.DeserializeObject<List<ProfileData.MiniProfile>>(profilesStr);
            List<string> syncIds = new List<string>();
            if (miniProfiles != null)
            {
                for (int index = 0; index < miniProfiles.Count; index++)
                {
                    // Each profile is cached, the current user's included, before the self-check
                    // below keeps its id out of the results.
                    ProfileManager.profileManager.CheckAndSetProfileDataFromMiniProfile(miniProfiles[index]);
                    if (UserWrapper.Instance.SyncId.Equals(miniProfiles[index].SyncId))
                        continue;

                    syncIds.Add(miniProfiles[index].SyncId);
                }
            }
            RaiseOnSearchComplete(syncIds);
        }
    }

    /// <summary>
    /// Forwards to PSGameUtil so this manager is mapped to the given content files, load type,
    /// controller and action.
    /// </summary>
    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string action)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, action);
    }
}
