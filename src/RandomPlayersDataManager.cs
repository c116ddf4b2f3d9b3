using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Obsario.Game.Player.Friends;
using UnityEngine;

public class RandomPlayersDataManager : BaseGameDataManager
{
    class MatchType
    {
        public List<MatchList> matchlists;
    }
    
    class MatchList
    {
        public List<Match> matches;
    }
    
    class Match
    {
        public string userRefId;
        public string BucketName;
    }
    
    private const string LAST_SAVE = "last_save";
    private const string PROFILE_KEY = "profiles";
    private const string PROFILE_AS_LIST = "profilesAsList";
    private const string BUCKETS_DATA = "bucketsData";
    private const long LOCAL_BEST_MATCH_UPDATE_INTERVAL = 3;
    private Game game;
    private UserWrapper user;
    private ProfileManager profileManager;
    private long lastBestMatchSync;
    private BotStats listOfBots;
    private Dictionary<string, ProfileData> bestMatchList = new Dictionary<string, ProfileData>();
    private Dictionary<string, ProfileData> newBestMatchList = new Dictionary<string, ProfileData>();
    private HashSet<string> refIds = new HashSet<string>();
    private Dictionary<string, List<string>> bucketsData = new Dictionary<string, List<string>>();
    private long lastBestMatchSave = 0;
    private long lastLocalBestMatchUpdate = 0;
    private List<ProfileData> cachedBestMatchList = new List<ProfileData>();

    public static RandomPlayersDataManager instance;
    public static Game gameInstance;

    public override void Initialize()
    {
        instance = this;
        user = UserWrapper.Instance;
        game = Game.GameInstance;
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        profileManager = ProfileManager.profileManager;
        listOfBots = WordOnAssetLoader.instance.BotStatsScriptableObject;
        PSEngineEvents.onPeriodicUpdate += OnPeriodicUpdate;
        PSEngineEvents.onAllEntitiesSynced += OnPeriodicUpdate;
        PSEngineEvents.onLoginFlowComplete += OnPeriodicUpdate;
        ProfileManager.addProfiles += AddRefidsForProfileSync;
        base.Initialize();
    }

    private long periodicTime = 0;

    public RandomPlayersDataManager(long syncDuration = 0) : base(syncDuration)
    {
        
    }
    private void RequestServerSync(PSGameManager.IGameDataManager manager, bool forceSave = false, string actionController = "none")
    {
        if (manager == this && !forceSave)
        {
            PSGameUtil.RequestedSyncToServer(this);
        }
    }
    public override JSONObject SaveContent(int index)
    {
        JSONObject jObj = new JSONObject();
        try
        {
            List<string> profilesAsList = new List<string>();
            if (bestMatchList.Count > 0)
            {
                foreach(KeyValuePair<string,ProfileData> entry in bestMatchList)
                {
                    profilesAsList.Add(entry.Key);
                }
            }
            jObj.AddField(PROFILE_AS_LIST, PSUtil.ConvertStringListToString(profilesAsList));
            jObj.AddField(LAST_SAVE, lastBestMatchSave.ToString());
            if (bucketsData.Count > 0)
            {
                JSONObject bucketAsString = new JSONObject();
                foreach(KeyValuePair<string,List<string>> entry in bucketsData)
                {
                    var profilesAsString = PSUtil.ConvertStringListToString(entry.Value);
                    bucketAsString.AddField(entry.Key, profilesAsString);
                }
                jObj.AddField(BUCKETS_DATA, bucketAsString);
            }
        }
        catch (System.Exception e)
        {
            PSGameUtil.LogException("RandomPlayersDataManager", "SaveContent", "Error in saving content to local ", e);
        }
        return jObj;
    }

    public override void RestoreContent(JSONObject jObj, int index)

