/*
 * Runs a watch-to-earn panel with a per-period cap on rewarded videos. It reads how many videos
 * have been watched, shows how many remain on a badge, counts down to the reset, and greys the
 * button once the cap is reached. Init also registers OnTimeComplete for the cooldown reset time,
 * and that callback redraws the enabled state when it fires. Tap, reward and close handling follow
 * the same flow as the simpler panel. Handlers are hooked to the ad manager's static events just
 * before the ad plays and removed in OnDisable and OnDestroy, and the timer text registration is
 * dropped on disable.
 */
using UnityEngine;
using WELREREN;
using DG.Tweening;
using ZallaVan;

public class W2ePanelV2 : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText _coinsValueText;
    [SerializeField]
    private WELRERENImage _coinStackImage;
    [SerializeField]
    private GameObject _disabledSection;
    [SerializeField]
    private CanvasGroup _enabledSectionCanvasGroup;
    [SerializeField]
    private Transform _w2eCoinPos;
    [SerializeField]
    private RectTransform _w2eButtonTransform;
    [SerializeField]
    private WELRERENText _timerText;
    [SerializeField]
    private JewelNotif _jewelNotif;
    [SerializeField]
    private WELRERENGradient _w2eButtonGradient;
    [SerializeField]
    private PSTrueShadow _w2eButtonDepthShadow;
    [SerializeField]
    private RectTransform _coinsValueTextRectTransform;
    [SerializeField]
    private RectTransform _w2eButtonRectTransform;

    [Space]
    [Header("BUNDLE REFERENCES")]
    [SerializeField]
    private AssetBundleReference<Sprite> _coinStackSpriteBundleReference;

    /// <summary>
    /// Set by Init; when false, a tap never starts an ad and shows the unavailable toast.
    /// </summary>
    private bool _isW2eEnabledForMiniStore;
    private string _currentScreenForTracking;

    private const float DISABLED_ALPHA_PERCENTAGE = 0.7f;
    private const float ENABLED_ALPHA_PERCENTAGE = 1f;
    /// <summary>
    /// Scale the button returns to when its pulse tween is killed.
    /// </summary>
    private readonly static Vector3 DEFAULT_BUTTON_SCALE = new Vector3(0.78125f, 0.78125f, 1f);
    /// <summary>
    /// Videos still available, cap minus watches, computed in ShowEnabledState and shown on the
    /// badge.
    /// </summary>
    private int rewardedVideosAvailable;
    private Tween w2ePulseTween;

    private const int W2E_BUTTON_OFFSET = 10;
    private const int COINS_VALUE_TEXT_OFFSET = 30;

    public void Init(bool isW2eEnabled = true)
    {
        _isW2eEnabledForMiniStore = isW2eEnabled;

        SetupCoinStackImage();
        SetupCoinsValue();
        SetupUiChangesForPopupStandardization();

        if (PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2)
        {
            _currentScreenForTracking = "store";
        }
        else if (PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2)
        {
            _currentScreenForTracking = "mini_store";
        }

        // Subscribes OnTimeComplete at the cooldown reset time; OnTimeComplete and OnDestroy
        // unsubscribe using the reset time they read again from the ad manager.
        TimeManager.Instance.RegisterForTimeComplete(GamesAdsManager.instance.GetRewardedVideoCooldownResetTime(), OnTimeComplete);
    }

    private void SetupUiChangesForPopupStandardization()
    {
        // Only with the PopupUi experiment on and the mini store as the top base screen is the
        // coin text moved 30 left and the button 10 right of their current positions.
        if (Experiments.PopupUi == 0) return;

        if (!(PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2)) return;

        Vector2 coinsValueTextAnchoredPosition = _coinsValueTextRectTransform.anchoredPosition;
        _coinsValueTextRectTransform.anchoredPosition = new Vector2(coinsValueTextAnchoredPosition.x - COINS_VALUE_TEXT_OFFSET, coinsValueTextAnchoredPosition.y);

        Vector2 w2eButtonAnchoredPosition = _w2eButtonRectTransform.anchoredPosition;
        _w2eButtonRectTransform.anchoredPosition = new Vector2(w2eButtonAnchoredPosition.x + W2E_BUTTON_OFFSET, w2eButtonAnchoredPosition.y);
    }

    private void SetupCoinStackImage()
    {
        _coinStackImage.sprite = _coinStackSpriteBundleReference.GetAsset();
    }

    private void SetupCoinsValue()
    {
        // Uses the same payer-based reward and economy conversion as RewardedVideoWatched, so the
        // label equals the grant.
        int coinsValue = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        coinsValue = Economy.Instance.GetValueForNewEconomy(coinsValue);

        _coinsValueText.text = coinsValue.ToString();    
    }

    public void ShowEnabledState(bool showPulseTween = false)
    {
        if (w2ePulseTween != null)
        {
            // Killing the running pulse fires its OnKill, which puts the scale back to
            // DEFAULT_BUTTON_SCALE.
            w2ePulseTween.Kill();
        }

        _enabledSectionCanvasGroup.alpha = ENABLED_ALPHA_PERCENTAGE;
        _disabledSection.SetActive(false);

        // Called before the watch count is read, so any reset the ad manager applies shows up in
        // the count below.
        GamesAdsManager.instance.CheckAndResetRewardedVideoCount();
        int currentInstanceWatchCount = GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant;
        // The cap comes from the runtime options entry picked by the W2EOpts experiment, with
        // separate values for payers and non-payers.
        int cap = Game.GameInstance.IsPayer ? RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts].payerW2eCap : RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts].nonPayerW2eCap;

        rewardedVideosAvailable = cap - currentInstanceWatchCount;
        bool showPulse = false;

        // Example with a cap of 5: 0 watched gives the unwatched state with badge 5 and no timer.
        // 2 watched gives the not-exhausted state with badge 3 and a timer. 5 or more watched
        // gives the exhausted state with grey colours and no badge. Only the first two allow a
        // pulse.
        if (currentInstanceWatchCount == 0)
        {
            SetupW2EUnwatchedState();

            showPulse = true;
        }
        else if (currentInstanceWatchCount < cap)
        {
            SetupW2ENotExhaustedState();

            showPulse = true;
        }
        else
        {
            SetupW2EExhaustedState();
        }

        if (showPulseTween && showPulse && _w2eButtonTransform != null)
        {
            // Pulses between the current scale and 0.85 every 0.5 s, looping until the next
            // ShowEnabledState or OnDisable kills it.
            w2ePulseTween = _w2eButtonTransform.DOScale(new Vector3(0.85f, 0.85f, 1f), 0.5f).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
            {
                _w2eButtonTransform.localScale = DEFAULT_BUTTON_SCALE;
            });
        }
    }

    /// <summary>
    /// ShowDisabledState passes false so the badge stays hidden while the panel is disabled; the
    /// button sits at y -77 here and at -66 when the timer is visible.
    /// </summary>
    private void SetupW2EUnwatchedState(bool showJewelNotif = true)
    {
        _timerText.gameObject.SetActive(false);
        _w2eButtonTransform.anchoredPosition = new Vector2(_w2eButtonTransform.anchoredPosition.x, -77f);
        SetupButtonEnabledColors();

        if (showJewelNotif)
        {
            _jewelNotif.gameObject.SetActive(true);
            _jewelNotif.Show(JewelNotifType.Number, rewardedVideosAvailable.ToString());
        }
        else
        {
            _jewelNotif.gameObject.SetActive(false);
        }
    }

    private void SetupW2ENotExhaustedState()
    {
        _timerText.gameObject.SetActive(true);
        _w2eButtonTransform.anchoredPosition = new Vector2(_w2eButtonTransform.anchoredPosition.x, -66f);
        // Starts the countdown text; the exhausted state does the same, so the reset time shows
        // whether or not videos remain.
        RegisterForTimerTextUpdate();
        SetupButtonEnabledColors();

        _jewelNotif.gameObject.SetActive(true);
        _jewelNotif.Show(JewelNotifType.Number, rewardedVideosAvailable.ToString());
    }

    private void SetupW2EExhaustedState()
    {
        _timerText.gameObject.SetActive(true);
        _w2eButtonTransform.anchoredPosition = new Vector2(_w2eButtonTransform.anchoredPosition.x, -66f);
        RegisterForTimerTextUpdate();
        SetupButtonDisabledColors();

        _jewelNotif.gameObject.SetActive(false);
    }

    private void SetupButtonEnabledColors()
    {
        // The enabled look uses green palette entries 5 and 3 for the gradient and 1 for the
        // shadow, each followed by OnThemedSetup on that component.
        _w2eButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._5);
        _w2eButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);
        _w2eButtonGradient.OnThemedSetup();

        _w2eButtonDepthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._1);
        _w2eButtonDepthShadow.OnThemedSetup();
    }

    private void SetupButtonDisabledColors()
    {
        // The exhausted look takes the same steps with neutral palette entries 5, 4 and 3.
        _w2eButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._5);
        _w2eButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._4);
        _w2eButtonGradient.OnThemedSetup();

        _w2eButtonDepthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._3);
        _w2eButtonDepthShadow.OnThemedSetup();
    }

    public void ShowDisabledState()
    {
        _disabledSection.SetActive(true);
        _enabledSectionCanvasGroup.alpha = DISABLED_ALPHA_PERCENTAGE;

        // Resets the inner layout to the timer-free position with green colours and no badge,
        // while the section is dimmed to 0.7 alpha.
        SetupW2EUnwatchedState(false);
    }

    #region W2E button specific
    public void W2eButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        // Offline taps show a notification and return before any tracking or ad check.
        if (!(UIController.instance.CheckForInternet(false)))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null);
            return;
        }

        Track.TrackCounter("dialog", "", GamesAdsManager.instance.GetW2EStatusTrackingString(false), "w2e", "click", _currentScreenForTracking, "", "");
        Track.TrackCounter("dialog", "", "", _currentScreenForTracking, "w2e", "", "", "");

        if (PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2)
        {
            StoreScreenV2.instance.SendW2EClickTrackingOnStoreScreen();
        }

        bool canShowRewardedVideoAd = GamesAdsManager.instance.CanShowRewardedVideoAd();
        // Holds the negation of CanWatchLimitedRewardedAd; when true, the ad is skipped and the
        // toast shows the remaining cooldown.
        bool canWatchLimitedRewardedAd = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();

        // An ad plays only if the manager can show one, CanWatchLimitedRewardedAd returns true,
        // and Init enabled the panel.
        if (canShowRewardedVideoAd && !canWatchLimitedRewardedAd && _isW2eEnabledForMiniStore)
        {
            // Removing before adding keeps a handler from being attached twice across repeated
            // taps.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;

            GamesAdsManager.instance.ShowRewardedVideoAd();
            Track.TrackCounter("dialog", "", "", "w2e", "success", _currentScreenForTracking, "", "");
        }
        else
        {
            string warningMessage = "Video not available. Try again later.";
            string trackingStatusMessage = "w2e_vna";

            if (canWatchLimitedRewardedAd)
            {
                long timeLeft = GamesAdsManager.instance.GetTimeLeftInRewardedVideoCooldown();
                string timeLeftStr = TimeManager.GetTimeFormatted(timeLeft, TimeManager.TimerFormat.HMS, false);

                // The formatted hours-minutes-seconds time replaces %TIME% in the message.
                warningMessage = "More videos in %TIME%.".Replace("%TIME%", timeLeftStr);
                trackingStatusMessage = "w2e_cooldown";
            }

            Track.TrackCounter("dialog", "", "", trackingStatusMessage, "view", _currentScreenForTracking, "", "");
            Track.TrackCounter("dialog", "", "", "w2e", "failed", _currentScreenForTracking, "", "");

            UIController.instance.ShowToaster(warningMessage, Toaster.Type.INFO);
        }
    }

    private void RewardedVideoWatched()
    {
        // Counts a rewarded watch from the mini store in a static counter on that popup before any
        // coins are granted.
        if(PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2)
        {
            MiniStorePoupV2._w2eButtonInteractedCount++;
        }

        int rewardCoins = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        rewardCoins = Economy.Instance.GetValueForNewEconomy(rewardCoins);

        // Credits the converted reward with "earn", "w2e" and the tracking screen as labels.
        Economy.instance.AddCoins(rewardCoins, "earn", "w2e", _currentScreenForTracking);

        if (PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2)
        {
            CoinsCounter.RaiseCoinBurstAnimation(rewardCoins, _w2eCoinPos.position);
        }
        else if (PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2)
        {
            CoinsCounter.RaiseCoinBurstAnimation(rewardCoins, _w2eCoinPos.position, MiniStorePoupV2.instance.CoinCounter, MiniStorePoupV2.instance.HardwareBackButtonPressed);
        }

        Track.TrackCounter("dialog", "", "", "w2e", "grant", _currentScreenForTracking, "", "");
        
        // Update UI
        if (StoreScreenV2.instance != null && (PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2))
        {
            // Marks the interaction as successful on the store screen, then hands the refresh back
            // to it.
            StoreScreenV2.instance.SetInteractionSuccessfulVariable(true);
            StoreScreenV2.instance.CheckAndShowW2ePanel();
        }
        else if (MiniStorePoupV2.instance != null && (PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2))
        {
            MiniStorePoupV2.instance.CheckAndShowW2ePanel();
        }
    }

    /// <summary>
    /// Grants nothing; it only asks the top store screen to refresh the panel.
    /// </summary>
    private void RewardedVideoClosed()
    {
        if (StoreScreenV2.instance != null && (PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2))
        {
            StoreScreenV2.instance.CheckAndShowW2ePanel();
        }
        else if (MiniStorePoupV2.instance != null && (PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2))
        {
            MiniStorePoupV2.instance.CheckAndShowW2ePanel();
        }
    }
    #endregion

    public void RegisterForTimerTextUpdate()
    {
        // Remaining cooldown in seconds, as the divisions below treat it.
        long timeLeftInRewardedVideoCooldown = GamesAdsManager.instance.GetTimeLeftInRewardedVideoCooldown();

        long minutes = timeLeftInRewardedVideoCooldown / 60;
        long hours = minutes / 60;

        TimeManager.TimerFormat timerFormat = TimeManager.TimerFormat.HMNoSeperator;

        // Under an hour uses the minutes-only format. 1800 gives 30 minutes and 0 hours, so MM;
        // 5400 gives 90 minutes and 1 hour, so the hours-minutes format.
        if(hours == 0)
        {
            timerFormat = TimeManager.TimerFormat.MM;
        }

        // The countdown runs to now plus the remaining cooldown, with "resets in " as its prefix.
        TimeManager.Instance.RegisterTextComponentToBeUpdated(_timerText, PSUtil.GetCurrentTimestamp() + timeLeftInRewardedVideoCooldown, timerFormat, "resets in ", "", true);
    }

    public void UnregisterForTimerUpdate()
    {
        TimeManager.Instance.UnregisterUpdatedTextComponent(_timerText);
    }

    /// <summary>
    /// Fires at the reset time registered in Init: it redraws the states without a pulse, then
    /// unsubscribes so it runs once.
    /// </summary>
    private void OnTimeComplete()
    {
        ShowEnabledState(false);

        TimeManager.Instance.UnregisterForTimeComplete(GamesAdsManager.instance.GetRewardedVideoCooldownResetTime(), OnTimeComplete);
    }

    private void OnDisable()
    {
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;

        // Stops countdown updates to the timer text while the panel is inactive.
        UnregisterForTimerUpdate();
        
        if (w2ePulseTween != null)
        {
            w2ePulseTween.Kill();
        }
    }

    private void OnDestroy()
    {
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;

        // Undoes the registration made in Init, using the reset time read again from the ad
        // manager.
        TimeManager.Instance.UnregisterForTimeComplete(GamesAdsManager.instance.GetRewardedVideoCooldownResetTime(), OnTimeComplete);
    }
}
