/*
 * Shows the Dbh streak popup with paid or rewarded-video reclaim. The player can keep the current
 * streak by paying coins or watching a rewarded video, or can reset it to the last checkpoint.
 * PostShow picks one reclaim button in CheckAndSetupReclaimButton, then sets the background,
 * streak text and alternate layout, marks the popup viewed and logs a view tagged "coin_sink" or
 * "w2e". The chosen type and the tracking strings are kept in fields, so each button handler
 * reports the same values. The video path subscribes RewardedVideoWatched to a static event, which
 * is detached after a reward or when the object is disabled.
 */
using System;
using System.Text;
using DailyBingoHunt;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;

public class DbhStreakPopup : BaseDealsAndSalesPopup
{
    #region Serialized Fields

    [Space] [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage _dbhBgImage;
    [SerializeField] private RectTransform _popupPanel;
    [SerializeField] private WELRERENImage _popupBackgroundImage;
    [SerializeField] private GameObject _w2eReclaimButton;
    [SerializeField] private GameObject _paidReclaimButton;
    [SerializeField] private WELRERENText _dbhStreakText;
    [SerializeField] private WELRERENText _dbhReclaimPriceText;
    [SerializeField] private PSTrueShadow _w2ETextShadow;
    [SerializeField] private PSTrueShadow _reclaimTextShadow;
    [SerializeField] private PSTrueShadow _resetTextShadow;

    [Space] [Header("POPUP STANDARDIZATION REFERENCES")]
    [SerializeField] private GameObject _closeButton;
    [SerializeField] private GameObject _closeButtonV2;
    [SerializeField] private GameObject _title;
    [SerializeField] private GameObject _titleV2;
    [SerializeField] private RectTransform _ropeParentRectTransform;
    [SerializeField] private WELRERENText _streakResetText;
    [SerializeField] private RectTransform _w2eButtonRectTransform;
    [SerializeField] private RectTransform _paidButtonRectTransform;
    [SerializeField] private RectTransform _descriptionRectTransform;

    [Space] [Header("ASSET REFERENCES")]
    [SerializeField] private ZallaVan.AssetBundleReference<Sprite> _dbhBgSpriteRefernce;

    #endregion

    #region Constants

    /// <summary>
    /// The install must be more than 7 days old for the video button; on day 7 itself the player
    /// still gets the paid button.
    /// </summary>
    private const int MIN_DAYS_SINCE_INSTALL_TO_SHOW_W2E_BUTTON = 7;
    /// <summary>
    /// Aspect ratio above which SetupPanelPosition lowers the panel.
    /// </summary>
    private const float NO_ADS_DEVICE_ASPECT_RATIO = 0.56f;

    #endregion

    #region Static Fields

    private static readonly Vector2 ADJUSTED_PANEL_POSITION = new Vector2(0, -100);

    #endregion

    #region Private Fields

    /// <summary>
    /// Set in CheckAndSetupReclaimButton; it decides which button SetupReclaimButton activates and
    /// whether trackG is "coin_sink" or "w2e".
    /// </summary>
    private DbhStreakReclaimButtonType _dbhStreakReclaimButtonType;
    private bool _popupTriggeredFromPopupManager = false;

    private string trackS = "";
    private string trackG = "";
    private string trackC = "";

    private const int POPUP_HEIGHT = 1480;
    private const float ROPE_SCALE = 1.25f;
    private const float W2E_BUTTON_POS = 60.5f;
    private const float DESCRIPTION_POS = -121.5f;

    #endregion

    #region Overriden Methods

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length >= 1)
        {
            _popupTriggeredFromPopupManager = (bool)parameters[0];
            trackS = _popupTriggeredFromPopupManager ? "auto_popup" : "user_init";
        }
        else
        {
            // With no parameters the tracking source defaults to user_init.
            trackS = "user_init";
        }
        return base.Initialize(parameters);
    }

    private void OnEnable()
    {
        // Runs each time the object is enabled, so the panel position follows the aspect ratio
        // current at that moment.
        SetupPanelPosition();
    }

    public override void OnIntroAnimationComplete()
    {
        // Text shadows are switched on only after the intro; in BaseStyle this is reached through
        // the slide-up sequence's OnKill.
        _w2ETextShadow.enabled = true;
        _reclaimTextShadow.enabled = true;
        _resetTextShadow.enabled = true;
    }

    public override void PostShow()
    {
        base.PostShow();
        // Must run before trackG is computed below, because trackG reads the chosen button type.
        CheckAndSetupReclaimButton();
        SetupBg();
        SetupStreakText();
        SetupUiChangesForPopupStandardization();
        DbhDataManager.instance.DbhData.SetPopupViewed(true);
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreenInDay<DbhStreakFirstTimePopup>();

        // Any type other than Paid, including the logged Free case, is tracked as w2e.
        trackG = _dbhStreakReclaimButtonType == DbhStreakReclaimButtonType.Paid ? "coin_sink" : "w2e";
        trackC = DbhDataManager.instance.GetCurrentProgress().ToString();
        trackO = "reclaim_streak";

        Track.TrackCounter("dialog", "",
                trackC, "reclaim_streak", "view", trackG,
                trackS, "", "");
    }

    #endregion

    #region Private Functions

    private void SetupUiChangesForPopupStandardization()
    {
        if (Experiments.PopupUi == PopupUiConfig.BaseStyle)
        {
            return;
        }

        // sizeDelta.x should remain the same
        _popupPanel.sizeDelta = new Vector2(_popupPanel.sizeDelta.x, POPUP_HEIGHT);

        _closeButton.SetActive(false);
        _closeButtonV2.SetActive(true);

        _title.SetActive(false);
        _titleV2.SetActive(true);

        _ropeParentRectTransform.localScale = new Vector3(ROPE_SCALE, ROPE_SCALE, 1);

        _streakResetText.textType = WELRERENTextType.H1;
        _streakResetText.textStyle = WELRERENTextStyle.Bold;
        _streakResetText.OnThemedSetup();
        
        var w2eButtonPosition = _w2eButtonRectTransform.anchoredPosition;
        // Both buttons take the video button's x and its y lowered by 60.5, so they overlap and
        // only the active one is visible; for example, y 200 becomes 139.5.
        _w2eButtonRectTransform.anchoredPosition = new Vector2(w2eButtonPosition.x, w2eButtonPosition.y - W2E_BUTTON_POS);
        _paidButtonRectTransform.anchoredPosition = new Vector2(w2eButtonPosition.x, w2eButtonPosition.y - W2E_BUTTON_POS);

        var descriptionPosition = _descriptionRectTransform.anchoredPosition;
        _descriptionRectTransform.anchoredPosition = new Vector2(descriptionPosition.x, DESCRIPTION_POS);
    }

    private void SetupBg()
    {
        _dbhBgImage.sprite = _dbhBgSpriteRefernce.GetAsset();
    }

    private void SetupStreakText()
    {
        var textToDisplay = new StringBuilder(32);
        textToDisplay.Append(DbhDataManager.instance.GetCurrentProgress());
        textToDisplay.Append(" day streak ");
        _dbhStreakText.text = textToDisplay.ToString();
    }

    private void SetupPanelPosition()
    {
        // Example: a ratio of 0.5625 exceeds 0.56 and moves the panel to (0, -100); a ratio of 0.5
        // leaves the prefab position.
        if (PSUtil.GetAspectRatio() > NO_ADS_DEVICE_ASPECT_RATIO)
        {
            _popupPanel.anchoredPosition = ADJUSTED_PANEL_POSITION;
        }
    }

    public override void IntroAnimation()
    {
        if (Experiments.PopupUi == PopupUiConfig.BaseStyle)
        {
            var sequence = AnimationManager.instance.AnimateSlideupPopupNew(_popupPanel, _popupBackgroundImage);
            // Unlike the first-time popup, the end of the slide-up here also enables the text
            // shadows.
            sequence.OnKill(OnIntroAnimationComplete);
        }
        else
        {
            base.IntroAnimation();
        }
    }
    
    public override void OutroAnimation(Action outroCallback)
    {
        if (Experiments.PopupUi == PopupUiConfig.BaseStyle)
        {
            var sequence = AnimationManager.instance.CloseSlideupPopupNew(_popupPanel, _popupBackgroundImage);
            sequence.OnKill(() => { outroCallback?.Invoke(); });
        }
        else
        {
            base.OutroAnimation(outroCallback);
        }
    }

    private void CheckAndSetupReclaimButton()
    {
        int daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();
        // Free is chosen whenever the free reclaim is unused. Otherwise the video button needs all
        // four conditions: more than 7 days since install, a non-payer, a rewarded video ready,
        // and fewer coins than the reclaim price; if any test fails the result is Paid. Example:
        // day 10, non-payer, ad ready, 40 coins against a price of 50 gives W2e; with 60 coins it
        // gives Paid.
        if (DbhDataManager.instance != null && !DbhDataManager.instance.DbhData.IsFreeStreakReclaimUsed)
        {
            _dbhStreakReclaimButtonType = DbhStreakReclaimButtonType.Free;
        }
        else if (daysSinceInstall > MIN_DAYS_SINCE_INSTALL_TO_SHOW_W2E_BUTTON
                && !Game.GameInstance.IsPayer
                && GamesAdsManager.instance.CanShowRewardedVideoAd()
                && Economy.instance.TotalCoins < RuntimeWrapper.DbhStreakReclaim.reclaimPrice)
        {
            _dbhStreakReclaimButtonType = DbhStreakReclaimButtonType.W2e;
        }
        else
        {
            _dbhStreakReclaimButtonType = DbhStreakReclaimButtonType.Paid;
        }

        // Free is not an expected outcome for this popup, so it is logged as an exception; the
        // button setup still runs, and for Free neither button changes state.
        if (_dbhStreakReclaimButtonType == DbhStreakReclaimButtonType.Free ||
            _dbhStreakReclaimButtonType == DbhStreakReclaimButtonType.None)
        {
            PSGameUtil.LogException("DbhStreakPopup", "CheckAndSetupReclaimButton",
                "Something went wrong button type cannot be free : " +
                DbhDataManager.instance.DbhData.IsFreeStreakReclaimUsed.ToString(),
                new Exception("Dbh Streak Button Exception"));
        }

        SetupReclaimButton();
    }

    private void SetupReclaimButton()
    {
        if (_dbhStreakReclaimButtonType == DbhStreakReclaimButtonType.Paid)
        {
            _paidReclaimButton.SetActive(true);
            _w2eReclaimButton.SetActive(false);
            var dbhStreakReclaim = RuntimeWrapper.DbhStreakReclaim;
            // The price text is filled only for the paid button, read from the runtime config at
            // show time.
            _dbhReclaimPriceText.text = dbhStreakReclaim.reclaimPrice.ToString();
        }
        else if(_dbhStreakReclaimButtonType == DbhStreakReclaimButtonType.W2e)
        {
            _paidReclaimButton.SetActive(false);
            _w2eReclaimButton.SetActive(true);
        }
    }

    public void PaidReclaimStreakButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // An offline tap shows a notification and stops before any coins are checked or spent.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                "You are offline. Please check your internet.", null, null,
                false);
            return;
        }

        String action = "game_modes";
        // The price is checked again at tap time; with too few coins the store opens with source
        // "ooc" and the streak is left unchanged.
        if (Economy.instance.TotalCoins < RuntimeWrapper.DbhStreakReclaim.reclaimPrice)
        {
            UIController.instance.ShowStoreScreen(false, "ooc");
        }
        else
        {
            // Coins are spent, the reclaim is logged, and then the streak is restored.
            Economy.Instance.SubtractCoins(RuntimeWrapper.DbhStreakReclaim.reclaimPrice, "spend",
                "dbh_reclaim", action, "");
            Track.TrackCounter("dialog", "",
                trackC, "reclaim_streak", "reclaim", trackG,
                trackS, "", "");
            ReclaimStreak();
        }
    }

    public void W2EReclaimStreakButtonClicked()
    {
        // An offline tap shows a notification and returns before any tracking or subscribing to
        // the reward event.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,
                "You are offline. Please check your internet.", null, null, false);
            return;
        }

        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "w2e", "click", "dbh_reclaim", "", "", "");
        Track.TrackCounter("dialog", "",
            trackC, "reclaim_streak", "reclaim", trackG,
            trackS, "", "");
        // The reward handler is subscribed once per tap, replacing any earlier subscription, and is
        // removed after a reward or in OnDisable.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
        // The reward arrives later through the static event; ReclaimStreak runs only from
        // RewardedVideoWatched.
        GamesAdsManager.instance.ShowRewardedVideoAd();
        // Logs success or failed based on CanShowRewardedVideoAd as checked after
        // ShowRewardedVideoAd has been called.
        if (GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            Track.TrackCounter("dialog", "", "", "w2e", "success", "dbh_reclaim", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "dbh_reclaim", "", "", "");
        }
    }

    private void RewardedVideoWatched()
    {
        // Unsubscribes first, so one reward restores the streak only once.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        ReclaimStreak();
    }

    public void ReclaimStreak()
    {
        var lastKnownProgressDay = DbhDataManager.instance.GetCurrentProgress();
        // Writes the current progress back as the saved progress, keeping the streak.
        DbhDataManager.instance.DbhData.SetDbhDataProgress(lastKnownProgressDay);

        var dbhGame = DbhDataManager.instance.DbhSpGame;
        // Creates the daily game when the single-player game is missing its game id or its temp
        // id.
        if (string.IsNullOrEmpty(dbhGame.GameId) || string.IsNullOrEmpty(dbhGame.TempId))
        {
            dbhGame = DbhDataManager.instance.CreateDailyBingoHuntGame();
        }

        // Both flags change only after the progress is stored; the popup is then treated as not
        // viewed.
        DbhDataManager.instance.DbhData.SetActionDoneOnPopup(true);
        DbhDataManager.instance.DbhData.SetPopupViewed(false);
    }

    public void ResetStreakButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "",
            trackC, "reclaim_streak", "reset", trackG,
            trackS, "", "");
        // Static flag read by the start screen so that it plays the streak-break animation.
        DailyBingoHuntGameStartScreen.playStreakBreakAnimation = true;
        // Progress drops to the current checkpoint day instead of the current progress; this is
        // what separates reset from reclaim.
        var lastKnownProgressDay = DbhDataManager.instance.GetCurrentCheckPointDay();
        DbhDataManager.instance.DbhData.SetDbhDataProgress(lastKnownProgressDay);
        DbhSpGame dbhGame = DbhDataManager.instance.DbhSpGame;
        if (string.IsNullOrEmpty(dbhGame.GameId) || string.IsNullOrEmpty(dbhGame.TempId))
        {
            dbhGame = DbhDataManager.instance.CreateDailyBingoHuntGame();
        }

        DbhDataManager.instance.DbhData.SetActionDoneOnPopup(true);
        DbhDataManager.instance.DbhData.SetPopupViewed(false);
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "",
                trackC, "reclaim_streak", "close", "free",
                trackS, "", "");
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        // Raised ahead of the base close, so listeners learn the popup closed from either the
        // close button or the hardware back button.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnDbhStreakPopupClosed);
        base.HardwareBackButtonPressed();
    }

    private void OnDisable()
    {
        // Removes the reward handler, so a video finished after the popup is gone cannot trigger a
        // reclaim.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
    }
    
    #endregion
}
