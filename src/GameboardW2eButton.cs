/*
 * Shows a watch-to-earn button on the game board that plays a rewarded video and grants coins.
 * Init picks one of three states from the ad manager: no video available, video cap reached with a
 * cooldown, or ready with a badge count. Each state sets the colors and a single click handler. Ad
 * outcome callbacks are subscribed only when a video is requested, and both outcomes feed back
 * into Init. The cooldown timer also feeds back into Init. The static event lets other code
 * rebuild every live button at once.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Watch-to-earn button. Its state is rebuilt through Init after every ad event and cooldown end,
/// so listeners and colors are always replaced as a whole.
/// </summary>
public class GameboardW2eButton : MonoBehaviour
{
    [SerializeField]
    private JewelNotif _jewelNotif;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private WELRERENGradient _buttonGradient;
    [SerializeField]
    private PSTrueShadow _buttonDepthShadow;

    /// <summary>
    /// Every button that has woken stays subscribed until destroyed, so a raise reaches hidden
    /// buttons too.
    /// </summary>
    private static event System.Action<bool, bool> onInitW2eButton;

    /// <summary>
    /// The defaults (show, and activate) make a bare call both reveal and refresh the button.
    /// </summary>
    public static void RaiseOnInitW2eButton(bool toShow = true, bool onlyInit = false)
    {
        onInitW2eButton?.Invoke(toShow, onlyInit);
    }

    /// <summary>
    /// The subscription is made in Awake rather than OnEnable, so a hidden button can still receive
    /// a raise and be shown again by it.
    /// </summary>
    private void Awake()
    {
        onInitW2eButton += Init;
    }

    private void OnDestroy()
    {
        onInitW2eButton -= Init;
    }

    /// <summary>
    /// toShow false only hides. onlyInit true refreshes state without activating the object.
    /// </summary>
    private void Init(bool toShow = true, bool onlyInit = false)
    {
        if (!toShow)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!onlyInit)
        {
            gameObject.SetActive(true);
        }
        // Cleared first because each branch adds exactly one click handler. Without it, repeated
        // Init calls would stack handlers.
        _button.onClick.RemoveAllListeners();

        // These are read on every Init, so the button always reflects the ad manager's current
        // answer rather than a cached one.
        bool canShowVideo = GamesAdsManager.instance.CanShowRewardedVideoAd();
        bool hasWatchedMaxVideos = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();
        int maxCap = GamesAdsDataManager.Instance.GetW2EMaxCap();
        // The badge count is the cap minus videos watched. Example: cap 5, watched 2 shows 2 fewer
        // than the cap, so "3".
        int videosLeftCount = maxCap - GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant;

        // Availability is tested before the cap, so when no video is ready and the cap is also
        // reached, the tap shows the not-available toaster and no cooldown timer is registered.
        if (!canShowVideo)
        {
            _jewelNotif.gameObject.SetActive(false);
            InitDisabledState();
            _button.onClick.AddListener(ShowVideoNotAvailableToaster);
        }
        else if (hasWatchedMaxVideos)
        {
            // The badge is hidden in both disabled states and only shown with a count when a video
            // can be watched.
            _jewelNotif.gameObject.SetActive(false);
            InitDisabledState();
            _button.onClick.AddListener(ShowCooldownTimerToaster);
            // When the cooldown ends, OnTimeComplete rebuilds the button and unregisters itself.
            TimeManager.Instance.RegisterForTimeComplete(
                GamesAdsManager.instance.GetRewardedVideoCooldownResetTime(),
                OnTimeComplete);
        }
        else
        {
            _jewelNotif.gameObject.SetActive(true);
            _jewelNotif.Show(JewelNotifType.Number, videosLeftCount.ToString());
            InitEnabledState();
            _button.onClick.AddListener(ShowRewardedVideoAd);
        }
    }

    private void InitEnabledState()
    {
        _buttonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._16);
        _buttonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._17);
        // OnThemedSetup must follow the palette changes, or the old colors stay drawn.
        _buttonDepthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._7);

        _buttonGradient.OnThemedSetup();
        _buttonDepthShadow.OnThemedSetup();
    }

    private void InitDisabledState()
    {
        // The neutral palette gives the disabled look. It shares the themed-setup calls with the
        // enabled state so either can replace the other.
        _buttonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._5);
        _buttonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._4);
        _buttonDepthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._3);

        _buttonGradient.OnThemedSetup();
        _buttonDepthShadow.OnThemedSetup();
    }

    private void ShowVideoNotAvailableToaster()
    {
        // A tap while any action sequence is playing does nothing, neither toaster nor tracking.
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO, 2f);

        Track.TrackCounter("dialog", "", GamesAdsManager.instance.GetW2EStatusTrackingString(false), "w2e", "click", "gameboard", "", "", "");
        Track.TrackCounter("dialog", "", "", "w2e", "failed", "gameboard", "", "", "");

        // The screen label is "dbh" when the top screen is the DBH board, otherwise "solo" or
        // "classic" by the current game's type, and stays empty when no game is being played.
        string screenTracking = "";
        if (PSScreenManager.GetTopMostTweenedScreen() is DbhGameboardScreen)
        {
            screenTracking = "dbh";
        }
        else if (StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            MultiPlayerGame mpGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
            screenTracking = mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT ? "solo" : "classic";
        }

        Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "gameboard", screenTracking, "", "");
    }

    /// <summary>
    /// Init(true) leaves onlyInit false, so the cooldown ending also activates the button. The
    /// unregister uses the reset time read now, which is expected to match the one used at
    /// registration.
    /// </summary>
    private void OnTimeComplete()
    {
        Init(true);
        TimeManager.Instance.UnregisterForTimeComplete(
                GamesAdsManager.instance.GetRewardedVideoCooldownResetTime(),
                OnTimeComplete);
    }

    private void ShowCooldownTimerToaster()
    {
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        // The remaining cooldown is shown in hours and minutes.
        long timeInSeconds = GamesAdsManager.instance.GetTimeLeftInRewardedVideoCooldown();

        string formattedTime = TimeManager.GetTimeFormatted(timeInSeconds, TimeManager.TimerFormat.HM);
        // The %TIME% placeholder is swapped for the formatted duration.
        string message = "More videos in %TIME%.".Replace("%TIME%", formattedTime);
        UIController.instance.ShowToaster(message, Toaster.Type.INFO, 2f);

        string screenTracking = "";
        if (PSScreenManager.GetTopMostTweenedScreen() is DbhGameboardScreen)
        {
            screenTracking = "dbh";
        }
        else if (StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            MultiPlayerGame mpGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
            screenTracking = mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT ? "solo" : "classic";
        }

        Track.TrackCounter("dialog", "", GamesAdsManager.instance.GetW2EStatusTrackingString(false), "w2e", "click", "gameboard", "", "", "");
        Track.TrackCounter("dialog", "", "", "w2e_cooldown", "view", "gameboard", screenTracking, "", "");
    }

    private void ShowRewardedVideoAd()
    {
        // The sequence guard comes before the tap sound, so blocked taps are silent.
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", GamesAdsManager.instance.GetW2EStatusTrackingString(false), "w2e", "click", "gameboard", "", "", "");

        string gameId = "";
        string opponentRefId = "";

        // On the DBH board the game id comes from its single-player game and the opponent id stays
        // empty. With no game at all both stay empty.
        if (PSScreenManager.GetTopMostTweenedScreen() is DbhGameboardScreen)
        {
            gameId = DbhDataManager.instance.DbhSpGame.GameId;
        }
        else if (StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            gameId = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
            opponentRefId = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetOpponentRefIdForTracking();
        }

        Track.TrackCounter("game", gameId, "w2e", "", "", "", opponentRefId, "", "");

        // Offline taps are reported and return before the ad subscriptions are made.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null);
            return;
        }

        // Removing before adding keeps exactly one subscription across repeated taps.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
        GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;

        // The outcome arrives later through the two callbacks, each of which rebuilds the button.
        GamesAdsManager.instance.ShowRewardedVideoAd();
        Track.TrackCounter("dialog", "", "", "w2e", "success", "gameboard", "", "", "");
    }

    /// <summary>
    /// Called by the ad manager after a full watch, and only while this button is enabled and
    /// subscribed.
    /// </summary>
    private void RewardedVideoWatched()
    {
        // The reward depends on payer status and is then converted for the new economy before
        // coins are granted.
        int rewardCoinsToAdd = Game.GameInstance.IsPayer? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        rewardCoinsToAdd = Economy.Instance.GetValueForNewEconomy(rewardCoinsToAdd);
        Economy.instance.AddCoins(rewardCoinsToAdd, "earn", "w2e", "gameboard");

        // The coin burst starts at the button's own position.
        CoinsCounter.RaiseCoinBurstAnimation(rewardCoinsToAdd, transform.position);
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "gameboard", "", "", "");

        // Rebuilding refreshes the badge count and can move the button into the cooldown state if
        // this watch reached the cap.
        Init(true);
    }

    /// <summary>
    /// Closing without a reward also rebuilds, so the button never stays in a stale state after an
    /// ad.
    /// </summary>
    private void RewardedVideoClosed()
    {
        Init(true);
    }

    /// <summary>
    /// Ad callbacks and the cooldown timer are dropped when the button is disabled, so a disabled
    /// button grants nothing.
    /// </summary>
    private void OnDisable()
    {
        // Unsubscribing twice is harmless, so this holds whether or not a video was requested.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;

        TimeManager.Instance.UnregisterForTimeComplete(
                GamesAdsManager.instance.GetRewardedVideoCooldownResetTime(),
                OnTimeComplete);
    }
}
