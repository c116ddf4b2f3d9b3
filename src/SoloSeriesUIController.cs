/*
 * Connects the solo series manager to its screens and popups and builds the labels they show.
 * Awake stores this object in the static instance and subscribes both the series screen and the
 * game-over screen to the manager's level-complete event, and OnDestroy removes those same two
 * handlers. The other methods read state from SoloSeriesManager on each call and either open a
 * screen through PSScreenManager or return display text or a play-button type.
 */
using System;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SoloSeriesUIController : MonoBehaviour
{
	public const string SOLO_BOT_IMAGE_PREFIX = "hd_solo_";

	public const string LEVEL_TEXT = "Level";
	private const string TIMER_END_TEXT = "Ends in";
	private const string TIMER_RESET_TEXT = "Starts in";
	public const string DAILY_SHOWDOWN_TEXT = "Daily Showdown";
	public const string DAILY_SHOWDOWN_RETRY = "Retry";

	public static SoloSeriesUIController instance { get; private set; }
    public static bool MoreGamesSoloOptsPanelClicked = false;

	private void Awake()
	{
		// Each Awake overwrites instance, so it points at whichever controller woke last.
		instance = this;

		SoloSeriesManager.OnSoloSeriesLevelComplete += SoloSeriesScreen.OnSoloSeriesLevelComplete;
		SoloSeriesManager.OnSoloSeriesLevelComplete += SoloSeriesGameOverScreen.OnSoloSeriesLevelComplete;
	}

	public void ShowSoloSeriesScreen(params System.Object[] args)
	{
		// If the first-time popup is on top, it is closed before the series screen opens.
		SoloSeriesFTUEPopup poupup= PSScreenManager.GetTopMostBaseScreen() as SoloSeriesFTUEPopup;
		if (poupup != null)
		{
			poupup.ExitPopup();
		}
		PSScreenManager.ShowScreen<SoloSeriesScreen>(args);
	}

	public void ShowSoloSeriesRewardUI()
	{
		PSScreenManager.ShowPopup<SoloSeriesMysteryBox>();
	}

	public void ShowFtuePopup(bool showTopContent)
	{
		PSScreenManager.ShowPopup<SoloSeriesFTUEPopup>(showTopContent);
	}

	public string GetLevelTextString ()
	{
		int currLevel = SoloSeriesManager.instance.GetActiveGameLevel ();
		int totalLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay ();

		// For example, level 3 of 5 builds "Level 3/5".
		StringBuilder hardMode = new StringBuilder (LEVEL_TEXT);
		hardMode.Append (" ");
		hardMode.Append (currLevel);
		hardMode.Append ("/");
		hardMode.Append (totalLevels);

		return hardMode.ToString ();
	}

	public string GetEndTimerTextString ()
	{	
		TimeSpan remainingTime = SoloSeriesManager.instance.GetRemainingTimeForSoloSeries ();
		string formattedTime = TimeManager.GetTimeFormatted (remainingTime, TimeManager.TimerFormat.HMNoSeperator, true);

		StringBuilder hardMode = new StringBuilder ();
		// Produces the label, a colon, a space, then the formatted remaining time.
		hardMode.Append (TIMER_END_TEXT);
		hardMode.Append (":");
		hardMode.Append (" ");
		hardMode.Append (formattedTime);

		return hardMode.ToString ();
	}

	public string GetStartTimerTextString ()
	{	
		// Uses the same remaining time as GetEndTimerTextString; only the label in front differs.
		TimeSpan remainingTime = SoloSeriesManager.instance.GetRemainingTimeForSoloSeries ();
		string formattedTime = TimeManager.GetTimeFormatted (remainingTime, TimeManager.TimerFormat.HMNoSeperator, true);

		StringBuilder hardMode = new StringBuilder ();
		hardMode.Append (TIMER_RESET_TEXT);
		hardMode.Append (":");
		hardMode.Append (" ");
		hardMode.Append (formattedTime);

		return hardMode.ToString ();
	}

	/// <summary>
	/// The checks run in priority order and the first match wins: a finished series gives None even
	/// when a game is active. Example: not finished, no active game, not the first game of the day,
	/// a non-payer below rematchCoinCount coins, and an ad ready gives WatchToEarn; if any of the
	/// last three fails, the result is Paid.
	/// </summary>
	public SoloSeriesPlayButtonType GetSoloSeriesPlayButtonType()
	{
		SoloSeriesPlayButtonType buttonType;

		bool isFirstGameOfDay = SoloSeriesManager.instance.IsFirstGameOfTheDay();
		string activeGameID = SoloSeriesManager.instance.GetActiveSoloMpGameId();

		if (SoloSeriesManager.instance.IsSoloSeriesComplete()) 
		{
			buttonType = SoloSeriesPlayButtonType.None;
		} 
		else if (!string.IsNullOrEmpty (activeGameID)) 
		{
			buttonType = SoloSeriesPlayButtonType.Play;
		} 
		else if(isFirstGameOfDay) 
		{
			buttonType = SoloSeriesPlayButtonType.Free;
		} 
		else if(!Game.GameInstance.IsPayer && Economy.instance.TotalCoins < RuntimeWrapper.SoloSeriesRuntime.rematchCoinCount && GamesAdsManager.instance.CanShowRewardedVideoAd()) 
		{
			buttonType = SoloSeriesPlayButtonType.WatchToEarn;
		}
		else 
		{
			buttonType = SoloSeriesPlayButtonType.Paid;
		}

		return buttonType;
	}

    public void ShowInfoPopup()
	{
		// Experiment value 0 shows the info popup; every other value shows the how-to-play popup.
		if(Experiments.SoloOpts == 0)
		{
			PSScreenManager.ShowPopup<SoloSeriesInfoPopup>();
		}
		else
		{
			PSScreenManager.ShowPopup<SoloSeriesHowToPlayPopup>();
		}
	}

	public string GetSoloSeriesPanelText()
	{
		string panelText = "";
	
		return panelText;
	}

    private void OnDestroy()
    {
        // Awake adds this pair every time, so removing it here keeps a recreated controller from
        // stacking duplicate static handlers.
        SoloSeriesManager.OnSoloSeriesLevelComplete -= SoloSeriesScreen.OnSoloSeriesLevelComplete;
        SoloSeriesManager.OnSoloSeriesLevelComplete -= SoloSeriesGameOverScreen.OnSoloSeriesLevelComplete;
    }
}
