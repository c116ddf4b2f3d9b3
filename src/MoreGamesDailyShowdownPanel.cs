/*
 * Fills the solo-series daily showdown panel of the more-games popup with its sprites and bot
 * name, and handles its tap. Init has to run before PanelTapped, because Init stores the game
 * being played, which the prompt counter reads. A tap opens the active solo game if one exists,
 * and otherwise opens the solo series screen. In both cases it fires the next-game counter and,
 * when the prompt is on, the more-games prompt counter.
 */
using System.Collections.Generic;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using Logger = ObsaRioCore.Logger;

public class MoreGamesDailyShowdownPanel : MonoBehaviour, IMoreGamesPopupPanel
{
	/// <summary>
	/// The seven bot sprites below are indexed by the bot of the day. The two pattern sprites are
	/// shared across every image in the matching array.
	/// </summary>
	[SerializeField] private AssetBundleReference<Sprite> _platformSprite;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot1;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot2;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot3;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot4;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot5;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot6;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot7;
	[SerializeField] private AssetBundleReference<Sprite> _soloPattern1Sprite;
	[SerializeField] private AssetBundleReference<Sprite> _soloPattern2Sprite;

	[SerializeField] private WELRERENImage _platformImage;
	[SerializeField] private WELRERENImage _botImage;
	[SerializeField] private RectTransform _botImageRectTransform;
	[SerializeField] private WELRERENText _botNameText;
	[SerializeField] private WELRERENImage[] _soloPattern1Images;
	[SerializeField] private WELRERENImage[] _soloPattern2Images;

	public int panelIndex;
	private MultiPlayerGame _mpGame;

	public void Init()
	{
		// Can be null. PanelTapped then reports an empty game type in the prompt counter.
		_mpGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
		_platformImage.sprite = _platformSprite.GetAsset();
		_botNameText.text = SoloSeriesManager.instance.GetSoloBotName().ToUpper();

		foreach (WELRERENImage soloPatternImage in _soloPattern1Images)
		{
			soloPatternImage.sprite = _soloPattern1Sprite.GetAsset();
		}

		foreach (WELRERENImage soloPatternImage in _soloPattern2Images)
		{
			soloPatternImage.sprite = _soloPattern2Sprite.GetAsset();
		}

		SetupSoloBotImage();
	}

	private void SetupSoloBotImage()
	{
		// Shifts the enum value up by one to match the case labels. An enum value of 0 becomes 1
		// and selects _soloBot1.
		int botEnumVal = (int) SoloSeriesManager.instance.GetBotOfTheDay() + 1;

		switch (botEnumVal)
		{
			case 1:
				_botImage.sprite = _soloBot1.GetAsset();
				break;
			case 2:
				_botImage.sprite = _soloBot2.GetAsset();
				break;
			case 3:
				_botImage.sprite = _soloBot3.GetAsset();
				break;
			case 4:
				_botImage.sprite = _soloBot4.GetAsset();
				break;
			case 5:
				_botImage.sprite = _soloBot5.GetAsset();
				break;
			case 6:
				_botImage.sprite = _soloBot6.GetAsset();
				break;
			case 7:
				_botImage.sprite = _soloBot7.GetAsset();
				break;
			default:
				// Any value outside 1 to 7 falls back to the seventh bot sprite.
				_botImage.sprite = _soloBot7.GetAsset();
				break;
		}

		SoloStat soloStat = SoloStat.GetSoloBotInfo(SoloSeriesManager.instance.GetSoloBotProfile().RefId);
		// The bot image is sized as a square from one dimension value. A value of 300 gives a 300
		// by 300 rect.
		float botDimsInVariant = soloStat.soloBotImageScreenData.DimensionsInVariant;
		_botImageRectTransform.sizeDelta = new Vector2(botDimsInVariant, botDimsInVariant);
	}

	public void PanelTapped()
	{
		string gameIDForTracking = "";
		// A non-empty active solo game id means a series is in progress, so the tap resumes it
		// instead of opening the series screen.
		if (!string.IsNullOrEmpty(SoloSeriesManager.instance.GetActiveSoloMpGameId()))
		{
			if (StateMachine.StateMachineManager.Instance != null &&
				StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
			{
				MultiPlayerGame currentlyPlayedGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
				gameIDForTracking = currentlyPlayedGame.GetGameIdForTracking();
			}

			List<MultiPlayerGame> soloGames = MultiplayerGameDataManager.instance.GetSoloMpGames();
			if (soloGames != null)
			{
				// Only the first solo game in the list is opened.
				MultiPlayerGame currentPlayedGame = soloGames[0];
				if (currentPlayedGame != null)
				{
					GameEvents.RaiseOnMultiplayerGameClicked(currentPlayedGame);	
				}
			}
		}
		else
		{
			SoloSeriesUIController.instance.ShowSoloSeriesScreen();
		}

		if (string.IsNullOrEmpty(gameIDForTracking))
		{
			// When no game was being played, or no series is active, the counter falls back to the
			// active solo id. That id is empty in the second case.
			gameIDForTracking = SoloSeriesManager.instance.GetActiveSoloMpGameId();
		}
		Track.TrackCounter("dialog", gameIDForTracking, "", "next_game", "solo_series", (panelIndex + 1).ToString(), "", "", "");
		
		if(MoreGamesPopupNew.IsMoreGamesPromptEnabled)
		{
			Track.TrackCounter("dialog", "",
				"", "more_games_prompt", "continue", _mpGame != null ? _mpGame.GetGameTypeForTracking() : "", "", "", "");
		}
	}

	public void SetPanelIndex(int index)
	{
		panelIndex = index;
	}
}
