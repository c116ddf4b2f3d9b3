/*
 * Shows a popup that lists the day's quests as animated panels, records view and close tracking
 * events, and closes itself after a countdown unless the player claims a reward. Initialize reads
 * the auto-popup flag and tracking source, stamps the date string and caches the holder's layout
 * components. PostShow uses that state to build one panel per entry in QuestCenterController's
 * daily quest list, stagger their entrance, start the auto-close countdown and register the
 * end-of-day timer text, so Initialize must run first. Panel events set _cancelAutoClose and
 * trigger the hand and highlight animations, which reschedule CheckHide. OutroAnimation runs the
 * hide coroutine, and DoBeforeHide stops the countdown and sends a close or auto_close event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ObsaRio.MetricMonitoring;
using WELREREN;
using WellaLor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using common_infra.Unity.Sytezo.DataModels;
using MetricMonitoring;
using ObsaRioCommonInfra;
using ObsaRioCommonInfra.Unity;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class DailyQuestPopup : PopupScreen
{
	/// <summary>
	/// Raised with true at the end of PostShow and with false once the outro sequence finishes.
	/// </summary>
	public static Action<bool> OnDailyQuestPopupShown;
	
	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField] private CanvasGroup mainCanvasGroup;
	[SerializeField] private CoinsCounter coinsCounterObj;
	[SerializeField] private Transform dailyQuestPanelHolder;
	[SerializeField] private RectTransform _dqPanelsBG;
	[SerializeField] private WELRERENText _dailyQuestTimerText;
	[SerializeField] private CanvasGroup closeButton;

	private const string STREAK_CALENDAR_PREFAB    = "StreakCalendar";
	private const string DAILY_QUEST_PANEL_PREFAB  = "DailyQuestPanel";
	/// <summary>
	/// World-space shift applied to the panel holder only when the HUD quest center button exists;
	/// -25 moves it 25 units down.
	/// </summary>
	private const float HOLDER_Y_OFFSET            = -25f;
	/// <summary>
	/// Seconds used both as the auto-close countdown in AutoClaimRewardCoroutine and as the
	/// CheckHide delay while claimable quests remain.
	/// </summary>
	private const float AUTO_HIDE_TIME             = 7f;
	
	/// <summary>
	/// Panel i starts its entrance at i * 0.15 s, so with three panels the last starts at 0.3 s and
	/// settles at 0.8 s.
	/// </summary>
	private const float DQ_PANEL_SHOW_DELAY        = 0.15f;
	private const float DQ_PANEL_SHOW_DURATION     = 0.5f;
	private const float DQ_PANELS_BG_FADE_IN_DURATION =0.35f;
	private const float DQ_PANELS_BG_FADE_OUT_DURATION =0.25f;
	private const float DQ_PANEL_HIDE_DELAY        = 0.1f;
	private const float DQ_PANEL_HIDE_DURATION     = 0.3f;
	private const float DQ_PANEL_HIDE_OFFSET_Y     = 200f;
	private const float MAIN_CANVAS_HIDE_DURATION  = 0.35f;

	private GameObject streakCalendarPrefab;
	private DailyQuestPanel dailyQuestPanelPrefab;
	private List<DailyQuestPanel> _dailyQuestPanels;
	private VerticalLayoutGroup _verticalLayoutGroup;
	private ContentSizeFitter _contentSizeFitter;
	/// <summary>
	/// _trackS is the tracking source passed to Initialize; _trackC is the current date as
	/// yyyy-MM-dd, and both are passed to every panel and tracking call.
	/// </summary>
	private string _trackS;
	private string _trackC;

	public GameObject StreakCalendarPrefabGetter
	{
		// Loaded lazily and cached; if loading returns null the field stays null and the next get
		// tries again.
		get
		{
			if (streakCalendarPrefab == null)
			{
				streakCalendarPrefab = (GameObject) WordOnAssetLoader.LoadAsset(streakCalendarPrefab,PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, STREAK_CALENDAR_PREFAB, "dailyquest", false);
			}

			return streakCalendarPrefab;
		}
	}

	public DailyQuestPanel DailyQuestPanelPrefab
	{
		// Yields null when the asset cannot be loaded or has no DailyQuestPanel component.
		get
		{
			if (dailyQuestPanelPrefab == null)
			{
				var prefab = (GameObject) WordOnAssetLoader.LoadAsset(dailyQuestPanelPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, DAILY_QUEST_PANEL_PREFAB, "dailyquest", false);
				dailyQuestPanelPrefab = prefab != null ? prefab.GetComponent<DailyQuestPanel>() : null;
			}

			return dailyQuestPanelPrefab;
		}
	}

	public static void RaiseOnDailyQuestPopupShown(bool dailyQuestPopupShown)
	{
		OnDailyQuestPopupShown?.Invoke(dailyQuestPopupShown);
	}

	/// <summary>
	/// Returns false whenever the HomeScreenRevamp experiment value is nonzero; otherwise
	/// QuestCenterController decides.
	/// </summary>
	public static bool CheckPopupRequirements()
	{
		if (Experiments.HomeScreenRevamp != 0)
			return false;

		return QuestCenterController.instance.CanShowDailyQuestAutoPopup();
	}

	/// <summary>
	/// Builds the array Initialize reads: index 0 is the auto-popup flag and index 1 the tracking
	/// source. These are true and "auto_intro" when an auto popup is allowed, otherwise false and
	/// "".
	/// </summary>
	public static object[] GetInitParameters()
	{
		string trackS = "";
		bool isGameboardAutoPopup = false;
		if (QuestCenterController.instance != null && QuestCenterController.instance.CanShowDailyQuestAutoPopup())
		{
			trackS = "auto_intro";
			isGameboardAutoPopup = true;
		}

		return new object[] { isGameboardAutoPopup, trackS };
	}
	
	/// <summary>
	/// Missing or wrongly typed parameters leave the flag false and _trackS holding its previous
	/// value.
	/// </summary>
	public override BaseScreen Initialize(params object[] parameters)
	{
		_isGameboardAutoPopup = false;
		if (parameters != null)
		{
			if (parameters.Length >= 1 && parameters[0] is bool)
			{
				_isGameboardAutoPopup = (bool) parameters[0];
			}
			
			if (parameters.Length >= 2 && parameters[1] is string)
			{
				_trackS = (string) parameters[1];
			}
		}

		// Only auto popups record this timestamp as the last time DailyQuestPopup was shown.
		long timestamp = PSUtil.GetCurrentTimestamp();
		if (_isGameboardAutoPopup)
		{
			LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<DailyQuestPopup>(timestamp);
			EngagementMetrics.Instance.OnQuestCenterGameboardButtonInteracted();
		}
		_trackC = PSUtil.ConvertTimestampToDateTime(timestamp).ToString("yyyy-MM-dd");

		_verticalLayoutGroup = dailyQuestPanelHolder.GetComponent<VerticalLayoutGroup>();
		_contentSizeFitter = dailyQuestPanelHolder.GetComponent<ContentSizeFitter>();
		
		// Resets the countdown flags on each Initialize so that countdown state from a previous
		// showing does not carry over.
		_isPlayingAutoClaimFlow = false;
		_fireAutoClaimFlowImmediately = false;

		GameboardTopHUDQuestCenterButton.RaiseOnHighlightButton(true);
		
		return base.Initialize(parameters);
	}

	private void OnEnable()
	{
		// These static panel events are unsubscribed in OnDestroy.
		DailyQuestPanel.OnClaimButtonClicked += ClaimButtonClicked;
		DailyQuestPanel.OnClaimAnimationComplete += ClaimAnimationCompleted;
	}
	
	private void OnDestroy()
	{
		DailyQuestPanel.OnClaimButtonClicked -= ClaimButtonClicked;
		DailyQuestPanel.OnClaimAnimationComplete -= ClaimAnimationCompleted;
	}

	/// <summary>
	/// Clears the shared lock that blocks ClosePopup, moves the hand prompt to the next claimable
	/// panel, then re-evaluates the highlight and the auto-hide timing.
	/// </summary>
	private void ClaimAnimationCompleted()
	{
		isAnimationInProgress = false;
		CheckAndShowHandAndClaimButtonAnimation();
		CheckAndShowPanelHighlightAnimation();
	}

	/// <summary>
	/// Counts panels that are completed but unclaimed, and finds the first panel that is neither.
	/// Example: with one claimable panel and one incomplete panel the count is 1, so CheckHide is
	/// rescheduled for 7 s. With no claimable panels, the first incomplete panel is highlighted
	/// while holding the ClosePopup lock, and CheckHide runs 1 s later only if a claim was clicked.
	/// </summary>
	private void CheckAndShowPanelHighlightAnimation()
	{
		DailyQuestPanel firstIncompletePanel = null;
		int completedTaskCount = 0;
		foreach (var dailyQuestPanel in _dailyQuestPanels)
		{
			if (dailyQuestPanel.IsTaskCompleted && !dailyQuestPanel.HasClaimedReward)
			{
				completedTaskCount++;
			} else if (!dailyQuestPanel.IsTaskCompleted && !dailyQuestPanel.HasClaimedReward)
			{
				if (firstIncompletePanel == null)
					firstIncompletePanel = dailyQuestPanel;
			}
		}

		if (completedTaskCount == 0)
		{
			if (firstIncompletePanel != null)
			{
				isAnimationInProgress = true;
				firstIncompletePanel.PlayPanelHighlightAnimation(
					()=>
					{
						isAnimationInProgress = false;
						if (_cancelAutoClose)
						{
							Invoke(nameof(CheckHide), 1f);
						}
					});
			}
			else
			{
				Invoke(nameof(CheckHide), 1f);
			}
		}
		else
		{
			// Cancelling first keeps a single pending CheckHide, restarting the 7 s window after
			// each claim.
			if (IsInvoking(nameof(CheckHide)))
			{
				CancelInvoke(nameof(CheckHide));
			}
			
			Invoke(nameof(CheckHide),AUTO_HIDE_TIME);
		}
	}

	private void ClaimButtonClicked()
	{
		// Stops AutoClaimRewardCoroutine from closing the popup and lets the highlight callback
		// close it instead.
		_cancelAutoClose = true;
	}

	/// <summary>
	/// Panels must exist before DisplayQuestPanels and the hand animation iterate
	/// _dailyQuestPanels, and the holder offset is applied before panels are added under it.
	/// </summary>
	public override void PostShow()
	{
		base.PostShow();
		CheckAndShowStreakCalender();
		CheckAndSetHolderOffset();
		SetupDailyQuestPanels();
		StartCoroutine(DisplayQuestPanels());
		CheckAndRunAutoClaimFlow();
		coinsCounterObj.Init();
		SendViewTracking();
		SetupTimer();
		CheckAndShowHandAndClaimButtonAnimation();
		CheckAndShowCloseButton();
		RaiseOnDailyQuestPopupShown(true);
	}

	private void CheckAndShowCloseButton()
	{
		closeButton.alpha = 0f;
		// The close button becomes visible only after a 2 s delay and a 0.5 s fade.
		closeButton.DOFade(1f, 0.5f).SetDelay(2f);
	}

	private void CheckAndShowHandAndClaimButtonAnimation()
	{
		foreach (var dailyQuestPanel in _dailyQuestPanels)
		{
			if (dailyQuestPanel.IsTaskCompleted && !dailyQuestPanel.HasClaimedReward)
			{
				dailyQuestPanel.PlayHandAndClaimButtonAnimation();
				break;
			}	
		}
	}

	private void SendViewTracking()
	{
		// For the auto_complete source, sends one view event per completed quest with its questId;
		// any other source sends a single view event.
		if (_trackS == "auto_complete")
		{
			List<QuestViewData> questList = new List<QuestViewData>(QuestCenterController.instance.DailyQuestList);
			int listSize = questList.Count;
			for (int i = 0; i < listSize; i++)
			{
				var quest = questList[i];
				if (quest.status == (int)QuestViewData.CompositeStatus.COMPLETED)
				{
					Track.TrackCounter("dialog", "", _trackC, "daily_quest", "view", _trackS, quest.questId);
				}
			}
		}
		else
		{
			Track.TrackCounter("dialog", "", _trackC, "daily_quest", "view", _trackS);
		}
	}

	public override void IntroAnimation()
	{
		mainCanvasGroup.alpha = 0f;
		mainCanvasGroup.DOFade(1f, 0.5f);
	}

	public override void OutroAnimation(Action outroCallback)
	{
		// Appended to the caller's callback, so these run after it once the hide sequence ends.
		outroCallback += () =>
		{
			GameboardTopHUDQuestCenterButton.RaiseOnHighlightButton(false);
			RaiseOnDailyQuestPopupShown(false);
		};
		StartCoroutine(HideQuestPanels(outroCallback));
	}

	private bool _manualClose = false;
	private bool _cancelAutoClose = false;

	public override void DoBeforeHide()
	{
		if (_autoClaimCoroutine != null)
		{
			StopCoroutine(_autoClaimCoroutine);
		}
		
		string trackK = "close";
		// _manualClose is set only by ClosePopup, so any other path counts as auto_close.
		if (!_manualClose)
		{
			trackK = "auto_close";
		}

		// Stops the countdown text updates registered in SetupTimer.
		TimeManager.Instance.UnregisterUpdatedTextComponent(_dailyQuestTimerText);
		Track.TrackCounter("dialog", "", _trackC, "daily_quest", trackK, _trackS);
		
		base.DoBeforeHide();
	}
	
	private void CheckAndShowStreakCalender()
	{
	}

	private void CheckAndSetHolderOffset()
	{
		if (GameboardTopHUD.Instance != null && GameboardTopHUD.Instance.QuestCenterButtonTransform != null)
		{
			Vector2 pos = dailyQuestPanelHolder.position;
			pos.y += HOLDER_Y_OFFSET;
			dailyQuestPanelHolder.transform.position = pos;
		}
	}
	
	private void SetupDailyQuestPanels()
	{
		_dailyQuestPanels = new List<DailyQuestPanel>();
		List<QuestViewData> questList = new List<QuestViewData>(QuestCenterController.instance.DailyQuestList);
		int listSize = questList.Count;
		for (int i = 0; i < listSize; i++)
		{
			var panel = Instantiate(DailyQuestPanelPrefab, dailyQuestPanelHolder);
			panel.Init(questList[i], coinsCounterObj, _trackC, _trackS);
			_dailyQuestPanels.Add(panel);
		}
	}

	private IEnumerator DisplayQuestPanels()
	{
		// Waits a frame so the layout group has placed the panels, then disables layout so it does
		// not override the tweened positions until the sequence completes.
		yield return new WaitForEndOfFrame();
		_contentSizeFitter.enabled = false;
		_verticalLayoutGroup.enabled = false;
			
		Sequence showPanelSequence = DOTween.Sequence();
		var bgRect = _dqPanelsBG.rect;
		var offset = _dqPanelsBG.offsetMin;
		// Raises the background's bottom edge to half its height, then tweens it back to 0. For
		// example, a height of 400 goes from 200 to 0 over 0.35 s.
		_dqPanelsBG.offsetMin = new Vector2(offset.x, bgRect.height / 2f);

		int maxPanels = _dailyQuestPanels.Count;
		for (int i = 0; i < maxPanels; i++)
		{
			var panel = _dailyQuestPanels[i];
			var pos = panel.RectTransform.anchoredPosition;
			var finalPosY = pos.y;
			// Each panel starts one panel height above its layout position and drops back with an
			// OutBack ease.
			pos.y += panel.RectTransform.sizeDelta.y;
			panel.RectTransform.anchoredPosition = pos;

			panel.CanvasGroup.alpha = 0f;
			showPanelSequence.Insert(i * DQ_PANEL_SHOW_DELAY, panel.CanvasGroup.DOFade(1f, DQ_PANEL_SHOW_DURATION));
			showPanelSequence.Insert(i * DQ_PANEL_SHOW_DELAY, panel.RectTransform.DOAnchorPosY(finalPosY, DQ_PANEL_SHOW_DURATION).SetEase(Ease.OutBack));
		}
			
		yield return new WaitForEndOfFrame();
		DOTween.To(() => _dqPanelsBG.offsetMin, x => _dqPanelsBG.offsetMin = x,
			new Vector2(offset.x, 0), DQ_PANELS_BG_FADE_IN_DURATION);
		yield return showPanelSequence.WaitForCompletion();
		_verticalLayoutGroup.enabled = true;
		_contentSizeFitter.enabled = true;
	}

	private IEnumerator HideQuestPanels(Action onComplete)
	{
		yield return new WaitForEndOfFrame();
		_contentSizeFitter.enabled = false;
		_verticalLayoutGroup.enabled = false;
			
		Sequence hidePanelSequence = DOTween.Sequence();

		// Panels 1 to n-1 slide to panel 0's y and fade from time 0. At 0.1 s panel 0 rises 200
		// units and fades while the background shrinks and the whole canvas fades. With no panels
		// the sequence is killed at once, so onComplete still runs.
		if (_dailyQuestPanels.Count > 0)
		{
			var finalPosY = _dailyQuestPanels[0].RectTransform.anchoredPosition.y;
			int maxPanels = _dailyQuestPanels.Count;
			for (int i = maxPanels - 1; i > 0; i--)
			{
				var panel = _dailyQuestPanels[i];
				hidePanelSequence.Insert(0,panel.CanvasGroup.DOFade(0f, DQ_PANEL_HIDE_DURATION));
				hidePanelSequence.Insert(0,panel.RectTransform.DOAnchorPosY(finalPosY, DQ_PANEL_HIDE_DURATION).SetEase(Ease.InOutCubic));
			}

			hidePanelSequence.Insert(DQ_PANEL_HIDE_DELAY,
				_dailyQuestPanels[0].RectTransform.DOAnchorPosY(finalPosY + DQ_PANEL_HIDE_OFFSET_Y, DQ_PANEL_HIDE_DURATION)
					.SetEase(Ease.InCubic));
			hidePanelSequence.Insert(DQ_PANEL_HIDE_DELAY, _dailyQuestPanels[0].CanvasGroup.DOFade(0f, DQ_PANEL_HIDE_DURATION));

			var bgRect = _dqPanelsBG.rect;
			var offset = _dqPanelsBG.offsetMin;
			hidePanelSequence.Insert(DQ_PANEL_HIDE_DELAY, DOTween.To(() => _dqPanelsBG.offsetMin, x => _dqPanelsBG.offsetMin = x,
				new Vector2(offset.x, bgRect.height / 2f), DQ_PANELS_BG_FADE_OUT_DURATION));
			hidePanelSequence.Insert(DQ_PANEL_HIDE_DELAY, mainCanvasGroup.DOFade(0f, MAIN_CANVAS_HIDE_DURATION));
		}
		else
		{
			hidePanelSequence.Kill();
		}

		// DOTween's default auto-kill kills the sequence when it completes, which ends this wait.
		yield return hidePanelSequence.WaitForKill();
		_verticalLayoutGroup.enabled = true;
		_contentSizeFitter.enabled = true;
		onComplete?.Invoke();
	}

	private bool _isGameboardAutoPopup;
	private bool _isPlayingAutoClaimFlow;
	private float _timeSinceAutoClaimFlowStarted;
	private bool _fireAutoClaimFlowImmediately;
	private Coroutine _autoClaimCoroutine;

	/// <summary>
	/// startImmediately makes a running countdown exit on its next frame; while one is running, no
	/// second countdown is started.
	/// </summary>
	private void CheckAndRunAutoClaimFlow(bool startImmediately = false)
	{
		if (startImmediately)
		{
			_fireAutoClaimFlowImmediately = true;
		}
		if (_isPlayingAutoClaimFlow) return; 
		_autoClaimCoroutine = StartCoroutine(AutoClaimRewardCoroutine(() => CheckHide()));
	}
	
	/// <summary>
	/// Accumulates Time.deltaTime until it exceeds 7 s, or stops early when forced, then calls
	/// onComplete (CheckHide) unless a claim was clicked.
	/// </summary>
	private IEnumerator AutoClaimRewardCoroutine(Action onComplete)
	{
		_isPlayingAutoClaimFlow = true;
		_timeSinceAutoClaimFlowStarted = 0f;

		while (_timeSinceAutoClaimFlowStarted <= AUTO_HIDE_TIME)
		{
			if (_fireAutoClaimFlowImmediately) break;
			_timeSinceAutoClaimFlowStarted += Time.deltaTime;
			yield return null;
		}

		_isPlayingAutoClaimFlow = false;
		_autoClaimCoroutine = null;
		
		if (_cancelAutoClose)
		{
			// Dropping the callback leaves closing to the highlight path in
			// CheckAndShowPanelHighlightAnimation.
			onComplete = null;
		}
		
		onComplete?.Invoke();
	}
	
	
	public void ClosePopup()
	{
		// Ignored while a panel highlight or claim animation holds the shared lock.
		if (isAnimationInProgress) return;
		
		_manualClose = true;
		SoundController.instance.PlayTapSound();
		CheckHide();
	}
	
	/// <summary>
	/// Static, so it is shared by every instance; it is set by the highlight and cleared when a
	/// claim animation completes or the highlight finishes.
	/// </summary>
	public static bool isAnimationInProgress = false;

	private void SetupTimer()
	{
		// The timer counts down to the end-of-day timestamp and shows it in the HMSNoExtensions
		// format.
		long nowTimestamp = PSUtil.GetEODTimestamp();
		TimeManager.Instance.RegisterTextComponentToBeUpdated(_dailyQuestTimerText, nowTimestamp, TimeManager.TimerFormat.HMSNoExtensions);
	}
}
