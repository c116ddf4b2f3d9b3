/*
 * Screen offering ways to start a game: opening friends, sharing an invite, or starting an instant
 * bot game. Initialize stores an optional source string that PostShow attaches to the view
 * tracking event. PostShow also fills the friends count into the button title, builds the
 * best-match section and initializes the random-opponent button. The best-match container prefab
 * is loaded lazily and instantiated once, then reused on later shows.
 */
using System;
using System.Collections.Generic;
using WellaLor;
using PSAMP_Login;
using PSTimer;
using WELREREN;
using StateMachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CreateScreen : TweenedScreen
{
    [SerializeField] private WELRERENText friendsButtonTitle;
    [SerializeField] private Transform content;
    [SerializeField] private RandomOpponentButton randomOpponentButton;
    [SerializeField] private GameObject bestMatchCardsContainer;

    private GameObject bestMatchContainer;

    private string openedFromSourceTracking = "";

    private const string FRIENDS_TITLE = "Friends ({})";
    private readonly string BEST_MATCH_CONTAINER = "BestMatchContainer";

    /// <summary>
    /// Loads the prefab only while the field is null and stores the result back, so later reads
    /// reuse it.
    /// </summary>
    private GameObject BestMatchContainerPrefabGetter =>
        bestMatchCardsContainer = bestMatchCardsContainer == null
            ? (GameObject)WordOnAssetLoader.LoadAsset(bestMatchCardsContainer,
                PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, BEST_MATCH_CONTAINER, "bestmatch")
            : bestMatchCardsContainer;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Only a string first parameter is kept; otherwise the source stays empty.
        if (parameters != null && parameters.Length >= 1)
        {
            if (parameters[0] is string)
            {
                openedFromSourceTracking = parameters[0] as string;
            }
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        // The "{}" placeholder gets the count, so 5 friends gives "Friends (5)"; without a friends
        // manager the title is left as it was.
        if (FriendsDataManager.FriendsDataManagerInstance != null)
            friendsButtonTitle.text = FRIENDS_TITLE.Replace("{}",
                FriendsDataManager.FriendsDataManagerInstance.FriendsCountToShow().ToString());

        SetupBestMatchSection();
        randomOpponentButton.Init();

        Track.TrackCounter("main", "footer", "create", "view", openedFromSourceTracking);
    }

    private void SetupBestMatchSection()
    {
        // Copies the local best-match list; an empty list returns early, so a container from an
        // earlier show is left as it was.
        var bestMatchList =
            new List<ProfileData>(RandomPlayersDataManager.instance.GetLocalBestMatchList());

        if (bestMatchList == null || bestMatchList.Count == 0)
        {
            return;
        }

        // Created under content on the first show that has matches, and reused afterwards.
        if (bestMatchContainer == null)
        {
            bestMatchContainer = Instantiate(BestMatchContainerPrefabGetter, content);
        }

        bestMatchContainer.SetActive(true);
        bestMatchContainer.GetComponent<BestMatchContainer>().Init(bestMatchList);
    }

    public void FriendsButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        PSScreenManager.ShowScreen<FriendScreen>("create", true);
        Track.TrackCounter("main", "footer", "create", "friends");
    }

    public void ChallengeFriendClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("main", "footer", "create", "invite");
        Util.ShareTo(PlayerPrefs.GetString("create_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ", "","", "create");
    }

    public void StartQuickGame()
    {
        SoundController.instance.PlayTapSound();
        var dataManager = MultiplayerGameDataManager.instance;
        var availableBot = dataManager.GetRandomBotToPlay();
        // With no bot available no game is created, but the instant_game event below is still
        // tracked.
        if (availableBot != null)
        {
            var gameTrackingSource = "random";
            var enterSubSource = "create";
            var friendStatus = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(availableBot.RefId);

            MultiPlayerGame.BotGameType gameType = MultiPlayerGame.BotGameType.BOT_INSTANT;

            // A BotResponse experiment value of 2 creates the game with BotGameType NONE instead
            // of BOT_INSTANT.
            if(Experiments.BotResponse == 2){
                gameType = MultiPlayerGame.BotGameType.NONE;
            }

            MultiPlayerGame.CreateNewGame(availableBot, MultiPlayerGame.GameType.BOT,
                    gameType,
                    true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false,
                    MultiPlayerGame.GameboardGridType.GbDefault, false, false,
                    gameTrackingSource, enterSubSource, friendStatus);
        }

        Track.TrackCounter("main", "footer", "create", "instant_game");
    }
}