    {
        
        try
        {
            if (jObj.HasField(PROFILE_KEY))
            {
        JSONObject profileObj = jObj.GetField(PROFILE_KEY);
        Dictionary<string,JSONObject> profiles = profileObj.ToDictionaryJson();
        foreach (var pDict in profiles)
        {

                    ProfileData profile = new ProfileData("", "", "", 3);
                    profile.RestoreContent(pDict.Value, true);
                    if (!bestMatchList.ContainsKey(profile.RefId))
                    {
                        bestMatchList.Add(profile.RefId, profile);
                    }
                    else
                    {
                        bestMatchList[profile.RefId] = profile;
                    }
                }
            }

            if (jObj.HasField(PROFILE_AS_LIST) && ProfileManager.profileManager != null)
            {
                var profilesAsString = jObj.GetField(PROFILE_AS_LIST).str;
                List<string> profilesAsList = PSUtil.ConvertStringToStringList(profilesAsString);

                foreach (var refId in profilesAsList)
                {
                    if (ProfileManager.profileManager.profileMap.ContainsKey(refId))
                    {
                        ProfileData profile = ProfileManager.profileManager.profileMap[ refId];
                        if (!bestMatchList.ContainsKey(profile.RefId))
                        {
                            bestMatchList.Add(profile.RefId, profile);
                        }
                        else
                        {
                            bestMatchList[profile.RefId] = profile;
                        }
                    }
                }
            }



            if (jObj.HasField(LAST_SAVE))
            {
                lastBestMatchSave = long.Parse(jObj.GetField(LAST_SAVE).str);
            }
            if (jObj.HasField(BUCKETS_DATA) && game != null)
            {
                JSONObject bucketsJobj = jObj.GetField(BUCKETS_DATA);
                var mainBucketKeys = MatchMakingConfig.GetMainBucketKeys(game);
                var fallbackBucketKeys = MatchMakingConfig.GetFallbackBucketKeys(game);
                foreach (var bucketKey in mainBucketKeys)
                {
                    if(bucketsJobj.HasField(bucketKey))
                        bucketsData[bucketKey] = PSUtil.ConvertStringToStringList(bucketsJobj.GetField(bucketKey).str);
                }

                foreach (var bucketKey in fallbackBucketKeys)
                {
                    if(bucketsJobj.HasField(bucketKey))
                        bucketsData[bucketKey] = PSUtil.ConvertStringToStringList(bucketsJobj.GetField(bucketKey).str);
                }
                
            }
            MakeBestMatchList();
        }
        catch (System.Exception e)
        {
            PSGameUtil.LogException("RandomPlayersDataManager", "RestoreContent", "Error in restoring content from local ", e);
        }
    }

    public override JSONObject ResetContent()
    {
        return new JSONObject();
    }

    public void CreateBestMatchList(string matchMakingData)
    {
        var matchData = JsonConvert.DeserializeObject<MatchType>(matchMakingData);
        refIds = new HashSet<string>();
        newBestMatchList = new Dictionary<string, ProfileData>();
        bucketsData = new Dictionary<string, List<string>>();
        if (matchData != null && (matchData.matchlists.Count == 1 && matchData.matchlists[0].matches.Count > 0))
        {
            foreach (var entry in matchData.matchlists[0].matches)
            {
                if (bucketsData.ContainsKey(entry.BucketName))
                {
                    List<string> values = bucketsData[entry.BucketName];
                    if (!values.Contains(entry.userRefId))
                    {
                        values.Add(entry.userRefId);
                        refIds.Add(entry.userRefId);
                    }
                    bucketsData[entry.BucketName] = values;
                }
                else
                {
                    bucketsData.Add(entry.BucketName, new List<string> { entry.userRefId });
                    refIds.Add(entry.userRefId);
                }
            }
            int totalCt = 0;
            foreach (var kvp in bucketsData)
            {
                totalCt += kvp.Value.Count;
            }
            Track.TrackCounter("best_match", "", "success", "", totalCt.ToString(), "", "", "", "");
        }

        PSEngineEvents.RaiseSyncToServer(ProfileManager.profileManager, true);
    }

    private void AddRefidsForProfileSync()
    {
        if (refIds != null && refIds.Count > 0)
        {
            if (ProfileManager.profileManager != null)
            {
                ProfileManager.profileManager.AddToProfilesToSync(refIds,ProfileManager.ProfilePriority.BEST_MATCH);
            }
        }
    }

    private string GetMatchMakingConfig()
    {
        var matchMakingConfig = MatchMakingConfig.CreateMatchMakingConfig(game);
        List<MatchMakingConfig> config = new List<MatchMakingConfig>();
        config.Add(matchMakingConfig);
        JSONObject jobj = new JSONObject(JsonConvert.SerializeObject(config));
        return PSUtil.StringifyInnerJson(jobj);
    }


