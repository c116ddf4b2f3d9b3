/*
 * Decides when the refill-coins popup may appear, and runs the popup once shown. Eligibility
 * requires the experiment flag, ads being available, at least 15 turns, a game past round 0, and
 * no showing of either refill popup earlier on the same calendar date. PostShow records the
 * display time that this gate reads. PostShow also stores the game id that the watch-now click
 * reuses for tracking.
 */
using System;
using ZallaVan;
using WELREREN;
using UnityEngine;

public class RefillCoinsPopupNew : BaseDealsAndSalesPopup
{
	[SerializeField] private AssetBundleReference<Sprite> _videoOwlSprite;
	[SerializeField] private AssetBundleReference<Sprite> _coinStackSprite;
	[SerializeField] private AssetBundleReference<Sprite> _raysSprite;

	[SerializeField] private WELRERENImage _videoOwlImage;
	[SerializeField] private WELRERENImage[] _coinStackImages;
	[SerializeField] private WELRERENImage _raysImage;

	/// <summary>
	/// A player with 14 turns is blocked, and a player with 15 turns may see the popup.
	/// </summary>
	private const int MOVES_TO_UNLOCK_REFILL_COINS_POPUP = 15;

	public static bool CheckPopupRequirements()
	{
		return Experiments.PopupUi >= 1 && CanShowPopupOnGameboard();
	}

	public static bool CanShowPopupOnGameboard()
	{
		if (CanShowPopup() && StateMachine.StateMachineManager.Instance != null &&
		    StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null &&
		    StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo >= 1 &&
		    LastScreenShownTimes.Instance != null)
		{
			long lastDisplayDate =
				LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RefillCoinsPopupNew>();
			// Takes the later of the two refill popups' last display times, so showing either one
			// counts.
			if (LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RefillCoinsPopup>() >
			    lastDisplayDate)
			{
				lastDisplayDate = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RefillCoinsPopup>();
			}
		
			DateTime nowTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;
			DateTime lastTriggerTime = PSUtil.ConvertTimestampToDateTime(lastDisplayDate).Date;
		
			// Only the date parts are compared, so the popup shows at most once per calendar date.
			// A popup shown late yesterday allows one shortly after midnight today.
			return nowTime > lastTriggerTime;
		}

		return false;
	}

	public override WellaLor.BaseScreen Initialize(params object[] parameters)
	{
		// Uses the same "w2e_available" key as the popup's own counters, assigned before the base
		// initialization runs.
		trackO = "w2e_available";
		return base.Initialize(parameters);
	}

	public static bool CanShowPopup()
	{
		bool canShow = true;
		if (Experiments.PopupInterruptionsExp == 1)
		{
			// Under interruption experiment 1, the popup is blocked on top of the bingo hunt
			// gameboard and on the install day.
			if (PSScreenManager.GetTopMostTweenedScreen() is DbhGameboardScreen ||
			    Game.GameInstance.CalculateDaysSinceInstall() == 0)
			{
				canShow = false;
			}
		}

		return canShow && GamesAdsManager.instance != null && GamesAdsManager.instance.CanWatchW2EAdOnStoreScreen() &&
		       !(Game.GameInstance.TotalTurnCount < MOVES_TO_UNLOCK_REFILL_COINS_POPUP);
	}

	public override void PostShow()
	{
		if (LastScreenShownTimes.Instance != null)
		{
			// Writes the timestamp that CanShowPopupOnGameboard reads, which blocks any further
			// showing on the same date.
			LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<RefillCoinsPopupNew>(PSUtil.GetCurrentTimestamp());
		}
		_videoOwlImage.sprite = _videoOwlSprite.GetAsset();

		foreach (WELRERENImage coinStackImage in _coinStackImages)
		{
			coinStackImage.sprite = _coinStackSprite.GetAsset();
		}

		_raysImage.sprite = _raysSprite.GetAsset();

		if (StateMachine.StateMachineManager.Instance != null &&
			StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
		{
			// Stays empty when no game is being played. The watch-now counter then also sends an
			// empty id.
			_gameIDForTracking = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
		}
		
		Track.TrackCounter("dialog",_gameIDForTracking, "", "w2e_available", "view", "", "", "", "");
	}

	public void WatchNowButtonClicked()
	{
		Track.TrackCounter("dialog", _gameIDForTracking, "", "w2e_available", "watch_now", "", "", "", "");
		// Hides the popup before the store screen opens with the same tracking source.
		CheckHide();
		UIController.instance.ShowStoreScreen(false, "w2e_available");
	}

	private String _gameIDForTracking = "";
}
