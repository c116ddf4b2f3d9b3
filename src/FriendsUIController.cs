/*
 * Acts as a scene-wide singleton that opens the friend screens and builds the two friend lists
 * they show. GetRecommendedFriendsList merges several sources in priority order. First come
 * players who friended the user, capped at three. Next come recently played opponents, with no
 * cap. Then come best-match real players and, when needed, best-match bots, which together add at
 * most three. Each source skips null profiles, current friends and SyncIds already taken.
 * GetFriendsListToShow puts in-game friends added in the last 24 hours on top, then Facebook and
 * older in-game friends ordered by the online state and games played, and it updates the public
 * counters. Both methods clear and return the same reused list instance, so a caller holding an
 * earlier result sees it change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendsUIController : MonoBehaviour
{
    private List<RecommendedFriendDataModel> _recommendedFriendList;
    /// <summary>
    /// SyncIds already in the current recommendations, used to skip duplicates across the sources.
    /// </summary>
    private HashSet<string> _recommendedFriendRidList;
    /// <summary>
    /// The bot best-match list is fetched on first need and then reused for the controller's
    /// lifetime, so later bot changes are not picked up.
    /// </summary>
    private List<ProfileData> _mpBotBestMatchList;
    private List<FriendDataModel> _frindListToShow;
    /// <summary>
    /// Each similarity tag (best word, average) goes to at most one best-match candidate per build.
    /// Both flags are reset at the start of GetRecommendedFriendsList.
    /// </summary>
    private bool _bestWordTagUsed;
    private bool _averageWordTagUsed;
    /// <summary>
    /// These counters are written by GetFriendsListToShow.
    /// </summary>
    public int RecentlyAddedFriendsCount = 0;
    public int OnlineFriends = 0;
    public int RealFriends = 0;
    private const int MAX_RECOMMENDED_FRIENDS_COUNT = 3;
    private const string SIMILAR_WORD_SCORE = "Similar Word Score";
    private const string SIMILAR_AVERAGE_SCORE = "Similar Average Score";
    private const string SIMILAR_BEST_WORD_SCORE = "Similar Best Word Score";

    public static FriendsUIController instance { get; private set; }

    void Awake()
    {
        // The last object to run Awake becomes the instance.
        instance = this;
    }

    public void ShowFriendsScreen()
    {
        // Experiment value 0 opens the old friends screen, and any other value opens the V2
        // screen.
        if(Experiments.Friends == 0)
        {
            PSScreenManager.ShowScreen<FriendScreen>();
        }else
        {
            PSScreenManager.ShowScreen<FriendsScreenV2>();
        }
        
    }

    public void ShowSearchScreen()
    {
        PSScreenManager.ShowScreen<SearchScreen>();
    }


    public List<RecommendedFriendDataModel> GetRecommendedFriendsList()
    {
        if (_recommendedFriendList == null)
        {
            _recommendedFriendList = new List<RecommendedFriendDataModel>();
        }

        if(_recommendedFriendRidList == null)
        {
            _recommendedFriendRidList = new HashSet<string>();
        }
   
        // The lists are cleared instead of reallocated, so the list returned by an earlier call is
        // emptied here too.
        _recommendedFriendList.Clear();
        _recommendedFriendRidList.Clear();
        _bestWordTagUsed = false;
        _averageWordTagUsed = false;

        var lastInGameFriendedUsedSyncIdList = FriendsDataManager.FriendsDataManagerInstance.FriendedByList;
        var lastInGameFriendCount = 0;
        if (lastInGameFriendedUsedSyncIdList != null && lastInGameFriendedUsedSyncIdList.Count > 0)
        {
            foreach (var lastFriendedSyncId in lastInGameFriendedUsedSyncIdList)
            {
                // Only added entries advance the counter, so skipped SyncIds do not use up the cap
                // of three.
                if(lastInGameFriendCount >= MAX_RECOMMENDED_FRIENDS_COUNT)
                {
                    break;
                }
                var profileData = ProfileManager.profileManager.GetProfile(lastFriendedSyncId);

                if (profileData != null && !FriendsDataManager.FriendsDataManagerInstance.CheckIfPlayerIsFriend(lastFriendedSyncId))
                {
                    var recommendedFriendData = new RecommendedFriendDataModel();
                    recommendedFriendData.SyncId = lastFriendedSyncId;
                    recommendedFriendData.ProfileData = profileData;
                    recommendedFriendData.RecommendedFriendTag = RecommendedFriendTag.RecentlyAddedFriend;
                    _recommendedFriendList.Add(recommendedFriendData);
                    _recommendedFriendRidList.Add(lastFriendedSyncId);
                    lastInGameFriendCount++;
                }
            }
        }

        // This source has no cap, so the final list can hold more than three entries in total.
        var lastPlayedSyncIdList = FriendsDataManager.FriendsDataManagerInstance.LastPlayedSyncIds;
        if (lastPlayedSyncIdList != null && lastPlayedSyncIdList.Count > 0)
        {
            foreach(var lastPlayedSyncId in lastPlayedSyncIdList)
            {
                var profileData = ProfileManager.profileManager.GetProfile(lastPlayedSyncId);

                if (profileData != null && !FriendsDataManager.FriendsDataManagerInstance.CheckIfPlayerIsFriend(lastPlayedSyncId) &&
                    !_recommendedFriendRidList.Contains(lastPlayedSyncId))
                {
                    var recommendedFriendData = new RecommendedFriendDataModel();
                    recommendedFriendData.SyncId = lastPlayedSyncId;
                    recommendedFriendData.ProfileData = profileData;
                    recommendedFriendData.RecommendedFriendTag = GetRecommendedTagForRecentlyPlayed(lastPlayedSyncId);
                    _recommendedFriendList.Add(recommendedFriendData);
                    _recommendedFriendRidList.Add(lastPlayedSyncId);
                }
            }
        }

        var bestMatchRealPlayerList = new List<ProfileData>(RandomPlayersDataManager.instance.GetRealPlayersFromBestMatch());
        var count = 0;
        if (bestMatchRealPlayerList != null && bestMatchRealPlayerList.Count > 0)
        {
            foreach (var oppProfile in bestMatchRealPlayerList)
            {
                // The count is shared with the bot loop below, so bots only fill the remaining
                // slots. For example, one real player added leaves room for two bots.
                if(count == MAX_RECOMMENDED_FRIENDS_COUNT)
                {
                    break;
                }
                // The tag is chosen before the eligibility check, so a candidate that is then
                // skipped can still use up a one-time tag.
                var recommendedFriendTagName = GetTitleTagBaseOnOppStats(oppProfile);
                if (oppProfile != null &&!FriendsDataManager.FriendsDataManagerInstance.CheckIfPlayerIsFriend(oppProfile.RefId) &&
                    !_recommendedFriendRidList.Contains(oppProfile.RefId))
                {
                        var recommendedFriendData = new RecommendedFriendDataModel();
                        recommendedFriendData.SyncId = oppProfile.RefId;
                        recommendedFriendData.ProfileData = oppProfile;
                        recommendedFriendData.RecommendedFriendTag = GetRecommendedTagForBestMatch(recommendedFriendTagName);
                        _recommendedFriendList.Add(recommendedFriendData);
                        _recommendedFriendRidList.Add(oppProfile.RefId);
                        count++;
                }
            }
        }

        if (count < MAX_RECOMMENDED_FRIENDS_COUNT)
        {
            if (_mpBotBestMatchList == null)
            {
                _mpBotBestMatchList = new List<ProfileData>(RandomPlayersDataManager.instance.GetBotPlayersFromBestMatch());
            }
            foreach (var oppProfile in _mpBotBestMatchList)
            {
                if (count == MAX_RECOMMENDED_FRIENDS_COUNT)
                {
                    break;
                }
                var recommendedFriendTagName = GetTitleTagBaseOnOppStats(oppProfile);
                if (oppProfile != null && !FriendsDataManager.FriendsDataManagerInstance.CheckIfPlayerIsFriend(oppProfile.RefId) &&
                    !_recommendedFriendRidList.Contains(oppProfile.RefId))
                {
                    var recommendedFriendData = new RecommendedFriendDataModel();
                    recommendedFriendData.SyncId = oppProfile.RefId;
                    recommendedFriendData.ProfileData = oppProfile;
                    recommendedFriendData.RecommendedFriendTag = GetRecommendedTagForBestMatch(recommendedFriendTagName);
                    _recommendedFriendList.Add(recommendedFriendData);
                    _recommendedFriendRidList.Add(oppProfile.RefId);
                    count++;
                }
            }
        }

        return _recommendedFriendList;
    }

    /// <summary>
    /// "Similar Word Score" and "Similar Average Score" map to their own tags, and any other string
    /// maps to SimilarBestWordScore.
    /// </summary>
    private RecommendedFriendTag GetRecommendedTagForBestMatch(string titleTag)
    {
        if(titleTag == SIMILAR_WORD_SCORE)
        {
            return RecommendedFriendTag.SimilarWordScore;
        }else if(titleTag == SIMILAR_AVERAGE_SCORE)
        {
            return RecommendedFriendTag.SimilarAverageScore;
        }else
        {
            return RecommendedFriendTag.SimilarBestWordScore;
        }
    }

    /// <summary>
    /// The best-word range is tried first. With a best word score of 50 and a range of 10, an
    /// opponent at 55 gets the best-word label if it is unused. Otherwise the average range is
    /// tried and gives the "Similar Word Score" label. If that also fails or is used, the result
    /// falls back to "Similar Average Score".
    /// </summary>
    private string GetTitleTagBaseOnOppStats(ProfileData oppProfileData)
    { 
        string recommendTagName = "";
        var myProfileData = Game.GameInstance.BestWordScore;
        var scoreLowLimit = myProfileData - RuntimeWrapper.ScoreRangeBestWord.range;
        var scoreHighLimit = myProfileData + RuntimeWrapper.ScoreRangeBestWord.range;

        if (!_bestWordTagUsed && scoreLowLimit <= oppProfileData.BestWordScore &&
             oppProfileData.BestWordScore <= scoreHighLimit)
        {
            recommendTagName = SIMILAR_BEST_WORD_SCORE;
            _bestWordTagUsed = true;
        }else if(!_averageWordTagUsed)
        {
            var averageScore = Game.GameInstance.AvgWordScore;
            scoreLowLimit = averageScore - RuntimeWrapper.ScoreRangeAverageWord.range;
            scoreHighLimit = averageScore + RuntimeWrapper.ScoreRangeAverageWord.range;

            if (scoreLowLimit <= oppProfileData.AvgWordScore &&
                oppProfileData.AvgWordScore <= scoreHighLimit)
            {
                recommendTagName = SIMILAR_WORD_SCORE;
                _averageWordTagUsed = true;
            }
        }

        if (string.IsNullOrEmpty(recommendTagName))
        {
            recommendTagName = SIMILAR_AVERAGE_SCORE;
        }

        return recommendTagName;
    }

    private RecommendedFriendTag GetRecommendedTagForRecentlyPlayed(string lastPlayedSyncId)
    {
        // With no stats or a zero timestamp, the opponent counts as played recently.
        var conversationData = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(lastPlayedSyncId);
        if (conversationData == null || conversationData.LastPlayedWithTimeStamp == 0)
        {
            return RecommendedFriendTag.PlayedRecently;
        }

        var lastPlayedaDateTime = PSUtil.ConvertTimestampToDateTime(conversationData.LastPlayedWithTimeStamp);
        var currentDateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

        var dateDifference = currentDateTime - lastPlayedaDateTime;

        // Days counts whole days only. Zero or one day gives PlayedRecently, 2 to 7 days gives few
        // days, and 8 or more gives few weeks. For example, 7 days and 23 hours still gives
        // PlayedFewDaysAgo.
        if (dateDifference.Days > 7)
        {
            return RecommendedFriendTag.PlayedFewWeeksAgo;
        }else if(dateDifference.Days >= 2 && dateDifference.Days <= 7)
        {
            return RecommendedFriendTag.PlayedFewDaysAgo;
        }
        return RecommendedFriendTag.PlayedRecently;
    }

    public List<FriendDataModel> GetFriendsListToShow()
    {
        if (_frindListToShow == null)
        {
            _frindListToShow = new List<FriendDataModel>();
        }

        _frindListToShow.Clear();
        var firendsList = FriendsDataManager.FriendsDataManagerInstance.InGameFriendsList;
        // Each pair holds the added timestamp and the SyncId.
        var recentlyAddedFriendsList = new List<Tuple<long, string>>();
        var finalFirendsSyncIdListToProcess = new List<string>();
        var currentUTCTimeStamp = PSUtil.GetCurrentTimestamp();
        if (firendsList != null && firendsList.Count > 0)
        {
            foreach (var friendSyncId in firendsList)
            {
                // The user's own SyncId is never listed.
                if (friendSyncId.Equals(UserWrapper.Instance.SyncId))
                {
                    continue;
                }

                // A friend with no added timestamp is treated as an older friend.
                if (FriendsDataManager.FriendsDataManagerInstance.InGameFriendToAddedTimeStampMapping != null
                    && FriendsDataManager.FriendsDataManagerInstance.InGameFriendToAddedTimeStampMapping.ContainsKey(friendSyncId)
                    && CheckIfRecentlyAddedFriend(FriendsDataManager.FriendsDataManagerInstance.InGameFriendToAddedTimeStampMapping[friendSyncId], currentUTCTimeStamp))
                {
                    recentlyAddedFriendsList.Add(new Tuple<long, string>(FriendsDataManager.FriendsDataManagerInstance.InGameFriendToAddedTimeStampMapping[friendSyncId], friendSyncId));
                }
                else
                {
                    finalFirendsSyncIdListToProcess.Add(friendSyncId);
                }
            }
        }
        //sort and add
        recentlyAddedFriendsList.Sort(delegate (Tuple<long, string> friend1, Tuple<long, string> friend2)
        {
            return friend1.Item1.CompareTo(friend2.Item1);
        });

        // Counted before the profile lookups, so this can be higher than the number of recent
        // friends actually shown.
        RecentlyAddedFriendsCount = recentlyAddedFriendsList.Count;

        // Facebook friends are added before the sort, which mixes them with the older in-game
        // friends.
        var fbSyncIdList = FriendsDataManager.FriendsDataManagerInstance.GetPsFriendsRefIdList();
        foreach (var fbSyncId in fbSyncIdList)
        {
            var profileData = ProfileManager.profileManager.GetProfile(fbSyncId);
            if (profileData != null)
            {
                var friend = new FriendDataModel();
                friend.FriendType = FriendType.FacebookFriend;
                friend.SyncId = fbSyncId;
                friend.ProfileData = profileData;
                _frindListToShow.Add(friend);
            }
        }

        foreach (var fbSyncId in finalFirendsSyncIdListToProcess)
        {
            var profileData = ProfileManager.profileManager.GetProfile(fbSyncId);
            if (profileData != null)
            {
                var friend = new FriendDataModel();
                friend.FriendType = FriendType.InGameFriend;
                friend.SyncId = fbSyncId;
                friend.ProfileData = profileData;
                _frindListToShow.Add(friend);
            }
        }

        // Recently added friends are left out of this sort and kept on top. List.Sort is not
        // stable, so ties can come out in any order.
        _frindListToShow.Sort(FriendListComparator);

        foreach(var recentFriend in recentlyAddedFriendsList)
        {
            var profileData = ProfileManager.profileManager.GetProfile(recentFriend.Item2);
            if (profileData != null)
            {
                var friend = new FriendDataModel();
                friend.FriendType = FriendType.InGameFriend;
                friend.SyncId = recentFriend.Item2;
                friend.ProfileData = profileData;
                _frindListToShow.Insert(0, friend);
            }
        }

        // The counters cover the whole final list, Facebook friends included.
        OnlineFriends = 0;
        RealFriends = 0;
        foreach(var friend in _frindListToShow)
        {
            if (friend.ProfileData.IsOnline())
            {
                OnlineFriends++;
            }
            if (!friend.ProfileData.IsBot)
            {
                RealFriends++;
            }
        }

        return _frindListToShow;
    }

    /// <summary>
    /// Online friends come before offline ones. Within the same online state, more total games come
    /// first. For example, 10 games against 4 gives a CompareTo of 1, negated to -1, so the 10-game
    /// friend sorts first.
    /// </summary>
    private int FriendListComparator(FriendDataModel friendDataModel1, FriendDataModel friendDataModel2)
    {
        var friend1VsStats = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(friendDataModel1.SyncId);
        var friend2VsStats = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(friendDataModel2.SyncId);

        if(friendDataModel1.ProfileData.IsOnline() && friendDataModel2.ProfileData.IsOnline())
        {
            return (-1 * (friend1VsStats.TotalGames.CompareTo(friend2VsStats.TotalGames)));
            
        }else if(!friendDataModel1.ProfileData.IsOnline() && !friendDataModel2.ProfileData.IsOnline())
        {
            return (-1 * (friend1VsStats.TotalGames.CompareTo(friend2VsStats.TotalGames)));
        }else if(friendDataModel1.ProfileData.IsOnline() && !friendDataModel2.ProfileData.IsOnline())
        {
            return -1;
        }
        return 1;
    }
    public bool CheckIfRecentlyAddedFriend(long friendAddedTimeStamp, long currentTimeStamp)
    {
        // if 24 hours has not passed.
        if(currentTimeStamp - friendAddedTimeStamp < 86400L)
        {
            return true;
        }
        return false;
    }
}