    private void OnPeriodicUpdate(params object[] args)
    {
        long timestamp = PSUtil.GetCurrentTimestamp();
        if (PSJobManager.AllEntitiesSynced
            && !string.IsNullOrEmpty(UserWrapper.Instance.SyncId)
            && timestamp > periodicTime + 300)
        {
            UpdateMatchMakingActivityInFlutter();
            periodicTime = timestamp;
        }
    }


    private void UpdateMatchMakingActivityInFlutter()
    {
        JSONObject trackingJObj = new JSONObject();
        trackingJObj.AddField("route", Constants.FLUTTER_ROUTE_TYPE.matchmaking.ToString());
        trackingJObj.AddField("controller", Constants.FLUTTER_CONTROLLER_TYPE.matchmaking.ToString());
        trackingJObj.AddField("action", "smi");
        trackingJObj.AddField(MatchMakingConfig.FLUTTER_MATCH_MAKING_CONFIG, GetMatchMakingConfig());
        trackingJObj.AddField(MatchMakingConfig.FLUTTER_NUM_MATCH_MAKING, "1");
        trackingJObj.AddField(MatchMakingConfig.FLUTTER_UPDATE_REQUIREMENTS_MET,
            (Game.GameInstance.TotalTurnCount >= RuntimeWrapper.BestMatchLifetimeMoves).ToString());
#if UNITY_ANDROID && !UNITY_EDITOR
        using (AndroidJavaClass extraonActivity = new AndroidJavaClass("in.obsario.common.flutter.FlutterBridge"))
        {
            extraonActivity.CallStatic("sendDataToFlutterModule", trackingJObj.Print(), false, true);
        }
#endif
        Track.TrackCounter("best_match", "", "request", "", "", "", "", "", "");
    }


