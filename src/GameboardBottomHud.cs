/*
 * Drives the gameboard's bottom HUD, choosing which of the shuffle, recall, home, swap, more-games
 * and nudge controls appear from the current MultiPlayerGame's turn and game-over state. Awake
 * hooks handlers onto static events; Init takes the game from those events and InitUI recomputes
 * every control, while tile placement flips between shuffle and recall. mpGame is the shared
 * state, set by Init and read by almost every method, so they depend on Init having run first.
 * Most click handlers return early while an action sequence is playing, then raise gameboard
 * events, open popups and record tracking counters. The swap contextual prompt is created lazily
 * from a loaded prefab and hidden again by a timed Invoke.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static StateMachine.StateMachineManager;

public class GameboardBottomHud : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake to the most recently awoken HUD and not cleared in OnDestroy.
	/// </summary>
	public static GameboardBottomHud instance;

	/// <summary>
	/// Auto-hide delays in seconds, passed to Invoke in ShowSwapContextualPrompt; the short one is
	/// only used for the NoLetterSelected prompt.
	/// </summary>
	private const float SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME = 5.0f;
	private const float SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME_SHORT = 3.0f;

	private const string YOUR_MOVES = "YOUR MOVES";

	[Space]
	[Header("GAMEOBJECT_REFERENCES")]
	[SerializeField]
	private GameObject shuffleButton;
	[SerializeField]
	private GameObject recallButton;
	[SerializeField]
	private GameObject moreGamesButton;
	[SerializeField]
	private CanvasGroup _bottomHudCanvasGroup;
	[SerializeField]
	private WELRERENText _moreGamesButtonText;

	[Space]
	[Header("NEW LAYOUT REFERENCES")]
	[SerializeField]
	private GameObject _homeButton;
	[SerializeField]
	private PSButton _nudgeButton;
	[SerializeField]
	private GameObject _moreGamesButtonPrompt;
	[SerializeField]
	private GameObject _inProgressGameSection;
	[SerializeField]
	private GameObject _gameOverSection;
	[SerializeField]
	private WELRERENGradient _nudgeButtonWELRERENGradient;

	[Space]
	[Header("PREFAB REFERENCES")]
	private GameboardBottomHUDContextualPrompt _contextualPromptPrefab;

	/// <summary>
	/// Loads the prefab on first use from the "gameboard" bundle and caches its component; if the
	/// load fails or the component is absent the field stays null and loading is retried on the
	/// next access.
	/// </summary>
	private GameboardBottomHUDContextualPrompt ContextualPromptPrefabGetter
	{
		get
		{
			if (_contextualPromptPrefab == null)
			{
				GameObject promptPrefabGameObject = (GameObject) WordOnAssetLoader.LoadAsset(_contextualPromptPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
					"GameboardBottomHUDContextualPrompt", "gameboard", false);
				_contextualPromptPrefab = promptPrefabGameObject != null ? promptPrefabGameObject.GetComponent<GameboardBottomHUDContextualPrompt>() : null;
			}
			return _contextualPromptPrefab;
		}
	}

	/// <summary>
	/// Replaced only when Init receives a MultiPlayerGame as its first argument; a call without one
	/// keeps the previous game.
	/// </summary>
	private MultiPlayerGame mpGame;
	/// <summary>
	/// Cleared by HideSwapContextualPrompt, so the next ShowSwapContextualPrompt instantiates a
	/// fresh prompt.
	/// </summary>
	private GameboardBottomHUDContextualPrompt _contextualPrompt;
	/// <summary>
	/// Both swap button instances are created once under the in-progress section by
	/// CheckAndShowSwapButton, and at most one of them is active.
	/// </summary>
	private GameObject swapButton;
	private GameObject swapButtonNew;

	[SerializeField]
	private AssetBundleReference<GameObject> swapButtonPrefab;
	[SerializeField]
	private AssetBundleReference<GameObject> swapButtonNewPrefab;

	#region EVENTS

	/// <summary>
	/// Handlers expect a single TileRackSlot[] passed as the params array itself; see
	/// CheckForShuffleRecallStatus.
	/// </summary>
	public delegate void OnTilePlaced(params object[] args);
	public static OnTilePlaced onTilePlaced;

	public static void RaiseOnTilePlaced(params object[] args)
	{
		if (onTilePlaced != null)
		{
			onTilePlaced(args);
		}
	}

	/// <summary>
	/// Private, so only this class subscribes; other code reaches it through
	/// RaiseOnToggleGameboardBottomHud, which does nothing when no handler is attached.
	/// </summary>
	private static Action<bool> OnToggleGameboardBottomHud;

	public static void RaiseOnToggleGameboardBottomHud(bool showBottomHud)
	{
		if (OnToggleGameboardBottomHud != null)
		{
			OnToggleGameboardBottomHud(showBottomHud);
		}
	}

	public delegate void OnReInitGameboardBottomHud(params object[] args);
	public static OnReInitGameboardBottomHud onReInitGameboardBottomHud;

	public static void RaiseOnReInitGameboardBottomHud(params object[] args)
	{
		if (onReInitGameboardBottomHud != null)
		{
			onReInitGameboardBottomHud(args);
		}
	}

	private static Action OnTheirMovePanelClicked;

	public static void RaiseOnTheirMovePanelClicked()
	{
		if (OnTheirMovePanelClicked != null)
		{
			OnTheirMovePanelClicked();
		}
	}

	#endregion EVENTS

	/// <summary>
	/// Init is attached to three events, so the HUD is rebuilt on screen init, on re-init and after
	/// every move played; OnDestroy removes each of these subscriptions.
	/// </summary>
	private void Awake()
	{
		instance = this;
		BaseGameboardScreen.onSuccessfullScreenInitialized += Init;
		onTilePlaced += CheckForShuffleRecallStatus;
		OnToggleGameboardBottomHud += ToggleBottomHUD;
		onReInitGameboardBottomHud += Init;
		GameEvents.onMovePlayed += Init;
		GameboardMoreGamesPopup.OnMoreGamesPopupClosed += OnMoreGamesPopupClosed;
		OnTheirMovePanelClicked += TheirMovePanelClicked;
	}

	/// <summary>
	/// For example args {game, true} gives isOpponent true and toInit true; args {game} gives
	/// toInit false, which InitUI reads as an opponent turn once RoundNo is nonzero; empty args
	/// keep the old game with isOpponent false.
	/// </summary>
	private void Init(params object[] args)
	{
		bool isOpponent = false;
		bool toInit = true;
		if (args.Length > 0 && args[0] is MultiPlayerGame)
		{
			mpGame = (MultiPlayerGame) args[0];
			if (args.Length > 1) // Only Specific to when game screen is launched first time only
			{
				isOpponent = (bool) args[1];
			}
			else
			{
				toInit = false;
			}
		}
		InitUI(isOpponent, toInit);
	}

	/// <summary>
	/// A TileRackSlot[] passed directly is accepted as the params object[] through array
	/// covariance, so args is that array; any other argument list is ignored. With seven slots and
	/// one filled, recall shows and shuffle hides; all empty shows shuffle.
	/// </summary>
	private void CheckForShuffleRecallStatus(params object[] args)
	{
		if (args is TileRackSlot[])
		{
			TileRackSlot[] tileRackSlots = args as TileRackSlot[];
			bool showRecallButton = false;
			for (int inx = 0; inx < tileRackSlots.Length; inx++)
			{
				if (!tileRackSlots[inx].IsEmpty)
				{
					showRecallButton = true;
					break;
				}
			}
			ToggleShuffleButton(!showRecallButton);
			ToggleRecallButton(showRecallButton);
		}
	}

	private void ToggleShuffleButton(bool showButton)
	{
		shuffleButton.SetActive(showButton);
	}

	private void ToggleRecallButton(bool showButton)
	{
		recallButton.SetActive(showButton);
	}

	private void InitUI(bool isOpponent, bool toInit)
	{
		//Hiding and disabling recall button.
		ToggleRecallButton(false);

		// Forces opponent mode after the first round on a re-init, or whenever the current player
		// is waiting or the bot is moving, whatever the caller passed.
		if ((mpGame.RoundNo != 0 && !toInit) || mpGame.CurrentPlayer.GameStatus == GameStates.WaitForTurnState || mpGame.CurrentPlayer.GameStatus == GameStates.BotTurnState)
		{
			isOpponent = true;
		}

		// Swap appears on the player's own turn, more-games and home on the opponent's turn, and
		// nudge stays hidden until TheirMovePanelClicked.
		CheckAndShowSwapButton(!isOpponent);
		CheckAndShowMoreGamesButton(isOpponent);
		ToggleShuffleAndHomeButton(isOpponent);
		ToggleNudgeButton(false);
	}

	private void ToggleShuffleAndHomeButton(bool waitingForOpponentTurn)
	{
		ToggleShuffleButton(!waitingForOpponentTurn);
		ToggleHomeButton(waitingForOpponentTurn);
	}

	private void ToggleHomeButton(bool showButton)
	{
		_homeButton.SetActive(showButton);
	}

	private void CheckAndShowSwapButton(bool showSwapButton)
	{
		if (mpGame.GameOver)
		{
			showSwapButton = false;
		}

		if (swapButton == null)
		{
			swapButton = Instantiate(swapButtonPrefab.GetAsset(), _inProgressGameSection.transform);
		}

		if (swapButtonNew == null)
		{
			swapButtonNew = Instantiate(swapButtonNewPrefab.GetAsset(), _inProgressGameSection.transform);
		}

		// The new swap button is used only when the experiment is active and the game is not
		// SOLO_BOT. Listeners are cleared before adding so repeated InitUI calls leave one click
		// handler.
		if (IsW2ESwapEnabled() && mpGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT)
		{
			swapButton.SetActive(false);
			swapButtonNew.SetActive(showSwapButton);
			Button swapButtonComponent = swapButtonNew.GetComponent<Button>();
			swapButtonComponent.onClick.RemoveAllListeners();
			swapButtonComponent.onClick.AddListener(SwapButtonClicked);
		}
		else
		{
			swapButton.SetActive(showSwapButton);
			swapButtonNew.SetActive(false);
			Button swapButtonComponent = swapButton.GetComponent<Button>();
			swapButtonComponent.onClick.RemoveAllListeners();
			swapButtonComponent.onClick.AddListener(SwapButtonClicked);
		}

		// Both swap button classes receive the shown and state events whichever instance is
		// active.
		SwapButton.RaiseOnSwapButtonShown(mpGame);
		SwapButton.RaiseOnToggleSwapButtonState(showSwapButton);

		SwapButtonNew.RaiseOnSwapButtonShown(mpGame);
		SwapButtonNew.RaiseOnToggleSwapButtonState(showSwapButton);
	}

	/// <summary>
	/// W2ESwap 0 disables it; 2 uses the second cohort's day threshold and any other nonzero value
	/// the first. With a threshold of 3 and an install 5 days old, 5 &gt;= 3 returns true.
	/// </summary>
	private bool IsW2ESwapEnabled()
	{
		// Experiment off
		if (Experiments.W2ESwap == 0)
		{
			return false;
		}

		bool swapExperimentActive = false;
		int daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();
		// Experiment cohort settings
		int cohortDays = RuntimeWrapper.W2ESwapCohort.cohortVariant1;
		if (Experiments.W2ESwap == 2)
		{
			cohortDays = RuntimeWrapper.W2ESwapCohort.cohortVariant2;
		}
		if (daysSinceInstall >= cohortDays)
		{
			swapExperimentActive = true;
		}

		return swapExperimentActive;
	}

	/// <summary>
	/// SOLO_BOT games and the player's own turn always hide the button, even after game over;
	/// otherwise game over forces it on. The HUD canvas is then hidden with alpha 0.
	/// </summary>
	private void CheckAndShowMoreGamesButton(bool show)
	{
		if (mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT || mpGame.IsMyTurn())
		{
			show = false;
		}
		else if (mpGame.GameOver)
		{
			show = true;
		}
		moreGamesButton.SetActive(show);
		ToggleBottomHUD(false);
		CheckAndSetMoreGamesButtonText();
	}

	private void CheckAndSetMoreGamesButtonText()
	{
		_moreGamesButtonText.text = YOUR_MOVES;
	}

	public void OptionsButtonClicked()
	{
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			return;
		}

		SoundController.instance.PlayTapSound();
		Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "more", "", "", "",
			mpGame.GetOpponentRefIdForTracking());
		// PopupUi 0 opens the older options popup, any other value the new one.
		if (Experiments.PopupUi == 0)
		{
			PSScreenManager.ShowPopup<GameboardOptionsPopup>(StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame);
		}
		else
		{
			PSScreenManager.ShowPopup<GameBoardOptionsPopupNew>(StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame);
		}
		BaseGameboardScreen.ToggleActivityTracker(true);
	}

	public void SwapButtonClicked()
	{
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			return;
		}
		BaseGameboardScreen.RaiseOnSwapClicked(false);
	}

	public void ShuffleButtonClicked()
	{
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			return;
		}
		BaseGameboardScreen.RaiseOnShuffleClicked();
	}

	public void RecallButtonClicked()
	{
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			return;
		}
		BaseGameboardScreen.RaiseOnRecallClicked();
	}

	public void MoreGamesButtonClicked()
	{
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			return;
		}

		ExecuteMoreGamesButtonAction();
	}

	/// <summary>
	/// Opens the more games popup; the button checks first that no action sequence is running.
	/// </summary>
	public void ExecuteMoreGamesButtonAction()
	{
		// The prompt is hidden while the popup is open; only the older popup's close event is
		// subscribed, which shows the prompt again.
		ToggleMoreGamesButtonPrompt(false);

		Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "next_game", "", "", "", mpGame.GetOpponentRefIdForTracking());
		if (Experiments.PopupUi >= 1)
		{
			PSScreenManager.ShowPopup<MoreGamesPopupNew>(false);
		}
		else
		{
			PSScreenManager.ShowPopup<GameboardMoreGamesPopup>(false);
		}

		BaseGameboardScreen.ToggleActivityTracker(false);
	}

	/// <summary>
	/// The game-over section replaces the in-progress one only when showing, the game is over and
	/// the player has a nonzero result screen view; every other case shows the in-progress section.
	/// </summary>
	private void ToggleBottomHUD(bool showBottomHUD)
	{
		if (showBottomHUD)
		{
			ToggleMoreGamesButtonPrompt(true);
		}

		_bottomHudCanvasGroup.alpha = showBottomHUD ? 1 : 0;

		if (showBottomHUD && mpGame.GameOver && mpGame.CurrentPlayer.PlayerResultScreenView > 0)
		{
			_bottomHudCanvasGroup.alpha = 1;

			_inProgressGameSection.SetActive(false);
			_gameOverSection.SetActive(true);
		}
		else
		{
			_bottomHudCanvasGroup.alpha = showBottomHUD ? 1 : 0;

			_inProgressGameSection.SetActive(true);
			_gameOverSection.SetActive(false);
		}
	}

	/// <summary>
	/// typeShown is matched against the enum values; NoLetterSelected sets no analytics action, and
	/// an unmatched value leaves both text and action empty.
	/// </summary>
	public void ShowSwapContextualPrompt(int typeShown)
	{
		string toDisplay = "";
		string Event = "";
		switch (typeShown)
		{
			case (int)Constants.SwapContextualPromptTypeShown.TypeWordHandtekst:
				toDisplay = "Uh! Difficult to make a word here. Try swapping the tiles";
				Event = Constants.Analytics.Action.TYPE_WORD;
				break;

			case (int)Constants.SwapContextualPromptTypeShown.TypeEnglishTightwords:
				toDisplay = "Need better letters? Swap the ones you wish to change";
				Event = Constants.Analytics.Action.TYPE_ENGLISH;
				break;

			case (int)Constants.SwapContextualPromptTypeShown.TypeCor:
				toDisplay = "Can't think of a word? SWAP for new letters";
				Event = Constants.Analytics.Action.TYPE_COR;
				break;

			case (int)Constants.SwapContextualPromptTypeShown.NoLetterSelected:
				toDisplay = "No letters are selected for swapping!";
				break;
		}

		// An existing prompt is reused and only its text replaced.
		if (_contextualPrompt == null)
		{
			_contextualPrompt = Instantiate(ContextualPromptPrefabGetter, transform);
		}

		_contextualPrompt.ShowPrompt(toDisplay);

		Track.TrackCounter(Constants.Analytics.EventCategory.DIALOG, mpGame.GetGameIdForTracking(), mpGame.CurrentPlayer.Rack, Constants.Analytics.Action.PU_SUGGEST, Constants.Analytics.LabelVariant1.View, Event);

		// NoLetterSelected hides after 3 seconds, every other type after 5.
		Invoke(nameof(HideSwapContextualPrompt), typeShown == (int) Constants.SwapContextualPromptTypeShown.NoLetterSelected
													? SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME_SHORT
													: SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME);
	}

	/// <summary>
	/// Cancelling the pending Invoke keeps a manual hide from being followed by a second one; the
	/// auto_close counter is sent only when a prompt existed.
	/// </summary>
	public void HideSwapContextualPrompt()
	{
		if (IsInvoking(nameof(HideSwapContextualPrompt)))
		{
			CancelInvoke(nameof(HideSwapContextualPrompt));
		}
		if (_contextualPrompt != null)
		{
			_contextualPrompt.HidePrompt();
			_contextualPrompt = null;

			Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), mpGame.CurrentPlayer.Rack,
				"pu_suggest", "auto_close", "");
		}
	}

	public void HomeButtonClicked()
	{
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			return;
		}

		Track.TrackCounter("game", mpGame.GetGameIdForTracking(),
			"home", mpGame.RoundNo.ToString(), "", "", mpGame.GetOpponentRefIdForTracking());

		UIController.instance.ShowHomeScreen();
	}

	/// <summary>
	/// Showing nudge also hides home. The button is enabled with the blue gradient unless the
	/// opponent was already nudged in this game, in which case it gets grey and disabled.
	/// </summary>
	private void TheirMovePanelClicked()
	{
		ToggleNudgeButton(true);

		if (!mpGame.IsPlayerNudged)
		{
			_nudgeButton.EnableButton();
			_nudgeButtonWELRERENGradient.color1 = new Color32(103, 108, 232, 255);
			_nudgeButtonWELRERENGradient.color2 = new Color32(83, 88, 216, 255);
		}
		else
		{
			_nudgeButtonWELRERENGradient.color1 = new Color32(223, 223, 223, 255);
			_nudgeButtonWELRERENGradient.color2 = new Color32(212, 212, 212, 255);
			_nudgeButton.DisableButton(true);
		}
	}

	private void ToggleNudgeButton(bool showButton)
	{
		_nudgeButton.gameObject.SetActive(showButton);
		if (showButton)
		{
			ToggleHomeButton(false);
		}
	}

	/// <summary>
	/// When enabled, the button greys out, a nudge notification is sent and the game is marked
	/// nudged, so later panel clicks show it disabled; otherwise an in-game notice names the
	/// opponent by first name. Tracking and the nudge event follow in both branches.
	/// </summary>
	public void NudgeButtonClicked()
	{
		ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId(), false);
		if (_nudgeButton.ButtonEnabled)
		{
			_nudgeButtonWELRERENGradient.color1 = new Color32(223, 223, 223, 255);
			_nudgeButtonWELRERENGradient.color2 = new Color32(212, 212, 212, 255);
			_nudgeButton.DisableButton(true);
			Game.GameInstance.SendNudgeNotif(mpGame.GameId, opponentProfile.RefId);
			mpGame.IsPlayerNudged = true;
		}
		else
		{
			// %NAME% is replaced by the opponent's first name before the notice is raised.
			StringBuilder inGameNotifText = new StringBuilder("%NAME% was recently nudged, please try after some time");
			inGameNotifText.Replace("%NAME%", Util.GetFirstName(opponentProfile.Name));
			GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Nudge, inGameNotifText.ToString(), null, opponentProfile, false);
		}
		Track.TrackCounter("game", mpGame.GetGameIdForTracking(),
			"nudge", mpGame.RoundNo.ToString(), ""
			, "", mpGame.GetOpponentRefIdForTracking());
		TheirMovePanelV2.RaiseOnNudgeButtonClicked(mpGame.GameId);
	}

	private void OnMoreGamesPopupClosed()
	{
		ToggleMoreGamesButtonPrompt(true);
	}

	/// <summary>
	/// Does nothing when no prompt object is assigned. On the player's own turn the prompt is
	/// always hidden; otherwise showing it also reactivates the more-games button unless the game
	/// is over.
	/// </summary>
	private void ToggleMoreGamesButtonPrompt(bool showPrompt)
	{
		if (_moreGamesButtonPrompt == null)
		{
			return;
		}

		if (mpGame.IsMyTurn())
		{
			_moreGamesButtonPrompt.SetActive(false);
		}
		else
		{
			if (showPrompt && !mpGame.GameOver)
			{
				moreGamesButton.SetActive(true);
			}
			_moreGamesButtonPrompt.SetActive(showPrompt);
		}
	}

	/// <summary>
	/// Reopens the game-over screen with isFromGameScreen false.
	/// </summary>
	public void BackToResultsButtonClicked()
	{
		Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), "", "game_review", "back_outro");
		SoundController.instance.PlayTapSound();
		bool isFromGameScreen = false;
		PSScreenManager.ShowPopup<GameOverScreenV2>(mpGame, isFromGameScreen);
	}

	/// <summary>
	/// Cancels any prompt timer, restores the more-games button scale and hides its prompt so the
	/// HUD reappears in a neutral state.
	/// </summary>
	private void OnDisable()
	{
		HideSwapContextualPrompt();
		moreGamesButton.transform.localScale = Constants.VECTOR3_ONE;
		ToggleMoreGamesButtonPrompt(false);
	}

	/// <summary>
	/// Removes every handler added in Awake so the static events hold no reference to a destroyed
	/// component.
	/// </summary>
	private void OnDestroy()
	{
		onTilePlaced -= CheckForShuffleRecallStatus;
		BaseGameboardScreen.onSuccessfullScreenInitialized -= Init;
		OnToggleGameboardBottomHud -= ToggleBottomHUD;
		GameEvents.onMovePlayed -= Init;
		onReInitGameboardBottomHud -= Init;
		GameboardMoreGamesPopup.OnMoreGamesPopupClosed -= OnMoreGamesPopupClosed;
		OnTheirMovePanelClicked -= TheirMovePanelClicked;
	}
}
