/*
 * Drives a watch-to-earn panel that shows a coin reward, lets the player start a rewarded video ad
 * and grants coins when the video finishes. The host screen calls Init, then ShowEnabledState or
 * ShowDisabledState. A tap runs W2eButtonClicked, which either hooks the ad manager's static
 * events and shows the ad, or shows an info toast. The event handlers credit coins and ask
 * whichever store screen is on top to refresh the panel. OnDisable unhooks them and stops the
 * pulse tween.
 */
using UnityEngine;
using WELREREN;
using DG.Tweening;
using ZallaVan;

public class W2ePanel : MonoBehaviour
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
    private RectTransform _coinsValueTextRectTransform;
    [SerializeField]
    private RectTransform _w2eButtonRectTransform;

    [Space]
    [Header("BUNDLE REFERENCES")]
    [SerializeField]
    private AssetBundleReference<Sprite> _coinStackSpriteBundleReference;

    /// <summary>
    /// Set by Init; when false, taps never start an ad and fall through to the "Video not
    /// available" toast.
    /// </summary>
    private bool _isW2eEnabledForMiniStore;
    private const float DISABLED_ALPHA_PERCENTAGE = 0.7f;
    private const float ENABLED_ALPHA_PERCENTAGE = 1f;
    /// <summary>
    /// Scale the button returns to when the pulse tween is killed, so it does not stay mid-pulse.
    /// </summary>
    private readonly static Vector3 DEFAULT_BUTTON_SCALE = new Vector3(0.78125f, 0.78125f, 1f);

    /// <summary>
    /// Stays null if Init finds neither the store nor the mini store on top; it is passed to every
    /// tracking call and to AddCoins.
    /// </summary>
    private string _currentScreenForTracking;

    private Tween w2ePulseTween;

    private const int W2E_BUTTON_OFFSET = 10;
    private const int COINS_VALUE_TEXT_OFFSET = 30;

    /// <summary>
    /// Must run before the panel is used, since taps and rewards read the enabled flag and the
    /// tracking screen it sets.
    /// </summary>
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
    }

    private void SetupUiChangesForPopupStandardization()
    {
        // The layout shift happens only when the PopupUi experiment is nonzero and the mini store
        // is the top base screen.
        if (Experiments.PopupUi == 0) return;

        if (!(PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2)) return;

        Vector2 coinsValueTextAnchoredPosition = _coinsValueTextRectTransform.anchoredPosition;
        // Moves the coin text 30 units left and the button 10 units right of their current
        // anchored positions, e.g. x 100 becomes 70 and x 40 becomes 50.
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
        // Payer status picks the base reward and the economy converts it; RewardedVideoWatched
        // repeats the same computation, so the granted amount matches the label.
        int coinsValue = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        coinsValue = Economy.Instance.GetValueForNewEconomy(coinsValue);

        _coinsValueText.text = coinsValue.ToString();
    }

    public void ShowEnabledState(bool showPulseTween = false)
    {
        // Killing the old tween runs its OnKill callback, which resets the scale before a new
        // pulse can start.
        if (w2ePulseTween != null)
        {
            w2ePulseTween.Kill();
        }

        _enabledSectionCanvasGroup.alpha = ENABLED_ALPHA_PERCENTAGE;
        _disabledSection.SetActive(false);

        if (showPulseTween && _w2eButtonTransform != null)
        {
            // Scales the button to 0.9 over 0.5 s and back, looping forever (-1, yoyo) until
            // killed.
            w2ePulseTween = _w2eButtonTransform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.5f).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
            {
                _w2eButtonTransform.localScale = DEFAULT_BUTTON_SCALE;
            });
        }
    }

    public void ShowDisabledState()
    {
        _disabledSection.SetActive(true);
        _enabledSectionCanvasGroup.alpha = DISABLED_ALPHA_PERCENTAGE;
    }

    #region W2E button specific
    public void W2eButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        // Offline taps show a notification and stop before any tracking.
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
        // True when CanWatchLimitedRewardedAd returns false; the ad is then skipped and the toast
        // reports the remaining cooldown instead.
        bool canWatchLimitedRewardedAd = !GamesAdsManager.instance.CanWatchLimitedRewardedAd();

        if (canShowRewardedVideoAd && !canWatchLimitedRewardedAd && _isW2eEnabledForMiniStore)
        {
            // The handlers are attached just before the ad is shown, so the callbacks reach this
            // panel. Any earlier attachment is removed first, and they are detached in OnDisable.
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
                // Formats the remaining cooldown as hours, minutes and seconds for the %TIME%
                // placeholder.
                string timeLeftStr = TimeManager.GetTimeFormatted(timeLeft, TimeManager.TimerFormat.HMS, false);

                warningMessage = "More videos in %TIME%.".Replace("%TIME%", timeLeftStr);
                trackingStatusMessage = "w2e_cooldown";
            }

            Track.TrackCounter("dialog", "", "", trackingStatusMessage, "view", _currentScreenForTracking, "", "");
            Track.TrackCounter("dialog", "", "", "w2e", "failed", _currentScreenForTracking, "", "");

            UIController.instance.ShowToaster(warningMessage, Toaster.Type.INFO);
        }
    }

    /// <summary>
    /// Runs when the ad manager reports a finished video, once W2eButtonClicked has hooked it.
    /// </summary>
    private void RewardedVideoWatched()
    {
        if(PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2)
        {
            // Counts rewarded watches started from the mini store in a static counter on that
            // popup.
            MiniStorePoupV2._w2eButtonInteractedCount++;
        }

        int rewardCoins = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        rewardCoins = Economy.Instance.GetValueForNewEconomy(rewardCoins);

        Economy.instance.AddCoins(rewardCoins, "earn", "w2e", _currentScreenForTracking);

        if (PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2)
        {
            CoinsCounter.RaiseCoinBurstAnimation(rewardCoins, _w2eCoinPos.position);
        }
        else if (PSScreenManager.GetTopMostBaseScreen() is MiniStorePoupV2)
        {
            // The mini store burst also gets the popup's own coin counter and its back-button
            // handler.
            CoinsCounter.RaiseCoinBurstAnimation(rewardCoins, _w2eCoinPos.position, MiniStorePoupV2.instance.CoinCounter, MiniStorePoupV2.instance.HardwareBackButtonPressed);
        }

        Track.TrackCounter("dialog", "", "", "w2e", "grant", _currentScreenForTracking, "", "");

        // Update UI
        if (StoreScreenV2.instance != null && (PSScreenManager.GetTopMostTweenedScreen() is StoreScreenV2))
        {
            // Hands the refresh back to the store screen after marking the interaction as
            // successful.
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

    private void OnDisable()
    {
        // Unhooking here keeps a hidden panel from granting coins or refreshing screens on later
        // ad events.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;

        if (w2ePulseTween != null)
        {
            w2ePulseTween.Kill();
        }
    }
}
