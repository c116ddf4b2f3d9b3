/*
 * Backs the daily bingo hunt move panel, which shows the next day number. On click it shows the
 * streak popup, creates a new game, or resumes the stored game's state, then logs tracking and
 * raises the more-games event.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class GameboardDBHPanel : MovePanel
{
	[SerializeField]
	WELRERENText dayText;

	const string DAY_TEXT_PREFIX = "DAY ";

	/// <summary>
	/// Static, so one click blocks every instance until OnDisable clears it.
	/// </summary>
	public static bool isPanelClicked = false;

	public override void OnPanelButtonClicked()
	{
		if (isPanelClicked)
		{
			return;
		}
		isPanelClicked = true;
		DbhSpGame _dbhSpGame = DbhDataManager.instance.DbhSpGame;

		if (DbhDataManager.instance.DbhData.IsStreakBroken)
		{
			DbhStreakDummyPopup.CheckAndShowPopup();
		}
		else if (string.IsNullOrEmpty(_dbhSpGame.GameId) || string.IsNullOrEmpty(_dbhSpGame.TempId))
		{
			_dbhSpGame = DbhDataManager.instance.CreateDailyBingoHuntGame();
		}
		else
		{
			DbhStateMachine.Instance.ChangeState(_dbhSpGame.CurrentState); //Come down to the local game.
		}
		
		Track.TrackCounter("dialog", _dbhSpGame.GameId, "", "next_game", "dbh", (PanelNumber+1).ToString(), "", "", "");
		
		if (GameboardMoreGamesPopup.IsMoreGamesPromptEnabled)
		{
			Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", "dbh", "", "", "");
		}
		
		GameboardMoreGamesPopup.RaiseOnMoreGamesMovePanelClicked();
	}

	public override void InitPanel()
	{
		SetupDBHDayText();
	}

	void SetupDBHDayText()
	{
		if (DbhDataManager.instance != null && DbhDataManager.instance.DbhData != null)
		{
			// For a next progress of 5 the label reads "DAY 5"; nothing is written while the
			// manager or its data is null.
			dayText.text = DAY_TEXT_PREFIX + DbhDataManager.instance.GetNextProgress().ToString();
		}
	}

	private void OnDisable()
	{
		isPanelClicked = false;
	}
}
