/*
 * Builds the friends screen each time it is shown. If the player is logged in to Facebook, it
 * shows a card for each playing friend whose profile is usable; if not, it shows the Facebook
 * connect button. It then fills a recommended section with up to four randomly chosen bots that
 * the player has no open game against, and sets up the random-opponent button. Initialize stores
 * an optional tracking source and a bottom-bar flag from its parameters. PostShow later reaches
 * that tracking source through Setup, which sends it with the view tracking event. Each button
 * handler plays a tap sound, logs in, shares or starts a bot game, and sends a tracking counter.
 */
using System;
using System.Collections.Generic;
using WellaLor;
using UnityEngine;
using UnityEngine.Purchasing;

public class FriendScreen : TweenedScreen
{
    #region REFERENCES

    /// <summary>
    /// Upper bound on recommended bot cards; fewer appear when fewer bots lack an open game.
    /// </summary>
    private const int MAX_BOTS_TO_SHOW = 4;
    private const string BEST_MATCH_CARD_PREFAB_NAME = "BestMatchCardSmall";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Transform recommendedContent;

    [SerializeField]
    private GameObject yourFriendTitle;

    [SerializeField]
    private GameObject friendCardsContainer;

    [SerializeField]
    private GameObject facebookConnectButton;

    [SerializeField]
    private RandomOpponentButton randomOpponentButton;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject friendCardPrefab;

    [SerializeField]
    private GameObject recommendedCardPrefab;

    /// <summary>
    /// When no prefab was assigned in the Inspector, it is loaded on first access and cached in the
    /// field, so later reads skip the loader.
    /// </summary>
    public GameObject RecommendedCardPrefab {
        get {
            if (recommendedCardPrefab == null) {
                recommendedCardPrefab = (GameObject)WordOnAssetLoader.LoadAsset(recommendedCardPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, BEST_MATCH_CARD_PREFAB_NAME, "bestmatch", false);
            }

            return recommendedCardPrefab;
        }
    }

    #endregion REFERENCES

    #region UNITY_CALLBACKS

    #endregion UNITY_CALLBACKS

    #region INHERITED_METHODS

