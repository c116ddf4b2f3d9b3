/*
 * Shows the quick-game and game-modes buttons in the main menu footer and decides what each click
 * opens. Static events let other code raise these clicks without holding a reference to the
 * section. Awake subscribes the instance handlers and OnDestroy removes them. Init hides every
 * button in the serialized list, then shows only the QuickGame and GameModes buttons. The
 * type-to-button map is filled the first time a button is enabled, and FTUE popups read button
 * positions from it.
 */
using PlaySimpleCommon;
using System.Collections.Generic;
using UnityEngine;

public class GameModesSection : MonoBehaviour
{
	private const string PLAY_MOVES_TEXT = "Play {MOVES} moves";
	private const string STARTS_IN_TEXT = "Starts in {TIME}";
	private const string COMPLETED = "Completed";
	private const string SOLO_SERIES_SPRITE_NAME = "SoloSeries";

	/// <summary>
	/// Each entry is keyed by its ButtonType in _buttonsMap. Two entries with the same type make
	/// Dictionary.Add throw when the map is built.
	/// </summary>
	[SerializeField] private List<GameModesButton> _gameModesButtonReferences;

	private Dictionary<GameModesButtonType, GameModesButton> _buttonsMap = new Dictionary<GameModesButtonType, GameModesButton>();

	/// <summary>
	/// These delegates are static, so a raise reaches every live subscribed instance. The
	/// null-conditional invoke makes a raise with no subscribers do nothing.
	/// </summary>
	private static System.Action OnQuickGameButtonClicked;
	private static System.Action<bool> OnGameModeButtonClicked;

	public static void RaiseOnQuickGameButtonClicked()
	{
		OnQuickGameButtonClicked?.Invoke();
	}

	public static void RaiseOnGameModeButtonClicked(bool playSheen = false)
	{
		OnGameModeButtonClicked?.Invoke(playSheen);
	}

	private void Awake()
	{
		OnQuickGameButtonClicked += QuickGameButtonClicked;
		OnGameModeButtonClicked += GameModesButtonClicked;
		QuickGameButtonFtuePopup.onQuickGameButtonPositionRequested += QuickGameButtonPositionRequested;
		QuickGameButtonFtuePopupNew.onQuickGameButtonPositionRequested += QuickGameButtonPositionRequested;
		DailyShowdownFtuePopup.onDailyShowdownPositionRequested += DailyShowdownPositionRequested;
    }

	private void OnDestroy()
	{
        OnQuickGameButtonClicked -= QuickGameButtonClicked;
		OnGameModeButtonClicked -= GameModesButtonClicked;
		QuickGameButtonFtuePopup.onQuickGameButtonPositionRequested -= QuickGameButtonPositionRequested;
		QuickGameButtonFtuePopupNew.onQuickGameButtonPositionRequested -= QuickGameButtonPositionRequested;
		DailyShowdownFtuePopup.onDailyShowdownPositionRequested -= DailyShowdownPositionRequested;
	}

	/// <summary>
	/// Buttons are hidden before any are shown, so only these two types stay active. A type missing
	/// from the list makes the EnableButtonType indexer throw KeyNotFoundException.
	/// </summary>
	public void Init()
	{
		DisableAllButtons();
		EnableButtonType(GameModesButtonType.QuickGame);
		GetButtonType(GameModesButtonType.QuickGame).Init(string.Empty, string.Empty, false, false, null);
		EnableButtonType(GameModesButtonType.GameModes);
		GetButtonType(GameModesButtonType.GameModes).Init(string.Empty, string.Empty, false, false, null);
	}

	private void DisableAllButtons()
	{
		foreach(GameModesButton button in _gameModesButtonReferences)
		{
			button.gameObject.SetActive(false);
		}
	}

