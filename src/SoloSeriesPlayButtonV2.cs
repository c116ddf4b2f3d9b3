/*
 * Drives one solo series play button, shown either on a more-games card or on the solo outro
 * screen as chosen by _isMoreGamesButton. OnEnable reads the button type and subscribes to ad
 * events. Init must then be called to wire a single click listener and record the topmost base
 * screen, which later handlers use for tracking. Depending on type, a click goes home, starts a
 * free game, charges coins, resumes the active game, or shows a rewarded video whose grant creates
 * the game. Losing ad availability turns a watch-to-earn button into a paid one.
 */
using WELREREN;
using StateMachine;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SoloSeriesPlayButtonV2 : MonoBehaviour
{
    #region Private Constant Variables

    /// <summary>
    /// {VALUE} is replaced with the paid match coin count, followed by the TextMeshPro sprite at
    /// index 2. The card variant draws that sprite at a smaller size.
    /// </summary>
    private const string COINS_VALUE_TEXT = "{VALUE} <size=70><sprite index=2>";
    private const string COINS_VALUE_TEXT_MORE_GAMES = "{VALUE} <size=55><sprite index=2>";

    #endregion

    #region Inspector Variables

    [Header("SOLO OUTRO GAMEOBJECT REFERENCES")]
    [Space]
    [SerializeField] private GameObject _homeSection;
    [SerializeField] private GameObject _W2ESection;
    [SerializeField] private GameObject _paidSection;
    [SerializeField] private WELRERENText _paidCoinsCount;
    [SerializeField] private WELRERENText _w2eText;
    [SerializeField] private WELRERENText _paidText;
    [SerializeField] private Button _soloSeriesButton;

    [Header("MORE GAMES GAMEOBJECT REFERENCES")]
    [Space]
    [SerializeField] private GameObject _continueText;
    [SerializeField] private GameObject _playText;
    /// <summary>
    /// Selects the more-games card layout in Init; otherwise the outro layout is built.
    /// </summary>
    [SerializeField] private bool _isMoreGamesButton;

    #endregion

    #region Private Variables

    /// <summary>
    /// Read from SoloSeriesUIController on each OnEnable, and changed afterwards only by ReInit.
    /// </summary>
    private SoloSeriesPlayButtonType _soloSeriesPlayButtonType;
    /// <summary>
    /// The topmost base screen captured in Init, not at click time. Click and ad handlers compare
    /// it with GameModesScreen and SoloSeriesGameOverScreen to pick tracking tags.
    /// </summary>
    private WellaLor.BaseScreen _baseScreen;

    #endregion

    #region Unity Callback Methods

    private void OnEnable()
    {
        // ReInit is subscribed for every type. The three ad result handlers are subscribed only
        // when the button starts as watch-to-earn, so other types never react to ad outcomes.
        GamesAdsManager.ActionToPerformOnAdAvailabilityChanged += ReInit;

        _soloSeriesPlayButtonType = SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType();

        if (_soloSeriesPlayButtonType == SoloSeriesPlayButtonType.WatchToEarn)
        {
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += OnSucessfullAdWatched;
            GamesAdsManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            GamesAdsManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        }
    }

    /// <summary>
    /// An availability change to false moves a WatchToEarn button to Paid and rebuilds it; a change to true
    /// does not switch back to WatchToEarn.
    /// </summary>
    private void ReInit(bool adAvailabilityChanged)
    {
        // If player was in w2e flow then no need to reint as close of screen is already handled somewhere else

        if (SoloSeriesGameOverScreen.instance != null && SoloSeriesGameOverScreen.instance.w2EButtonClicked)
        {
            return;
        }

        if (!adAvailabilityChanged && _soloSeriesPlayButtonType == SoloSeriesPlayButtonType.WatchToEarn)
        {
            _soloSeriesPlayButtonType = SoloSeriesPlayButtonType.Paid;
            // Init clears the old listener first, so the rebuilt button has only the paid click
            // handler. The ad result subscriptions made in OnEnable stay until OnDisable.
            Init();
        }
    }

    #endregion

    #region Public Callbacks

    public void Init()
    {
        // Clearing listeners first stops a repeated Init, such as the one from ReInit, from adding
        // a second click handler.
        _soloSeriesButton.onClick.RemoveAllListeners();
        _soloSeriesButton.interactable = true;

        if (_isMoreGamesButton)
        {
            InitializeSoloMoreGamesCardButtonUi();
        }
        else
        {
            InitializeSoloOutroPlayButtonUi();
        }

        _baseScreen = PSScreenManager.GetTopMostBaseScreen();
    }

    private void InitializeSoloMoreGamesCardButtonUi()
    {
        // Each case turns on only its own section and turns off the watch-to-earn section; other
        // sections keep their earlier state. Unlisted types such as None log an error and leave
        // the button interactable with no listener.
        switch (_soloSeriesPlayButtonType)
        {
            case SoloSeriesPlayButtonType.Free:

                _playText.SetActive(true);

                _W2ESection.SetActive(false);

                _soloSeriesButton.onClick.AddListener(FreeButtonClicked);

                break;

            case SoloSeriesPlayButtonType.Paid:

                _paidSection.SetActive(true);

                _W2ESection.SetActive(false);

                _paidCoinsCount.text = COINS_VALUE_TEXT_MORE_GAMES.Replace("{VALUE}", RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount.ToString());

                _soloSeriesButton.onClick.AddListener(PaidButtonClicked);

                break;

            case SoloSeriesPlayButtonType.WatchToEarn:

                _W2ESection.SetActive(true);

                _soloSeriesButton.onClick.AddListener(W2EButtonClicked);

                break;

            case SoloSeriesPlayButtonType.Play:

                _continueText.SetActive(true);

                _W2ESection.SetActive(false);

                _soloSeriesButton.onClick.AddListener(PlayButtonCLicked);

                break;

            default:

                PSGameUtil.LoggerError("GameboardMoreGamesPopup", nameof(Init), "Wrong button type passed Please Check And fix the issue : " + _soloSeriesPlayButtonType.ToString());

                break;
        }
    }

    private void InitializeSoloOutroPlayButtonUi()
    {
        // A level of zero or below is shown as 1. For example, level 0 gives "Level 1" and level 4
        // gives "Level 4".
        string btnText = (SoloSeriesManager.instance.GetActiveGameLevel() > 0 ? SoloSeriesManager.instance.GetActiveGameLevel() : 1).ToString();
        StringBuilder builder = new StringBuilder();
        builder.Append("Level");
        builder.Append(" ");
        builder.Append(btnText);

        // Only None, Paid and WatchToEarn have an outro layout. Free and Play reach the default
        // case, which logs an error and adds no listener.
        switch (_soloSeriesPlayButtonType)
        {
            case SoloSeriesPlayButtonType.None:

                _homeSection.SetActive(true);

                _W2ESection.SetActive(false);

                _paidSection.SetActive(false);

                _soloSeriesButton.onClick.AddListener(BackButtonClicked);

                break;

            case SoloSeriesPlayButtonType.Paid:

                _homeSection.SetActive(false);

                _W2ESection.SetActive(false);

                _paidSection.SetActive(true);

                _paidText.text = builder.ToString();

                _paidCoinsCount.text = COINS_VALUE_TEXT.Replace("{VALUE}", RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount.ToString());

                _soloSeriesButton.onClick.AddListener(PaidButtonClicked);

                break;

            case SoloSeriesPlayButtonType.WatchToEarn:

                _homeSection.SetActive(false);

                _W2ESection.SetActive(true);

                _paidSection.SetActive(false);

                _w2eText.text = builder.ToString();

                _soloSeriesButton.onClick.AddListener(W2EButtonClicked);

                break;

            default:

                PSGameUtil.LoggerError("SoloSeriesPlayButton", nameof(Init), "Wrong button type passed Please Check And fix the issue : " + _soloSeriesPlayButtonType.ToString());

                break;
        }
    }

    private void CreateSoloSeriesGame()
    {
        // Without a multiplayer data manager no game is created and nothing is reported.
        if (MultiplayerGameDataManager.instance == null)
        {
            return;
        }

        string gameType;
        string screenType;
        string botType;
        string labelValue;

        gameType = "solo_series";
        screenType = "main";
        botType = "solo";

        // The label uses the raw active level, not the clamped value shown on the button; level 3
        // gives "-SOLOPLAY-_3".
        labelValue = "-SOLOPLAY-_" + SoloSeriesManager.instance.GetActiveGameLevel().ToString();

        // The screen type comes from the topmost base screen at the moment of the call, which can
        // differ from the _baseScreen recorded in Init.
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(GameModesScreen)))
        {
            screenType = "game_modes";
        }
        else if (PSScreenManager.IsTopBaseScreenOfType(typeof(SoloSeriesGameOverScreen)))
        {
            screenType = "game_over_solo";
        }
        else
        {
            screenType = "next_game";
        }

        MultiplayerGameDataManager.instance.CreateSoloSeriesGame(gameType,
                                                                    screenType,
                                                                    botType,
                                                                    labelValue);
    }

    #endregion

    #region Private Callbacks

    private void W2EButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        string screenType = "solo_level_screen";

        if (_baseScreen is GameModesScreen)
        {
            // A tap from the game modes screen sends an extra game_modes counter on top of the
            // click and w2e events below.
            Track.TrackCounter("dialog",
                                "",
                                GameModesScreen.availableGameModes,
                                "game_modes",
                                "solo_play_w2e",
                                "",
                                "",
                                "",
                                "");
            screenType = "game_modes";
        }
        else if (_baseScreen is SoloSeriesGameOverScreen)
        {
            screenType = "game_over_solo";
        }
        else
        {
            screenType = "next_game";
        }

        SendClickTracking("play_w2e");

        SendSoloSeriesW2ETracking("click", screenType);

        // No game is created here. OnSucessfullAdWatched creates it once the rewarded video
        // grants, unless the game over screen's w2e flow has claimed the ad.
        GamesAdsManager.instance.ShowRewardedVideoAd();
    }

    private void FreeButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        // From the game modes screen only the game_modes counter is sent; everywhere else the
        // generic click event is sent instead.
        if (_baseScreen is GameModesScreen)
        {
            Track.TrackCounter("dialog",
                                "",
                                GameModesScreen.availableGameModes,
                                "game_modes",
                                "solo_play_free",
                                "",
                                "",
                                "",
                                "");
        }
        else
        {
            SendClickTracking("play_free");
        }

        CreateSoloSeriesGame();
    }

    private void PaidButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        // The internet check runs before any tracking or coin check, so an offline tap only shows
        // the notification.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                                                    "You are offline. Please check your internet.",
                                                    null);
            return;
        }

        if (_baseScreen is GameModesScreen)
        {
            Track.TrackCounter("dialog",
                                "",
                                GameModesScreen.availableGameModes,
                                "game_modes",
                                "solo_play_coins",
                                "",
                                "",
                                "",
                                "");
        }
        else
        {
            SendClickTracking("play_coins");
        }

        // "rematch" when the player has at least one consecutive loss, otherwise "next_level". It
        // is sent only with the coin spend.
        string victoriesStatus = SoloSeriesManager.instance.GetConsecutiveGameLosses() > 0
                           ? "rematch"
                           : "next_level";

        // Example: with a paid cost of 50, a balance of 30 opens a store, while a balance of 80
        // spends 50 and starts the game.
        if (Economy.instance.TotalCoins < RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount)
        {
            WellaLor.BaseScreen topMostBaseScreen = PSScreenManager.GetTopMostBaseScreen();
            if (topMostBaseScreen is MoreGamesPopupNew || topMostBaseScreen is GameboardMoreGamesPopup)
            {
                /*
                 * This was a way to communicate to MgPopup that the click happened from SoloSeriesScreen
                 * So that it can close as well.
                */
                SoloSeriesUIController.MoreGamesSoloOptsPanelClicked = true;
                // The flag is set before the popup's own back handler runs, and the mini store
                // then opens in its place. On any other screen the full store opens with "ooc".
                topMostBaseScreen.HardwareBackButtonPressed();
                UIController.instance.ShowMiniStorePopup();
            }
            else
            {
                UIController.instance.ShowStoreScreen(false, 
                    "ooc");
            }
        }
        else if (MultiplayerGameDataManager.instance != null)
        {         
            // Coins are subtracted and the counter refreshed before the game is created.
            Economy.instance.SubtractCoins(RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount,
                                            "spend",
                                            "solo_series",
                                            SoloSeriesManager.instance.GetActiveGameLevel().ToString(),
                                            victoriesStatus);
            CoinsCounter.RaiseOnRefreshEconomy();

            CreateSoloSeriesGame();
        }
    }

    private void PlayButtonCLicked()
    {
        // Resumes only when the first game in the solo list has the active solo game id.
        // Otherwise, or when there are no solo games, an error is logged and nothing opens.
        string activeSoloMpGameId = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        List<MultiPlayerGame> soloMpGames = (MultiplayerGameDataManager.instance.GetSoloMpGames());

        if (soloMpGames != null && soloMpGames.Count > 0)
        {
            MultiPlayerGame activeSoloGame = soloMpGames[0];
            if (activeSoloGame != null && activeSoloGame.GameId.Equals(activeSoloMpGameId))
            {
                Track.TrackCounter("dialog",
                                    "",
                                    GameModesScreen.availableGameModes,
                                    "game_modes",
                                    "continue",
                                    "",
                                    "",
                                    "",
                                    "");
                GameEvents.RaiseOnMultiplayerGameClicked(activeSoloGame);
            }
            else
            {
                PSGameUtil.LoggerError("SoloSeriesPanel", "OnPanelButtonClicked", "Not able to fetch the active soloMpGame " + activeSoloMpGameId);
            }
        }
        else
        {
            PSGameUtil.LoggerError("SoloSeriesPanel", "OnPanelButtonClicked", "Not active solo games were found");
        }
    }

    private void OnSucessfullAdWatched()
    {
        // If the ad was started from the game over screen's w2e button, let that screen handle it
        if (SoloSeriesGameOverScreen.instance != null && SoloSeriesGameOverScreen.instance.w2EButtonClicked)
        {
            return;
        }

        string screenType = "solo_level_screen";

        if (_baseScreen is GameModesScreen)
        {
            screenType = "game_modes";
        }
        else if (_baseScreen is SoloSeriesGameOverScreen)
        {
            screenType = "game_over_solo";
        }
        else
        {
            screenType = "next_game";
        }

        SendSoloSeriesW2ETracking("grant", screenType);
        // The handler unsubscribes itself after the grant, so a later reward while this button is
        // still enabled does not create a second game. The failed and shown handlers stay
        // subscribed.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= OnSucessfullAdWatched;

        CreateSoloSeriesGame();
    }

    private void OnRewardedVideoFailedEvent()
    {
        // If the ad was started from the game over screen's w2e button, let that screen handle it
        if (SoloSeriesGameOverScreen.instance != null && SoloSeriesGameOverScreen.instance.w2EButtonClicked)
        {
            return;
        }

        string screenType = "solo_level_screen";

        if (_baseScreen is GameModesScreen)
        {
            screenType = "game_modes";
        }
        else if (_baseScreen is SoloSeriesGameOverScreen)
        {
            screenType = "game_over_solo";
        }
        else
        {
            screenType = "next_game";
        }

        // Only the failure is tracked. The button keeps its listener and can be tapped again.
        SendSoloSeriesW2ETracking("failed", screenType);
    }

    private void OnRewardedVideoShownEvent()
    {
        // If the ad was started from the game over screen's w2e button, let that screen handle it
        if (SoloSeriesGameOverScreen.instance != null && SoloSeriesGameOverScreen.instance.w2EButtonClicked)
        {
            return;
        }

        string screenType = "solo_level_screen";

        if (_baseScreen is GameModesScreen)
        {
            screenType = "game_modes";
        }
        else if (_baseScreen is SoloSeriesGameOverScreen)
        {
            screenType = "game_over_solo";
        }
        else
        {
            screenType = "next_game";
        }
        // The success event is sent when the video is shown, before any grant. The grant is
        // tracked separately in OnSucessfullAdWatched.
        SendSoloSeriesW2ETracking("success", screenType);
    }

    private void SendSoloSeriesW2ETracking(string track_f = "", string track_c = "")
    {
        // track_c carries the screen type and track_f the ad step. The steps sent in this class
        // are click, success, failed and grant.
        Track.TrackCounter("dialog",
                           "",
                           track_c,
                           "w2e",
                           track_f,
                           "solo_series",
                           "",
                           "",
                           "");
    }

    private void SendClickTracking(string track_f = "")
    {
        string trackC = "solo_level_screen";
        string trackG = "";

        // On the game over screen the tag becomes game_over_solo. If a game is being played, its
        // game id tracking is added, with that game cast to SoloMultiPlayerGame.
        if (_baseScreen is SoloSeriesGameOverScreen)
        {
            trackC = "game_over_solo";

            if (StateMachineManager.Instance.CurrentlyPlayedGame != null)
            {
                trackG = (StateMachineManager.Instance.CurrentlyPlayedGame as SoloMultiPlayerGame).GetGameIdTrackingForGameOver();
            }
        }

        Track.TrackCounter("dialog",
                           trackG,
                           "",
                           trackC,
                           track_f,
                           SoloSeriesManager.instance.GetActiveGameLevelForTracking().ToString(),
                           "",
                           "",
                           "");
    }

    private void BackButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        SendClickTracking("back_home");

        UIController.instance.ShowHomeScreen();
    }

    private void OnDisable()
    {
        // Every handler is removed whatever the type. Removing a delegate that was never added to
        // a C# event does nothing, so this also works for buttons that are not watch-to-earn.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= OnSucessfullAdWatched;
        GamesAdsManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
        GamesAdsManager.OnRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
        GamesAdsManager.ActionToPerformOnAdAvailabilityChanged -= ReInit;
    }

    #endregion
}