    /// <summary>
    /// If parameters[0] is a string, it is kept as the source reported in the view tracking event.
    /// If parameters[1] is a bool, it sets the shared static flag on BottomNavHud. A missing entry
    /// or one of another type is ignored, and all parameters are still passed to the base.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if( parameters != null &&
            parameters.Length >= 1 &&
            parameters[0] is string)
        {
            comingFromScreenTracking = (string)parameters[0];
        }

        if (parameters != null &&
            parameters.Length >= 2 &&
            parameters[1] is bool)
        {
            BottomNavHud.forceHideBottomNavBar = (bool)parameters[1];
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        // Setup runs after base.PostShow on every show, using the current Facebook login state.
        Setup(Util.IsFbLoggedIn());

        Track.TrackCounter("main", "footer", "game", "friends", "", "", "", "", "");
    }

    #endregion INHERITED_METHODS

    #region PUBLIC_METHODS

    public void ConnectFaceBookClicked()
    {
        SoundController.instance.PlayTapSound();
        FacebookWrappper.Login(true);

        Track.TrackCounter("main", "footer", "friends", "fb_connect", "", "",  "","", "");
    }

    /// <summary>
    /// The share text is fixed here, while the first argument is read from PlayerPrefs under the
    /// "friends_screen" key.
    /// </summary>
    public void InviteFriendClicked()
    {
        SoundController.instance.PlayTapSound();
        Util.ShareTo(PlayerPrefs.GetString("friends_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ", "", "", "friends");
        Track.TrackCounter("main", "footer", "friends", "invite", "", "", "", "", "");
    }

    /// <summary>
    /// Starts an instant bot game against a random bot. When no bot is returned, no game is
    /// created, but the tracking counter is still sent.
    /// </summary>
    public void QuickGameClicked()
    {
        SoundController.instance.PlayTapSound();

        MultiplayerGameDataManager multiplayerGameDataManager = MultiplayerGameDataManager.instance;
        ProfileData opponentProfile = multiplayerGameDataManager.GetRandomBotToPlay();

        if (opponentProfile != null)
        {
            string extra_param_1 = "random";
            string extra_param_2 = "friends";
            // Classifies the bot's ref id through the friends data manager; the result goes with
            // "random" and "friends" as extra game parameters.
            string extra_param_3 = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(opponentProfile.RefId);
            MultiPlayerGame.BotGameType botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;

            MultiPlayerGame.CreateNewGame(opponentProfile, MultiPlayerGame.GameType.BOT, botGameType, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, extra_param_1, extra_param_2, extra_param_3);
        }

        //Track
        Track.TrackCounter("main", "footer", "friends", "random", "", "", "", "", "");
    }

    /// <summary>
    /// Returns true when the OPEN_GAMES list holds a game whose opponent ref id equals refId.
    /// Returns false when the dictionary is null, empty or has no such list. The loop runs over a
    /// copy of that list.
    /// </summary>
    private bool CheckIfAnyOpenMpGameExits(string refId)
    {
        if (MultiplayerGameDataManager.instance.MpGameDictionary != null && MultiplayerGameDataManager.instance.MpGameDictionary.Count > 0 && MultiplayerGameDataManager.instance.MpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.OPEN_GAMES))
        {
            List<MultiPlayerGame> openGamesList = new List<MultiPlayerGame>(MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.OPEN_GAMES]);

            for (int i = 0; i < openGamesList.Count; i++)
            {
                if (openGamesList[i].GetOpponentRefId().Equals(refId))
                    return true;
            }
        }

        return false;
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// Logged out, the connect button is shown and the friend section is hidden. Logged in, the
    /// connect button is hidden. In both cases the friend section stays visible only if at least
    /// one friend in PSFriendsList has a profile with both a ref id and a name. friendsCount counts
    /// only the cards created and is sent in the view event; for example, 3 friends with one
    /// missing a name gives "2".
    /// </summary>
    private void Setup(bool isFbLogin)
    {
        // Facebook
        if (isFbLogin)
        {
            facebookConnectButton.SetActive(false);
            friendCardsContainer.SetActive(true);
        }
        else
        {
            facebookConnectButton.SetActive(!isFbLogin);
            yourFriendTitle.SetActive(false);
            friendCardsContainer.SetActive(false);
        }

        int friendsCount = 0;
        //Playing Friends
        fbPlayingFriends = FriendsDataManager.FriendsDataManagerInstance.PSFriendsList;
        // Title and container are shown up front and hidden again below if every friend is
        // skipped.
        if (fbPlayingFriends.Count > 0)
        {
            yourFriendTitle.SetActive(true);
            friendCardsContainer.SetActive(true);

            foreach (Friend fbFriend in fbPlayingFriends)
            {
                ProfileData profileData = ProfileManager.profileManager.GetProfile(fbFriend.syncId);
                if (profileData == null || string.IsNullOrEmpty(profileData.RefId) || string.IsNullOrEmpty(profileData.Name))
                {
                    continue;
                }

                GameObject card = Instantiate(friendCardPrefab, friendCardsContainer.transform);
                card.GetComponent<FriendPanel>().Init(fbFriend.syncId);
                friendsCount++;
            }

            //We found no friends for some reason
            if (friendsCount == 0)
            {
                yourFriendTitle.SetActive(false);
                friendCardsContainer.SetActive(false);
            }
        }
        else
        {
            yourFriendTitle.SetActive(false);
            friendCardsContainer.SetActive(false);
        }//END Playing Friends

        //Recommended Friends
        ShowRecommendedSection();
        //END Recommended Friends

        //Quick Game
        randomOpponentButton.Init();
        //End Quick Game

        //Track
        string comingFromAccountSwitching = isFbLogin ? "connected" : "not_connected";
        // Sending the view event also depends on a runtime flag. The tracking source is an empty
        // string when Initialize received none.
        if (RuntimeWrapper.FriendsTracking.sendTracking)
            Track.TrackCounter("main", "footer", "friends", "view", comingFromScreenTracking, comingFromAccountSwitching, friendsCount.ToString(), "", "");
    }

    /// <summary>
    /// Counts the bots without an open game first, so the picking loop knows how many distinct bots
    /// it can reach.
    /// </summary>
    private void ShowRecommendedSection()
    {
        List<int> randomIndexesChosen = new List<int>();

        int rand = -1;

        BotStats BotStatsScriptableObject = WordOnAssetLoader.instance.BotStatsScriptableObject;

        int eligibleBots = 0;
        for (int i = 0; i < BotStatsScriptableObject.stats.Count; i++)
        {
            if (!CheckIfAnyOpenMpGameExits(BotStatsScriptableObject.stats[i].refId))
                eligibleBots++;
        }

        // Loops until MAX_BOTS_TO_SHOW distinct bots are found, or as many as the bot stats hold
        // with no open game when there are fewer.
        while (randomIndexesChosen.Count < Math.Min(MAX_BOTS_TO_SHOW, eligibleBots))
        {
            // Indexes are drawn at random and rejected if already chosen or if that bot has an
            // open game. For example, with 10 bots and 2 of them in open games, it picks 4
            // distinct bots from the other 8; with only 3 eligible bots it stops at 3.
            rand = PSUtil.GetRandomIntInRange(0, BotStatsScriptableObject.stats.Count);

            string refId = BotStatsScriptableObject.stats[rand].refId;

            //if we already have that bot in our list OR currently having a game with that Bot, move on to next bot
            if (randomIndexesChosen.Contains(rand) || CheckIfAnyOpenMpGameExits(refId))
            {
                continue;
            }

            randomIndexesChosen.Add(rand);
        }

        // Cards are added under recommendedContent in pick order, each set up with the profile
        // looked up by the bot's ref id.
        for (int i = 0; i < randomIndexesChosen.Count; i++)
        {
            Stat botProfileStats = BotStatsScriptableObject.stats[randomIndexesChosen[i]];

            GameObject card = Instantiate(RecommendedCardPrefab, recommendedContent);
            card.GetComponent<BestMatchCardSmall>().Init(ProfileManager.profileManager.GetProfile(botProfileStats.refId));
        }
    }

    #endregion

    #region INTERNAL_VARIABLES

    /// <summary>
    /// Replaced in Setup by the data manager's friend list.
    /// </summary>
    private List<Friend> fbPlayingFriends = new List<Friend>();
    private string comingFromScreenTracking = "";

    #endregion
}
