/*
 * Drives the daily bingo hunt panel in the more-games popup. InitPanel picks between a
 * streak-broken look and a normal look, and the normal look depends on whether the next day is a
 * frame day. A tap either shows the streak popup, creates a new hunt game, or resumes the saved
 * state. It then tracks the tap and announces it. A static flag blocks repeated taps until the
 * panel is disabled.
 */
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;

public class MoreGamesDbhPanel : MonoBehaviour, IMoreGamesPopupPanel
{
	[SerializeField] private WELRERENImage bgImage;
	[SerializeField] private WELRERENImage vinesImage;

	[SerializeField] private WELRERENImage streakBrokenArt;
	[SerializeField] private WELRERENImage streakBrokenHolder;

	[SerializeField] private GameObject streakBroken;
	[SerializeField] private WELRERENImage dbhWoodenArt;
	[SerializeField] private WELRERENImage leafImage1;
	[SerializeField] private WELRERENImage leafImage2;
	[SerializeField] private WELRERENText levelNumber;
	[SerializeField] private GameObject normalState;
	[SerializeField] private WELRERENImage normalDayImage;

	[SerializeField] private AssetBundleReference<Sprite> bgImageReference;
	[SerializeField] private AssetBundleReference<Sprite> vinesImageReference;

	[SerializeField] private AssetBundleReference<Sprite> streakBrokenArtReference;
	[SerializeField] private AssetBundleReference<Sprite> streakBrokenHolderReference;
	
	[SerializeField] private AssetBundleReference<Sprite> dbhWoodenArtReference;
	[SerializeField] private AssetBundleReference<Sprite> leafImageReference;


	public int panelIndex;
	/// <summary>
	/// Shared by every instance. It is set on the first tap and cleared only in OnDisable, so
	/// further taps do nothing while the panel stays enabled.
	/// </summary>
	public static bool isPanelClicked;
	public void OnPanelButtonClicked()
	{
		if (MoreGamesDbhPanel.isPanelClicked) return;
		MoreGamesDbhPanel.isPanelClicked = true;
		DbhSpGame game = DbhDataManager.instance.DbhSpGame;
		
		// The streak check here does not look at the experiment. With a broken streak, a tap shows
		// the popup even when SetupUI drew the normal state.
		if (DbhDataManager.instance.DbhData.IsStreakBroken)
		{
			DbhStreakDummyPopup.CheckAndShowPopup();
		}
		else if (string.IsNullOrEmpty(game.GameId) || string.IsNullOrEmpty(game.TempId))
		{ 
			// A game without a game id or a temp id is replaced by a new one, so the counter below
			// reports the new game's id.
			game = DbhDataManager.instance.CreateDailyBingoHuntGame();
		}
		else
		{
			DbhStateMachine.Instance.ChangeState(game.CurrentState);
		}
		
		Track.TrackCounter("dialog", game.GameId, "", "next_game", "dbh", (this.panelIndex + 1).ToString(), "", "", "");
		if(MoreGamesPopupNew.IsMoreGamesPromptEnabled)
		{
			Track.TrackCounter("dialog", "",
				"", "more_games_prompt", "continue", "dbh", "", "", "");
		}
		
		MoreGamesPopupNew.RaiseOnMoreGamesMovePanelClicked();
	}

	public void InitPanel()
	{
		SetupUI();
	}

	private void SetupUI()
	{
		bgImage.sprite = bgImageReference.GetAsset();
		
		// The streak-broken art is used only under experiment value 1. The early return skips all
		// normal-state setup.
		if (Experiments.DbhStreakFeedback == 1 && DbhDataManager.instance.DbhData.IsStreakBroken)
		{
			streakBroken.SetActive(true);
			normalState.SetActive(false);

			vinesImage.sprite = vinesImageReference.GetAsset();
			
			streakBrokenArt.sprite = streakBrokenArtReference.GetAsset();
			streakBrokenHolder.sprite = streakBrokenHolderReference.GetAsset();
			
	
			return;
		}
		
		// Looks at the day after the current progress. If progress is 4, it asks whether day 5 is
		// a frame day.
		if (!DbhDataManager.instance.IsFrameDay(DbhDataManager.instance.GetCurrentProgress() + 1))
		{
			normalDayImage.gameObject.SetActive(true);
			// An alpha of 0 hides the wooden frame art on ordinary days. OnThemedSetup is called
			// after the alpha change so the new value takes effect.
			dbhWoodenArt.themedColor.alphaPercent = 0;
			dbhWoodenArt.OnThemedSetup();
		}
		else
		{
			normalDayImage.gameObject.SetActive(false);
			dbhWoodenArt.themedColor.alphaPercent = 100;
			dbhWoodenArt.OnThemedSetup();
			dbhWoodenArt.sprite = dbhWoodenArtReference.GetAsset();
		}

		streakBroken.SetActive(false);
		normalState.SetActive(true);
		
		leafImage1.sprite = leafImageReference.GetAsset();
		leafImage2.sprite = leafImageReference.GetAsset();
		// Shows the next progress value, which is the day the player would play.
		levelNumber.text = DbhDataManager.instance.GetNextProgress().ToString();
	}

	public void SetPanelIndex(int index)
	{
		panelIndex = index;
	}

	private void OnDisable()
	{
		isPanelClicked = false;
	}
}
