/*
 * Saves and restores multiplayer game data for notifications in two save slots, working through
 * MultiplayerGameDataManager. Slot 0 writes each bot-started game together with summary fields.
 * Slot 1 stores raw per-game JSON strings in LocalNotifInfo and writes them back unchanged. On
 * restore, slot 1 reloads those strings, while any other slot rebuilds MultiPlayerGame objects and
 * registers them with the data manager.
 */
using System.Collections.Generic;
using Playsimple;
using UnityEngine;

public class MultiPlayerGameNotifDataManager : BaseMonoGameDataManager
{
    public static MultiPlayerGameNotifDataManager instance = null;
    
    private MultiplayerGameDataManager _mpGameDataManager;

    /// <summary>
    /// The instance is looked up lazily and cached once it is found; while it is null, each get
    /// tries again.
    /// </summary>
    public MultiplayerGameDataManager MpGameDataManager
    {
        get 
        {
            if (_mpGameDataManager == null)
            {
                _mpGameDataManager = MultiplayerGameDataManager.instance;
            }
            return _mpGameDataManager;
        }
    }
    
    void Awake()
    {
        // Assigned without a check, so the most recently awoken component becomes the instance.
        instance = this;
    }
    
    public override void RestoreContent (JSONObject obj, int index)
    {
        var mpGames = obj.GetField("mpGames");
        var mpGamesDict = mpGames.ToDictionaryJson();
        if (index == 1)
        {
            // The list is replaced, not appended to, so restoring slot 1 drops any earlier
            // entries. Each game's JSON is kept as text under its key, matching what SaveContent
            // writes for slot 1.
            MpGameDataManager.LocalNotifInfo = new List<KeyValuePair<string, string>>();
            foreach(var key in mpGamesDict.Keys) {
                MpGameDataManager.LocalNotifInfo.Add(new KeyValuePair<string, string>(key, mpGamesDict[key].Print(false)));
            }  
        }
        else
        {
            foreach(var key in mpGamesDict.Keys) {
                MultiPlayerGame mpGame = new MultiPlayerGame();
                // Any slot other than 1 turns each stored entry into a full game and adds it to
                // the manager's lists.
                mpGame.RestoreContent(mpGamesDict[key], index, 3, true, false);
                MpGameDataManager.UpdateAssociatedLists(mpGame, 1);
            }    
        }
        
    }
    
    public override JSONObject SaveContent (int index)
    {
        JSONObject keyObj = new JSONObject();
        JSONObject mpGamesObj = new JSONObject();
        JSONObject jsonObject = new JSONObject();
        JSONObject messagesObject = new JSONObject();
        JSONObject gameIdsObject = new JSONObject();
        if (MpGameDataManager != null)
        {
            switch (index)
            {
                case 0:
                    if (MpGameDataManager.MpGameDictionary.ContainsKey(
                            MultiplayerGameDataManager.MpListType.BOT_STARTED_GAMES))
                    {
                        // The list is copied so that saving loops over a snapshot of the
                        // bot-started games.
                        List<MultiPlayerGame> listGames = new List<MultiPlayerGame>(
                            MpGameDataManager.MpGameDictionary[MultiplayerGameDataManager.MpListType.BOT_STARTED_GAMES]);
                        int i = 0;
                        foreach (var game in listGames)
                        {
                            mpGamesObj.AddField(game.GameId, game.SaveContent(index));
                            // Names and ids are keyed by position: for two games, messageInfo is
                            // {"0": name0, "1": name1} and gameIdInfo is {"0": id0, "1": id1}, so
                            // matching keys refer to the same game.
                            messagesObject.AddField(i.ToString(), game.GetOpponentName());
                            gameIdsObject.AddField(i.ToString(), game.GameId);
                            ++i;
                        }
                        // The counts and the check timestamp are stored as strings, not numbers.
                        jsonObject.AddField("mpbotGames", MpGameDataManager.GetOpenYourMoveBotGamesCount().ToString());
                        jsonObject.AddField("mpbotCheckTime", PSUtil.GetCurrentTimestamp().ToString());
                        jsonObject.AddField("maxmpbotGames", RuntimeWrapper.NewBotGameRepeatCount.ToString());
                        keyObj.AddField("notifInfo", jsonObject);
                        if (!PSUtil.IsJsonObjectNull(messagesObject))
                        {
                            keyObj.AddField("messageInfo", messagesObject);
                        }
                        if (!PSUtil.IsJsonObjectNull(gameIdsObject))
                        {
                            keyObj.AddField("gameIdInfo", gameIdsObject);
                        }   
                    }
                    break;
                case 1:
                    if (MpGameDataManager.LocalNotifInfo != null && MpGameDataManager.LocalNotifInfo.Count > 0)
                    {
                        foreach (var pair in MpGameDataManager.LocalNotifInfo)
                        {
                            // Each stored string is parsed back into a JSONObject, so slot 1
                            // round-trips the text kept by RestoreContent.
                            mpGamesObj.AddField(pair.Key, new JSONObject(pair.Value));
                        } 
                    }
                    break;
            }
        }

        // "mpGames" is always written, so an unknown slot or a missing data manager still produces
        // {"mpGames": {}} instead of an empty object.
        keyObj.AddField("mpGames", mpGamesObj);
        return keyObj;
    }
    
    public override JSONObject ResetContent ()
    {
        JSONObject obj = new JSONObject();
            
        return obj;
    }

    public override void FetchProgress()
    {
        // No fetch is made here; an empty response string goes straight to HandleServerResponse.
        HandleServerResponse(string.Empty);
    }
}
