/*
 * Shows a popup listing today's daily quests as animated panels, auto-closes it after a short
 * delay unless the player starts claiming rewards, and sends view and close tracking events.
 * Initialize reads an auto-popup flag and a tracking source, which GetInitParameters builds in the
 * same order. PostShow then builds one panel per quest, staggers them into view, arms the
 * auto-hide timer and the end-of-day countdown, and points the hand animation at a claimable
 * panel. Static events from DailyQuestPanelV2 drive the claim flow: a click cancels auto-close,
 * and the end of a claim animation re-evaluates which panel to highlight and when CheckHide runs.
 * The static _isAnimationInProgress flag blocks both manual and auto close while a highlight
 * plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using common_infra.Unity.Sytezo.DataModels;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestPopupV2 : BaseDealsAndSalesPopup
{
    /// <summary>
    /// Copies the static event into a local so the null check and the call see the same delegate
    /// even if a listener unsubscribes in between.
    /// </summary>
    private static void RaiseOnDailyQuestPopupShown(bool dailyQuestPopupShown)
    {
        Action<bool> shown = DailyQuestPopupV2.OnDailyQuestPopupShown;
        if (shown == null)
        {
            return;
        }

        shown(dailyQuestPopupShown);
    }
    
    [Space]
    [Header("GAME OBJECT REFERENCES")]
    [SerializeField] private CanvasGroup mainCanvasGroup;
    [SerializeField] private Transform dailyQuestPanelHolder;
    [SerializeField] private RectTransform dqPanelsBg;
    [SerializeField] private WELRERENText dailyQuestTimerText;
    [SerializeField] private CanvasGroup closeButton;
    [SerializeField] private Transform promptTransform;
    [SerializeField] private VerticalLayoutGroup _verticalLayoutGroup;
    [SerializeField] private ContentSizeFitter _contentSizeFitter;
    [SerializeField] private RectTransform _popupBodyRectTransform;
    [SerializeField] private RectTransform _timerRectTransform;
    [SerializeField] private GameObject _crossButton;
    [SerializeField] private GameObject _crossButtonV2;
    [SerializeField] private AssetBundleReference<GameObject> dailyQuestPanelPrefab;
    [SerializeField] private AssetBundleReference<GameObject> questPromptV2;

    /// <summary>
    /// Used both as an offset added to PSUtil.GetCurrentTimestamp for the TimeManager auto-hide and
    /// as a delay in seconds for Invoke(CheckHide).
    /// </summary>
    private const long AUTO_HIDE_TIME = 7;
    private const float DQ_PANEL_SHOW_DELAY = 0.15f;
    private const float DQ_PANEL_SHOW_DURATION = 0.5f;
    private const float DQ_PANELS_BG_FADE_IN_DURATION = 0.35f;
    private const float DQ_PANELS_BG_FADE_OUT_DURATION = 0.25f;
    private const float DQ_PANEL_HIDE_DELAY = 0.1f;
    private const float DQ_PANEL_HIDE_DURATION = 0.3f;
    private const float DQ_PANEL_HIDE_OFFSET_Y = 200;
    private const float MAIN_CANVAS_HIDE_DURATION = 0.35f;
    private const int PANEL_WIDTH = 1000;
    private const float TIMER_POS_OFFSET = 21;

    private List<DailyQuestPanelV2> _dailyQuestPanels = null;

    /// <summary>
    /// Static, so the value is shared by every instance and survives between openings. It is set
    /// while a panel highlight plays and cleared when a claim animation or the highlight finishes.
    /// </summary>
    private static bool _isAnimationInProgress = false;
    private bool _isGameBoardAutoPopup = false;
    private string _trackS;
    private string _trackC;
    /// <summary>
    /// Decides whether DoBeforeHide tracks "close" or "auto_close"; only ClosePopup sets it.
    /// </summary>
    private bool _manualClose = false;
    /// <summary>
    /// Set by a claim click and never cleared here. AutoClosePopup is skipped while it is set, and
    /// the highlight callback only schedules CheckHide when it is set.
    /// </summary>
    private bool _cancelAutoClose = false;

    private QuestPromptV2 _questPrompt = null;
    /// <summary>
    /// Kept so DoBeforeHide can unregister the same TimeManager callback it registered.
    /// </summary>
    private long _autoHideTimestamp;
    public static Action<bool> OnDailyQuestPopupShown;

    public static bool CheckPopupRequirements()
    {
        return QuestCenterController.instance.CanShowDailyQuestAutoPopup();
    }

    /// <summary>
    /// The array order {isAuto, trackS} must match the indices Initialize reads. When the
    /// controller is missing or no auto popup is allowed, the result is {false, ""}.
    /// </summary>
    public static object[] GetInitParameters()
    {
        string trackS = "";
        bool isAuto = false;
        if (QuestCenterController.instance != null && QuestCenterController.instance.CanShowDailyQuestAutoPopup())
        {
            trackS = "auto_intro";
            isAuto = true;
        }

        object[] initParameters = { isAuto, trackS };
        return initParameters;
    }

    /// <summary>
    /// A missing or wrongly typed entry leaves the default: _isGameBoardAutoPopup falls back to
    /// false, while _trackS keeps whatever it already held.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        _isGameBoardAutoPopup = false;
        // Parameters are expected to come in order of index 0 and 1 i.e. _isGameBoardAutoPopup and _trackS.
        if (parameters != null)
        {
            if (parameters.Length >= 1 && parameters[0] is bool)
            {
                _isGameBoardAutoPopup = (bool)parameters[0];
            }

            if (parameters.Length >= 2 && parameters[1] is string)
            {
                _trackS = (string)parameters[1];
            }
        }

        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        // Only the auto popup records its shown time and counts as a quest-center button
        // interaction.
        if (_isGameBoardAutoPopup)
        {
            LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<DailyQuestPopupV2>(currentTimestamp, false);
            EngagementMetrics.Instance.OnQuestCenterGameboardButtonInteracted();
        }

        // The date string is reused as a field in every Track call and is handed to each panel.
        _trackC = PSUtil.ConvertTimestampToDateTime(currentTimestamp).ToString("yyyy-MM-dd");
        GameboardTopHUDQuestCenterButton.RaiseOnHighlightButton(true);
        trackO = "daily_quest";
        
        return base.Initialize(parameters);
    }
    
    private void OnEnable()
    {
        DailyQuestPanelV2.OnClaimButtonClicked += ClaimButtonClicked;
        DailyQuestPanelV2.OnClaimAnimationComplete += ClaimAnimationCompleted;
    }

    private void OnDestroy()
    {
        DailyQuestPanelV2.OnClaimButtonClicked -= ClaimButtonClicked;
        DailyQuestPanelV2.OnClaimAnimationComplete -= ClaimAnimationCompleted;
    }

    /// <summary>
    /// Clears the coin-counter highlight turned on by ClaimButtonClicked, then recomputes which
    /// panel should get the hand or the highlight.
    /// </summary>
    void ClaimAnimationCompleted()
    {
        _isAnimationInProgress = false;
        CoinsCounter.RaiseOnHighlightCoinsCounter(false);
        CheckAndShowHandAnimation();
        CheckAndShowPanelHighlightAnimation();
    }

    /// <summary>
    /// Counts panels that are completed but unclaimed and remembers the first one that is not yet
    /// completed. For example, with panels (claimed, completed-unclaimed, incomplete) the count is
    /// 1, so the 7-second close timer restarts. With (claimed, incomplete) the incomplete panel is
    /// highlighted. With all panels claimed, CheckHide runs after 1 second.
    /// </summary>
    void CheckAndShowPanelHighlightAnimation()
    {
        DailyQuestPanelV2 targetPanel = null;
        // Count of completed and unclaimed panels
        int readyForClaimCount = 0;

        // Relies on SetupDailyQuestPanels having filled the list.
        foreach (var panel in _dailyQuestPanels)
        {
            if (panel.IsTaskCompleted && !panel.HasClaimedReward)
            {
                readyForClaimCount++;
            }
            else
            {
                if (!panel.IsTaskCompleted && !panel.HasClaimedReward)
                {
                    if (targetPanel == null)
                    {
                        targetPanel = panel;
                    }
                }
            }
        }

        if (readyForClaimCount == 0)
        {
            if (targetPanel != null)
            {
                _isAnimationInProgress = true;
                targetPanel.PlayPanelHighlightAnimation(() =>
                {
                    // Close popup after animation is complete
                    _isAnimationInProgress = false;
                    if (_cancelAutoClose)
                    {
                        Invoke(nameof(CheckHide), 1);
                    }
                });
            }
            else
            {
                Invoke(nameof(CheckHide), 1);
            }
        }
        else
        {
            // Reset auto close timer for user to claim all rewards
            if (IsInvoking(nameof(CheckHide)))
            {
                CancelInvoke(nameof(CheckHide));
            }

            Invoke(nameof(CheckHide), AUTO_HIDE_TIME);
        }
    }

    private void ClaimButtonClicked()
    {
        // User has interacted with the popup section. Cancelling auto close.
        _cancelAutoClose = true;
        // Turned off again in ClaimAnimationCompleted.
        CoinsCounter.RaiseOnHighlightCoinsCounter(true);
    }

    /// <summary>
    /// SetupDailyQuestPanels must run before DisplayQuestPanels and CheckAndShowHandAnimation,
    /// which both iterate _dailyQuestPanels.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();

        SetupUiChangesForPopupStandardization();
        
        SetupDailyQuestPopupPositions();
        
        SetupDailyQuestPanels();
        StartCoroutine(DisplayQuestPanels());
        ScheduleAutoHide();
        SendViewTracking();
        SetupTimer();
        CheckAndShowHandAnimation();
        CheckAndShowCloseButton();

        RaiseOnDailyQuestPopupShown(true);
    }

    /// <summary>
    /// Under any popup UI experiment state other than NoChange, widens the body to 1000, moves the
    /// timer 21 units left and swaps in the second cross button.
    /// </summary>
    private void SetupUiChangesForPopupStandardization()
    {
        if (Experiments.PopupUi == Experiments.PopupUiState.NoChange)
        {
            return;
        }
        
        _popupBodyRectTransform.sizeDelta = new Vector2(PANEL_WIDTH, _popupBodyRectTransform.sizeDelta.y);

        Vector2 anchoredPosition = _timerRectTransform.anchoredPosition;
        _timerRectTransform.anchoredPosition = new Vector2(anchoredPosition.x - TIMER_POS_OFFSET, anchoredPosition.y);
                
        _crossButton.SetActive(false);
        _crossButtonV2.SetActive(true);
    }

    /// <summary>
    /// Places the panel background 500 units below the coins counter. It requires the topmost
    /// tweened screen to be a GameboardScreen; otherwise gameboardScreen is null and reading
    /// CoinsCounterObj throws.
    /// </summary>
    private void SetupDailyQuestPopupPositions()
    {
        TweenedScreen topScreen = PSScreenManager.GetTopMostTweenedScreen();
        GameboardScreen gameboardScreen = topScreen is GameboardScreen ? (topScreen as GameboardScreen) : null;
        Vector3 coinsCounterPostion = gameboardScreen.CoinsCounterObj.transform.position;
        
        float aspectRatio = PSUtil.GetAspectRatio();
        // Below 0.56 the gap is scaled by the popup canvas scale factor, so a factor of 2 gives
        // 1000; otherwise the raw 500 is used.
        if (aspectRatio < 0.56f)
        {
            float multiple = ScreenManager.Instance.GetPopCanvas().rootCanvas.scaleFactor;
            float yDifference = 500 * multiple;
            dqPanelsBg.transform.position = new Vector3(dqPanelsBg.transform.position.x, coinsCounterPostion.y - yDifference);
        }
        else
        {
            dqPanelsBg.transform.position = new Vector3(dqPanelsBg.transform.position.x, coinsCounterPostion.y - 500);
        }
    }

    private void ScheduleAutoHide()
    {
        _autoHideTimestamp = PSUtil.GetCurrentTimestamp() + AUTO_HIDE_TIME;

        TimeManager.Instance.RegisterForTimeComplete(_autoHideTimestamp, AutoClosePopup);
    }

    /// <summary>
    /// When an animation is running or the user has claimed, closing is left to the Invoke'd
    /// CheckHide or to ClosePopup.
    /// </summary>
    private void AutoClosePopup()
    {
        if (_isAnimationInProgress || _cancelAutoClose)
        {
            return;
        }

        CheckHide();
    }

    private void CheckAndShowCloseButton()
    {
        // The close button starts invisible and fades in over 0.5 seconds after a 2-second delay.
        closeButton.alpha = 0;
        closeButton.DOFade(1, 0.5f).SetDelay(2f);
    }

    private void CheckAndShowHandAnimation()
    {
        // Only the first completed, unclaimed panel gets the hand; the loop stops there.
        foreach (var panel in _dailyQuestPanels)
        {
            if (panel.IsTaskCompleted && !panel.HasClaimedReward)
            {
                panel.PlayHandAnimation();
                break;
            }
        }
    }

    private void SendViewTracking()
    {
        // For "auto_complete", sends one view event per quest with Completed status, carrying its
        // quest id. Any other source sends a single event without an id.
        if (_trackS == "auto_complete")
        {
            var completedQuests = new List<QuestViewData>(QuestCenterController.instance.DailyQuestList);
            int questCount = completedQuests.Count;
            for (int i = 0; i < questCount; i++)
            {
                QuestViewData quest = completedQuests[i];
                if (quest.status == QuestDataController.QuestStatus.Completed)
                {
                    Track.TrackCounter("dialog", "", _trackC, "daily_quest", "view", _trackS, quest.questId, "", "");
                }
            }
        }
        else
        {
            Track.TrackCounter("dialog", "", _trackC, "daily_quest", "view", _trackS, "", "", "");   
        }
    }

    public override void IntroAnimation()
    {
        // Fade in the main canvas.
        mainCanvasGroup.alpha = 0f;
        mainCanvasGroup.DOFade(1f, 0.5f);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // Delegate combination runs the caller's callback first, then this cleanup, once
        // HideQuestPanels invokes it.
        outroCallback += () =>
        {
            GameboardTopHUDQuestCenterButton.RaiseOnHighlightButton(false);
            RaiseOnDailyQuestPopupShown(false);
        };

        StartCoroutine(HideQuestPanels(outroCallback));
    }

    public override void DoBeforeHide()
    {
        string trackC = "close";
        if (!_manualClose)
        {
            trackC = "auto_close";
        }

        TimeManager.Instance.UnregisterUpdatedTextComponent(dailyQuestTimerText);
        
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        // The time-complete callback is only unregistered while the auto-hide time has not yet
        // been reached.
        if (currentTimestamp < _autoHideTimestamp)
        {
            TimeManager.Instance.UnregisterForTimeComplete(_autoHideTimestamp, AutoClosePopup);   
        }

        Track.TrackCounter("dialog", "", _trackC, "daily_quest", trackC, _trackS, "", "", "");

        base.DoBeforeHide();
    }

    /// <summary>
    /// Builds one panel per entry of DailyQuestList, whatever its status, in list order. That order
    /// sets the stagger in DisplayQuestPanels and which panel leads in HideQuestPanels.
    /// </summary>
    private void SetupDailyQuestPanels()
    {
        _dailyQuestPanels = new List<DailyQuestPanelV2>();
        var completedQuests = new List<QuestViewData>(QuestCenterController.instance.DailyQuestList);
        int questCount = completedQuests.Count;
        for (int i = 0; i < questCount; i++)
        {
            GameObject dailyQuestPanelObj = Instantiate(dailyQuestPanelPrefab.GetAsset(), dailyQuestPanelHolder);
            var dailyQuestPanel = dailyQuestPanelObj.GetComponent<DailyQuestPanelV2>();
            dailyQuestPanel.Init(completedQuests[i], _trackC, _trackS);

            _dailyQuestPanels.Add(dailyQuestPanel);
        }
    }

    private IEnumerator DisplayQuestPanels()
    {
        // Waiting a frame lets the layout group place the panels. Both layout components are then
        // disabled so they don't overwrite the tweened anchored positions.
        yield return new WaitForEndOfFrame();
        
        _contentSizeFitter.enabled = false;
        _verticalLayoutGroup.enabled = false;
        
        Sequence hidePanelsSequence = DOTween.Sequence();

        Rect bgRect = dqPanelsBg.rect;
        Vector2 offset = dqPanelsBg.offsetMin;
        dqPanelsBg.offsetMin = new Vector2(offset.x, bgRect.height / 2);

        int maxPanels = _dailyQuestPanels.Count;
        for (int i = 0; i < maxPanels; i++)
        {
            DailyQuestPanelV2 panel = _dailyQuestPanels[i];
            Vector2 pos = panel.RectTransform.anchoredPosition;
            float finalPosY = pos.y;
            // Each panel starts one panel-height above its laid-out Y, fully transparent, and
            // drops into place. Panel i starts at i*0.15 seconds, so the third one runs from 0.3
            // to 0.8 seconds.
            pos.y = pos.y + panel.RectTransform.sizeDelta.y;
            panel.RectTransform.anchoredPosition = pos;
            panel.CanvasGroup.alpha = 0;

            hidePanelsSequence.Insert(i * DQ_PANEL_SHOW_DELAY, panel.CanvasGroup.DOFade(1f, DQ_PANEL_SHOW_DURATION));
            hidePanelsSequence.Insert(i * DQ_PANEL_SHOW_DELAY, panel.RectTransform.DOAnchorPosY(finalPosY, DQ_PANEL_SHOW_DURATION).SetEase(Ease.OutBack));
        }
        
        yield return new WaitForEndOfFrame();

        DOTween.To(() => dqPanelsBg.offsetMin, x => dqPanelsBg.offsetMin = x, new Vector2(offset.x, offset.y), DQ_PANELS_BG_FADE_IN_DURATION);
        
        // Layout is re-enabled only after every panel tween ends, so the final positions match the
        // layout again.
        yield return hidePanelsSequence.WaitForCompletion();
        
        _verticalLayoutGroup.enabled = true;
        _contentSizeFitter.enabled = true;
    }

    /// <summary>
    /// Panels 1..n-1 slide onto panel 0's Y and fade from time 0. From 0.1 seconds, panel 0 rises
    /// 200 units and fades, the background collapses and the main canvas fades over 0.35 seconds,
    /// so the sequence ends at 0.45 seconds.
    /// </summary>
    private IEnumerator HideQuestPanels(Action onComplete)
    {
        yield return new WaitForEndOfFrame();
        
        _contentSizeFitter.enabled = false;
        _verticalLayoutGroup.enabled = false;
        
        Sequence hidePanelsSequence = DOTween.Sequence();

        if (_dailyQuestPanels.Count > 0)
        {
            float finalPosY = _dailyQuestPanels[0].RectTransform.anchoredPosition.y;
            int maxPanels = _dailyQuestPanels.Count;
            for (int i = maxPanels - 1; i > 0; i--)
            {
                DailyQuestPanelV2 panel = _dailyQuestPanels[i];
                hidePanelsSequence.Insert(0, panel.CanvasGroup.DOFade(0, DQ_PANEL_HIDE_DURATION));
                hidePanelsSequence.Insert(0, panel.RectTransform.DOAnchorPosY(finalPosY, DQ_PANEL_HIDE_DURATION).SetEase(Ease.InOutCubic));
            }

            hidePanelsSequence.Insert(DQ_PANEL_HIDE_DELAY, _dailyQuestPanels[0].RectTransform.DOAnchorPosY(finalPosY + DQ_PANEL_HIDE_OFFSET_Y, DQ_PANEL_HIDE_DURATION).SetEase(Ease.InCubic));
            hidePanelsSequence.Insert(DQ_PANEL_HIDE_DELAY, _dailyQuestPanels[0].CanvasGroup.DOFade(0f, DQ_PANEL_HIDE_DURATION));

            Rect bgRect = dqPanelsBg.rect;
            Vector2 offset = dqPanelsBg.offsetMin;
            hidePanelsSequence.Insert(DQ_PANEL_HIDE_DELAY, DOTween.To(() => dqPanelsBg.offsetMin, x => dqPanelsBg.offsetMin = x, new Vector2(offset.x, bgRect.height / 2), DQ_PANELS_BG_FADE_OUT_DURATION));

            hidePanelsSequence.Insert(DQ_PANEL_HIDE_DELAY, mainCanvasGroup.DOFade(0f, MAIN_CANVAS_HIDE_DURATION));
        }
        else
        {
            // With no panels, the empty sequence is killed at once, so WaitForKill returns and
            // onComplete still runs.
            hidePanelsSequence.Kill();
        }
        
        // DOTween sequences auto-kill on completion by default, so this waits for the whole hide
        // animation.
        yield return hidePanelsSequence.WaitForKill();
        
        _verticalLayoutGroup.enabled = true;
        _contentSizeFitter.enabled = true;

        onComplete?.Invoke();
    }

    public void ClosePopup()
    {
        // Taps are ignored while a highlight animation plays.
        if (_isAnimationInProgress)
        {
            return;
        }
        _manualClose = true;
        SoundController.instance.PlayTapSound();
        CheckHide();
    }

    private void SetupTimer()
    {
        // Update the timer text component
        long eodTimestamp = PSUtil.GetEODTimestamp();
        // Counts down to PSUtil's end-of-day timestamp, with " left" appended to the text.
        TimeManager.Instance.RegisterTextComponentToBeUpdated(dailyQuestTimerText, eodTimestamp, TimeManager.TimerFormat.HMNoSeperator, string.Empty, " left", true, false);
    }

    public void InfoButtonClicked()
    {
        // The prompt is created once and reused on later clicks.
        if (_questPrompt == null)
        {
            GameObject prompt = Instantiate(questPromptV2.GetAsset(), promptTransform);
            _questPrompt = prompt.GetComponent<QuestPromptV2>();
        }

        RectTransform promptRectTranform = _questPrompt.GetComponent<RectTransform>();
        // With a top-left pivot placed at promptTransform's position, the prompt extends down and
        // right from that point. SetParent with worldPositionStays true keeps that spot after it
        // moves to the animation canvas.
        promptRectTranform.SetAnchorPreset(RectTransformTool.AnchorPreset.BottomLeft);
        promptRectTranform.SetPivotPreset(RectTransformTool.PivotPreset.TopLeft);
        promptRectTranform.position = promptTransform.position;

        _questPrompt.transform.SetParent(ScreenManager.GetAnimationCanvasTransform(), true);
        _questPrompt.gameObject.SetActive(true);

        _questPrompt.Init(true);
    }
}
