/*
 * One friend card in the friends list. Init stores the friend's data and zero-based card index,
 * then fills the profile image and the head-to-head win counts. Both tap handlers log a tracking
 * event and then go through ChallengeButtonClicked. That method starts a match against the friend,
 * or shows an offline notice instead.
 */
using UnityEngine;
using PSCommon.Game;
using static Game;
using System.Text;

public class FriendPanelV2 : MonoBehaviour {
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private FriendPanelVersusStatsSection friendPanelVersusStatsSection;
    
    private FriendDataModel _friendDataModel;

    /// <summary>
    /// Zero-based, but tracking sends it one-based: the first card is sent as "1".
    /// </summary>
    private int _cardIndex = 0;

    public void Init(FriendDataModel friendDataModel, int cardIndex) {
        _friendDataModel = friendDataModel;
        _cardIndex = cardIndex;
        _profileImage.Setup(_friendDataModel.ProfileData,false,false);

        friendPanelVersusStatsSection.Setup(VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_friendDataModel.SyncId));
    }

    public void ChallengeButtonClicked() {

        SoundController.instance.PlayTapSound();

        // When offline, only the notice is raised; no game is created and no tracking is sent.
        if (!UIController.instance.CheckForInternet(false)) {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else {
            MultiPlayerGame.GameType gameType = MultiPlayerGame.GameType.REAL;
            // A bot profile gets a BOT game; every other friend gets a REAL game.
            if(_friendDataModel.ProfileData.IsBot) {
                gameType = MultiPlayerGame.GameType.BOT;
            }
            
            string subScreen = "friends_sec";
            string screen = "friends";
            string f = string.Empty;

            // The screen and sub-screen strings give the creation source as the friends section.
            // The f value is passed empty.
            MultiPlayerGame.CreateNewGame(_friendDataModel.ProfileData, gameType, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, subScreen, screen, f);
            Track.TrackCounter("main", "footer", "friends", "friends_sec");
        }
    }

    public void ProfileTapped() {
        Track.TrackCounter("friends", "friends_sec", "tap_profile", (_cardIndex + 1).ToString(), GetTrackF(), GetTrackG(), _friendDataModel.SyncId);
        ChallengeButtonClicked();
    }

    public void ChallengeTapped() {
        Track.TrackCounter("friends", "friends_sec", "tap_banner", (_cardIndex + 1).ToString(), GetTrackF(), GetTrackG(), _friendDataModel.SyncId);
        ChallengeButtonClicked();
    }

    /// <summary>
    /// Returns "fb_friend" unless the friend is an in-game friend. An in-game friend returns
    /// "ingame_friend", or "recently_added" when their added timestamp counts as recent against the
    /// current time.
    /// </summary>
    private string GetTrackF() {
        string f = "fb_friend";

        if (_friendDataModel.FriendType == FriendType.InGameFriend) {
            f = "ingame_friend";

            // The null check and ContainsKey guard the indexer, which would throw for a friend
            // missing from the mapping.
            if (FriendsDataManager.FriendsDataManagerInstance.InGameFriendToAddedTimeStampMapping != null && FriendsDataManager.FriendsDataManagerInstance.InGameFriendToAddedTimeStampMapping.ContainsKey(_friendDataModel.SyncId)
                && FriendsUIController.instance.CheckIfRecentlyAddedFriend(FriendsDataManager.FriendsDataManagerInstance.InGameFriendToAddedTimeStampMapping[_friendDataModel.SyncId], PSCommon.PSUtil.GetCurrentTimestamp()))
            {
                f = "recently_added";
            }
        }

        return f;
    }

    /// <summary>
    /// Builds the picture type plus the online state, for example "avatar_online" or
    /// "fb_pic_offline". Picture types other than APP, CUSTOM and FACEBOOK keep "anonymous", giving
    /// for example "anonymous_offline".
    /// </summary>
    private string GetTrackG() {
        StringBuilder sbG = new StringBuilder("anonymous");
        if (_friendDataModel.ProfileData.ProfilePicTypeSet == ProfilePicType.APP) {
            sbG.Clear();
            sbG.Append("avatar");
        } else if (_friendDataModel.ProfileData.ProfilePicTypeSet == ProfilePicType.CUSTOM) {
            sbG.Clear();
            sbG.Append("gallery_pic");
        } else if (_friendDataModel.ProfileData.ProfilePicTypeSet == ProfilePicType.FACEBOOK) {
            sbG.Clear();
            sbG.Append("fb_pic");
        }

        sbG.Append("_");
        
        if (_friendDataModel.ProfileData.IsOnline()) {
            sbG.Append("online");
        } else {
            sbG.Append("offline");
        }

        return sbG.ToString();
    }
}