    List<ProfileData> ApplyFilter(List<ProfileData> finalBestMatchList, int realPlayerCount, bool isfallback = false)
    {
        List<ProfileData> profileDataList = bestMatchList.Values.ToList();
        foreach (var refId in refIds)
        {
            ProfileData fbFriendProfileData = null;
            if (profileManager.profileMap.ContainsKey(refId))
            {
                fbFriendProfileData = profileManager.GetProfile(refId);
                profileDataList.Add(fbFriendProfileData);
            }
        }


        float[] dividingPercentage = new float[] { 0.5f, 0.25f, 0.25f };
        List<string> bucketKeys =
            isfallback ? MatchMakingConfig.GetFallbackBucketKeys(game) : MatchMakingConfig.GetMainBucketKeys(game);

        int score = game.AvgGameScore;
        HashSet<string> processedProfileData = new HashSet<string>();
        int counterOverFlow = 0;
        int delta = 0;

        for (int i = 0; i < bucketKeys.Count; i++)
        {
            int len = finalBestMatchList.Count;
            delta = (int)(dividingPercentage[i] * realPlayerCount) + counterOverFlow;
            int addedProfileCount = finalBestMatchList.Count + delta;
            foreach (ProfileData p in profileDataList)
            {
                if (finalBestMatchList.Count >= realPlayerCount)
                {
                    break;
                }

                ProfileData pClone = profileManager.GetProfile(p.RefId);
                if (pClone == null || (pClone.RefId == UserWrapper.Instance.SyncId) || string.IsNullOrEmpty(pClone.Name) || (processedProfileData.Contains(pClone.RefId)))
                {
                    continue;
                }
                if (CheckIfAnyOpenMpGameExits(pClone.RefId))
                {
                    continue;
                }
                if (bucketsData.ContainsKey(bucketKeys[i]))
                {
                    List<string> bucketValues = bucketsData[bucketKeys[i]];
                    if (!bucketValues.Contains(pClone.RefId))
                    {
                        continue;
                    }
                }
                else  
                {
                    continue;
                }
                if (score >= 0 && pClone.AvgGameScore >= 0)
                {
                    if (finalBestMatchList.Count <= addedProfileCount)
                    {
                        finalBestMatchList.Add(pClone);
                        processedProfileData.Add(pClone.RefId);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            counterOverFlow = delta - (finalBestMatchList.Count - len);
            if (counterOverFlow < 0)
            {
                counterOverFlow = 0;
            }
        }

        if (profileDataList.Count > 0)
        {
            SaveDataToLocal(profileDataList);
        }

        return finalBestMatchList;
    }

    bool CheckIfAnyOpenMpGameExits(string refId)
    {
        if ((MultiplayerGameDataManager.instance.MpGameDictionary == null)
            || MultiplayerGameDataManager.instance.MpGameDictionary.Count == 0
            || !MultiplayerGameDataManager.instance.MpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.OPEN_GAMES))
        {
            return false;
        }

        List<MultiPlayerGame> openGamesList = new List<MultiPlayerGame>(MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.OPEN_GAMES]);
        for (int i = 0; i < openGamesList.Count; i++)
        {
            if (openGamesList[i].GetOpponentRefId().Equals(refId))
            {
                return true;
            }
        }
        return false;
    }

    public List<ProfileData> GetLocalBestMatchList(bool force = false)
    {
        bool forceSend = false;
        if (IsRefreshRequiredForBestMatchList(force))
        {
            forceSend = true;
            MakeBestMatchList();
        }
        HashSet<string> refIdsToRemove = new HashSet<string>();
        int count = cachedBestMatchList.Count;
        for (int i = 0; i < count; i++)
        {
            ProfileData oldPlayerProfile = cachedBestMatchList[i];
            if (oldPlayerProfile == null || string.IsNullOrEmpty(oldPlayerProfile.Name) || string.IsNullOrEmpty(oldPlayerProfile.RefId))
            {
                continue;
            }
            // If the proile in the list already has a mps game going on against user, then
            // We need to remove this one and fetch the next profile in the list
            // This has to be checked every time the list is fetched.
            if (!string.IsNullOrEmpty(oldPlayerProfile.RefId)
                && CheckIfAnyOpenMpGameExits(oldPlayerProfile.RefId))
            {
                refIdsToRemove.Add(oldPlayerProfile.RefId);
            }
        }

        if (refIdsToRemove.Count > 0)
        {
            cachedBestMatchList = RefillBestMatchList(refIdsToRemove);
            forceSend = true;
        }

        PSUtil.Shuffle(cachedBestMatchList);
        if (forceSend)
        {
            SendBestMatchListUpdateTracking();
        }

        return cachedBestMatchList;
    }


    public bool IsRefreshRequiredForBestMatchList(bool force = false)
    {
        if (cachedBestMatchList.Count == 0
            || force
            || PSUtil.PassesBasicSyncChecks(lastLocalBestMatchUpdate, LOCAL_BEST_MATCH_UPDATE_INTERVAL * 60))
        {
            return true;
        }
        return false;
    }


    private void SendBestMatchListUpdateTracking()
    {
        var uniquePlayerCount = cachedBestMatchList.Count.ToString();
        var multiBotCount = 0;
        var randomPlayerCount = 0;
        var psFriendCount = 0;
        int count = cachedBestMatchList.Count;
        for (int i = 0; i < count; i++)
        {
            ProfileData oldPlayerProfile = cachedBestMatchList[i];
            if (oldPlayerProfile == null || string.IsNullOrEmpty(oldPlayerProfile.RefId) || string.IsNullOrEmpty(oldPlayerProfile.Name))
            {
                continue;
            }
            string friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(oldPlayerProfile.RefId);
            switch (friendType)
            {
                case "multi_bot":
                    multiBotCount++;
                    break;
                case "fb_friend":
                    psFriendCount++;
                    break;
                case "random":
                    randomPlayerCount++;
                    break;
                default:
                    PSGameUtil.LoggerError("RandomPlayersDataManager", "SendBestMatchListUpdateTracking", "Friend type not found");
                    break;
            }
        }
        var randomPlayerCountStr = randomPlayerCount.ToString();
        var multiBotCountStr = multiBotCount.ToString();
        var psFriendCountStr = psFriendCount.ToString();
        Track.TrackCounter("best_match", "", "assign", uniquePlayerCount, randomPlayerCountStr, multiBotCountStr, psFriendCountStr, "", "");
    }

    private List<ProfileData> RefillBestMatchList(HashSet<string> refIdsToRemove)
    {
        List<ProfileData> finalBestMatchList =
            new List<ProfileData>(cachedBestMatchList);

        for (int i = 0, count = cachedBestMatchList.Count; i < count; i++)
        {
            ProfileData oldPlayerProfile = finalBestMatchList[i];
            if (refIdsToRemove.Contains(oldPlayerProfile.RefId))
            {
                finalBestMatchList[i] = FindNewPlayerForBestMatch(oldPlayerProfile);   
            }
        }

        return finalBestMatchList;
    }

    private ProfileData FindNewPlayerForBestMatch(ProfileData oldPlayerProfile)
    {
        ProfileData newPlayer = oldPlayerProfile;
        string oldPlayerRefId = oldPlayerProfile.RefId;
        string requestingUserRefId = newPlayer.RefId;
        string myFriendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(requestingUserRefId);

        List<ProfileData> realPlayerList = GetRandomPlayersFromServer();
        int realPlayerCount = realPlayerList.Count;

        HashSet<string> existingPlayerRefIds = new HashSet<string>();

        int count = cachedBestMatchList.Count;
        for (int i = 0; i < count; i++)
        {
            ProfileData prof = cachedBestMatchList[i];
            existingPlayerRefIds.Add(prof.RefId);
        }

        int botCount = listOfBots.stats.Count;

        switch (myFriendType)
        {
            case "multi_bot":
                // this is the old player in bestMatchList which was a workshop bot
                // so we need to find a workshop bot again
                for (int i = 0; i < botCount; i++)
                {
                    string botRefId = listOfBots.stats[i].refId;
                    if (requestingUserRefId.Equals(botRefId)
                        || existingPlayerRefIds.Contains(botRefId)
                        || CheckIfAnyOpenMpGameExits(botRefId))
                    {
                        continue;
                    }
                    newPlayer = ProfileManager.profileManager.GetProfile(botRefId);
                    break;
                }
                break;
            case "fb_friend":
                // this is the old player in bestmatch list which was a psFriend
                // so we need to find a psfriend again
                int size = FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count;
                for (int j = 0; j < size; j++)
                {
                    string psFriendRefId = FriendsDataManager.FriendsDataManagerInstance.PSFriendsList[j].syncId;
                    if (requestingUserRefId.Equals(psFriendRefId)
                        || existingPlayerRefIds.Contains(psFriendRefId)
                        || CheckIfAnyOpenMpGameExits(psFriendRefId))
                    {
                        continue;
                    }
                    ProfileData profile = ProfileManager.GetProfileData(psFriendRefId);
                    if (profile == null)
                    {
                        continue;
                    }
                    newPlayer = profile;
                    break;
                }
                break;
            default:
                // this is the old player in bestmatch list which was neither a psFriend nor a workshopbot
                // so now we can find either of them, at worst the same player which was in the bestmatch list will be
                // sent, if we dont find anyone suitable yet
                for (int i = 0; i < realPlayerCount; i++)
                {
                    string playerRefId = realPlayerList[i].RefId;
                    if (requestingUserRefId.Equals(playerRefId)
                        || existingPlayerRefIds.Contains(playerRefId)
                        || CheckIfAnyOpenMpGameExits(playerRefId))
                    {
                        continue;
                    }
                    newPlayer = realPlayerList[i];
                    break;
                }
                break;
        }

        // If no new player has been set yet, try to be exhaustive here and find any player not in the bestMatchList
        string preferredPlayerRefId = newPlayer.RefId;
        if (preferredPlayerRefId == oldPlayerRefId)
        {
            int rI = realPlayerCount;
            int wI = listOfBots.stats.Count;
            while (preferredPlayerRefId.Equals(oldPlayerRefId))
            {
                if (rI > 0)
                {
                    rI--;
                    string realPlayerRefId = realPlayerList[rI].RefId;
                    if (requestingUserRefId.Equals(realPlayerRefId)
                        || existingPlayerRefIds.Contains(realPlayerRefId)
                        || CheckIfAnyOpenMpGameExits(realPlayerRefId))
                    {
                        continue;
                    }
                    newPlayer = realPlayerList[rI];
                    break;
                }
                if (wI > 0)
                {
                    string workShopBotRefId = listOfBots.stats[wI - 1].refId;
                    wI--;
                    if (requestingUserRefId.Equals(workShopBotRefId)
                        || existingPlayerRefIds.Contains(workShopBotRefId)
                        || CheckIfAnyOpenMpGameExits(workShopBotRefId))
                    {
                        continue;
                    }
                    newPlayer = ProfileManager.profileManager.GetProfile(workShopBotRefId);
                    break;
                }
                PSGameUtil.LoggerError("RandomPlayersDataManager", "FindNewPlayerForBestMatch", "All bots have been used..");
                break;
            }
        }



        return newPlayer;
    }

    private float EvaluateBotPercentage()
    {
        int[] buckets = RuntimeWrapper.BmAssignBuckets;
        int index = 0;
        for (int i = 0; i < buckets.Length; i+=2)
        {
            if (game.TotalTurnCount >= buckets[i] &&
                (buckets[i + 1] == -1 || game.TotalTurnCount <= buckets[i + 1]))
            {
                index = i;
                break;
            }
        }

        return RuntimeWrapper.BmAssignPercentage[index]/100f;
    }

    private void MakeBestMatchList()
    {
        //if the profilemanager is at a stage where this function does not have access to friend list, return from here
        List<ProfileData> finalBestMatchList = new List<ProfileData>();
        if (!(game != null && listOfBots != null) || profileManager == null)
        {
            return;
        }
        HashSet<string> chosenRefIds = new HashSet<string>();
            
        List<ProfileData> recentFacebookFriends = new List<ProfileData>();
        int counter = 0;
        ProfileData profileData ;
        float botPercentage = EvaluateBotPercentage();

        int realPlayerCount = (int)((1 - botPercentage) * 30);
        long oneWeekAgo = (PSUtil.GetCurrentTimestamp() - 7 * 24 * 3600);
        try
        {
            for (int i = 0; i < FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count && counter < 3; i++)
            {
                profileData = profileManager.GetProfile(FriendsDataManager.FriendsDataManagerInstance.PSFriendsList[i].syncId);
                if (profileData != null)
                {
                    if (profileData.LastSync > oneWeekAgo)
                    {
                        recentFacebookFriends.Add(profileData);
                        counter++;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            PSGameUtil.LogException("RandomPlayersDataManager", "MakeBestMatchList", "Exception while creating playing friends list, PsfrindsList count : "+ FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count + ", counter : " + counter, e);
        }
            
        int fbix = 0;
        int fbcount = recentFacebookFriends.Count;
        try
        {
            for (int ij = 0; ij < 3;)
            {
                if (fbix >= fbcount)
                {
                    break;
                }

                if (fbix < fbcount)
                {
                    string tRefid = recentFacebookFriends[fbix].RefId;
                    if (!chosenRefIds.Contains(tRefid) && !CheckIfAnyOpenMpGameExits(tRefid))
                    {
                        finalBestMatchList.Add(recentFacebookFriends[fbix]);
                        chosenRefIds.Add(tRefid);
                        fbix++;
                        ij++;
                        continue;
                    }
                    fbix++;
                }
            }
        }
        catch (System.Exception e)
        {
            PSGameUtil.LogException("RandomPlayersDataManager", "MakeBestMatchList", "Exception while adding playing and mutual friends in final list, recentFacebookFriends count : " + recentFacebookFriends.Count + ", fbix : " + fbix + ", fbcount : " + fbcount, e);
        }
            
        finalBestMatchList = ApplyFilter(finalBestMatchList, realPlayerCount,false);
        if (finalBestMatchList.Count < realPlayerCount)
        {
            finalBestMatchList = ApplyFilter(finalBestMatchList, realPlayerCount, true);
        }

        int botsNeeded = 30 - finalBestMatchList.Count;
        HashSet<int> usedIndex = new HashSet<int>();
        int chosenBotsCounter = 0;
        int fetchedBotDataCounter = 0;
        int skippedBotCounter = 0;
        try
        {
            if (botsNeeded > 0)
            {
                while (chosenBotsCounter < botsNeeded)
                {
                    List<int> skippedIndex = new List<int>();
                    Stat stats = listOfBots.stats[fetchedBotDataCounter];
                    while (fetchedBotDataCounter != -1 && (fetchedBotDataCounter == listOfBots.stats.Count || usedIndex.Contains(fetchedBotDataCounter)))
                    {
                        fetchedBotDataCounter = Util.RandomIntExcept(listOfBots.stats.Count, skippedIndex);
                        skippedIndex.Add(fetchedBotDataCounter);
                        skippedBotCounter++;
                        stats = listOfBots.stats[fetchedBotDataCounter];
                    }

                    if (fetchedBotDataCounter == -1)
                    {
                        PSGameUtil.LoggerError("RandomPlayersDataManager", "MakeBestMatchList", "Breaking the loop as no entry is left to be considered");
                        break;
                    }
                    ProfileData botProfileData = profileManager.GetProfile(stats.refId);
                    // No need to use the bot profile if the bot has a mp game against the user
                    // since that mp game's changes will not be relected on the current best match list in the morning
                    if (!CheckIfAnyOpenMpGameExits(stats.refId))
                    {
                        finalBestMatchList.Add(botProfileData);
                        chosenBotsCounter++;
                    }
                    usedIndex.Add(fetchedBotDataCounter);
                }
            }
        }
        catch(System.Exception e)
        {
            PSGameUtil.LogException("RandomPlayersDataManager", "MakeBestMatchList", "Exception while adding remaining mp bots, list of bot count : " + listOfBots.stats.Count + ", Selected bot index : " +fetchedBotDataCounter+", bots chosen count : "+chosenBotsCounter+", bots excluded count : "+skippedBotCounter,e);
        }
            
        string debugText = "finalMatch:";
        foreach (var item in finalBestMatchList)
        {
            if (item.IsBot)
            {
                continue;
            }
                
            debugText += item.Name + ":" + item.RefId + ";";
        }
            
        Debug.Log(debugText);
            
        cachedBestMatchList = finalBestMatchList;
        lastLocalBestMatchUpdate = PSUtil.GetCurrentTimestamp();
    }

    void SaveDataToLocal( List<ProfileData> finalBestMatchList)
    {
        if (!PSUtil.PassesBasicSyncChecks(lastBestMatchSave, 60))
        {
            return;
        }

        bestMatchList = new Dictionary<string, ProfileData>();
        List<ProfileData> bkpList = new List<ProfileData>(finalBestMatchList);
        foreach (var profileData in bkpList)
        {
            if (profileData == null || string.IsNullOrEmpty(profileData.RefId) || string.IsNullOrEmpty(profileData.Name))
            {
                continue;
            }
            if (!bestMatchList.ContainsKey(profileData.RefId))
            {
                bestMatchList.Add(profileData.RefId,profileData);
            }
            else
            {
                bestMatchList[profileData.RefId] = profileData;
            }
        }

        lastBestMatchSave = PSUtil.GetCurrentTimestamp();
        PSGameUtil.RequestSaveContent(this, false);
    }

    public List<ProfileData> GetRandomPlayersFromServer()
    {
        return bestMatchList.Values.ToList();
    }

    public string GetBucketNameProfileBelongsTo(string syncid)
    {
        string bucketName = "";
        foreach (var bucket in bucketsData)
        {
            if (bucket.Value.Contains(syncid))
            {
                bucketName = bucket.Key;
            }
        }

        return bucketName;
    }

    public List<ProfileData> GetRealOnlinePlayersFromBestMatchList()
    {
        List<ProfileData> result = new List<ProfileData>();
        HashSet<string> refIdSet = new HashSet<string>();
        List<ProfileData> bestMatchListArray = GetLocalBestMatchList();
        for (int i = 0, len = bestMatchListArray.Count; i < len; i++)
        {
            if (!bestMatchListArray[i].IsBot
                && !refIdSet.Contains(bestMatchListArray[i].RefId)
                && bestMatchListArray[i].IsOnline())
            {
                result.Add(bestMatchListArray[i]);
                refIdSet.Add(bestMatchListArray[i].RefId);
            }
        }
        return result;
    }

    public List<ProfileData> GetRealOfflinePlayersFromBestMatchList()
    {
        List<ProfileData> result = new List<ProfileData>();
        HashSet<string> refIdSet = new HashSet<string>();
        List<ProfileData> bestMatchListArray = GetLocalBestMatchList();
        for (int i = 0, len = bestMatchListArray.Count; i < len; i++)
        {
            if (!bestMatchListArray[i].IsBot
                && !refIdSet.Contains(bestMatchListArray[i].RefId)
                && !bestMatchListArray[i].IsOnline())
            {
                result.Add(bestMatchListArray[i]);
                refIdSet.Add(bestMatchListArray[i].RefId);
            }
        }
        return result;
    }

    public List<ProfileData> GetOnlinePlayersFromBestMatch()
    {
        List<ProfileData> result = new List<ProfileData>();
        HashSet<string> refIdSet = new HashSet<string>();
        List<ProfileData> bestMatchListArray = GetLocalBestMatchList();
        for (int i = 0, len = bestMatchListArray.Count; i < len; i++)
        {
            if (!refIdSet.Contains(bestMatchListArray[i].RefId)
                && bestMatchListArray[i].IsOnline())
            {
                result.Add(bestMatchListArray[i]);
                refIdSet.Add(bestMatchListArray[i].RefId);
            }
        }
        return result;
    }

    public List<ProfileData> GetOfflinePlayersFromBestMatch()
    {
        List<ProfileData> result = new List<ProfileData>();
        HashSet<string> refIdSet = new HashSet<string>();
        List<ProfileData> bestMatchListArray = GetLocalBestMatchList();
        for (int i = 0, len = bestMatchListArray.Count; i < len; i++)
        {
            if (!refIdSet.Contains(bestMatchListArray[i].RefId)
                && !bestMatchListArray[i].IsOnline())
            {
                result.Add(bestMatchListArray[i]);
                refIdSet.Add(bestMatchListArray[i].RefId);
            }
        }
        return result;
    }

    public List<ProfileData> GetBotPlayersFromBestMatch()
    {
        List<ProfileData> result = new List<ProfileData>();
        HashSet<string> refIdSet = new HashSet<string>();
        List<ProfileData> bestMatchListArray = GetLocalBestMatchList();
        for (int i = 0, len = bestMatchListArray.Count; i < len; i++)
        {
            if (!refIdSet.Contains(bestMatchListArray[i].RefId)
                && bestMatchListArray[i].IsBot)
            {
                result.Add(bestMatchListArray[i]);
                refIdSet.Add(bestMatchListArray[i].RefId);
            }
        }
        return result;
    }
    
    public List<ProfileData> GetRealPlayersFromBestMatch()
    {
        List<ProfileData> result = new List<ProfileData>();
        HashSet<string> refIdSet = new HashSet<string>();
       
        List<ProfileData> bestMatchListArray = GetLocalBestMatchList();
        for(int i = 0, len = bestMatchListArray.Count; i < len; i++)
        {
            if(!refIdSet.Contains(bestMatchListArray[i].RefId)
                && !bestMatchListArray[i].IsBot)
            {
                result.Add(bestMatchListArray[i]);
                refIdSet.Add(bestMatchListArray[i].RefId);
            }
        }
        return result;
    }

    public List<ProfileData> GetInstantBotListForBestMatch(int botsNeeded, List<string> mpBotProfilesToExclude)
    {
        List<ProfileData> finalBestMatchList = new List<ProfileData>();
        List<int> usedIndex = new List<int>();

        if (botsNeeded > 0)
        {
            int chosenBotsCounter = 0;
            int fetchedBotDataCounter = 0;
            while (chosenBotsCounter < botsNeeded)
            {
                List<int> skippedIndex = new List<int>();
                Stat stats = listOfBots.stats[fetchedBotDataCounter];
                while (fetchedBotDataCounter != -1 && 
                    (mpBotProfilesToExclude.Contains(stats.refId) || 
                    (fetchedBotDataCounter == listOfBots.stats.Count || 
                    usedIndex.Contains(fetchedBotDataCounter))))
                {
                    fetchedBotDataCounter = Util.RandomIntExcept(listOfBots.stats.Count, skippedIndex);
                    skippedIndex.Add(fetchedBotDataCounter);
                    if (fetchedBotDataCounter == -1)
                    {
                        break;
                    }
                    stats = listOfBots.stats[fetchedBotDataCounter];
                }

                if (fetchedBotDataCounter == -1)
                {
                    PSGameUtil.LoggerError("RandomPlayersDataManager", "MakeBestMatchList", "Breaking the loop as no entry is left to be considered");
                    break;
                }

                ProfileData botProfileData = ProfileManager.profileManager.GetProfile(stats.refId);
                // No need to use the bot profile if the bot has a mp game against the user
                // since that mp game's changes will not be relected on the current best match list in the morning
                if (!CheckIfAnyOpenMpGameExits(stats.refId))
                {
                    finalBestMatchList.Add(botProfileData);
                    chosenBotsCounter++;
                }
                usedIndex.Add(fetchedBotDataCounter);
            }
        }

        return finalBestMatchList;
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string action)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, action);
    }
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }

    [CreateAssetMenu(fileName = "MatchMakingData", menuName = "MatchMaking/CreateMatchMakingData", order = 1)]
    public class MatchMakingData : ScriptableObject
    {
        
    }
}