	private void EnableButtonType(GameModesButtonType type)
	{
		// The map is built only once, when it is empty, and it covers the whole list, not just the
		// requested type.
		if(_buttonsMap.Count == 0)
		{
			foreach(GameModesButton button in _gameModesButtonReferences)
			{
				_buttonsMap.Add(button.ButtonType, button);
			}
		}
		_buttonsMap[type].gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns null for an unmapped type, including while the map is still empty before Init.
	/// </summary>
	private GameModesButton GetButtonType(GameModesButtonType type)
	{
		if(_buttonsMap.ContainsKey(type))
		{
			return _buttonsMap[type];
		}
		return null;
	}

	public void QuickGameButtonClicked()
	{
		Track.TrackCounter("main", "footer", "game", "instant_game", "", "", "", "", "");
		string source = "random";
		string menuType = "main";
		string botGameId = string.Empty;
		MultiplayerGameDataManager mpManager = MultiplayerGameDataManager.instance;
		List<MultiPlayerGame> yourMoveMpGamesList = mpManager.GetYourMoveMpGamesList();
		// If the first your-move game is an FTUE game, that game is opened instead of a new bot
		// game. If there is no such game and no random bot is returned, only the tracking counter
		// runs.
		if (yourMoveMpGamesList.Count > 0 && yourMoveMpGamesList[0].IsFTUEGame)
		{
			GameEvents.RaiseOnMultiplayerGameClicked(yourMoveMpGamesList[0]);
		}
		else
		{
			ProfileData randomBotData = mpManager.GetRandomBotToPlay();
			if (randomBotData != null)
			{
				MultiPlayerGame.BotGameType botType = MultiPlayerGame.BotGameType.BOT_INSTANT;
				MultiPlayerGame.CreateNewGame(randomBotData, MultiPlayerGame.GameType.BOT, botType, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, source, menuType, botGameId);
			}
		}
	}

	/// <summary>
	/// Called when the SoloSeries Button present in the Game Panel footer is clicked
	/// Determines if you are already part of a solo series and if so enters the active MP CurrentGame panel
	/// Otherwise redirect to the introduction screen
	/// </summary>
	public void DailyShowdownButtonClicked()
    {
		string activeSoloSeriesMpGameId = SoloSeriesManager.instance.GetActiveSoloMpGameId();
		bool showSoloIntroPanel = false;
		// An empty active id sends the player to the intro screen. Otherwise the first solo game
		// opens only when its GameId equals the active id; any mismatch or empty list just logs an
		// error.
		if (string.IsNullOrEmpty(activeSoloSeriesMpGameId))
		{
			showSoloIntroPanel = true;
        }
		else
		{
			List<MultiPlayerGame> activeSoloGamesList = MultiplayerGameDataManager.instance.GetSoloMpGames();
			if ((activeSoloGamesList != null) && (activeSoloGamesList.Count > 0))
			{
				MultiPlayerGame multiplayerGame = activeSoloGamesList[0];
				if ((multiplayerGame != null) && multiplayerGame.GameId.Equals(activeSoloSeriesMpGameId))
				{
					GameEvents.RaiseOnMultiplayerGameClicked(multiplayerGame);
				}
				else
				{
					PSGameUtil.LoggerError("SoloSeriesPanel", "OnPanelButtonClicked", "Not able to fetch the active soloMpGame " + activeSoloSeriesMpGameId);
				}
			}
            else 
			{
                PSGameUtil.LoggerError("SoloSeriesPanel", "OnPanelButtonClicked", "Not active solo games were found");
            }
		}

		if (showSoloIntroPanel)
		{
			bool isSoloSeriesComplete = SoloSeriesManager.instance.IsSoloSeriesComplete();
			SoloSeriesUIController.instance.ShowSoloSeriesScreen(isSoloSeriesComplete);
		}

		// The solo-series intro FTUE is marked as played whichever branch ran above.
		if((SoloSeriesManager.instance != null) && SoloSeriesManager.instance.CanShowFtue())
		{
			FTUEManager.Instance.SetFTUEPlayed("FTUE_Solo_series_intro");
		}

		Track.TrackCounter("main", "footer", "game", "solo_series", "", "", "", "", "");
	}

	public void GameModesButtonClicked(bool playSheen = false)
	{
		if((SoloSeriesManager.instance != null) && SoloSeriesManager.instance.CanShowFtue())
        {
			FTUEManager.Instance.SetFTUEPlayed("FTUE_Solo_series_intro");
		}

		// DBH_Unlocked is marked only when Daily Bingo Hunt is unlocked and the flag is not
		// already set.
		if((DbhDataManager.instance != null) && DbhDataManager.instance.IsDailyBingoHuntUnlocked() && !FTUEManager.Instance.isFTUEPlayed("DBH_Unlocked"))
        {
			FTUEManager.Instance.SetFTUEPlayed("DBH_Unlocked");
		}

		PSScreenManager.ShowScreen<GameModesScreen>(playSheen);

		Track.TrackCounter("main", "footer", "game", "game_modes", "", "", "", "", "");
	}

	private Vector3 QuickGameButtonPositionRequested()
	{
		// Init must have run first, because GetButtonType returns null before the map is filled
		// and reading transform would then throw.
		return GetButtonType(GameModesButtonType.QuickGame).transform.position;
	}

	private Vector3 DailyShowdownPositionRequested()
	{
		// The Daily Showdown popup is positioned at the GameModes button, since no separate Daily
		// Showdown button is enabled.
		return GetButtonType(GameModesButtonType.GameModes).transform.position;
	}
}
