/*
 * Runs the leaderboard booster button in two visual states. The buy state is visible and clickable
 * and shows the coin price. The active state fades the main group to zero alpha and shrinks it to
 * 128x128, while the count panel stays visible by ignoring parent groups. Boosters are granted by
 * ButtonClicked, for coins, or by the rewarded-ad path through GamesAdsManager callbacks. Each
 * outcome is reported through the static OnClicked event and Track counters, with screenTracking
 * choosing which counter is sent.
 */
using DG.Tweening;
using WELREREN;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardBoosterButton : MonoBehaviour
{
    [SerializeField] private CanvasGroup mainCanvasGroup;
    [SerializeField] private CanvasGroup boosterCountCanvasGroup;
    [SerializeField] TMP_Text boosterCostText;
    [SerializeField] RectTransform boosterIconPanelRT;
    [SerializeField] GameObject boosterCountPanel;
    [SerializeField] TMP_Text boosterCountText;
    [SerializeField] WELRERENImage boosterIcon;
    [SerializeField] GameObject w2eIcon;
    [SerializeField] WELRERENText buttonText;

    //for UI warnings
    private const string TOASTER_TEXT_INSUFFICIENT_COINS = "Insufficient coins";
    private const string WATCH_FULL_VIDEO_TEXT = "Watch the full video to get boosters";

    //button icon text
    private const string W2E_BUTTON_TEXT = "FREE";
    private const string BUY_BUTTON_TEXT = "Buy for";

    /// <summary>
    /// Raised with true after a booster is granted by coins or a watched ad, and with false when
    /// coins are short or the ad closes unwatched.
    /// </summary>
    public static event Action<bool> OnClicked;

    RectTransform _mainRT;
    /// <summary>
    /// Buy-state size read from the RectTransform on the first Init, so SetupButton can restore it
    /// after the active state shrank the button.
    /// </summary>
    Vector2 _normalActiveSize;
    /// <summary>
    /// Keeps the caching to the first Init only; a later Init on a shrunk button would otherwise
    /// record 128x128 as the normal size.
    /// </summary>
    bool _initializedOnce = false;
    public CanvasGroup BoosterCountCanvasGroup { get => boosterCountCanvasGroup; }
    Vector2 ACTIVE_STATE_SIZE = new Vector2(128, 128);

    Booster.BoosterType _boosterType;
    /// <summary>
    /// "leaderboard" selects the footer counter after a purchase; any other value selects the
    /// game-over dialog counter, and the value is also passed to the store screen and the ad
    /// counters.
    /// </summary>
    private string screenTracking = "";

    /// <summary>
    /// With forceInitAsActiveBooster true, the active state is shown even when the manager reports
    /// no active booster, and the count is still read from BoosterInfo.
    /// </summary>
    public void Init(string screenTracking, Booster.BoosterType boosterType = Booster.BoosterType.PLUS_1_GEM, bool forceInitAsActiveBooster = false)
    {
        if (_initializedOnce == false)
        {
            _mainRT = mainCanvasGroup.GetComponent<RectTransform>();
            _normalActiveSize = _mainRT.sizeDelta;
            _initializedOnce = true;
        }

        _boosterType = boosterType;
        this.screenTracking = screenTracking;

        // Hidden first so the buy state never shows an old count; only the active branch turns it
        // back on.
        boosterCountPanel.SetActive(false);

        if (LeaderBoardDataManager.Instance.IsBoosterActive() || forceInitAsActiveBooster)
        {
            mainCanvasGroup.alpha = 0;
            mainCanvasGroup.interactable = false;

            // A CanvasGroup with ignoreParentGroups is not faded by the parent, so the count stays
            // visible at main alpha 0.
            boosterCountCanvasGroup.ignoreParentGroups = true;
            _mainRT.sizeDelta = ACTIVE_STATE_SIZE;

            boosterCountPanel.SetActive(true);
            boosterCountText.text = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames.ToString();
        }
        else
        {
            SetupButton();
        }
    }

    /// <summary>
    /// Reverses each change the active branch of Init makes; _mainRT must already be cached by
    /// Init.
    /// </summary>
    void SetupButton()
    {
        mainCanvasGroup.alpha = 1;
        mainCanvasGroup.interactable = true;

        _mainRT.sizeDelta = _normalActiveSize;

        boosterCountCanvasGroup.ignoreParentGroups = false;

        // Same price source that ButtonClicked charges, so the label matches the amount spent.
        boosterCostText.text = RuntimeWrapper.BoosterPricing.price.ToString();
    }

    public void ButtonClicked()
    {
        // Read once so the check and the charge use the same number.
        int price = RuntimeWrapper.BoosterPricing.price;

        // Strict less-than, so an exact balance buys: 50 coins at price 50 buys the booster and
        // leaves 0.
        if (Economy.Instance.TotalCoins < price)
        {
            OnClicked?.Invoke(false);
            UIController.instance.ShowStoreScreen(false, screenTracking);
        }
        else
        {
            // Always PLUS_1_GEM; the coin path passes false where the ad reward passes true.
            LeaderBoardDataManager.Instance.PurchaseBooster(Booster.BoosterType.PLUS_1_GEM, false);
            Economy.Instance.SubtractCoins(price, "spend", "booster");
            OnClicked?.Invoke(true);

            if(screenTracking.Equals("leaderboard"))
                Track.TrackCounter("main", "footer", "leaderboard", "booster", "", "", "coins");
            else
            {
                // The game-over counter is sent only when the state machine, its current game and
                // the data manager all exist; otherwise nothing is tracked.
                if(StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null && LeaderBoardDataManager.Instance != null)
                    Track.TrackCounter("dialog", StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(), "", "game_over_lb", "booster", LeaderBoardDataManager.Instance.LeaderboardScore.ToString(), "coins");
            }            
        }
    }

    void ShowAdAndRewardW2EBooster()
    {
        SoundController.instance.PlayTapSound();

        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "click", screenTracking);

            if (GamesAdsManager.instance.CanShowRewardedVideoAd())
            {
                // Any earlier subscription is removed first, so each handler is registered once.
                GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
                GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
                GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
                GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;
                GamesAdsManager.instance.ShowRewardedVideoAd();
                // Input stays blocked while the ad plays; the close handler re-enables it unless
                // a booster is active.
                mainCanvasGroup.interactable = false;

                // "success" is counted when the ad starts; the grant counter is sent later by
                // RewardedVideoWatched.
                Track.TrackCounter("dialog", "", "", "w2e", "success", screenTracking);
            }
            else
            {
                UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO, 2f);
                Track.TrackCounter("dialog", "", "", "w2e", "failed", screenTracking);
            }
        }
    }

    /// <summary>
    /// Set by RewardedVideoWatched; RewardedVideoClosed shows the warning only while this is false.
    /// </summary>
    bool videoWatchedSuccessfull = false;
    private void RewardedVideoClosed()
    {
        // After a granted booster the button stays non-interactive, matching the active state.
        mainCanvasGroup.interactable = !LeaderBoardDataManager.Instance.IsBoosterActive();

        if (!videoWatchedSuccessfull)
        {
            UIController.instance.ShowToaster(WATCH_FULL_VIDEO_TEXT, Toaster.Type.ERROR, 2f);
            OnClicked?.Invoke(false);

            Track.TrackCounter("dialog", "", "", "ooc", "booster1", screenTracking, "w2e");
        }
    }

    private void RewardedVideoWatched()
    {
        videoWatchedSuccessfull = true;
        LeaderBoardDataManager.Instance.PurchaseBooster(Booster.BoosterType.PLUS_1_GEM, true);
        LeaderBoardDataManager.Instance.W2EBoosterPerDayCount++;
        OnClicked?.Invoke(true);

        Track.TrackCounter("dialog", "", "", "w2e", "grant", screenTracking);

        if(screenTracking.Equals("leaderboard"))
            Track.TrackCounter("main", "footer", "leaderboard", "booster1", "", "", "w2e");
        else
        {
            if (StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null && LeaderBoardDataManager.Instance != null)
                Track.TrackCounter("dialog", StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(), "", "game_over_lb", "booster1", LeaderBoardDataManager.Instance.LeaderboardScore.ToString(), "w2e");
        }
    }

    /// <summary>
    /// Refreshes the coin display first. With animation it tweens to 128x128 and fades the main
    /// group over 0.3 s. Without animation it re-runs Init, which reaches the active state only if
    /// the manager reports an active booster.
    /// </summary>
    public void ActivateBooster(bool withAnim = false)
    {
        CoinsCounter.RaiseOnRefreshEconomy(withAnim);

        if (withAnim)
        {
            mainCanvasGroup.GetComponent<RectTransform>().DOSizeDelta(new Vector2(128, 128), 0.3f);
            boosterCountPanel.SetActive(true);
            boosterCountText.text = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames.ToString();
            boosterCountCanvasGroup.ignoreParentGroups = true;
            mainCanvasGroup.DOFade(0, 0.3f);
        }
        else
        {
            Init(screenTracking, Booster.BoosterType.PLUS_1_GEM);
        }
    }

    public void UpdateBoosterCount()
    {
        boosterCountText.text = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames.ToString();
    }

    /// <summary>
    /// Removes the static ad subscriptions so a destroyed button is not called back.
    /// </summary>
    private void OnDestroy()
    {
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
    }
}
