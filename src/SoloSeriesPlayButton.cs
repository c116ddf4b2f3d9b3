/*
 * Drives one solo-series button that can show a back, free, paid, watch-to-earn or continue state.
 * OnEnable reads the state from SoloSeriesUIController and subscribes to ad events. Init, which
 * must run after OnEnable, then toggles the child objects, attaches the one click listener for
 * that state, writes the level label and, for the new button style, recolors the button and may
 * disable it. The click handlers send tracking and then start a game through CreateSoloSeriesGame:
 * directly, after charging coins, or once a rewarded ad reports success. When ads become
 * unavailable, ReInit turns a watch-to-earn button into a paid one, and OnDisable removes every
 * subscription.
 */
using System;
using System.Text;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class SoloSeriesPlayButton : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject _free;
    [SerializeField] private GameObject _paid;
    [SerializeField] private GameObject _w2e;
    [SerializeField] private WELRERENText _paidCoinsCount;
    [SerializeField] private Button _soloSeriesButton;
    [SerializeField] private WELRERENText _levelTextPaid;
    [SerializeField] private WELRERENText _levelTextFree;
    [SerializeField] private WELRERENText _levelTextW2e;
    [SerializeField] private GameObject _back;
    /// <summary>
    /// When true, the label reads "Level" instead of "LEVEL", and Init recolors _gradient and
    /// _dropShadow and may disable the button; those two references are only touched in that case.
    /// </summary>
    [SerializeField] private bool isNewButton = false;
    [SerializeField] WELRERENGradient _gradient;
    [SerializeField] PSTrueShadow _dropShadow;
    /// <summary>
    /// Optional: every branch of Init null-checks it, and only the Play state turns it on.
    /// </summary>
    [SerializeField] private GameObject _continue;
    [SerializeField] private RectTransform _buttonTextRectTransform;

    /// <summary>
    /// Set in OnEnable and possibly changed to Paid by ReInit; Init reads it, so calling Init
    /// before OnEnable has run uses the enum's default value.
    /// </summary>
    private SoloSeriesPlayButtonType _soloSeriesPlayButtonType;

    /// <summary>
    /// Init swaps {VALUE} for the paid match price, e.g. a price of 50 gives
    /// "50&lt;size=55&gt;&lt;sprite index=2&gt;".
    /// </summary>
    private const string COINS_VALUE_TEXT = "{VALUE}<size=55><sprite index=2>";
    /// <summary>
    /// X offset for the button text, used only when a level label is shown and Experiments.SoloOpts
    /// is 1; Y is forced to 0.
    /// </summary>
    private const int BUTTON_TEXT_ANCHORED_POS = 83;

    private void OnEnable()
    {
        // Subscribed whatever the type, so that a watch-to-earn button can fall back to paid.
        GamesAdsManager.ActionToPerformOnAdAvailabilityChanged += ReInit;
        _soloSeriesPlayButtonType = SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType();
        // The three ad callbacks are subscribed only if the type is WatchToEarn at enable time; in
        // any other state they stay unsubscribed until the next enable.
        if (_soloSeriesPlayButtonType == SoloSeriesPlayButtonType.WatchToEarn)
        {
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += OnSucessfullAdWatched;
            GamesAdsManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            GamesAdsManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        }
    }

    /// <summary>
    /// Fires only when ads become unavailable. A watch-to-earn button then falls back to the coin-paid match.
    /// When ads become available again, the current state stays as it is.
    /// </summary>
    private void ReInit(bool adAvailabilityChanged)
    {
        if (adAvailabilityChanged == false && _soloSeriesPlayButtonType == SoloSeriesPlayButtonType.WatchToEarn)
        {
            // Init runs with completed left false, so a new-style button gets the green palette
            // again.
            _soloSeriesPlayButtonType = SoloSeriesPlayButtonType.Paid;
            Init();
        }
    }

    public void Init(bool completed = false)
    {
        // Clearing first keeps repeated Init calls from stacking handlers; each case below adds
        // exactly one listener.
        _soloSeriesButton.onClick.RemoveAllListeners();
        // Reset because an earlier Init may have disabled the button.
        _soloSeriesButton.interactable = true;
        // A level of 0 or less is shown as 1, so level 0 reads "LEVEL 1".
        var level = SoloSeriesManager.instance.GetActiveGameLevel() > 0 ? SoloSeriesManager.instance.GetActiveGameLevel() : 1;
        string levelTextString = level.ToString();
        WELRERENText levelText = null;

        // levelText stays null for None and Play, so those states get no level label.
        switch (_soloSeriesPlayButtonType)
        {
            case SoloSeriesPlayButtonType.None:
                _free.SetActive(false);
                _w2e.SetActive(false);
                _paid.SetActive(false);
                _back.SetActive(true);
                if(_continue != null)
                {
                    _continue.SetActive(false);
                }
                _soloSeriesButton.onClick.AddListener(BackButtonClicked);
                break;
            case SoloSeriesPlayButtonType.Free:
                _free.SetActive(true);
                _w2e.SetActive(false);
                _paid.SetActive(false);
                _back.SetActive(false);
                if (_continue != null)
                {
                    _continue.SetActive(false);
                }
                levelText = _levelTextFree;
                _soloSeriesButton.onClick.AddListener(FreeButtonClicked);
                break;
            case SoloSeriesPlayButtonType.Paid:
                _paid.SetActive(true);
                _w2e.SetActive(false);
                _free.SetActive(false);
                _back.SetActive(false);
                if (_continue != null)
                {
                    _continue.SetActive(false);
                }
                levelText = _levelTextPaid;
                _paidCoinsCount.text = COINS_VALUE_TEXT.Replace("{VALUE}", RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount.ToString());
                _soloSeriesButton.onClick.AddListener(PaidButtonClicked);
                break;
            case SoloSeriesPlayButtonType.WatchToEarn:
                _w2e.SetActive(true);
                levelText = _levelTextW2e;
                _paid.SetActive(false);
                _free.SetActive(false);
                _back.SetActive(false);
                if (_continue != null)
                {
                    _continue.SetActive(false);
                }
                _soloSeriesButton.onClick.AddListener(W2EButtonClicked);
                break;
            case SoloSeriesPlayButtonType.Play:
                _w2e.SetActive(false);
                _paid.SetActive(false);
                _free.SetActive(false);
                _back.SetActive(false);
                if (_continue != null)
                {
                    _continue.SetActive(true);
                }
                _soloSeriesButton.onClick.AddListener(PlayButtonCLicked);
                break;
            // On an unknown type, only an error is logged: the objects keep their previous state
            // and no listener is attached, so a tap does nothing.
            default:
                PSGameUtil.LoggerError("SoloSeriesPlayButton", "Init", "Wrong button type passed Please Check And fix the issue : " + _soloSeriesPlayButtonType.ToString());
                break;
        }

        if (levelText != null)
        {
            var levelString = new StringBuilder();
        
            // For level 3 this gives "Level 3" with the new button and "LEVEL 3" with the old one.
            levelString.Append(isNewButton ? "Level" : "Level".ToUpper());
            levelString.Append(" ");
            levelString.Append(levelTextString);
            levelText.text = levelString.ToString();

            if (Experiments.SoloOpts == 1)
            {
                _buttonTextRectTransform.anchoredPosition = new Vector2(BUTTON_TEXT_ANCHORED_POS, 0f);
            }
        }

        if (isNewButton)
        {
            // An uncompleted level gets the green palette and keeps its listener.
            if (!completed)
            {
                _gradient.m_Color1_In_Palette = new WELREREN.WELRERENColorInPalette(WELRERENColorType.Green,WELREREN.WELRERENIndexInPalette._5);
                _gradient.m_Color2_In_Palette = new WELREREN.WELRERENColorInPalette(WELRERENColorType.Green, WELREREN.WELRERENIndexInPalette._3);
                _dropShadow.ThemedColor  = new WELREREN.WELRERENColorInPalette(WELRERENColorType.Green, WELREREN.WELRERENIndexInPalette._1);
            }
            else
            {
                _gradient.m_Color1_In_Palette = new WELREREN.WELRERENColorInPalette(WELRERENColorType.Neutrals,WELREREN.WELRERENIndexInPalette._5);
                _gradient.m_Color2_In_Palette = new WELREREN.WELRERENColorInPalette(WELRERENColorType.Neutrals, WELREREN.WELRERENIndexInPalette._4);
                _dropShadow.ThemedColor = new WELREREN.WELRERENColorInPalette(WELRERENColorType.Neutrals, WELREREN.WELRERENIndexInPalette._3);
                // A completed level gets the neutral palette and loses its click listener.
                _soloSeriesButton.onClick.RemoveAllListeners();
            }
            // The button is also made non-interactable when the series is locked or its time
            // condition is unmet, even if the level is not completed; its listener stays attached.
            if (completed || !SoloSeriesManager.instance.IsSoloSeriesUnlocked() || !(SoloSeriesManager.instance.IsTimeConditionSatisfiedForSoloUnlock()))
            {
                _soloSeriesButton.interactable = false;
            }
            // The palette assignments above take effect only through these setup calls.
            _gradient.OnThemedSetup();
            _dropShadow.OnThemedSetup();
        }

    }

    private void CreateSoloSeriesGame()
    {
        // Returns silently when the data manager is missing, so the caller's earlier coin spend or
        // tracking has already happened.
        if (MultiplayerGameDataManager.instance == null)
        {
            return;
        }
        string command = "solo_series";
        string location = "main";
        string gameMode = "solo";
        // Uses the raw active level, not the one clamped to 1 for the label, e.g. level 4 gives
        // "-SOLOPLAY-_4".
        string messageId = "-SOLOPLAY-_" + SoloSeriesManager.instance.GetActiveGameLevel().ToString();

        // This checks the top base screen, while the click handlers check the top tweened screen.
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(GameModesScreen)))
        {
            location = "game_modes";
        }
        else
        {
            location = "solo_level_screen";
        }

        MultiplayerGameDataManager.instance.CreateSoloSeriesGame(command, location, gameMode, messageId);
    }

    private void W2EButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        var screenNameForTracking = "solo_level_screen";
        // A tap on the game-modes screen logs a dialog counter with the available modes; anywhere
        // else it sends click tracking. Both paths then log the W2E "click" event.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameModesScreen)) == true)
        {
            Track.TrackCounter("dialog", "", GameModesScreen.availableGameModes, "game_modes", "solo_play_w2e", "", "", "", "");
            screenNameForTracking = "game_modes";
        }
        else
        {
            SendClickTracking("play_w2e");
        }
        SendSoloSeriesW2ETracking("click", screenNameForTracking);
        // No game is created here; OnSucessfullAdWatched creates it when the ad reports a reward.
        GamesAdsManager.instance.ShowRewardedVideoAd();
    }

    private void FreeButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameModesScreen)) == true)
        {
            Track.TrackCounter("dialog", "", GameModesScreen.availableGameModes, "game_modes", "solo_play_free", "", "", "", "");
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
        // The internet check comes before tracking, so taps made while offline are not tracked.
        if (UIController.instance.CheckForInternet(false) == false)
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
            return;
        }

        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameModesScreen)) == true)
        {
            Track.TrackCounter("dialog", "", GameModesScreen.availableGameModes, "game_modes", "solo_play_coins", "", "", "", "");
        }
        else
        {
            SendClickTracking("play_coins");
        }

        // Recorded with the coin spend: "rematch" after any consecutive loss, otherwise
        // "next_level".
        var packId = SoloSeriesManager.instance.GetConsecutiveGameLosses() > 0 ? "rematch" : "next_level";

        // With too few coins (e.g. 40 against a price of 50) the store opens and nothing is
        // charged.
        if (Economy.instance.TotalCoins < RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount)
        {
            UIController.instance.ShowStoreScreen(false, "ooc");
        }
        else if (MultiplayerGameDataManager.instance != null)
        {
            // Coins are taken before the game is created, and only when the data manager exists.
            Economy.instance.SubtractCoins(RuntimeWrapper.SoloSeriesRuntime.paidMatchCoinsCount, "spend",
                "solo_series", SoloSeriesManager.instance.GetActiveGameLevel().ToString(), packId);
            CoinsCounter.RaiseOnRefreshEconomy(false);
            CreateSoloSeriesGame();
        }
    }

    private void PlayButtonCLicked()
    {
        // Only the first solo multiplayer game in the list is compared with the active id; a
        // mismatch or an empty list just logs an error.
        var soloMPGameID = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        var soloMPGames = MultiplayerGameDataManager.instance.GetSoloMpGames();
        if (soloMPGames != null && soloMPGames.Count > 0)
        {
            var game = soloMPGames[0];
            if (game != null && game.GameId.Equals(soloMPGameID))
            {
                Track.TrackCounter("dialog", "", GameModesScreen.availableGameModes, "game_modes", "continue", "", "", "", "");
                GameEvents.RaiseOnMultiplayerGameClicked(game);
            }
            else
            {
                PSGameUtil.LoggerError("SoloSeriesPanel",
                    "OnPanelButtonClicked",
                    "Not able to fetch the active soloMpGame " + soloMPGameID);
            }
        }
        else
        {
            PSGameUtil.LoggerError("SoloSeriesPanel",
                "OnPanelButtonClicked",
                "Not active solo games were found");
        }
    }

    private void OnSucessfullAdWatched()
    {
        var screenNameForTracking = "solo_level_screen";
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameModesScreen)) == true)
        {
            screenNameForTracking = "game_modes";
        }
        SendSoloSeriesW2ETracking("grant", screenNameForTracking);

        // Unsubscribes itself, so a later reward will not start a second game until the next
        // OnEnable. The failed and shown handlers stay subscribed.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= OnSucessfullAdWatched;
        CreateSoloSeriesGame();
    }

    private void OnRewardedVideoFailedEvent()
    {
        var screenNameForTracking = "solo_level_screen";
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameModesScreen)) == true)
        {
            screenNameForTracking = "game_modes";
        }
        SendSoloSeriesW2ETracking("failed", screenNameForTracking);
    }
    
    private void OnRewardedVideoShownEvent()
    {
        var screenNameForTracking = "solo_level_screen";
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameModesScreen)) == true)
        {
            screenNameForTracking = "game_modes";
        }
        SendSoloSeriesW2ETracking("success", screenNameForTracking);
    }

    /// <summary>
    /// Note the argument order: track_c is passed third and track_f fifth.
    /// </summary>
    private void SendSoloSeriesW2ETracking(string track_f = "", string track_c = "")
    {
        Track.TrackCounter("dialog", "", track_c, "w2e", track_f, "solo_series", "", "", "");
    }

    private void SendClickTracking(string track_f = "")
    {
        // The level comes from a separate tracking getter, not from GetActiveGameLevel.
        Track.TrackCounter("dialog", "", "", "solo_level_screen", track_f
            , SoloSeriesManager.instance.GetActiveGameLevelForTracking().ToString(), "", "", "");
    }

    private void BackButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        SendClickTracking("back_home");
        // The back action is handed to the top tweened screen's hardware-back handling.
        var topTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        topTweenedScreen.HardwareBackButtonPressed();
    }

    private void OnDisable()
    {
        // Removing a handler that was never added does nothing, so all four can be removed
        // whatever state the button was enabled in.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= OnSucessfullAdWatched;
        GamesAdsManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
        GamesAdsManager.OnRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
        GamesAdsManager.ActionToPerformOnAdAvailabilityChanged -= ReInit;
    }
}
