/*
 * Drives the bottom bar of the game board: it shows or hides the swap, shuffle, recall, home,
 * nudge, chat, options, word-of-the-day and more-games controls for the current game and turn.
 * Other code reaches it through static Raise methods and static delegates that Awake subscribes
 * and OnDestroy unsubscribes. Init stores the game, and InitUI decides which controls appear from
 * whose turn it is and whether the game is over. While a more-games popup is the top-most screen,
 * the bar stays visible and can be raised above other UI. The more-games button then reads and
 * acts as a back control.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using ZallaVan;
using WellaLor;
using WELREREN;
using StateMachine;
using UnityEngine.Events;

public class GameBoardBottomHudV3 : MonoBehaviour
{
	/// <summary>
	/// Set by each Awake and never cleared, so it points at the most recently awakened HUD.
	/// </summary>
	public static GameBoardBottomHudV3 Instance;

	/// <summary>
	/// Seconds before a swap prompt hides itself; the short value is used only for prompt type 3.
	/// </summary>
	private const float SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME = 5f;

	private const float SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME_SHORT = 3f;

	/// <summary>
	/// Label for the more-games button when its popup is not open.
	/// </summary>
	private const string YOUR_MOVES = "More Games";

	private const string BACK_TO_GAME = "Back To Game";

	[Space]
	[Header("GAMEOBJECT_REFERENCES")]

	[SerializeField] private GameObject shuffleButton;

	[SerializeField] private GameObject recallButton;

	[SerializeField] private Button moreGamesButtonV2;

	[SerializeField] private Button moreGamesButtonV1;

	[SerializeField] private CanvasGroup _bottomHudCanvasGroup;

	[SerializeField] private WELRERENText _moreGamesButtonText;

	[SerializeField] private GameObject _homeButton;

	[SerializeField] private Button _nudgeButton;

	[SerializeField] private GameObject _moreGamesButtonPromptV2;

	[SerializeField] private GameObject _moreGamesButtonPromptV1;

	[SerializeField] private GameObject _inProgressGameSection;

	[SerializeField] private GameObject _gameOverSection;

	[SerializeField] private ChatButton _chatButton;

	[SerializeField] private CanvasGroup _chatButtonCanvasGroup;

	[SerializeField] private WELRERENImage moreGamesButtonPromptOwl;

	[SerializeField] private WELRERENImage _nudgeButtonIcon;

	[SerializeField] private GameObject _optionsButton;

	[SerializeField] private Transform _swapButtonV2Parent;

	[SerializeField] private Transform _w2eButtonParent;

	[SerializeField] private Transform _contextualPromptV2Transform;

	[SerializeField] private GameboardWotdButton _wotdButton;
	[Space]
	[Header("ASSET BUNDLE REFERENCES")]
	[SerializeField] private AssetBundleReference<GameObject> contextualPromptPrefab;

	[SerializeField] private AssetBundleReference<GameObject> swapButtonPrefab; 
	
	[SerializeField] private AssetBundleReference<Sprite> owlImageReference;

	[SerializeField] private AssetBundleReference<GameObject> swapButtonV2Prefab;

	[SerializeField] private AssetBundleReference<GameObject> w2eButtonPrefab;

	[SerializeField] private AssetBundleReference<GameObject> contextualPromptV2Prefab;


	/// <summary>
	/// The game the HUD reflects. It is set by Init and read by almost every method, so Init must
	/// have received a game before anything else runs.
	/// </summary>
	private MultiPlayerGame mpGame;

	private GameboardBottomHUDContextualPrompt _contextualPrompt;

	private GameObject swapButton;

	private GameObject _swapButtonV2;

	private GameObject _w2eButton;

	/// <summary>
	/// Chooses between the V2 swap/W2E buttons and the older swap button, and between the two
	/// contextual prompt prefabs.
	/// </summary>
	private bool _isNewSwapEnabled;

	public delegate void OnReInitGameboardBottomHud(params object[] args);

	public delegate void OnTilePlaced(params object[] args);

	/// <summary>
	/// Static multicast hooks. Any HUD instance that has run Awake receives these events until its
	/// OnDestroy.
	/// </summary>
	public static OnTilePlaced onTilePlaced;

	private static Action<bool> OnToggleGameboardBottomHud;

	public static OnReInitGameboardBottomHud onReInitGameboardBottomHud;

	private static Action OnTheirMovePanelClicked;

	private static Action<bool> SetGameBoardBottomHudHighlight;

	public static Action<int> RegisterForMoreGamesPulseAnimation;

	private Sequence _pulseAnimationSequence;

	/// <summary>
	/// Remembers that the opponent's move panel was tapped, so that removing the highlight can
	/// bring back nudge rather than home.
	/// </summary>
	private bool _theirMovePanelClicked = false;

	/// <summary>
	/// Within this class it is read only by ToggleMoreGamesButtonPrompt, where true keeps the
	/// prompt hidden.
	/// </summary>
	public bool isMoreGamesPopupShown = false;

	/// <summary>
	/// Each Raise method does nothing when no HUD is subscribed.
	/// </summary>
	public static void RaiseOnTilePlaced(params object[] args)
	{
		onTilePlaced?.Invoke(args);
	}

	public static void RaiseOnToggleGameboardBottomHud(bool showBottomHud)
	{
		OnToggleGameboardBottomHud?.Invoke(showBottomHud);
	}

	public static void RaiseOnReInitGameboardBottomHud(params object[] args)
	{
		onReInitGameboardBottomHud?.Invoke(args);
	}

	public static void RaiseOnTheirMovePanelClicked()
	{
		OnTheirMovePanelClicked?.Invoke();
	}

	public static void RaiseSetGameBoardBottomHudHighlight(bool highlight)
	{
		SetGameBoardBottomHudHighlight?.Invoke(highlight);
	}

	public static void RaiseRegisterForMoreGamesPulseAnimation(int highlight)
	{
		RegisterForMoreGamesPulseAnimation?.Invoke(highlight);
	}

	private void Awake()
	{
		Instance = this;
		// InitSwapButtonState is added before Init, so multicast order sets _isNewSwapEnabled
		// before Init's swap button logic reads it.
		BaseGameboardScreen.onSuccessfullScreenInitialized += InitSwapButtonState;
		BaseGameboardScreen.onSuccessfullScreenInitialized += Init;
		onTilePlaced += CheckForShuffleRecallStatus;
		OnToggleGameboardBottomHud += ToggleBottomHUD;
		onReInitGameboardBottomHud += Init;
		GameEvents.onMovePlayed += Init;
		OnTheirMovePanelClicked += TheirMovePanelClicked;
		SetGameBoardBottomHudHighlight += SetBottomHudHighlight;
		RegisterForMoreGamesPulseAnimation += StartPulseAnimationOnMoreGamesButton;
		WOTDButtonFtuePopup.onWOTDButtonPositionRequested += GetWOTDButtonPosition;
	}

	/// <summary>
	/// time is in seconds. The pulse is queued only while a more-games popup is top-most, and that
	/// check runs again when the delayed call fires.
	/// </summary>
	private void StartPulseAnimationOnMoreGamesButton(int time)
	{
		if (IsMoreGamesPopupTopMost())
		{
			Invoke("ShowMoreGamesButtonPulsatingAnimation", time);
		}
	}

	private void InitSwapButtonState(params object[] args)
	{
		// Strictly greater: with an unlock threshold of 5 moves, a total turn count of 5 keeps the
		// old swap and 6 enables the new one.
		if (Experiments.W2E_SURFACING > 0 && Game.GameInstance.TotalTurnCount > RuntimeWrapper.GameboardW2eUnlock.moves)
		{
			_isNewSwapEnabled = true;
		}
		else
		{
			_isNewSwapEnabled = false;
		}
	}

	/// <summary>
	/// Argument shapes: none, or a first argument that is not a game, keeps the previous mpGame
	/// with isOpponent false and toInit true. [game] sets toInit false. [game, bool] reads
	/// isOpponent, and a second argument that is not a bool throws InvalidCastException.
	/// </summary>
	private void Init(params object[] args)
	{
		bool isOpponent = false;
		bool toInit = true;
		if (args.Length != 0 && args[0] is MultiPlayerGame)
		{
			mpGame = (MultiPlayerGame)args[0];
			if (args.Length > 1)
			{
				isOpponent = (bool)args[1];
			}
			else
			{
				toInit = false;
			}
		}
		InitUI(isOpponent, toInit);
	}

	private void CheckAndShowOptionsOrChatButton()
	{
		// In an FTUE game on grid Gb1 or Gb2 with the onboarding experiment at 1, both chat and
		// options are hidden. Every other path shows chat and leaves options hidden.
		if (Experiments.OnboardingOptsV3 == 1 && mpGame.IsFTUEGame && (mpGame.GridType == MultiPlayerGame.GameboardGridType.Gb1 || mpGame.GridType == MultiPlayerGame.GameboardGridType.Gb2))
		{
			_chatButton.gameObject.SetActive(value: false);
			_optionsButton.gameObject.SetActive(value: false);
		}
		else
		{
			_chatButton.gameObject.SetActive(value: true);
			_optionsButton.SetActive(value: false);
			if (!ChatManager.instance.IsChatUnlockedForUser(mpGame.GetOpponentRefId(), mpGame) || mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
			{
				// Chat still appears but is dimmed to 30% when it is locked for this opponent or
				// the game is against a solo bot. It is initialised either way.
				_chatButtonCanvasGroup.alpha = 0.3f;
			}
			else
			{
				_chatButtonCanvasGroup.alpha = 1f;
			}
			_chatButton.Init(mpGame);
		}
	}

	private void CheckForShuffleRecallStatus(params object[] args)
	{
		if (args is TileRackSlot[])
		{
			TileRackSlot[] array = args as TileRackSlot[];
			// This flag becomes true as soon as any slot still holds a tile.
			// Shuffle is then hidden and Recall shown; an empty rack, or an array with no slots,
			// shows Shuffle only.
			bool isAnySlotFilled = false;
			for (int tileRackSlotIndex = 0; tileRackSlotIndex < array.Length; tileRackSlotIndex++)
			{
				if (!array[tileRackSlotIndex].IsEmpty)
				{
					isAnySlotFilled = true;
					break;
				}
			}
			ToggleShuffleButton(!isAnySlotFilled);
			ToggleRecallButton(isAnySlotFilled);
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

	/// <summary>
	/// Recall starts hidden each time, because no tile is treated as placed until onTilePlaced
	/// reports slots.
	/// </summary>
	private void InitUI(bool isOpponent, bool toInit)
	{
		ToggleRecallButton(showButton: false);
		// Forces the waiting-for-opponent layout when a game arrives alone after round 0, or when
		// the current player is waiting or the bot is playing.
		if ((mpGame.RoundNo != 0 && !toInit) || (mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.WaitForTurnState || mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.BotTurnState))
		{
			isOpponent = true;
		}
		// The owl sprite is loaded from its asset bundle reference on each InitUI, not once.
		moreGamesButtonPromptOwl.sprite = owlImageReference.GetAsset();
		CheckAndShowSwapButton(!isOpponent);
		CheckAndShowMoreGamesButton(isOpponent);
		// Shuffle and home are opposites here, though ToggleHomeButton still hides home on the
		// player's own turn.
		ToggleShuffleAndHomeButton(isOpponent);
		CheckAndShowOptionsOrChatButton();
		ToggleNudgeButton(showButton: false);
		CheckAndShowWotdButton();
		_theirMovePanelClicked = false;
	}

	private void ToggleShuffleAndHomeButton(bool waitingForOpponentTurn)
	{
		ToggleShuffleButton(!waitingForOpponentTurn);
		ToggleHomeButton(waitingForOpponentTurn);
	}

	private void ToggleHomeButton(bool showButton)
	{
		// On the player's own turn, home stays hidden whatever the caller asks.
		if (mpGame.IsMyTurn())
		{
			showButton = false;
		}
		_homeButton.SetActive(showButton);
	}

	private void CheckAndShowSwapButton(bool showSwapButton)
	{
		if (mpGame.GameOver)
		{
			showSwapButton = false;
		}
		if (_isNewSwapEnabled)
		{
			InitSwapButtonV2(showSwapButton);
		}
		else
		{
			InitSwapButton(showSwapButton);
		}
		// Both swap button classes and the W2E button are told the game and visibility, whichever
		// variant was actually created.
		SwapButton.RaiseOnSwapButtonShown(mpGame);
		SwapButton.RaiseOnToggleSwapButtonState(showSwapButton);
		SwapButtonV3.RaiseOnSwapButtonShown(mpGame);
		SwapButtonV3.RaiseOnToggleSwapButtonState(showSwapButton);
		GameboardW2eButton.RaiseOnInitW2eButton(showSwapButton, false);
	}

	private void InitSwapButton(bool showSwapButton)
	{
		// Created lazily under the in-progress section and reused afterwards.
		if (swapButton == null)
		{
			swapButton = UnityEngine.Object.Instantiate(swapButtonPrefab.GetAsset(), _inProgressGameSection.transform);
		}
		swapButton.SetActive(showSwapButton);
		Button buttonComponent = swapButton.GetComponent<Button>();
		// Clearing runtime listeners before adding one stops repeated Init calls from stacking
		// several swap handlers on the same click.
		buttonComponent.onClick.RemoveAllListeners();
		buttonComponent.onClick.AddListener(SwapButtonClicked);
	}

	private void InitSwapButtonV2(bool showSwapButton)
	{
		if (_swapButtonV2 == null)
		{
			_swapButtonV2 = UnityEngine.Object.Instantiate(swapButtonV2Prefab.GetAsset(), _swapButtonV2Parent);
		}
		if (_w2eButton == null)
		{
			_w2eButton = UnityEngine.Object.Instantiate(w2eButtonPrefab.GetAsset(), _w2eButtonParent);
		}
		_swapButtonV2.SetActive(showSwapButton);
		Button buttonComponent = _swapButtonV2.GetComponent<Button>();
		buttonComponent.onClick.RemoveAllListeners();
		buttonComponent.onClick.AddListener(SwapButtonClicked);
		// The old swap button is destroyed once the V2 layout is in use. Unity's null check treats
		// it as null afterwards, so a later fall back to the old layout creates a new one.
		if (swapButton != null)
		{
			UnityEngine.Object.Destroy(swapButton);
		}
	}

	private void CheckAndShowMoreGamesButton(bool show)
	{
		// Precedence: solo-bot or own-turn hides the button, otherwise game over shows it,
		// otherwise the caller's value stands. V1 is always hidden.
		if (mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT || mpGame.IsMyTurn())
		{
			show = false;
		}
		else if (mpGame.GameOver)
		{
			show = true;
		}
		moreGamesButtonV2.gameObject.SetActive(show);
		moreGamesButtonV1.gameObject.SetActive(value: false);
		// Requests a hidden bar, but ToggleBottomHudMoreGamesOptVariant turns that into shown
		// while a more-games popup is top-most.
		ToggleBottomHUD(showBottomHUD: false);
		CheckAndSetMoreGamesButtonText();
	}

	private void CheckAndSetMoreGamesButtonText()
	{
		// While the popup is top-most, the label and listener set by UpdateMoreGamesButton are
		// left alone, so the back-to-game wiring survives re-init.
		if (!IsMoreGamesPopupTopMost())
		{
			_moreGamesButtonText.text = YOUR_MOVES;
			moreGamesButtonV2.onClick.RemoveAllListeners();
			moreGamesButtonV2.onClick.AddListener(MoreGamesButtonClicked);
		}
	}

	public void SwapButtonClicked()
	{
		// Ignored while any action sequence is playing, so taps cannot start a second action
		// mid-animation. The same guard is used by the other board buttons.
		if (!ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			BaseGameboardScreen.RaiseOnSwapClicked(false);
		}
	}

	public void ShuffleButtonClicked()
	{
		if (!ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			BaseGameboardScreen.RaiseOnShuffleClicked();
		}
	}

	public void RecallButtonClicked()
	{
		if (!ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			BaseGameboardScreen.RaiseOnRecallClicked();
		}
	}

	public void MoreGamesButtonClicked()
	{
		if (!ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "next_game", "", "", "", mpGame.GetOpponentRefIdForTracking());
			// The experiment value picks which of the two more-games popups opens.
			if (Experiments.MoreGamesPopupUi == 1)
			{
				PSScreenManager.ShowPopup<MoreGamesPopupNew>(false);
			}
			else
			{
				PSScreenManager.ShowPopup<GameboardMoreGamesPopup>(false);
			}
			BaseGameboardScreen.ToggleActivityTracker(false);
		}
	}

	private void ToggleBottomHUD(bool showBottomHUD)
	{
		ToggleBottomHudMoreGamesOptVariant(showBottomHUD);
	}

	private void ToggleBottomHudMoreGamesOptControl(bool showBottomHUD)
	{
		if (showBottomHUD)
		{
			ToggleMoreGamesButtonPrompt(showPrompt: true);
		}
		_bottomHudCanvasGroup.alpha = (showBottomHUD ? 1 : 0);
		if (showBottomHUD && mpGame.GameOver && mpGame.CurrentPlayer.PlayerResultScreenView > 0)
		{
			_bottomHudCanvasGroup.alpha = 1f;
			_inProgressGameSection.SetActive(value: false);
			_gameOverSection.SetActive(value: true);
			return;
		}
		if (showBottomHUD)
		{
			_bottomHudCanvasGroup.alpha = 1f;
		}
		else
		{
			_bottomHudCanvasGroup.alpha = 0f;
		}
		_inProgressGameSection.SetActive(value: true);
		_gameOverSection.SetActive(value: false);
	}

	private void ToggleBottomHudMoreGamesOptVariant(bool showBottomHUD)
	{
		// Once the game is over and the game-over section is already active, requests are ignored
		// and the bar keeps its current state.
		if (mpGame.GameOver && _gameOverSection.activeSelf)
		{
			return;
		}
		else
		{
			if (!showBottomHUD)
			{
				// A hide request becomes a show request while a more-games popup is top-most.
				showBottomHUD = IsMoreGamesPopupTopMost();
			}
			if (showBottomHUD)
			{
				ToggleMoreGamesButtonPrompt(showPrompt: true);
			}
			// Alpha, interactable and blocksRaycasts move together, so a hidden bar is invisible
			// and cannot be tapped.
			_bottomHudCanvasGroup.alpha = (showBottomHUD ? 1 : 0);
			_bottomHudCanvasGroup.interactable = showBottomHUD;
			_bottomHudCanvasGroup.blocksRaycasts = showBottomHUD;
			// Only a finished game whose result screen has been viewed (PlayerResultScreenView
			// above 0) gets the game-over section.
			if (showBottomHUD && mpGame.GameOver && mpGame.CurrentPlayer.PlayerResultScreenView > 0)
			{
				_bottomHudCanvasGroup.alpha = 1f;
				_bottomHudCanvasGroup.interactable = true;
				_bottomHudCanvasGroup.blocksRaycasts = true;
				_inProgressGameSection.SetActive(value: false);
				_gameOverSection.SetActive(value: true);
			}
			else
			{
				if (showBottomHUD)
				{
					_bottomHudCanvasGroup.alpha = 1f;
					_bottomHudCanvasGroup.interactable = true;
					_bottomHudCanvasGroup.blocksRaycasts = true;
				}
				else
				{
					_bottomHudCanvasGroup.alpha = 0f;
					_bottomHudCanvasGroup.interactable = false;
					_bottomHudCanvasGroup.blocksRaycasts = false;
				}
				_inProgressGameSection.SetActive(value: true);
				_gameOverSection.SetActive(value: false);
				// The W2E button is re-initialised on this path whether the bar is being shown or
				// hidden.
				GameboardW2eButton.RaiseOnInitW2eButton(true, true);
			}
		}
	}

	/// <summary>
	/// Types 0 to 2 set a message and a log tag. Type 3 sets a message but leaves the log tag
	/// empty, and any other value leaves both empty.
	/// </summary>
	public void ShowSwapContextualPrompt(int typeShown)
	{
		string promptText = "";
		string logType = "";
		switch (typeShown)
		{
		case 0:
			promptText = "Uh! Difficult to make a word here. Try swapping the tiles";
			logType = "type_1";
			break;
		case 1:
			promptText = "Need better letters? Swap the ones you wish to change";
			logType = "type_2";
			break;
		case 2:
			promptText = "Can't think of a word? SWAP for new letters";
			logType = "type_3";
			break;
		case 3:
			promptText = "No letters are selected for swapping!";
			break;
		}
		// Created only when no prompt is held. The parent and prefab depend on _isNewSwapEnabled
		// at that moment.
		if (_contextualPrompt == null)
		{
			GameObject contextualPromptInstantiatedObject = null;
			if (!_isNewSwapEnabled)
			{
				contextualPromptInstantiatedObject = UnityEngine.Object.Instantiate(contextualPromptPrefab.GetAsset(), base.transform);
			}
			else
			{
				contextualPromptInstantiatedObject = UnityEngine.Object.Instantiate(contextualPromptV2Prefab.GetAsset(), _contextualPromptV2Transform);
			}
			_contextualPrompt = contextualPromptInstantiatedObject.GetComponent<GameboardBottomHUDContextualPrompt>();
		}
		_contextualPrompt.ShowPrompt(promptText);
		Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), mpGame.CurrentPlayer.Rack, "pu_suggest", "view", logType);
		// Each call queues another hide without cancelling earlier ones. Calls at 0s (type 0) and
		// 4s (type 3) queue hides at 5s and 7s, and the hide at 5s cancels the one at 7s.
		Invoke("HideSwapContextualPrompt", (typeShown == 3) ? SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME_SHORT : SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME);
	}

	public void HideSwapContextualPrompt()
	{
		// CancelInvoke drops every pending auto-hide, so a manual hide stops a later one from
		// firing.
		if (IsInvoking("HideSwapContextualPrompt"))
		{
			CancelInvoke("HideSwapContextualPrompt");
		}
		if (_contextualPrompt != null)
		{
			_contextualPrompt.HidePrompt();
			// Dropping the reference means the next ShowSwapContextualPrompt instantiates a fresh
			// prompt. Auto-close is tracked only when a prompt was actually held.
			_contextualPrompt = null;
			Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), mpGame.CurrentPlayer.Rack, "pu_suggest", "auto_close");
		}
	}

	public void HomeButtonClicked()
	{
		Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "home", mpGame.RoundNo.ToString(), "", "", mpGame.GetOpponentRefIdForTracking());
		// An extra dialog event records that home was reached from the more-games popup.
		if (IsMoreGamesPopupTopMost())
		{
			Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), "", "next_game", "home");
		}
		UIController.instance.ShowHomeScreen();
	}

	private void TheirMovePanelClicked()
	{
		ToggleNudgeButton(showButton: true);
		_theirMovePanelClicked = true;
		// The icon is dimmed to 30% if a nudge was already sent, else shown at 80%. OnThemedSetup
		// applies the new alpha.
		if (mpGame.IsPlayerNudged)
		{
			_nudgeButtonIcon.themedColor.alphaPercent = 30;
		}
		else
		{
			_nudgeButtonIcon.themedColor.alphaPercent = 80;
		}
		_nudgeButtonIcon.OnThemedSetup();
	}

	private void ToggleNudgeButton(bool showButton)
	{
		// Nudge never shows over a top-most more-games popup, and showing it always hides home.
		if (IsMoreGamesPopupTopMost())
		{
			showButton = false;
		}
		_nudgeButton.gameObject.SetActive(showButton);
		if (showButton)
		{
			ToggleHomeButton(showButton: false);
		}
	}

	public void NudgeButtonClicked()
	{
		ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId());
		// The first tap sends the notification and marks the game nudged. Later taps only warn,
		// with the experiment choosing between an in-game notification and a toaster.
		if (!mpGame.IsPlayerNudged)
		{
			_nudgeButtonIcon.themedColor.alphaPercent = 30;
			_nudgeButtonIcon.OnThemedSetup();
			Game.GameInstance.SendNudgeNotif(mpGame.GameId, opponentProfile.RefId);
			mpGame.IsPlayerNudged = true;
		}
		else
		{
			System.Text.StringBuilder nudgeSentText = new System.Text.StringBuilder("%NAME% was recently nudged, please try after some time");
			nudgeSentText.Replace("%NAME%", Util.GetFirstName(opponentProfile.Name));
			if (Experiments.InGameNotifs == 0)
			{
				GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.SpamNudge, nudgeSentText.ToString(), null, opponentProfile, false);
			}
			else
			{
				UIController.instance.ShowToaster("You just nudged! Try again later!", Toaster.Type.WARNING);
			}
		}
		// Tracking and the panel callback run on both branches, including a repeated nudge.
		Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "nudge", mpGame.RoundNo.ToString(), "", "", mpGame.GetOpponentRefIdForTracking());
		TheirMovePanelV2.RaiseOnNudgeButtonClicked(mpGame.GameId);
	}

	private void ToggleMoreGamesButtonPrompt(bool showPrompt)
	{
		// A missing V2 prompt object makes this a no-op.
		if (!(_moreGamesButtonPromptV2 == null))
		{
			// On the player's own turn the prompt is hidden and the more-games button is not
			// touched.
			if (mpGame.IsMyTurn())
			{
				_moreGamesButtonPromptV2.SetActive(value: false);
				return;
			}
			// Showing the prompt in a running game also forces the V2 button visible and V1
			// hidden.
			if (showPrompt && !mpGame.GameOver)
			{
				moreGamesButtonV1.gameObject.SetActive(value: false);
				moreGamesButtonV2.gameObject.SetActive(value: true);
			}
			if (isMoreGamesPopupShown)
			{
				showPrompt = false;
			}
			_moreGamesButtonPromptV2.SetActive(showPrompt);
		}
	}

	/// <summary>
	/// True when the top-most screen is either more-games popup type.
	/// </summary>
	private bool IsMoreGamesPopupTopMost()
	{
		BaseScreen topMostBaseScreen = PSScreenManager.GetTopMostBaseScreen();
		if (!(topMostBaseScreen is GameboardMoreGamesPopup))
		{
			return topMostBaseScreen is MoreGamesPopupNew;
		}
		return true;
	}

	private void SetBottomHudHighlight(bool highlight)
	{
		if (highlight)
		{
			HighlightBottomHud();
		}
		else
		{
			RemoveHighlightFromBottomHud();
		}
	}

	private void HighlightBottomHud()
	{
		// An extra Canvas with override sorting at order 1 lifts the bar above UI at a lower
		// sorting order. The GraphicRaycaster lets its buttons receive taps on that canvas.
		Canvas component = base.gameObject.AddComponent<Canvas>();
		base.gameObject.AddComponent<GraphicRaycaster>();
		base.gameObject.SetActive(value: true);
		component.overrideSorting = true;
		component.sortingOrder = 1;
		ToggleBottomHUD(showBottomHUD: true);
		UpdateMoreGamesButton(isMoreGamesPopupVisible: true);
		ToggleNudgeButton(showButton: false);
		// Home is requested here but still stays hidden on the player's own turn.
		ToggleHomeButton(showButton: true);
	}

	/// <summary>
	/// true turns the button into a close control for the popup. false restores the label and
	/// opening handler.
	/// </summary>
	private void UpdateMoreGamesButton(bool isMoreGamesPopupVisible)
	{
		if (isMoreGamesPopupVisible)
		{
			_moreGamesButtonText.text = BACK_TO_GAME;
			moreGamesButtonV2.onClick.RemoveAllListeners();
			moreGamesButtonV2.onClick.AddListener(CloseMoreGamesPopup);
			return;
		}
		_moreGamesButtonText.text = YOUR_MOVES;
		moreGamesButtonV2.onClick.RemoveAllListeners();
		moreGamesButtonV2.onClick.AddListener(MoreGamesButtonClicked);
	}

	private void CloseMoreGamesPopup()
	{
		BaseScreen baseScreen = null;
		// Casts to the popup type chosen by the same experiment used to open it, so the other
		// popup type on top is not closed.
		if (Experiments.MoreGamesPopupUi == 1)
		{
			baseScreen = PSScreenManager.GetTopMostBaseScreen() as MoreGamesPopupNew;
		}
		else
		{
			baseScreen = PSScreenManager.GetTopMostBaseScreen() as GameboardMoreGamesPopup;
		}
		if (baseScreen != null)
		{
			baseScreen.CheckHide();
		}
		Track.TrackCounter("dialog", "", "", "next_game", "close");
	}

	private void RemoveHighlightFromBottomHud()
	{
		// Runs only after HighlightBottomHud has added a Canvas, so repeated calls are harmless
		// no-ops.
		if (!(GetComponent<Canvas>() == null))
		{
			// The GraphicRaycaster is destroyed before the Canvas because Unity UI's raycaster
			// requires a Canvas on the same object.
			UnityEngine.Object.Destroy(GetComponent<GraphicRaycaster>());
			UnityEngine.Object.Destroy(GetComponent<Canvas>());
			UpdateMoreGamesButton(isMoreGamesPopupVisible: false);
			ToggleNudgeButton(_theirMovePanelClicked);
			ToggleHomeButton(!_theirMovePanelClicked);
			_chatButton.gameObject.SetActive(value: true);
			// The prompt comes back only when the player is ahead in rounds, for example own last
			// move at round 4 against the opponent's 3.
			if (mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo > mpGame.OpponentPlayer.LastPlayedMove.PlayerRoundNo)
			{
				_moreGamesButtonPromptV2.SetActive(value: true);
			}
		}
	}

	public void BackToResultsButtonClicked()
	{
		Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), "", "game_review", "back_outro");
		SoundController.instance.PlayTapSound();
		// The results screen is opened without moving on to a following screen.
		bool navigateToNextScreen = false;
		PSScreenManager.ShowPopup<GameOverScreenV2>(mpGame, navigateToNextScreen);
	}

	public void OptionsButtonClicked()
	{
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
		{
			return;
		}
		SoundController.instance.PlayTapSound();
		Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "more", "", "", "", mpGame.GetOpponentRefIdForTracking());
		// The popup receives the state machine's current game, not the cached mpGame.
		PSScreenManager.ShowPopup<GameBoardOptionsPopupNew>(StateMachineManager.Instance.CurrentlyPlayedGame);
		BaseGameboardScreen.ToggleActivityTracker(true);
	}

	private void ShowMoreGamesButtonPulsatingAnimation()
	{
		if (IsMoreGamesPopupTopMost())
		{
			// The scale is captured after the old sequence is killed. Killing it restores the
			// earlier base scale, so a new pulse never grows from a scale that is already
			// enlarged.
			if (_pulseAnimationSequence != null)
			{
				_pulseAnimationSequence.Kill();
			}
			Vector3 moreGamesButtonOriginalScale = moreGamesButtonV2.transform.localScale;
			_pulseAnimationSequence = DOTween.Sequence();
			// Timeline of one 0.8s loop from base scale 1: grow to 1.08 by 0.2s, to 1.1 by 0.4s,
			// back to 1 by 0.8s. It restarts forever until killed.
			_pulseAnimationSequence.Insert(0f, moreGamesButtonV2.transform.DOScale(moreGamesButtonOriginalScale * 1.08f, 0.2f));
			_pulseAnimationSequence.Insert(0.2f, moreGamesButtonV2.transform.DOScale(moreGamesButtonOriginalScale * 1.1f, 0.2f));
			_pulseAnimationSequence.Insert(0.4f, moreGamesButtonV2.transform.DOScale(moreGamesButtonOriginalScale, 0.4f));
			_pulseAnimationSequence.SetLoops(-1, LoopType.Restart);
			_pulseAnimationSequence.OnKill(delegate
			{
				moreGamesButtonV2.transform.localScale = moreGamesButtonOriginalScale;
			});
		}
	}

	public void StopPulseAnimationOnMoreGamesButton()
	{
		// Cancels a pulse that is still queued as well as one already running.
		if (IsInvoking("ShowMoreGamesButtonPulsatingAnimation"))
		{
			CancelInvoke("ShowMoreGamesButtonPulsatingAnimation");
		}
		if (_pulseAnimationSequence != null)
		{
			// Killing runs the OnKill callback, which puts the captured scale back.
			_pulseAnimationSequence.Kill();
		}
	}

	private void CheckAndShowWotdButton()
	{
		// Shown only when the experiment is 1 and the feature is unlocked. Otherwise it is hidden
		// and not initialised.
		if (Experiments.Wotd == 1 && WotdDataManager.instance.IsWotdFeatureUnlocked(false))
		{
			_wotdButton.gameObject.SetActive(value: true);
			_wotdButton.Init();
		}
		else
		{
			_wotdButton.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Gives the word-of-the-day FTUE popup the button's world position through its request
	/// delegate.
	/// </summary>
	private Vector3 GetWOTDButtonPosition()
	{
		return _wotdButton.transform.position;
	}

	private void OnDisable()
	{
		HideSwapContextualPrompt();
		// The scale is set to Constants.VECTOR3_ONE before the pulse is stopped. If a sequence is
		// still alive, its OnKill then writes the scale captured when that pulse started.
		moreGamesButtonV2.transform.localScale = Constants.VECTOR3_ONE;
		ToggleMoreGamesButtonPrompt(showPrompt: false);
		StopPulseAnimationOnMoreGamesButton();
	}

	private void OnDestroy()
	{
		// Mirrors every subscription made in Awake, so a destroyed HUD stops receiving static
		// events. Instance itself is not reset.
		onTilePlaced -= CheckForShuffleRecallStatus;
		BaseGameboardScreen.onSuccessfullScreenInitialized -= InitSwapButtonState;
		BaseGameboardScreen.onSuccessfullScreenInitialized -= Init;
		OnToggleGameboardBottomHud -= ToggleBottomHUD;
		GameEvents.onMovePlayed -= Init;
		onReInitGameboardBottomHud -= Init;
		OnTheirMovePanelClicked -= TheirMovePanelClicked;
		SetGameBoardBottomHudHighlight -= SetBottomHudHighlight;
		RegisterForMoreGamesPulseAnimation -= StartPulseAnimationOnMoreGamesButton;
		WOTDButtonFtuePopup.onWOTDButtonPositionRequested -= GetWOTDButtonPosition;
	}

	/// <summary>
	/// Hides both controls directly, bypassing the turn checks in ToggleHomeButton and the chat
	/// rules in CheckAndShowOptionsOrChatButton.
	/// </summary>
	public void HideChatAndHomeButton()
	{
		_homeButton.SetActive(value: false);
		_chatButton.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Returns the transform itself, unlike GetWOTDButtonPosition, which returns a position.
	/// </summary>
	public Transform WotdButtonPosition()
	{
		return _wotdButton.transform;
	}
}
