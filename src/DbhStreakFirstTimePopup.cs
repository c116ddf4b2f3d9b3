/*
 * Shows the first Dbh streak popup, where the only reclaim option is free. Initialize records
 * whether the popup manager opened it. PostShow fills in the background and streak text, applies
 * the alternate layout when the PopupUi experiment is not BaseStyle, marks the popup viewed and
 * logs a view event. Both button handlers log their action and close through
 * HardwareBackButtonPressed. The reclaim path writes the current progress back into the saved
 * data, makes sure a daily game exists, and sets the viewed flag back to false.
 */
using System.Text;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using System;
using TMPro;
using DailyBingoHunt;

public class DbhStreakFirstTimePopup : BaseDealsAndSalesPopup
{
    #region Serialized Fields

    [Space] [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage _dbhBgImage;
    [SerializeField] private RectTransform _popupPanel;
    [SerializeField] private WELRERENImage _popupBackgroundImage;
    [SerializeField] private WELRERENText _dbhStreakText;

    [Space] [Header("POPUP STANDARDIZATION REFERENCES")]
    [SerializeField] private GameObject _closeButton;
    [SerializeField] private GameObject _closeButtonV2;
    [SerializeField] private GameObject _title;
    [SerializeField] private GameObject _titleV2;
    [SerializeField] private RectTransform _ropeParentRectTransform;
    [SerializeField] private WELRERENText _streakResetText;
    [SerializeField] private RectTransform _reclaimButtonRectTransform;
    [SerializeField] private RectTransform _descriptionRectTransform;

    [Space] [Header("ASSET REFERENCES")]
    [SerializeField] private ZallaVan.AssetBundleReference<Sprite> _dbhBgSpriteRefernce;

    #endregion

    #region Private Fields

    /// <summary>
    /// Tracking source, set to "auto_popup" or "user_init" once Initialize sees a parameter; it
    /// stays empty if Initialize gets none.
    /// </summary>
    private string trackS = "";
    private bool _popupTriggeredFromPopupManager = false;
    /// <summary>
    /// Panel height used only by the alternate layout; the panel width is kept.
    /// </summary>
    private const int POPUP_HEIGHT = 1170;
    private const float ROPE_SCALE = 1.25f;
    private const float RECLAIM_BUTTON_POS = 72.27f;
    private const float DESCRIPTION_POS = -121.5f;

    /// <summary>
    /// Current progress as text, captured in PostShow and reused by the later close and reclaim
    /// events, so they report the value seen when the popup was shown.
    /// </summary>
    private string trackC = "";

    #endregion

    #region Overriden Methods

    public override void IntroAnimation()
    {
        // In BaseStyle the panel slides up through AnimationManager instead of running the base
        // intro.
        if (Experiments.PopupUi == PopupUiConfig.BaseStyle)
        {
            AnimationManager.instance.AnimateSlideupPopupNew(_popupPanel, _popupBackgroundImage);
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
            // The caller's callback fires from the sequence's OnKill, so the close continues only
            // when the slide-down tween is killed.
            sequence.OnKill(() => { outroCallback?.Invoke(); });
        }
        else
        {
            base.OutroAnimation(outroCallback);
        }
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length >= 1)
        {
            // A first parameter that is not a bool throws InvalidCastException here; true means
            // the popup manager opened the popup.
            _popupTriggeredFromPopupManager = (bool)parameters[0];
            trackS = _popupTriggeredFromPopupManager ? "auto_popup" : "user_init";
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        SetupBg();
        SetupStreakText();
        SetupUiChangesForPopupStandardization();
        // Marked viewed on every show; ReclaimStreak clears the flag again.
        DbhDataManager.instance.DbhData.SetPopupViewed(true);
        // Both the per-day and the total shown counts go up on each show.
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreenInDay<DbhStreakFirstTimePopup>();
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<DbhStreakFirstTimePopup>();

        trackC = DbhDataManager.instance.GetCurrentProgress().ToString();
        trackO = "reclaim_streak";

        Track.TrackCounter("dialog", "",
            trackC, "reclaim_streak", "view", "free",
            trackS, "", "");
    }

    #endregion

    #region Private Functions

    private void SetupUiChangesForPopupStandardization()
    {
        // BaseStyle keeps the prefab layout as authored, so nothing below runs.
        if (Experiments.PopupUi == PopupUiConfig.BaseStyle)
        {
            return;
        }

        _popupPanel.sizeDelta = new Vector2(_popupPanel.sizeDelta.x, POPUP_HEIGHT);

        _closeButton.SetActive(false);
        _closeButtonV2.SetActive(true);

        _title.SetActive(false);
        _titleV2.SetActive(true);

        _ropeParentRectTransform.localScale = new Vector3(ROPE_SCALE, ROPE_SCALE, 1);

        _streakResetText.textType = WELRERENTextType.H1;
        _streakResetText.textStyle = WELRERENTextStyle.Bold;
        // Re-applies theming so the new text type and style take effect.
        _streakResetText.OnThemedSetup();

        var reclaimButtonPosition = _reclaimButtonRectTransform.anchoredPosition;
        // Sets absolute y positions rather than offsets, so repeated calls produce the same
        // layout.
        _reclaimButtonRectTransform.anchoredPosition = new Vector2(reclaimButtonPosition.x, RECLAIM_BUTTON_POS);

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
        // Example: progress 5 gives the text "5 day streak ".
        textToDisplay.Append(DbhDataManager.instance.GetCurrentProgress());
        textToDisplay.Append(" day streak ");

        _dbhStreakText.text = textToDisplay.ToString();
    }
    
    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "",
                trackC, "reclaim_streak", "close", "free",
                trackS, "", "");
        HardwareBackButtonPressed();
    }

    public void FreeReclaimStreakButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "",
            trackC, "reclaim_streak", "reclaim", "free",
            trackS, "", "");
        // Order: log, restore progress, mark the free reclaim used, then close.
        ReclaimStreak();
        DbhDataManager.instance.DbhData.SetFreeReclaimStreakUsed();
        HardwareBackButtonPressed();
    }

    public void ReclaimStreak()
    {
        var lastKnownProgressDay = DbhDataManager.instance.GetCurrentProgress();
        // Stores the current progress as the saved progress, which keeps the streak instead of
        // dropping back to a checkpoint.
        DbhDataManager.instance.DbhData.SetDbhDataProgress(lastKnownProgressDay);

        var dbhGame = DbhDataManager.instance.DbhSpGame;
        // If the single-player game lacks either its game id or its temp id, a new daily game is
        // created.
        if (string.IsNullOrEmpty(dbhGame.GameId) || string.IsNullOrEmpty(dbhGame.TempId))
        {
            dbhGame = DbhDataManager.instance.CreateDailyBingoHuntGame();
        }

        DbhDataManager.instance.DbhData.SetActionDoneOnPopup(true);
        DbhDataManager.instance.DbhData.SetPopupViewed(false);
    }

    public override void HardwareBackButtonPressed()
    {
        // Raised before the base close, so every close path, including reclaim, reports
        // OnDbhStreakPopupClosed.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnDbhStreakPopupClosed);
        base.HardwareBackButtonPressed();
    }
    #endregion
}
