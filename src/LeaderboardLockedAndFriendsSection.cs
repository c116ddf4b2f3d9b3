/*
 * Sets up the header block of a leaderboard tab from the tab type, unlock status, whether a
 * current leaderboard exists, Facebook login and friend count. A locked board shows how many games
 * remain. An unlocked board with no current event shows a message to play the next one. Both show
 * the top three reward tiers, using the V3 or V2 tiers depending on the new-leaderboard flag. On
 * the friends tab, logged-in players with no friends get an invite prompt, and players who are not
 * logged in get a connect prompt. Button handlers start the Facebook login or share an invite.
 */
using System;
using System.Text;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardLockedAndFriendsSection : MonoBehaviour
{
    #region CONSTANTS
    private const string FB_CONNECT_DESCRIPTION_TEXT = "Connect with facebook to compete with your friends";
    private const string FB_CONNECT_TITLE_TEXT = "You are missing out!";
    private const string NO_FRIENDS_TITLE_TEXT = "You’re friends  are missing out!";
    private const string NO_FRIENDS_DESCRIPTION_TEXT = "Invite your friends to compete with them";
    /// <summary>
    /// Init replaces %NO_OF_GAMES% and %LB_EVENT% before showing this text. The second template
    /// uses only %LB_EVENT%.
    /// </summary>
    private const string LB_LOCKED_GAMES_TEXT = "Complete %NO_OF_GAMES% games to compete in %LB_EVENT%";
    private const string LB_LOCKED_NON_LEADERBOARD_DAY = "Play the next %LB_EVENT% to earn rewards";
    #endregion
    #region Member Variables
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage _bgImage;
    [SerializeField] private WELRERENText _titleText;
    [SerializeField] private WELRERENText _descriptionText;
    [SerializeField] private GameObject _lblockedRewardObj;
    /// <summary>
    /// Init fills only elements 0 to 2 with tiers 1 to 3, so the array needs at least three
    /// entries.
    /// </summary>
    [SerializeField] private LeaderboardLockedRewardObj[] _leaderboardLockedRewardObjArr;
    [SerializeField] private GameObject _inviteFriendsButtonObj;
    [SerializeField] private GameObject _fbConncetButtonObj;
    #endregion


    public void Init(LeadearboardTabState tabState)
    {
        // Read once per Init and used to work out how many games are still needed.
        int NoOfGamesRequired = RuntimeWrapper.LeaderboardUnlockGamesCount;

        if (tabState == LeadearboardTabState.General)
        {
            // The general tab never shows the invite or connect buttons.
            _inviteFriendsButtonObj.SetActive(false);
            _fbConncetButtonObj.SetActive(false);
            if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked())
            {
                var titleBuilder = new StringBuilder(LB_LOCKED_GAMES_TEXT);
                // The games left are the required count minus the games played. For example, 10
                // required and 7 played gives "Complete 3 games to compete in …".
                titleBuilder.Replace("%NO_OF_GAMES%", (NoOfGamesRequired - Game.GameInstance.TotalGamesPlayed).ToString());
                // The event name shown depends on whether the new leaderboard is enabled, and the
                // same choice picks V3 or V2 tiers below.
                titleBuilder.Replace("%LB_EVENT%",  LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? "Ticket Mania" : "Word Rush");
                _titleText.text = titleBuilder.ToString();
                // The colour is assigned and then applied through OnThemedSetup, so both calls are
                // needed for the change to show.
                _bgImage.themedColor = LeaderboardScreenV2.LEADERBOARD_LOCKED_COLOR;
                _bgImage.OnThemedSetup();
                // The locked layout hides the description and shows the reward row in its place.
                _descriptionText.gameObject.SetActive(false);
                _lblockedRewardObj.SetActive(true);
                if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
                {
                    _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV3.Tier_1);
                    _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV3.Tier_2);
                    _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV3.Tier_3);
                }
                else
                {
                    _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV2.Tier_1);
                    _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV2.Tier_2);
                    _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV2.Tier_3);
                }
            }
            else if (LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() &&
                     LeaderBoardDataManager.Instance.CurrentLeaderBoard == null)
            {
                var titleBuilder = new StringBuilder(LB_LOCKED_NON_LEADERBOARD_DAY);
                titleBuilder.Replace("%LB_EVENT%", LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? "Ticket Mania" : "Word Rush");
                _titleText.text = titleBuilder.ToString();
                _bgImage.themedColor = LeaderboardScreenV2.LEADERBOARD_LOCKED_COLOR;
                _bgImage.OnThemedSetup();
                _descriptionText.gameObject.SetActive(false);
                _lblockedRewardObj.SetActive(true);
                if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
                {
                    _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV3.Tier_1);
                    _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV3.Tier_2);
                    _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV3.Tier_3);
                }
                else
                {
                    _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV2.Tier_1);
                    _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV2.Tier_2);
                    _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV2.Tier_3);
                }
            }
            else
            {
                // An unlocked board with a current event only gets a white background. The title
                // and reward row are left as they were.
                _bgImage.themedColor = LeaderboardScreenV2.WHITE_COLOR;
                _bgImage.OnThemedSetup();
            }
        }
        else
        {
            // The friends tab starts with the description visible and the reward row hidden. The
            // locked branches below reverse both.
            _lblockedRewardObj.SetActive(false);
            _descriptionText.gameObject.SetActive(true);
            if (Util.IsFbLoggedIn())
            {
                if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked())
                {
                    var titleBuilder = new StringBuilder(LB_LOCKED_GAMES_TEXT);
                    titleBuilder.Replace("%NO_OF_GAMES%", (NoOfGamesRequired - Game.GameInstance.TotalGamesPlayed).ToString());
                    titleBuilder.Replace("%LB_EVENT%",  LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? "Ticket Mania" : "Word Rush");
                    _titleText.text = titleBuilder.ToString();
                    _bgImage.themedColor = LeaderboardScreenV2.LEADERBOARD_LOCKED_COLOR;
                    _bgImage.OnThemedSetup();
                    _descriptionText.gameObject.SetActive(false);
                    _lblockedRewardObj.SetActive(true);
                    if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
                    {
                        _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV3.Tier_1);
                        _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV3.Tier_2);
                        _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV3.Tier_3);
                    }
                    else
                    {
                        _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV2.Tier_1);
                        _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV2.Tier_2);
                        _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV2.Tier_3);
                    }
                }
                else if (LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() &&
                         LeaderBoardDataManager.Instance.CurrentLeaderBoard == null)
                {
                    var titleBuilder = new StringBuilder(LB_LOCKED_NON_LEADERBOARD_DAY);
                    titleBuilder.Replace("%LB_EVENT%",  LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? "Ticket Mania" : "Word Rush");
                    _titleText.text = titleBuilder.ToString();
                    _bgImage.themedColor = LeaderboardScreenV2.LEADERBOARD_LOCKED_COLOR;
                    _bgImage.OnThemedSetup();
                    _descriptionText.gameObject.SetActive(false);
                    _lblockedRewardObj.SetActive(true);
                    if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
                    {
                        _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV3.Tier_1);
                        _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV3.Tier_2);
                        _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV3.Tier_3);
                    }
                    else
                    {
                        _leaderboardLockedRewardObjArr[0].Init(LeaderboardRankV2.Tier_1);
                        _leaderboardLockedRewardObjArr[1].Init(LeaderboardRankV2.Tier_2);
                        _leaderboardLockedRewardObjArr[2].Init(LeaderboardRankV2.Tier_3);
                    }
                }
                else if (LeaderBoardDataManager.Instance.CurrentLeaderBoard != null &&
                         FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count == 0)
                {
                    _titleText.text = NO_FRIENDS_TITLE_TEXT;
                    _descriptionText.text = NO_FRIENDS_DESCRIPTION_TEXT;
                    _inviteFriendsButtonObj.SetActive(true);
                    _fbConncetButtonObj.SetActive(false);
                }
            }
            else
            {
                // Players who are not logged in to Facebook get the connect prompt whatever the
                // unlock state.
                _titleText.text = FB_CONNECT_TITLE_TEXT;
                _descriptionText.text = FB_CONNECT_DESCRIPTION_TEXT;
                _inviteFriendsButtonObj.SetActive(false);
                _fbConncetButtonObj.SetActive(true);
            }
        }
        // A local label, "friends" or "general" by tab, sent with the analytics counter.
        string _trackG = tabState == LeadearboardTabState.Friends ? "friends" : "general";
        Track.TrackCounter("leaderboard", "", "lbna", _trackG, "", "", "", "", "");
    }

    public void FbButtonClicked()
    {
        // When offline, a notification is raised and the handler returns before the tap sound,
        // login or tracking.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null);
            return;
        }

        SoundController.instance.PlayTapSound();
        FacebookWrappper.Login(false);
        Track.TrackCounter("main", "footer", "leaderboard", "fb_connect", "", "", "", "", "");
    }

    public void InviteFriendsButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The share target comes from a PlayerPrefs string stored under "leaderboard_screen".
        Util.ShareTo(PlayerPrefs.GetString("leaderboard_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ");
        Track.TrackCounter("main", "footer", "leaderboard", "invite", "", "", "", "", "");
    }
}
