/*
 * Fills the solo-series play-options panel of the more-games popup with images, the level text, an
 * optional gift box and a play button, and tracks taps on the panel. Init sets everything up and
 * wires the panel button to PanelTapped. Init also reads the play button type, which the second
 * counter in PanelTapped reports. PanelTapped here only tracks. It picks a game id from the game
 * being played when a solo series is active, and from the active solo id otherwise.
 */
using System.Text;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logger = ObsaRioCore.Logger;

public class MoreGamesSoloOptsDailyShowdownPanel : MonoBehaviour, IMoreGamesPopupPanel
{
	public static bool MoreGamesSoloOptsPanelClicked = false;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot1;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot2;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot3;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot4;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot5;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot6;
	[SerializeField] private AssetBundleReference<Sprite> _soloBot7;
	[SerializeField] private AssetBundleReference<Sprite> _soloPattern1Sprite;
	[SerializeField] private AssetBundleReference<Sprite> _soloPattern2Sprite;
	[SerializeField] private AssetBundleReference<Sprite> _giftBoxSprite;
	[SerializeField] private AssetBundleReference<Sprite> _glowSprite;

	[SerializeField] private WELRERENImage _botImage;
	[SerializeField] private WELRERENImage[] _soloPattern1Images;
	[SerializeField] private WELRERENImage[] _soloPattern2Images;
	[SerializeField] private WELRERENText _levelText;
	[SerializeField] private WELRERENImage _giftBoxImage;
	[SerializeField] private SoloSeriesPlayButtonV2 _soloPlayButton;
	[SerializeField] private Button _panelButton;
	[SerializeField] private WELRERENImage _glowImage;

	public int panelIndex;
	private MultiPlayerGame _mpGame;
	/// <summary>
	/// Captured in Init and reported by PanelTapped, so it reflects the button type at setup time.
	/// </summary>
	private SoloSeriesPlayButtonType _soloPlayButtonType;

	public void Init()
	{
		_mpGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;

		SetupImages();
		SetupSoloBotImage();
		SetupLevelText();
		SetupGiftBox();
		_soloPlayButton.Init();
		// Each call to Init adds another listener, so Init should run once per panel. Otherwise
		// one tap fires PanelTapped several times.
		_panelButton.onClick.AddListener(PanelTapped);
		
		_soloPlayButtonType = SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType();
	}

	/// <summary>
	/// Builds text such as "LEVEL 3 OF 5" from the active level and the series length.
	/// </summary>
	private void SetupLevelText()
	{
		int maxGamesCnt = SoloSeriesManager.instance.GetNoOfGamesToPlay();
		int currLevel = SoloSeriesManager.instance.GetActiveGameLevel();

		StringBuilder sb = new StringBuilder();
		sb.Append("LEVEL ");
		sb.Append(currLevel);
		sb.Append(" OF ");
		sb.Append(maxGamesCnt);
		
		_levelText.text = sb.ToString();
	}

	private void SetupGiftBox()
	{
		int maxGamesCnt = SoloSeriesManager.instance.GetNoOfGamesToPlay();
		int currLevel = SoloSeriesManager.instance.GetActiveGameLevel();

		// The gift box is shown only on the last level, for example level 5 of 5. It is switched
		// on here and never switched off, so its state otherwise comes from the panel as built.
		if (maxGamesCnt == currLevel)
		{
			_giftBoxImage.gameObject.SetActive(true);
			_giftBoxImage.sprite = _giftBoxSprite.GetAsset();
		}
	}

	private void SetupImages()
	{
		foreach (WELRERENImage soloPatternImage in _soloPattern1Images)
		{
			soloPatternImage.sprite = _soloPattern1Sprite.GetAsset();
		}

		foreach (WELRERENImage soloPatternImage in _soloPattern2Images)
		{
			soloPatternImage.sprite = _soloPattern2Sprite.GetAsset();
		}

		_glowImage.sprite = _glowSprite.GetAsset();
	}

	private void SetupSoloBotImage()
	{
		// Same mapping as the daily showdown panel. Enum value 0 selects bot 1, and anything
		// outside 1 to 7 uses bot 7.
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
				_botImage.sprite = _soloBot7.GetAsset();
				break;
		}
	}

	public void PanelTapped()
	{
		string gameIDForTracking = "";
		// The game being played is used only while a solo series is active. Otherwise the id comes
		// from the active solo id below.
		if (!string.IsNullOrEmpty(SoloSeriesManager.instance.GetActiveSoloMpGameId()) &&
			StateMachine.StateMachineManager.Instance != null &&
			StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
		{
			MultiPlayerGame currentlyPlayedGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
			gameIDForTracking = currentlyPlayedGame.GetGameIdForTracking();
		}

		if (string.IsNullOrEmpty(gameIDForTracking))
		{
			gameIDForTracking = SoloSeriesManager.instance.GetActiveSoloMpGameId();
		}
		
		Track.TrackCounter("dialog", gameIDForTracking, "", "next_game", "solo_series", (panelIndex + 1).ToString(), "", "", "");
		// Same as the counter above, plus the play button type captured in Init.
		Track.TrackCounter("dialog", gameIDForTracking, "next_game", SoloSeriesManager.instance.GetSoloSeriesPlayButtonTypeForTracking(_soloPlayButtonType), "solo_series", (panelIndex + 1).ToString(), "", "", "");
		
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
