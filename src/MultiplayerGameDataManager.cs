/*
 * Keeps the player's multiplayer games in memory, sorted into lists keyed by MpListType, and moves
 * each game between those lists as its state changes. MpGameDictionary holds the game objects and
 * MpGameIdDictionary holds their ids at the same positions, so every add, remove or sort has to
 * change both. Games come in from saved content through RestoreContent, from game server replies
 * through HandleServerResponse, and from Firebase database events that trigger fetch requests.
 * Each of these paths ends in UpdateAssociatedLists, which files a game by its current player's
 * state. Unity timers and engine events drive bot-move checks, dirty-game collection, resync and
 * local notification scheduling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Library;
using Library.LocalNotifications;
using StateMachine;
using StateMachine.GameStates;
using Firebase.Database;
using Obsario;
using System.Linq;
using Obsario.FirebaseDb;

/// <summary>
/// Initialize must run before the other members are used: it sets the static instance and creates
/// MpGameIdDictionary, which has no initializer and which nearly every method reads next to
/// MpGameDictionary.
/// </summary>
public class MultiplayerGameDataManager : BaseMonoGameDataManager
{
	private const string LAST_SYNC = "lastSync";

	/// <summary>
	/// Field name of the solo game payload inside startSoloMpGame and fetchSoloMpGame replies.
	/// </summary>
	private const string SOLO_MP_GAME = "soloMpGame";

	/// <summary>
	/// Keys shared by the two parallel dictionaries. A filed non-solo game that is not completed
	/// sits in OPEN_GAMES and also in one state list such as YOUR_MOVE or THIER_MOVE. DIRTY_GAMES
	/// is rebuilt by PopulateDirtyGamesList and emptied by SyncToServer.
	/// </summary>
	public enum MpListType
	{
		NONE,
		OPEN_GAMES,
		COMPLETED_GAMES,
		WON_GAMES,
		LOST_GAMES,
		YOUR_MOVE,
		THIER_MOVE,
		DIRTY_GAMES,
		BOT_STARTED_GAMES,
		SOLO_BOT_GAMES,
		NEWLY_SEND_MATCH_REQUEST,
	}

	public enum ResultGamePriorty
	{
		COMPLETED,
		THEY_TIMED_OUT,
		THEY_RESIGNED,
		THEY_DECLINED,
		YOU_TIMED_OUT,
		NONE
	}

	/// <summary>
	/// Values are explicit and ascending, and the three FTUE entries are negative, so they order
	/// before every other value when compared as numbers.
	/// </summary>
	public enum YourMoveGamePriority
	{
		FTUE_GAME_1 = -3,
		FTUE_GAME_2 = -2,
		FTUE_GAME_3 = -1,
		ACCEPTED_REAL_ONLINE_DYNAMICLINK_GAME = 0,
		ACCEPTED_REAL_ONLINE_FB_FRIEND = 1,
		ACCEPTED_REAL_ONLINE_STREAK_FRIEND = 2,
		ACCEPTED_REAL_ONLINE_FRESH_MATCH = 3,
		ACCEPTED_REAL_OFFLINE_DYNAMICLINK_GAME = 4,
		ACCEPTED_REAL_OFFLINE_FB_FRIEND = 5,
		ACCEPTED_REAL_OFFLINE_STREAK_FRIEND = 6,
		ACCEPTED_REAL_OFFLINE_FRESH_MATCH = 7,
		ACCEPTED_INSTANT_BOT_STREAK = 8,
		ACCEPTED_INSTANT_BOT_FRESH = 9,
		ACCEPTED_BOT_STREAK = 10,
		ACCEPTED_BOT_FRESH = 11,
		UNACCEPTED_REAL_ONLINE_FB_FRIEND = 12,
		UNACCEPTED_REAL_ONLINE_STREAK_FRIEND = 13,
		UNACCEPTED_REAL_ONLINE_FRESH_MATCH = 14,
		UNACCEPTED_REAL_OFFLINE_FB_FRIEND = 15,
		UNACCEPTED_REAL_OFFLINE_STREAK_FRIEND = 16,
		UNACCEPTED_REAL_OFFLINE_FRESH_MATCH = 17,
		UNACCEPTED_INSTANT_BOT_STREAK = 18,
		UNACCEPTED_INSTANT_BOT_FRESH = 19,
		UNACCEPTED_BOT_STREAK = 20,
		UNACCEPTED_BOT_FRESH = 21,
		NONE = 22,
	}

	/// <summary>
	/// Set once in Initialize from whether the FIRST_LAUNCH player pref exists. It decides whether
	/// OnAllEntitiesSynced is subscribed and whether FetchProgress requests open games or completes
	/// at once.
	/// </summary>
	bool isOldUser = false;

	/// <summary>
	/// The dirty games sent in the last SyncToServer that had any.
	/// CheckAndSendDirtyGameSyncSuccessTracking fires success tracking for a game when a reply with
	/// its id arrives, then drops it from here.
	/// </summary>
	private List<MultiPlayerGame> _sessionDirtyMpGames;
	/// <summary>
	/// Ids for each list, kept at the same positions as MpGameDictionary: the game at position i of
	/// a list has the id at position i of the matching id list. UpdateGamesList and
	/// UpdateAssociatedLists find a game through IndexOf in the id list and remove it from the game
	/// list at that index, so the two must stay aligned.
	/// </summary>
	public Dictionary<MpListType, List<string>> MpGameIdDictionary;

	/// <summary>
	/// Dictionary of all MultiPlayerGame types
	/// </summary>
	public Dictionary<MpListType, List<MultiPlayerGame>> MpGameDictionary = new Dictionary<MpListType, List<MultiPlayerGame>>();
	/// <summary>
	/// Timestamp of the last full resync in OnPeriodicUpdate. 0 means none has run yet in this
	/// session.
	/// </summary>
	long periodicTime = 0;

	/// <summary>
	/// flag to determine sync of content at a time
	/// </summary>
	public bool SyncFlag = true;

	/// <summary>
	/// Re-entry guard for OnPeriodicUpdate. That method calls OnAllEntitiesSynced, which calls
	/// OnPeriodicUpdate again, and the guard makes the inner call return at once.
	/// </summary>
	private bool isUpdateRunning = false;

	/// <summary>
	/// Sync id whose database node currently has the Firebase listeners attached, so
	/// subscribeForNewData can detach them before attaching them again.
	/// </summary>
	public string refId = null;

	/// <summary>
	/// Highest "st" value seen in a child event. New subscriptions start their query at one above
	/// it, so entries at or below that timestamp are not delivered again.
	/// </summary>
	public long lastGameUpdateFetched = 0;

	/// <summary>
	/// Keys of child events already handled, in the form gameId/lastPlayed/st, so the same write
	/// that arrives through both ChildAdded and ChildChanged is processed once.
	/// </summary>
	private List<string> dataReceived = new List<string>();

	/// <summary>
	/// Ids of database entries that are missing from open games or newer than the local copy.
	/// HandleValueChanged rebuilds it, and applying a server reply for a game removes that game's
	/// id.
	/// </summary>
	private List<string> gamesToRefresh = new List<string>();

	public List<string> GamesToRefresh
	{
		get => gamesToRefresh;
		set => gamesToRefresh = value;
	}

	/// <summary>
	/// Pairs of scheduled timestamp, stored as text, and a JSON payload. On iOS,
	/// CreateBotStartedGames reads "notifType" and "gameId" from the payload.
	/// </summary>
	List<KeyValuePair<string, string>> localNotifInfo;

	/// <summary>
	/// Becomes true when an openGamesV2 reply is handled. Until then HandleServerResponse does not
	/// pass replies on to the base class.
	/// </summary>
	private bool openGamesSyncDone = false;

	public static MultiplayerGameDataManager instance;

	public static StateMachine.StateMachineManager MultiPlayerGameStateManager;

	/// <summary>
	/// Makes FireGameCompleteTracking send its results counter at most once per process.
	/// completedGames is the value it reports.
	/// </summary>
	public static bool completedGamesTrackingFired = false;

	public static int completedGames = 0;

	/// <summary>
	/// Set by UpdateGamesList when a game it files reports IsTransitionedFromDynamicToInstant.
	/// Nothing in this class sets it back to false.
	/// </summary>
	public static bool isAnyGameTransitionedToInstantFromDynamic = false;

	public const int NO_OF_DEBUG_GAMES = 20;

	/// <summary>
	/// False while HandleValueChanged scans a snapshot, and true once it has finished or found the
	/// node empty. A database error leaves it false.
	/// </summary>
	public static bool allChangedValuesFetched = false;
	/// <summary>
	/// Wires the manager into content storage, timers and events. base.Initialize runs last, after
	/// both dictionaries and the session dirty list exist.
	/// </summary>
	public override void Initialize()
	{

		instance = this;
		MultiPlayerGameStateManager = StateMachine.StateMachineManager.Instance;

		// register our component to obsario for further storage and sync management
		List<string> fileNames = new List<string>();
		// The file registered for this manager's saved content.
		fileNames.Add("mpGameInfo.dat");
		// Load this content when game is loaded (can serve purpose of loading when a panel is loaded as they have different unique controller strings)
		RegisterComponent(fileNames, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.mpGame.ToString(), "none");

		// RequestServerSync forwards only requests that name this manager and are not forced.
		PSEngineEvents.OnSyncToServer += RequestServerSync;

		MpGameDictionary = new Dictionary<MpListType, List<MultiPlayerGame>>();
		MpGameIdDictionary = new Dictionary<MpListType, List<string>>();

		// Runs immediately and then every 60 seconds. Each run does the bot-move and completion
		// checks, and at most once every 300 seconds it also does a full resync.
		InvokeRepeating("OnPeriodicUpdate", 0f, 60f);
		// Every 30 seconds rebuilds DIRTY_GAMES from games still flagged as syncing and raises a
		// sync if any are found.
		InvokeRepeating("PeriodicPopulateDirtyGamesList", 0f, 30);

		// When the FIRST_LAUNCH key exists, the all-entities-synced handler is subscribed and
		// FetchProgress skips the open games request.
		isOldUser = PlayerPrefs.HasKey("FIRST_LAUNCH");
		ProfileManager.addProfiles += AddGamesListRefidsForProfileSync;
		if (isOldUser)
		{
			PSEngineEvents.onAllEntitiesSynced += OnAllEntitiesSynced;
		}
		GameEvents.onMovePlayed += OnMovePlayed;
		_sessionDirtyMpGames = new List<MultiPlayerGame>();
		PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
		// Each callback schedules one kind of game notification when the local notifications
		// system calls it.
		LocalNotificationsV2.RegisterToScheduleNotifications(CheckAndScheduleGameForfeitNotif);
		LocalNotificationsV2.RegisterToScheduleNotifications(CheckAndScheduleForfeitReminder);
		LocalNotificationsV2.RegisterToScheduleNotifications(CheckAndScheduleBotTurnNotif);
		base.Initialize();
	}

	/// <summary>
	/// Does nothing while a login is in progress. Users without FIRST_LAUNCH request open games
	/// from the server, and the reply later completes the base flow through HandleServerResponse.
	/// Returning users complete the base flow at once with an empty response.
	/// </summary>
	public override void FetchProgress()
	{
		if (UserWrapper.Instance.LoginInProgress)
		{
			return;
		}
		if (!isOldUser)
		{

			GetOpenMultiPlayerGamesDataV2(0, "scylla");
		}
		else
		{
			base.HandleServerResponse(string.Empty);
		}
	}

	/// <summary>
	/// Records the real opponents the player has moved against today. Only non-bot games with both
	/// players present and a loaded Game instance count. The engagement metric is sent only when
	/// the list's count differs after adding the opponent id.
	/// </summary>
	void OnMovePlayed(params object[] args)
	{
		if (args.Length > 0 && args[0] is MultiPlayerGame)
		{
			MultiPlayerGame game = (MultiPlayerGame)args[0];
			if (!game.Bot && Game.GameInstance != null && game.CurrentPlayer != null && game.OpponentPlayer != null)
			{
				int originaldistinctRealPlayersWithOneMoveCount = Game.GameInstance.DailyRealPlayersList.Count;

				// Skips only when the game round and both players' last-move round numbers are all
				// below 1. If any one of them is 1 or more, the opponent is counted.
				if (!(game.RoundNo < 1 && game.CurrentPlayer.LastPlayedMove.PlayerRoundNo < 1 && game.OpponentPlayer.LastPlayedMove.PlayerRoundNo < 1))
				{
					string oppId = game.OpponentPlayer.PlayerId;
					if (!string.IsNullOrEmpty(oppId))
					{
						Game.GameInstance.DailyRealPlayersList.Add(oppId);
					}



					int newdistinctRealPlayersWithOneMoveCount = Game.GameInstance.DailyRealPlayersList.Count;
					if (newdistinctRealPlayersWithOneMoveCount != originaldistinctRealPlayersWithOneMoveCount)
					{
						EngagementMetrics.Instance.SetDistinctRealPlayersWithOneMoveCount(newdistinctRealPlayersWithOneMoveCount);
					}

				}
			}
		}
	}
	/// <summary>
	/// Detaches the engine and game event handlers added in Initialize, so a destroyed manager
	/// stops receiving them.
	/// </summary>
	void OnDestroy()
	{
		PSEngineEvents.OnSyncToServer -= RequestServerSync;
		PSEngineEvents.onAllEntitiesSynced -= OnAllEntitiesSynced;
		GameEvents.onMovePlayed -= OnMovePlayed;
		PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;
	}

	/// <summary>
	/// Runs after all entities sync, and again from OnPeriodicUpdate's five-minute resync. It
	/// collects dirty games and requests their sync, starts bot-started games that are due, saves,
	/// and then runs the periodic check.
	/// </summary>
	void OnAllEntitiesSynced(params object[] args)
	{

		PopulateDirtyGamesList(true);

		TriggerLocalNotifsAndDismiss();
		OnPeriodicUpdate();

	}
	void OnAllEntitiesRead(params object[] args)
	{
		FireStatsTracking();
	}
	/// <summary>
	/// Sends one stats counter with the average score, sync id, wins, losses and total games played
	/// from the Game instance. It runs after all entities are read.
	/// </summary>
	public void FireStatsTracking()
	{
		string code = "0";
		Track.TrackCounter("stats", code, Game.GameInstance.AvgGameScore.ToString(),
			UserWrapper.Instance.SyncId, Game.GameInstance.TotalWins.ToString(), Game.GameInstance.TotalLosses.ToString(), Game.GameInstance.TotalGamesPlayed.ToString(), "", "");
	}

	/// <summary>
	/// Starts bot-started games that are due, passing force through, then requests saves of this
	/// manager and of the notification data manager.
	/// </summary>
	public void TriggerLocalNotifsAndDismiss(bool showNotif = false, bool force = false)
	{
		CreateBotStartedGames(true, force);
		ClearLocalNotifGames();
		PSGameUtil.RequestSaveContent(this, true);
		PSGameUtil.RequestSaveContent(MultiPlayerGameNotifDataManager.instance, true);
	}

	private void ClearLocalNotifGames()
	{
	}


	void PeriodicPopulateDirtyGamesList()
	{
		PopulateDirtyGamesList(true);
	}




	/// <summary>
	/// Puts every open, solo bot and completed game still flagged IsSyncInProgress into
	/// DIRTY_GAMES, replacing the previous dirty lists. Completed games whose LastPlayed is at
	/// least 2592000 seconds (30 days) old are removed and are never marked dirty. With sync false
	/// and dirty games present it returns before saving. Otherwise it raises a sync when anything
	/// is dirty, then requests a save.
	/// </summary>
	public void PopulateDirtyGamesList(bool sync = true)
	{
		List<MultiPlayerGame> openGamesList = new List<MultiPlayerGame>();
		List<MultiPlayerGame> completedGamesList = new List<MultiPlayerGame>();
		List<MultiPlayerGame> soloBotGamesList = new List<MultiPlayerGame>();
		List<MultiPlayerGame> completedGamesToRemove = new List<MultiPlayerGame>();
		List<string> completedGamesIdList = new List<string>();

		if (MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			openGamesList = MpGameDictionary[MpListType.OPEN_GAMES];
		}

		if (MpGameDictionary.ContainsKey(MpListType.COMPLETED_GAMES))
		{
			// These are the stored list objects, not copies, so the removals below change the
			// dictionary's lists directly.
			completedGamesList = MpGameDictionary[MpListType.COMPLETED_GAMES];
			completedGamesIdList = MpGameIdDictionary[MpListType.COMPLETED_GAMES];
		}

		if (MpGameDictionary.ContainsKey(MpListType.SOLO_BOT_GAMES))
		{

			soloBotGamesList = MpGameDictionary[MpListType.SOLO_BOT_GAMES];
		}

		List<MultiPlayerGame> dirtyList = new List<MultiPlayerGame>();
		List<string> dirtyListID = new List<string>();
		for (int i = 0; i < openGamesList.Count; i++)
		{
			MultiPlayerGame mpGame = openGamesList[i];
			if (mpGame.IsSyncInProgress)
			{
				dirtyList.Add(mpGame);
				dirtyListID.Add(mpGame.GameId);
				// Reports with false here. CheckAndSendDirtyGameSyncSuccessTracking reports with
				// true later, once a reply for the game arrives.
				mpGame.FireDirtyGameSyncTracking(false);
			}
		}

		for (int j = 0; j < soloBotGamesList.Count; j++)
		{
			MultiPlayerGame mpGame = soloBotGamesList[j];
			if (mpGame.IsSyncInProgress)
			{
				dirtyList.Add(mpGame);
				dirtyListID.Add(mpGame.GameId);
				mpGame.FireDirtyGameSyncTracking(false);
			}
		}

		for (int i = 0; i < completedGamesList.Count; i++)
		{
			MultiPlayerGame mpGame = completedGamesList[i];

			// Example: a LastPlayed 2,600,000 seconds before now counts as expired, so the game is
			// removed even if it is still flagged as syncing.
			bool gameExpired = PSUtil.GetCurrentTimestamp() - mpGame.LastPlayed >= 2592000L;
			if (mpGame.IsSyncInProgress && !gameExpired)
			{
				dirtyList.Add(mpGame);
				dirtyListID.Add(mpGame.GameId);
				mpGame.FireDirtyGameSyncTracking(false);
			}
			else
			{
				// this game hasn't been synced in the current session.
				// It's a dirty game from earlier session
				// Remove it.
				if (gameExpired)
				{
					completedGamesToRemove.Add(mpGame);
				}
			}
		}

		for (int i = 0; i < completedGamesToRemove.Count; i++)
		{
			MultiPlayerGame mpGame = completedGamesToRemove[i];
			// Removes the game by object from the game list and by id from the id list, only when
			// the id is present, so both lists shrink together.
			if (completedGamesIdList.Contains(mpGame.GameId))
			{
				completedGamesList.Remove(mpGame);
				completedGamesIdList.Remove(mpGame.GameId);
			}
		}


		MpGameDictionary[MpListType.DIRTY_GAMES] = dirtyList;
		MpGameIdDictionary[MpListType.DIRTY_GAMES] = dirtyListID;

		// An empty list is not written back. A list taken from the dictionary is the same object,
		// so its removals already show there.
		if (completedGamesList.Count > 0)
		{
			MpGameDictionary[MpListType.COMPLETED_GAMES] = completedGamesList;
			MpGameIdDictionary[MpListType.COMPLETED_GAMES] = completedGamesIdList;
		}

		if (dirtyList.Count > 0)
		{
			if (!sync)
			{
				return;
			}
			PSEngineEvents.RaiseSyncToServer(this, true);
		}
		PSGameUtil.RequestSaveContent(this, false);
	}

	public List<KeyValuePair<string, string>> LocalNotifInfo
	{
		get
		{
			if (localNotifInfo == null)
			{
				localNotifInfo = new List<KeyValuePair<string, string>>();
			}
			return localNotifInfo;
		}

		set
		{
			localNotifInfo = value;
		}
	}



	/// <summary>
	/// Simulate a move for the respective current player at the same time differentiating player and opponent when single device testing is needed. (applied over multiple requests to work on client side alone)
	/// </summary>
	/// <param name="type">For Current player pass PLAYER, for opponent player pass OPPONENT</param>
	/// <param name="wordPlayed">Pass word to be played at gameboard.</param>
	/// <param name="rowNo">passed row number at gameboard to be played.</param>
	/// <param name="roundNo">roundno to be played at gameboard.</param>
	/// 
	public void SimulateMove(MultiPlayerGame.PlayerType type, string wordPlayed, int rowNo, int roundNo)
	{
		// Does nothing when there is no currently played game. The word and row are stored before
		// the state check, so they are set even when the move is refused. PlayTurn runs only when
		// OPPONENT meets WaitForTurnState or PLAYER meets PlayerTurnState; any other pairing logs
		// an error.
		if (MultiPlayerGameStateManager != null && MultiPlayerGameStateManager.CurrentlyPlayedGame != null)
		{
			GameboardScreen.SetLastPlayedSet(wordPlayed, rowNo);
			if ((type == MultiPlayerGame.PlayerType.OPPONENT && MultiPlayerGameStateManager.CurrentlyPlayedGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.WaitForTurnState) || (type == MultiPlayerGame.PlayerType.PLAYER && MultiPlayerGameStateManager.CurrentlyPlayedGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.PlayerTurnState))
			{
				MultiPlayerGameStateManager.CurrentlyPlayedGame.PlayTurn();
			}
			else
			{
				PSGameUtil.LoggerError(GetType().Name, "SimulateMove", "Trying to play opponent move in player state");
			}
		}
	}

	/// <summary>
	/// For Debug only, Debug actions at open games
	/// </summary>    
	public void ApplyDebugAction(string action, MultiPlayerGame game)
	{
		// Only the "Start" action is handled. When the game's id is in OPEN_GAMES, the debug menu
		// is closed and the game becomes the currently played game.
		if (!MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			return;
		}
		if (action.Equals("Start"))
		{
			List<MultiPlayerGame> openGamesGo = MpGameDictionary[MpListType.OPEN_GAMES];
			List<string> openGamesGoID = MpGameIdDictionary[MpListType.OPEN_GAMES];
			if (openGamesGoID.Contains(game.GameId))
			{
				MainDebugMenu.DestroyDebugMenu();
				MultiPlayerGameStateManager.CurrentlyPlayedGame = game;
			}
		}
	}

	public void CreateDebugGame(string oppRefId = "x7k2m9q", string oppFbId = "121212", string oppName = "DebugName")
	{
		// Looks up the opponent profile by oppRefId and creates a manual, self-started real game
		// on the default grid.
		MultiPlayerGame mpGameStarted = new MultiPlayerGame();

		ProfileData profData = ProfileManager.profileManager.GetProfile(oppRefId, false);
		mpGameStarted.CreateMpGame(profData, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, MultiPlayerGame.GameboardGridType.GbDefault);

	}

	public MultiPlayerGame.BotGameType GetMpGameBotType(string refId)
	{
		// Returns NONE for any refId without "%BOT%". For bot ids it first prefers a bot type that
		// has no open game. If every type already has one, it makes a weighted random pick from
		// RuntimeWrapper.BotProbability.
		MultiPlayerGame.BotGameType type = MultiPlayerGame.BotGameType.NONE;
		Dictionary<MultiPlayerGame.BotGameType, int> botTypeCount = new Dictionary<MultiPlayerGame.BotGameType, int>()
		{
			{ MultiPlayerGame.BotGameType.BOT_INSTANT, 0},
			{ MultiPlayerGame.BotGameType.BOT_SHORT, 0},
			{ MultiPlayerGame.BotGameType.BOT_LONG, 0},

		};
		// Counts the open games of each of the three bot types. Games of any other type are
		// ignored.
		if (refId.Contains("%BOT%"))
		{
			if (MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
			{
				foreach (MultiPlayerGame game in MpGameDictionary[MpListType.OPEN_GAMES])
				{
					MultiPlayerGame.BotGameType gameType = game.GetBotGameType;

					switch (gameType)
					{
						case MultiPlayerGame.BotGameType.BOT_INSTANT:
						case MultiPlayerGame.BotGameType.BOT_SHORT:
						case MultiPlayerGame.BotGameType.BOT_LONG:
							if (botTypeCount.ContainsKey(gameType))
							{
								botTypeCount[gameType] += 1;
							}
							break;
						default:
							break;
					}
				}

				foreach (KeyValuePair<MultiPlayerGame.BotGameType, int> pair in botTypeCount)
				{
					// Takes the first type with a count of 0, in the order the dictionary
					// enumerates its entries.
					if (pair.Value == 0 && type == MultiPlayerGame.BotGameType.NONE)
					{
						type = pair.Key;
					}
				}
				if (type == MultiPlayerGame.BotGameType.NONE)
				{
					// Example: with limits of 50 for instant and 30 for short, a roll of 50 gives
					// BOT_INSTANT, 65 gives BOT_SHORT and 81 gives BOT_LONG.
					int randomNo = PSUtil.GetRandomIntInRange(0, 100);
					var botGameTypeProb = RuntimeWrapper.BotProbability;
					int instantGameLimit = botGameTypeProb[MultiPlayerGame.BotGameType.BOT_INSTANT];
					if (randomNo <= instantGameLimit)
					{
						type = MultiPlayerGame.BotGameType.BOT_INSTANT;
					}
					else if (randomNo > instantGameLimit && randomNo <= instantGameLimit + botGameTypeProb[MultiPlayerGame.BotGameType.BOT_SHORT])
					{
						type = MultiPlayerGame.BotGameType.BOT_SHORT;
					}
					else
					{
						type = MultiPlayerGame.BotGameType.BOT_LONG;
					}
				}
			}
			else
			{
				// When the open games list does not exist at all, a bot game defaults to
				// BOT_INSTANT.
				type = MultiPlayerGame.BotGameType.BOT_INSTANT;
			}
		}
		return type;
	}

	public void CreateBotGame(ProfileData bot, params object[] trackArgs)
	{

		// Builds a manual, self-started bot game against the given profile on the default grid.
		// The tracking arguments are passed through to CreateMpGame.
		MultiPlayerGame newGame = new MultiPlayerGame();
		newGame.CreateMpGame(bot, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, MultiPlayerGame.GameboardGridType.GbDefault, false, trackArgs);

	}

	bool CheckIfGameExistsInList(List<MultiPlayerGame> mpGamesList, string syncId)
	{
		// Compares syncId with each game's opponent ref id, not its game id. Returns false for a
		// null or empty list.
		if (mpGamesList == null || mpGamesList.Count == 0)
		{
			return false;
		}
		int count = mpGamesList.Count;
		for (int i = 0; i < count; i++)
		{
			if (mpGamesList[i].GetOpponentRefId().Equals(syncId))
			{
				return true;
			}
		}
		return false;
	}

	public ProfileData GetRandomBotToPlay()
	{
		// Draws random bots up to as many times as there are bot stats entries, and stops at the
		// first bot with no game in YOUR_MOVE or THIER_MOVE. If every draw hits a bot already in
		// play, it takes a random stats entry without that check, so the result can be a bot that
		// already has a game.
		BotStats stats = WordOnAssetLoader.instance.BotStatsScriptableObject;
		// let's come up with the bots.
		bool botFound = false;
		ProfileData botProf = null;
		int botsCount = stats.stats.Count;

		int count = 0;
		while (!botFound && count < botsCount)
		{
			botProf = BotStats.GetRandomBotToPlay();
			botFound = !MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MpListType.YOUR_MOVE, botProf.RefId) && !MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MpListType.THIER_MOVE, botProf.RefId);
			count++;
		}
		if (!botFound)
		{
			int rndmNum = PSUtil.GetRandomIntInRange(0, botsCount);
			botProf = ProfileManager.profileManager.GetProfile(stats.stats[rndmNum].refId, false);
		}

		return botProf;
	}
	private bool isActiveGame(MultiPlayerGame game)
	{
		// True for any state other than PlayerTurnState and WaitForTurnState, and for
		// BotTurnState. Games on the player's turn or waiting for a real opponent return false, so
		// OnPeriodicUpdate skips them.
		if (game.CurrentPlayer.GameStatus != StateMachine.StateMachineManager.GameStates.PlayerTurnState
			&& game.CurrentPlayer.GameStatus != StateMachine.StateMachineManager.GameStates.WaitForTurnState
			|| game.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.BotTurnState)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// to continually check for turn after turn updates in every scenes
	/// </summary>
	public void OnPeriodicUpdate()
	{
		if (isUpdateRunning)
		{
			return;
		}

		isUpdateRunning = true;
		long currTime = PSUtil.GetCurrentTimestamp();
		// Example: with periodicTime at 1000, a call at 1300 does no resync and a call at 1301
		// does. The first call of a session only records the time.
		if (periodicTime == 0 || currTime > (periodicTime + 300 /*5 minutes*/))
		{
			if (periodicTime != 0) // not the first time periodic update is being fired
			{
				OnAllEntitiesSynced();
			}
			periodicTime = currTime;
		}
		if (MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			// create a copy and operate on that
			List<MultiPlayerGame> mpGamesList = new List<MultiPlayerGame>(MpGameDictionary[MpListType.OPEN_GAMES]);

			for (int i = 0; i < mpGamesList.Count; i++)
			{
				// Move on to the next game if any of these conditions is suffice
				// 1. mpGame.CurrentPlayer is null
				// 2. currentPlayerState is not in our dictionary
				// 3. game is already over
				// 4. Game is not active (don't have to periodically check in the game)
				MultiPlayerGame mpGame = mpGamesList[i];
				if (mpGame == null || mpGame.CurrentPlayer == null || !MultiPlayerGameStateManager.AllStates.ContainsKey(mpGame.CurrentPlayer.GameStatus)
					|| mpGame.GameOver || !isActiveGame(mpGame))
				{
					continue;
				}

				GenericGameState currentState = MultiPlayerGameStateManager.AllStates[mpGame.CurrentPlayer.GameStatus];
				// A game still waiting for its sync reply is left alone until the reply arrives.
				if (mpGame.IsSyncInProgress)
				{
					continue;
				}

				// When InitialCheckForCompletion returns true, this game gets no more work in this
				// pass.
				if (currentState.InitialCheckForCompletion(mpGame))
				{
					continue;
				}


				// Only bot-turn states on bot games get CheckForBotMoves. Every other active game
				// is only checked for completion.
				if (currentState is BotTurnState)
				{
					if (!mpGame.Bot)
					{
						continue;
					}

					((BotTurnState)currentState).CheckForBotMoves(mpGame);
				}
			}
			// Runs on every pass that finds OPEN_GAMES, but the counter is sent only once per
			// process.
			FireGameCompleteTracking();
		}

		isUpdateRunning = false;
	}

	private void FireGameCompleteTracking()
	{
		if (!completedGamesTrackingFired)
		{
			completedGamesTrackingFired = true;
			Track.TrackCounter("results", "", "game_end_count",
							   completedGames.ToString(), "", "", "", "", "");
		}
	}

	//This is the only right way to save the game
	public override JSONObject SaveContent(int index)
	{
		// Index 0 writes completed games and then open games into one "mpGames" object keyed by
		// game id. An id already written is skipped, so a game found in both lists is stored once,
		// from the completed list. Index 1 writes solo bot games. Any other index gives an empty
		// "mpGames" object.
		JSONObject objToStore = new JSONObject();
		JSONObject gamesObj = new JSONObject();
		HashSet<string> mpGamesList = new HashSet<string>();
		switch (index)
		{
			case 0:
				if (MpGameDictionary.ContainsKey(MpListType.COMPLETED_GAMES))
				{
					List<MultiPlayerGame> list = new List<MultiPlayerGame>(MpGameDictionary[MpListType.COMPLETED_GAMES]);
					foreach (MultiPlayerGame mpGame in list)
					{
						if (mpGamesList.Contains(mpGame.GameId))
						{
							continue;
						}
						mpGamesList.Add(mpGame.GameId);
						gamesObj.AddField(mpGame.GameId, mpGame.SaveContent(index));
					}
				}

				if (MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
				{

					List<MultiPlayerGame> list = new List<MultiPlayerGame>(MpGameDictionary[MpListType.OPEN_GAMES]);
					List<MultiPlayerGame> toRemove = new List<MultiPlayerGame>();
					foreach (MultiPlayerGame mpGame in list)
					{
						if (mpGamesList.Contains(mpGame.GameId))
						{
							toRemove.Add(mpGame);
							continue;
						}
						mpGamesList.Add(mpGame.GameId);
						gamesObj.AddField(mpGame.GameId, mpGame.SaveContent(index));
					}
					foreach (MultiPlayerGame mpGame in toRemove)
					{
						list.Remove(mpGame);
					}
				}
				break;

			case 1:
				if (MpGameDictionary.ContainsKey(MpListType.SOLO_BOT_GAMES))
				{
					List<MultiPlayerGame> list = new List<MultiPlayerGame>(MpGameDictionary[MpListType.SOLO_BOT_GAMES]);
					foreach (MultiPlayerGame mpGame in list)
					{
						gamesObj.AddField(mpGame.GameId, mpGame.SaveContent(index));
					}
				}
				break;
		}

		objToStore.AddField("mpGames", gamesObj);
		return objToStore;
	}



	public override void RestoreContent(JSONObject obj, int index)
	{
		// Rebuilds games from the "mpGames" object. Each game is restored with version 3, the same
		// value HandleServerResponse uses for V2 replies.
		JSONObject gamesObj = obj.GetField("mpGames");
		Dictionary<string, JSONObject> gamesDict = gamesObj.ToDictionaryJson();
		switch (index)
		{
			case 0:
				foreach (KeyValuePair<string, JSONObject> pairs in gamesDict)
				{
					MultiPlayerGame multiPlayerGame = new MultiPlayerGame();
					multiPlayerGame.RestoreContent(pairs.Value, index, 3, true, false);
					// Index 0 skips games that are over but were never accepted. The remaining
					// games are filed only when PassesBasicSyncChecks returns false for their
					// creation time with a 2592000-second window.
					if (multiPlayerGame.GameOver && !multiPlayerGame.IsAcceptedGame())
					{
						// no need to store those game which are not accepted by the opponent and over. Ex: decline scenario
						continue;
					}
					if (!PSUtil.PassesBasicSyncChecks(multiPlayerGame.GameCreated, 2592000L)) //more than or equal to 30 days game
					{
						UpdateAssociatedLists(multiPlayerGame, index);
					}

				}
				break;
			case 1:
				// Index 1 restores solo data only when exactly one game was saved, and uses a
				// 1296000-second window. Any other count is ignored.
				if (gamesDict.Count == 1)
				{
					foreach (KeyValuePair<string, JSONObject> pairs in gamesDict)
					{
						SoloMultiPlayerGame multiPlayerGame = new SoloMultiPlayerGame();
						multiPlayerGame.RestoreContent(pairs.Value, index, 3, true, false);
						if (!PSUtil.PassesBasicSyncChecks(multiPlayerGame.GameCreated, 1296000L)) //more than or equal to 15 days game
						{
							// igorning all other games other than the first game as this is going to be recieved from the server
							UpdateAssociatedLists(multiPlayerGame, index);
						}
					}
				}
				break;
		}

	}

	public override JSONObject ResetContent()
	{
		// Replaces both dictionaries with empty ones and clears the played and selected games. It
		// returns an empty object as the reset content.
		JSONObject objToStore = new JSONObject();
		MpGameDictionary = new Dictionary<MpListType, List<MultiPlayerGame>>();
		MpGameIdDictionary = new Dictionary<MpListType, List<string>>();
		if (MultiPlayerGameStateManager != null)
		{
			MultiPlayerGameStateManager.CurrentlyPlayedGame = null;
			MultiPlayerGameStateManager.CurrentlySelectedGame = null;
		}
		return objToStore;
	}

	public void ResetSoloSeriesData(bool sendGameOverTracking = false)
	{
		// Takes the first solo bot game out of DIRTY_GAMES and, when asked, fires its game-over
		// tracking if that has not been sent yet. It then empties both solo lists and requests a
		// save.
		if (MpGameDictionary.ContainsKey(MpListType.SOLO_BOT_GAMES) && MpGameDictionary[MpListType.SOLO_BOT_GAMES].Count > 0)
		{
			MultiPlayerGame game = MpGameDictionary[MpListType.SOLO_BOT_GAMES][0];
			UpdateGamesList(game, MpListType.DIRTY_GAMES, true);
			if (sendGameOverTracking && game.GameOver && !game.GameOverTrackingSent)
			{
				game.FireGameOverTracking();
			}
		}
		MpGameDictionary[MpListType.SOLO_BOT_GAMES] = new List<MultiPlayerGame>();
		MpGameIdDictionary[MpListType.SOLO_BOT_GAMES] = new List<string>();
		PSGameUtil.RequestSaveContent(this, false);
	}

	public override void SyncToServer(string action = "none", bool forceSync = false)
	{
		// Syncs the selected game unless it is already syncing. The played game is tried only when
		// no game is selected.
		if (MultiPlayerGameStateManager != null && MultiPlayerGameStateManager.CurrentlySelectedGame != null && !MultiPlayerGameStateManager.CurrentlySelectedGame.IsSyncInProgress)
		{
			MultiPlayerGameStateManager.CurrentlySelectedGame.SyncToServer(false, false, false);
		}

		if (MultiPlayerGameStateManager != null && MultiPlayerGameStateManager.CurrentlySelectedGame == null)
		{
			if (MultiPlayerGameStateManager.CurrentlyPlayedGame != null && !MultiPlayerGameStateManager.CurrentlyPlayedGame.IsSyncInProgress)
			{
				MultiPlayerGameStateManager.CurrentlyPlayedGame.SyncToServer(false, false, false);
			}
		}

		List<MultiPlayerGame> dirtyGames = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.DIRTY_GAMES))
		{
			dirtyGames = MpGameDictionary[MpListType.DIRTY_GAMES];
		}

		// Every dirty game has its syncing flag cleared and is synced again, and the set is kept
		// in _sessionDirtyMpGames for success tracking. When there are no dirty games, the
		// previous session set is left as it was.
		if (dirtyGames.Count > 0)
		{
			foreach (MultiPlayerGame mpGame in dirtyGames)
			{
				//if the game is currently in sync progress which needs to be moved to dirty games again due to sync failiure happen now.
				//then game object should be reset to normal or else its in infinite sync loop. Sync progress for dirty game is only
				// performed by ontick but not periodic update. !imp on allentitiesSync event has to be triggered periodically or some other event.
				if (mpGame.IsSyncInProgress)
				{
					mpGame.IsSyncInProgress = false;
				}
				mpGame.SyncToServer(false, false, false);
			}

			_sessionDirtyMpGames = new List<MultiPlayerGame>(dirtyGames); // make sure no change is made to this list elsewhere or change it to a separate list to track dirty games
		}

		// The dirty lists and the selected game are cleared after every call, whether or not
		// anything was sent.
		MpGameDictionary[MpListType.DIRTY_GAMES] = new List<MultiPlayerGame>();
		MpGameIdDictionary[MpListType.DIRTY_GAMES] = new List<string>();
		MultiPlayerGameStateManager.CurrentlySelectedGame = null;

	}

	/// <summary>
	/// Parses the reply envelope: "s" must be true, "a" names the action, and "d" holds the
	/// payload. The action decides both the branch and the payload format. Local games match when
	/// their GameId equals either the payload's "id" or its "tempid". A failed "s" logs and returns
	/// without reaching the base class.
	/// </summary>
	public override void HandleServerResponse(string data)
	{
		// Analyse and take consequent action here
		// snapshot copy of mpgames
		List<MultiPlayerGame> openGames = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			openGames = new List<MultiPlayerGame>(MpGameDictionary[MpListType.OPEN_GAMES]);
		}

		List<MultiPlayerGame> completedGames = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.COMPLETED_GAMES))
		{
			completedGames = new List<MultiPlayerGame>(MpGameDictionary[MpListType.COMPLETED_GAMES]);
		}
		List<MultiPlayerGame> soloMpGames = new List<MultiPlayerGame>();
		soloMpGames = GetSoloMpGames();

		JSONObject dataObj = new JSONObject(data);
		if (!dataObj.GetField("s").b)
		{
			PSGameUtil.LoggerError(GetType().Name, "HandleServerResponse", "Failure in response for starting a game " + data);
			return;
		}

		Constants.ActionController actionType;
		// If the action name does not parse, actionType keeps the enum's zero value.
		System.Enum.TryParse(dataObj.GetField("a").str, false, out actionType);
		JSONObject responseData = dataObj.GetField("d");
		// Example: "updateGameV2" gives version 3 and "updateGame" gives version 2.
		int mpGameVersion = actionType.ToString().Contains("V2") ? 3 : 2;
		switch (actionType)
		{
			case Constants.ActionController.openGames:
			case Constants.ActionController.openGamesV2:
			case Constants.ActionController.completedGames:
				JSONObject gamesObj = responseData.GetField("mpGames");
				JSONObject gamesListJson = new JSONObject();

				// When the games field is the text "null", no games are applied and no profile
				// sync is raised.
				if (gamesObj.str != "null")
				{
					// Version 3 payloads are JSON encoded as a string inside a string, so they are
					// destringified twice. Version 2 payloads only have their backslashes
					// stripped.
					if (mpGameVersion == 3)
					{
						string tempStringifiedData = PSUtil.DestringifyInnerJsonString(gamesObj.str);
						gamesListJson = new JSONObject(PSUtil.DestringifyInnerJsonString(tempStringifiedData));
					}
					else
					{
						string tempStringifiedData = gamesObj.str.Replace("\\", "");
						gamesListJson = new JSONObject(tempStringifiedData);
					}

					foreach (JSONObject gameObj in gamesListJson.list)
					{
						string tmpId = gameObj.GetField("tempid").str;
						string gid = gameObj.GetField("id").str;
						bool gameFound = false;

						// Every open game whose id or temp id matches is updated and refiled. When
						// none matches, a new game object is built from the entry and filed.
						foreach (MultiPlayerGame mpGame in openGames.ToList())
						{
							if (mpGame.GameId == gid || mpGame.GameId == tmpId)
							{
								mpGame.HandleServerResponse(gameObj, actionType, mpGameVersion);
								UpdateAssociatedLists(mpGame, 0);
								gameFound = true;
							}
						}

						if (!gameFound)
						{
							MultiPlayerGame mpGame = new MultiPlayerGame();
							mpGame.HandleServerResponse(gameObj, actionType, mpGameVersion);
							UpdateAssociatedLists(mpGame, 0);
						}

						PSGameUtil.RequestSaveContent(this, false);
					}
					// Let all profiles sync
					PSEngineEvents.RaiseSyncToServer(ProfileManager.profileManager, true);
				}

				// Only the V2 open games reply unlocks the base response handling at the end of
				// this method.
				if (actionType == Constants.ActionController.openGamesV2)
				{
					openGamesSyncDone = true;
				}
				break;
			// Builds a new game from the fetched payload and files it under index 0.
			case Constants.ActionController.fetchGame:
			case Constants.ActionController.fetchGameV2:
				JSONObject mpGameObj2 = responseData.GetField(Constants.NetworkController.mpGame.ToString());
				if (mpGameVersion == 3)
				{
					string tempStringifiedData = PSUtil.DestringifyInnerJsonString(mpGameObj2.str);
					tempStringifiedData = PSUtil.DestringifyInnerJsonString(tempStringifiedData);
					responseData = new JSONObject(tempStringifiedData);
				}
				else
				{
					string tempStringifiedData = mpGameObj2.str.Replace("\\", "");
					responseData = new JSONObject(tempStringifiedData);

				}
				MultiPlayerGame receivedGame = new MultiPlayerGame();
				if (GamesToRefresh.Contains(receivedGame.GameId))
				{
					GamesToRefresh.Remove(receivedGame.GameId);
				}
				receivedGame.HandleServerResponse(responseData, actionType, mpGameVersion);
				// A game that is over and was never accepted is dropped. This return also skips
				// the base class call at the end.
				if (receivedGame.GameOver && !receivedGame.IsAcceptedGame())
				{
					// this game was too slow or it was declined, no need to store this game.
					return;
				}
				UpdateAssociatedLists(receivedGame, 0);
				PSGameUtil.RequestSaveContent(this, false);
				break;
			// For start replies, matching open games are updated, and matching completed games are
			// updated, removed from the user's database node and refiled. For update, complete and
			// get replies, matches in both lists are updated, and complete replies also remove the
			// database entry.
			case Constants.ActionController.start:
			case Constants.ActionController.startV2:
			case Constants.ActionController.updateGame:
			case Constants.ActionController.completeGame:
			case Constants.ActionController.updateGameV2:
			case Constants.ActionController.completeGameV2:
			case Constants.ActionController.getGame:
			case Constants.ActionController.getGameV2:
				mpGameObj2 = responseData.GetField(Constants.NetworkController.mpGame.ToString());
				// Only the plain updateGame action also requests a save of the Game instance.
				if (actionType == Constants.ActionController.updateGame)
				{
					PSGameUtil.RequestSaveContent(Game.GameInstance, true);
				}
				string mpGameObjStr = "";
				if (mpGameVersion == 3)
				{
					string tempStringifiedData = PSUtil.DestringifyInnerJsonString(mpGameObj2.str);
					tempStringifiedData = PSUtil.DestringifyInnerJsonString(tempStringifiedData);
					responseData = new JSONObject(tempStringifiedData);
				}
				else
				{
					mpGameObjStr = mpGameObj2.str.Replace("\\", "");
					responseData = new JSONObject(mpGameObjStr);
				}
				string tmpId_2 = responseData.GetField("tempid").str;
				string gid_2 = responseData.GetField("id").str;

				// Success tracking fires only for games that were sent as dirty in this session.
				CheckAndSendDirtyGameSyncSuccessTracking(gid_2);

				if (actionType == Constants.ActionController.start || actionType == Constants.ActionController.startV2)
				{

					foreach (MultiPlayerGame mpGame in openGames.ToList())
					{
						if (mpGame.GameId == gid_2 || mpGame.GameId == tmpId_2)
						{
							ApplyServerResponse(mpGame, responseData, actionType, mpGameVersion);
						}
					}
					foreach (MultiPlayerGame mpGame in completedGames.ToList())
					{
						if (mpGame.GameId == gid_2 || mpGame.GameId == tmpId_2)
						{
							ApplyServerResponse(mpGame, responseData, actionType, mpGameVersion);
							RemoveGameFromFirebaseDB(mpGame);
							UpdateAssociatedLists(mpGame, 0);
						}
					}
				}
				else
				{
					foreach (MultiPlayerGame mpGame in openGames.ToList())
					{
						if (mpGame.GameId == gid_2 || mpGame.GameId == tmpId_2)
						{
							ApplyServerResponse(mpGame, responseData, actionType, mpGameVersion);
							if (actionType == Constants.ActionController.completeGame || actionType == Constants.ActionController.completeGameV2)
							{
								RemoveGameFromFirebaseDB(mpGame);
							}
						}
					}
					foreach (MultiPlayerGame mpGame in completedGames.ToList())
					{
						if (mpGame.GameId == gid_2 || mpGame.GameId == tmpId_2)
						{
							ApplyServerResponse(mpGame, responseData, actionType, mpGameVersion);
							if (actionType == Constants.ActionController.completeGame || actionType == Constants.ActionController.completeGameV2)
							{
								RemoveGameFromFirebaseDB(mpGame);
							}
						}
					}
				}
				break;
			// Solo payloads are always destringified twice, whatever version the action name
			// gives. The matching solo game is updated and refiled with index 1.
			case Constants.ActionController.startSoloMpGame:
				mpGameObj2 = responseData.GetField(SOLO_MP_GAME);
				mpGameObjStr = PSUtil.DestringifyInnerJsonString(mpGameObj2.str);
				mpGameObjStr = PSUtil.DestringifyInnerJsonString(mpGameObjStr);
				responseData = new JSONObject(mpGameObjStr);
				tmpId_2 = responseData.GetField("tempid").str;
				gid_2 = responseData.GetField("id").str;
				CheckAndSendDirtyGameSyncSuccessTracking(gid_2);
				foreach (MultiPlayerGame mpGame in soloMpGames.ToList())
				{
					if (mpGame.GameId == gid_2 || mpGame.GameId == tmpId_2)
					{
						ApplyServerResponse(mpGame, responseData, actionType, mpGameVersion);
						UpdateAssociatedLists(mpGame, 1);
					}
				}
				break;
			case Constants.ActionController.updateSoloMpGame:
				break;
			case Constants.ActionController.completeSoloMpGame:
				break;
			case Constants.ActionController.fetchSoloMpGame:
				mpGameObj2 = responseData.GetField(SOLO_MP_GAME);
				mpGameObjStr = PSUtil.DestringifyInnerJsonString(mpGameObj2.str);
				mpGameObjStr = PSUtil.DestringifyInnerJsonString(mpGameObjStr);
				responseData = new JSONObject(mpGameObjStr);
				// The fetched solo game is always read as version 3.
				SoloMultiPlayerGame mpGame2 = new SoloMultiPlayerGame();
				mpGame2.HandleServerResponse(responseData, actionType, 3);
				long gameCreatedTs = mpGame2.GameCreated;
				DateTime gameCreatedDateTime = PSUtil.ConvertTimestampToDateTime(gameCreatedTs);
				long tsNow = PSUtil.GetCurrentTimestamp();
				DateTime dateNow = PSUtil.ConvertTimestampToDateTime(tsNow);
				// Keeps the game when it is not over and was created on the same day of the year
				// as now, or when it was created less than 86400 seconds ago. Example: a finished
				// game from 3 hours ago is kept, an unfinished one created 20 hours ago on the
				// previous day is kept, and one created 30 hours ago on the previous day is
				// dropped.
				if (!(mpGame2.GameOver || gameCreatedDateTime.DayOfYear != dateNow.DayOfYear) || (tsNow - gameCreatedTs) < 86400L)
				{
					PSGameUtil.RequestSaveContent(this, false);
					UpdateAssociatedLists(mpGame2);
					SoloSeriesManager.instance.SetActiveGameId(mpGame2);
				}
				break;
			case Constants.ActionController.sync:
				break;
			case Constants.ActionController.save:
				break;
			default:
				break;
		}
		// Replies handled before the first openGamesV2 reply stop here, so the base class only
		// sees responses once open games have synced.
		if (openGamesSyncDone)
		{
			base.HandleServerResponse(data);
		}
	}
	/// <summary>
	/// sending dirty game sync success tracking only if the game has been made dirty in the current session.
	/// </summary>
	/// <param name="gameIdSynced"></param>
	private void CheckAndSendDirtyGameSyncSuccessTracking(string gameIdSynced)
	{
		// The first loop fires tracking while iterating a copy. The second loop removes the first
		// match from the live list and stops right after Remove, so it never reads past the
		// shortened list.
		List<MultiPlayerGame> _sessionDirtyMpGamesCopy = new List<MultiPlayerGame>(_sessionDirtyMpGames);
		int copyCount = _sessionDirtyMpGamesCopy.Count;
		for (int i = 0; i < copyCount; i++)
		{
			MultiPlayerGame game = _sessionDirtyMpGamesCopy[i];
			if (game.GameId.Equals(gameIdSynced))
			{
				game.FireDirtyGameSyncTracking(true);
				break;
			}
		}

		int _sessionDirtyMpGamesCount = _sessionDirtyMpGames.Count;
		for (int i = 0; i < _sessionDirtyMpGamesCount; i++)
		{
			MultiPlayerGame game = _sessionDirtyMpGames[i];
			if (game.GameId.Equals(gameIdSynced))
			{
				_sessionDirtyMpGames.Remove(game);
				break;
			}
		}
	}

	/// <summary>
	/// Removes the game from the pending refresh list and applies the payload. If the current user
	/// made the last move, it then pushes an update to the opponent's database node. For real games
	/// where the opponent moved last, it records that move time as the opponent profile's last
	/// sync.
	/// </summary>
	private void ApplyServerResponse(MultiPlayerGame game, JSONObject responseData, Constants.ActionController actionType, int mpGameVersion)
	{
		if (GamesToRefresh.Contains(game.GameId))
		{
			GamesToRefresh.Remove(game.GameId);
		}

		game.HandleServerResponse(responseData, actionType, mpGameVersion);

		//This needs to be applied even if game is completed or game is not applied because return.
		if (game.LastPlayedBy == UserWrapper.Instance.SyncId)
		{
			UpdateOpponentData(game);
		}
		if (!game.Bot && game.LastPlayedBy != UserWrapper.Instance.SyncId && ProfileManager.profileManager != null)
		{
			ProfileManager.profileManager.UpdateLastSyncForProfile(game.OpponentPlayer.PlayerId, game.LastPlayed);
		}
	}

	/// <summary>
	/// Maps this manager to its files and network controller through PSGameUtil, with the load type
	/// OnGameLoad.
	/// </summary>
	public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller = "none", string actionController = "none")
	{
		PSGameUtil.MapComponentToContent(this, fileNames, PSGameUtil.LoadContentActionType.OnGameLoad, controller, actionController);
	}

	/// <summary>
	/// Handler for the engine's sync event. Only a non-forced request that names this manager is
	/// passed to PSGameUtil, together with its action controller.
	/// </summary>
	private void RequestServerSync(PSGameManager.IGameDataManager manager, bool forceSync = false, string actionController = "none")
	{
		if ((manager == this) && (forceSync == false))
		{
			PSGameUtil.RequestedSyncToServer(this, actionController);
		}
	}

	#region firebase

	//This subscribes for new incoming updates
	public void subscribeForNewData(string tmp_refid = null)
	{
		// Does nothing until Firebase is initialised. It detaches the three listeners from the
		// node of the previously stored refId, then attaches them for the current user's sync id.
		// ValueChanged watches the whole node, while ChildChanged and ChildAdded watch a query
		// ordered by "st".
		if (FirebaseDynamicLinks.firebaseInitialized == false)
		{
			return;
		}
		Debug.LogWarning("**Subscribe new open games data");
		if (tmp_refid == null)
		{
			tmp_refid = UserWrapper.Instance.SyncId;
		}

		if (!string.IsNullOrEmpty(refId))
		{
			Debug.LogWarning("**Unsubscribing for refid - " + refId);
			FirebaseDatabase.DefaultInstance.GetReference(Constants.MPGAME_DB + "/" + refId).ValueChanged -= HandleValueChanged;
			FirebaseDatabase.DefaultInstance.GetReference(Constants.MPGAME_DB + "/" + refId).ChildChanged -= HandleChildChanged;
			FirebaseDatabase.DefaultInstance.GetReference(Constants.MPGAME_DB + "/" + refId).ChildAdded -= HandleChildChanged;
		}

		refId = UserWrapper.Instance.SyncId;
		if (!string.IsNullOrEmpty(refId))
		{
			Debug.LogWarning("**Subscribing for refid - " + refId);
			FirebaseDatabase.DefaultInstance.GetReference(Constants.MPGAME_DB + "/" + refId).ValueChanged += HandleValueChanged;
			// Starting at one above lastGameUpdateFetched leaves out the entry already handled at
			// that exact timestamp.
			FirebaseDatabase.DefaultInstance.GetReference(Constants.MPGAME_DB + "/" + refId).OrderByChild("st").StartAt(lastGameUpdateFetched + 1).ChildChanged += HandleChildChanged;
			FirebaseDatabase.DefaultInstance.GetReference(Constants.MPGAME_DB + "/" + refId).OrderByChild("st").StartAt(lastGameUpdateFetched + 1).ChildAdded += HandleChildChanged;

			// The start point is reported divided by 1000.
			Track.TrackCounter("game_sync", "", "db_subscribe", "", (lastGameUpdateFetched/1000).ToString(), "", "", "", "");
		}
	}

	//This updates opponent's db for his/her turn
	public void UpdateOpponentData(MultiPlayerGame gameObj)
	{
		// Logs an error when the game or opponent is missing, or when someone other than the
		// current user made the last move. Bot games write nothing. Otherwise it writes "gi",
		// "lp", "st" and, for the new version, "mpv" 3 to the opponent's node under MPGAME_DB,
		// keyed by game id.
		if (gameObj == null || gameObj.OpponentPlayer == null || String.IsNullOrEmpty(gameObj.OpponentPlayer.PlayerId) || gameObj.LastPlayedBy != UserWrapper.Instance.SyncId)
		{
			PSGameUtil.LoggerError(GetType().Name, "UpdateOpponentData", "Null game content");
		}
		else
		{
			if (gameObj.Bot)
			{
				return;
			}

			Track.TrackCounter("game_sync", gameObj.GetGameIdForTracking(), "push_fired", "", gameObj.LastPlayed.ToString(), gameObj.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "", "", "");
			JSONObject pushObj = new JSONObject();
			pushObj.AddField("gi", gameObj.GameId);
			pushObj.AddField("lp", gameObj.LastPlayed);
			if (gameObj.CanApplyNewMpGameVersion())
			{
				pushObj.AddField("mpv", 3);
			}
			// ".sv": "timestamp" tells the Realtime Database to store its own server time in "st".
			// HandleChildChanged orders entries and removes duplicates by that value.
			JSONObject st = new JSONObject();
			st.AddField(".sv", "timestamp");
			pushObj.AddField("st", st);
			// Without a database reference, the tracking event separates Firebase not initialised
			// yet ("delayed") from initialised but with no reference ("failure").
			if (FirebaseDB.getDBRef() != null)
			{
				FirebaseDB.getDBRef().Child(Constants.MPGAME_DB).Child(gameObj.OpponentPlayer.PlayerId + "/" + gameObj.GameId).SetRawJsonValueAsync(pushObj.ToString()).ContinueWith(task =>
				{
					if (task.IsCompleted)
					{
						Debug.LogWarning("DB write successful for game " + gameObj.GameId);
						Track.TrackCounter("game_sync", gameObj.GameId, "db_write", "success", gameObj.LastPlayed.ToString(), gameObj.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "", "", "");
					}
					else if (task.IsCanceled || task.IsFaulted)
					{
						PSGameUtil.LoggerError(GetType().Name, "UpdateOpponentData", "DB write failed for gameId " + gameObj.GameId + " with " + task.Exception.Message);
						Track.TrackCounter("game_sync", gameObj.GameId, "db_write", "failure", gameObj.LastPlayed.ToString(), gameObj.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "exception", "", "");
					}
				});
			}
			else if (!FirebaseDynamicLinks.firebaseInitialized)
			{
				Track.TrackCounter("game_sync", gameObj.GameId, "db_write", "delayed", gameObj.LastPlayed.ToString(), gameObj.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "firebase_init", "", "");
			}
			else
			{
				Track.TrackCounter("game_sync", gameObj.GameId, "db_write", "failure", gameObj.LastPlayed.ToString(), gameObj.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "firebase_init", "", "");
			}
		}
	}

	/// <summary>
	/// Rebuilds GamesToRefresh from a full snapshot of the user's node. An id is queued when it is
	/// not among the open games, or when its stored "lp" is newer than the local LastPlayed.
	/// Example: a local value of 500 against an "lp" of 600 queues the id, while equal values do
	/// not.
	/// </summary>
	void HandleValueChanged(object sender, ValueChangedEventArgs args)
	{
		allChangedValuesFetched = false;
		// The list is replaced before the error check, so an error event leaves it empty.
		gamesToRefresh = new List<string>();
		if (args.DatabaseError != null)
		{
			PSGameUtil.LoggerError(GetType().Name, "HandleValueChanged", args.DatabaseError.Message);
			return;
		}

		// The snapshot value is read as a map from game id to an entry map.
		Dictionary<string, System.Object> newData = (Dictionary<string, System.Object>)args.Snapshot.Value;
		if (newData == null)
		{
			allChangedValuesFetched = true;
			return;
		}

		foreach (KeyValuePair<string, object> kvp in newData)
		{
			MultiPlayerGame game = GetMpgameFromOpenGamesList(kvp.Key);
			if (game == null && !GamesToRefresh.Contains(kvp.Key))
			{
				GamesToRefresh.Add(kvp.Key);
			}
			else
			{
				Dictionary<string, System.Object> data = (Dictionary<string, System.Object>)kvp.Value;
				long lastPlayed = (long)data["lp"];
				if (game.LastPlayed < lastPlayed && !GamesToRefresh.Contains(kvp.Key))
				{
					GamesToRefresh.Add(kvp.Key);
				}
			}
		}
		allChangedValuesFetched = true;
	}

	/// <summary>
	/// Handles one entry of the user's node. An entry without "mpv" is treated as version 2. A
	/// known open or completed game is fetched only when "lp" is newer than its LastPlayed. An
	/// unknown game is fetched as new, unless PassesBasicSyncChecks on "lp" with an 86400-second
	/// window returns true.
	/// </summary>
	void HandleChildChanged(object sender, ChildChangedEventArgs args)
	{
		if (args.DatabaseError != null)
		{
			PSGameUtil.LoggerError(GetType().Name, "HandleChildChanged", args.DatabaseError.Message);
			return;
		}

		DataSnapshot snapshot = args.Snapshot;
		Dictionary<string, System.Object> newData = (Dictionary<string, System.Object>)snapshot.Value;
		if (newData == null)
		{
			return;
		}
		string game_id = newData["gi"].ToString();

		long lastPlayed = (long)newData["lp"];
		long mpv = 3;
		if (newData.ContainsKey("mpv"))
		{
			mpv = (long)newData["mpv"];
		}
		else
		{
			//lowest supported version = 2.
			mpv = 2;
		}
		long timestampFromFirebase = (long)newData["st"];
		// Example: game g1 with "lp" 500 and "st" 900 gives the key "g1/500/900". When ChildAdded
		// and ChildChanged both deliver that write, the second produces the same key and is
		// ignored.
		string response_id = game_id + "/" + lastPlayed.ToString() + "/" + timestampFromFirebase.ToString();
		if (dataReceived.Contains(response_id))
		{
			return;
		}
		dataReceived.Add(response_id);

		// lastGameUpdateFetched only moves forward, so the next subscription starts after the
		// newest write seen.
		if (timestampFromFirebase > lastGameUpdateFetched)
		{
			lastGameUpdateFetched = timestampFromFirebase;
		}

		MultiPlayerGame game = GetMpgameFromOpenGamesList(game_id);

		if (game == null)
		{
			game = GetMpgameFromCompletedGamesList(game_id);
		}


		if (game != null)
		{
			if (game.LastPlayed < lastPlayed)
			{
				Track.TrackCounter("game_sync", game.GetGameIdForTracking(), "db_receive", lastPlayed.ToString(), game.LastPlayed.ToString(), game.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "behind", "", "");
				FetchGame(game, mpv);
			}
			else if (!(game.LastPlayed < lastPlayed))
			{
				Track.TrackCounter("game_sync", game_id, "db_receive", lastPlayed.ToString(), game.LastPlayed.ToString(), game.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "updated_game", "", "");
			}
			return;
		}


		//For the case that fetching for games from server happended at the time of receiving completion for game could happen this situation as well.
		if (PSUtil.PassesBasicSyncChecks(lastPlayed, 86400L))
		{
			return;
		}
		//Below are the games not present in our list.
		//Need to fetch them and start tracking.
		Track.TrackCounter("game_sync", game_id, "db_receive", "new_game", lastPlayed.ToString(), "1", "", "", "");
		FetchNewGame(game_id, mpv);
	}

	#endregion

	/// <summary>
	/// Refiles a game. A solo game replaces the single solo entry or, once completed, resets the
	/// solo series. Any other game is first removed from every list whose ids include it. With
	/// index 0 it is then added to the list for its current player's state and, unless completed,
	/// to OPEN_GAMES. With index 1 it is added only to BOT_STARTED_GAMES.
	/// </summary>
	public void UpdateAssociatedLists(MultiPlayerGame game, int fileIndex = 0)
	{
		if (game is SoloMultiPlayerGame)
		{
			SoloMultiPlayerGame soloMpGame = game as SoloMultiPlayerGame;
			if (soloMpGame.CurrentPlayer != null && soloMpGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.CompletedState)
			{
				ResetSoloSeriesData(sendGameOverTracking: true);
				return;
			}
			if (MpGameDictionary.ContainsKey(MpListType.SOLO_BOT_GAMES))
			{
				MpGameDictionary[MpListType.SOLO_BOT_GAMES] = new List<MultiPlayerGame> { soloMpGame };
				MpGameIdDictionary[MpListType.SOLO_BOT_GAMES] = new List<string> { soloMpGame.GameId };
			}
			else
			{
				MpGameDictionary.Add(MpListType.SOLO_BOT_GAMES, new List<MultiPlayerGame> { soloMpGame });
				MpGameIdDictionary.Add(MpListType.SOLO_BOT_GAMES, new List<string> { soloMpGame.GameId });
			}
			GameEvents.RaiseOnSuccessfullMpGameUpdate(MpListType.SOLO_BOT_GAMES, game);
			return;
		}
		if (game == null || game.CurrentPlayer == null)
		{
			PSGameUtil.LoggerError(GetType().Name, "UpdateAssociatedLists", "Game/CurrentPlayer is null");
			return;
		}
		List<MultiPlayerGame> gameList = new List<MultiPlayerGame>();
		List<string> gameIdList = new List<string>();
		// Iterates over a copy of the id dictionary so the loop can write back to
		// MpGameIdDictionary during enumeration.
		Dictionary<MpListType, List<string>> mpGameTemp = new Dictionary<MpListType, List<string>>(MpGameIdDictionary);
		foreach (KeyValuePair<MpListType, List<string>> mpGamelistId in mpGameTemp)
		{
			gameIdList = mpGamelistId.Value;
			if (gameIdList.Contains(game.GameId))
			{
				if (MpGameDictionary.ContainsKey(mpGamelistId.Key))
				{
					gameList = MpGameDictionary[mpGamelistId.Key];
					int index = gameIdList.IndexOf(game.GameId);
					// Uses the id's position to remove from the game list, which relies on both
					// lists being aligned. If that position is out of range for the game list,
					// neither list changes.
					if (index >= 0 && index < gameList.Count)
					{
						gameList.RemoveAt(index);
						gameIdList.Remove(game.GameId);
					}
					MpGameIdDictionary[mpGamelistId.Key] = gameIdList;
					MpGameDictionary[mpGamelistId.Key] = gameList;
				}
			}
		}

		if (fileIndex == 0)
		{
			switch (game.CurrentPlayer.GameStatus)
			{
				case StateMachine.StateMachineManager.GameStates.PlayerTurnState:
					UpdateGamesList(game, MpListType.YOUR_MOVE);
					break;
				case StateMachine.StateMachineManager.GameStates.WaitForTurnState:
				// Bot turns are filed as their move, the same as waiting for a real opponent.
				case StateMachine.StateMachineManager.GameStates.BotTurnState:
					UpdateGamesList(game, MpListType.THIER_MOVE);
					break;
				case StateMachine.StateMachineManager.GameStates.GameWonState:
					UpdateGamesList(game, MpListType.WON_GAMES);
					break;
				case StateMachine.StateMachineManager.GameStates.GameLostState:
					UpdateGamesList(game, MpListType.LOST_GAMES);
					break;
				case StateMachine.StateMachineManager.GameStates.CompletedState:
					UpdateGamesList(game, MpListType.COMPLETED_GAMES);
					break;
				default:
					break;
			}
			if (game.CurrentPlayer.GameStatus != StateMachine.StateMachineManager.GameStates.CompletedState)
			{
				UpdateGamesList(game, MpListType.OPEN_GAMES);
			}
		}
		else if (fileIndex == 1)
		{
			UpdateGamesList(game, MpListType.BOT_STARTED_GAMES);
		}

	}

	/// <summary>
	/// Removes the game from one list by id and, unless OnlyRemove is set, appends it again, so an
	/// update moves the game to the end. COMPLETED_GAMES and YOUR_MOVE are then re-sorted with
	/// matching id lists. Update events are raised only for additions of games that are not
	/// offline.
	/// </summary>
	public void UpdateGamesList(MultiPlayerGame game, MpListType _toUpdate, bool OnlyRemove = false)
	{
		// Assumes the two dictionaries hold the same keys, which is why both entries are created
		// together.
		if (!MpGameDictionary.ContainsKey(_toUpdate) && !MpGameIdDictionary.ContainsKey(_toUpdate))
		{
			MpGameDictionary.Add(_toUpdate, new List<MultiPlayerGame>());
			MpGameIdDictionary.Add(_toUpdate, new List<string>());
		}

		List<MultiPlayerGame> gameList = MpGameDictionary[_toUpdate];
		List<string> gameIdList = MpGameIdDictionary[_toUpdate];

		if (gameIdList.Contains(game.GameId))
		{
			int index = gameIdList.IndexOf(game.GameId);
			// The game entry is removed only when the index is inside the game list, but the id is
			// removed either way.
			if (gameList.Count > index)
			{
				gameList.RemoveAt(index);
			}
			gameIdList.Remove(game.GameId);
		}

		// The add is skipped when the two lists differ in length, because appending to both would
		// not make their positions match again.
		if (!OnlyRemove && gameList.Count == gameIdList.Count && !gameIdList.Contains(game.GameId))
		{

			gameList.Add(game);
			gameIdList.Add(game.GameId);
		}
		if (_toUpdate == MpListType.COMPLETED_GAMES)
		{
			// Completed games are sorted by CompareToDecreasing, and the id list is rebuilt in the
			// same order so the index match between the two lists holds.
			gameList.Sort(MultiPlayerGame.CompareToDecreasing);
			gameIdList.Clear();
			gameIdList.AddRange(gameList.Select(g => g.GameId));
		}

		if (_toUpdate == MpListType.YOUR_MOVE)
		{
			// SortYourMoveGames returns new sorted lists, and these replace the stored ones below.
			Tuple<List<MultiPlayerGame>, List<string>> resultSortedYourMoveGames = SortYourMoveGames(gameList);
			gameList = resultSortedYourMoveGames.Item1;
			gameIdList = resultSortedYourMoveGames.Item2;
		}

		MpGameDictionary[_toUpdate] = gameList;
		MpGameIdDictionary[_toUpdate] = gameIdList;

		if (!IsGameOffline(game) && !OnlyRemove)
		{
			GameEvents.RaiseOnSuccessfullMpGameUpdate(_toUpdate, game);
			GameEvents.RaiseOnMpGameUpdated(_toUpdate, game);
		}

		// This flag is set even for removals.
		if (game.IsTransitionedFromDynamicToInstant)
		{
			isAnyGameTransitionedToInstantFromDynamic = true;
		}
	}

	public bool IsGameOffline(MultiPlayerGame game)
	{
		if (game.Bot) //if syncid is removed for bot. (For server load decreasing, you never know)
		{
			return false;
		}
		else if (game.GameId.Contains("nogid"))  // something wrong from server side.
		{
			return true;
		}
		return false;
	}

	public bool CheckIfGameExistsInMpList(MpListType mpListType, string syncId)
	{
		// Returns true when any game in the given list has syncId as its opponent's ref id. The
		// search runs on a copy of the list.
		if (MpGameDictionary == null || MpGameDictionary.Count == 0)
		{
			return false;
		}
		bool retVal = false;
		if (MpGameDictionary.ContainsKey(mpListType))
		{
			List<MultiPlayerGame> mpGamesList = new List<MultiPlayerGame>(MpGameDictionary[mpListType]);
			retVal = CheckIfGameExistsInList(mpGamesList, syncId);
		}
		return retVal;
	}

	private void RemoveGameFromList(MpListType _toUpdate)
	{
		// Removes the game that CompareToIncreasing sorts first from the given list, which must
		// not be empty. For WON_GAMES and LOST_GAMES the same game is also removed from
		// OPEN_GAMES, and OPEN_GAMES must exist. A panel-destroyed event is raised with its id.
		List<MultiPlayerGame> gameList = MpGameDictionary[_toUpdate];
		List<string> gameIdList = MpGameIdDictionary[_toUpdate];

		// Sorts ascending so element 0 is the one removed; the id list is rebuilt in the same order.
		gameList.Sort(MultiPlayerGame.CompareToIncreasing);
		gameIdList.Clear();
		gameIdList.AddRange(gameList.Select(g => g.GameId));
		MultiPlayerGame gameToRemove = gameList[0];

		if (_toUpdate == MpListType.WON_GAMES || _toUpdate == MpListType.LOST_GAMES)
		{
			List<MultiPlayerGame> openGameList = MpGameDictionary[MpListType.OPEN_GAMES];
			List<string> openGameListIdList = MpGameIdDictionary[MpListType.OPEN_GAMES];
			int index = 0;
			for (int i = 0; i < openGameList.Count; i++)
			{
				if (openGameList[i].GameId == gameToRemove.GameId)
				{
					index = i;
					break;
				}
			}

			openGameList.RemoveAt(index);
			openGameListIdList.Remove(gameToRemove.GameId);
			MpGameDictionary[MpListType.OPEN_GAMES] = openGameList;
			MpGameIdDictionary[MpListType.OPEN_GAMES] = openGameListIdList;
		}
		gameList.RemoveAt(0);
		gameIdList.Remove(gameToRemove.GameId);

		MpGameDictionary[_toUpdate] = gameList;
		MpGameIdDictionary[_toUpdate] = gameIdList;

		GameEvents.RaiseOnGamePanelDestroyed(gameToRemove.GameId);
	}

	private void LimitCompletedAndResultsGames()
	{
		// Limit the completed games and remove the games as the more than said limit is reached.
		// Removal of the games would occur based on the timestamps.
		int completedGamesCount = MpGameDictionary.ContainsKey(MpListType.COMPLETED_GAMES) ? MpGameDictionary[MpListType.COMPLETED_GAMES].Count : 0;
		// Example: 4 completed, 3 lost and 3 won make 10, so one completed game is removed. With 0
		// completed games and the same total, one lost game goes instead.
		int wonGamesCount = MpGameDictionary.ContainsKey(MpListType.WON_GAMES) ? MpGameDictionary[MpListType.WON_GAMES].Count : 0;
		int lostGamesCount = MpGameDictionary.ContainsKey(MpListType.LOST_GAMES) ? MpGameDictionary[MpListType.LOST_GAMES].Count : 0;
		int totalResultsGames = wonGamesCount + lostGamesCount + completedGamesCount;

		if (totalResultsGames >= 10)
		{
			// remove a game from one of these lists based on the timestamps.
			if (completedGamesCount > 0)
			{
				RemoveGameFromList(MpListType.COMPLETED_GAMES);
			}
			else
			{
				if (lostGamesCount > 0)
				{
					RemoveGameFromList(MpListType.LOST_GAMES);
				}
				else if (wonGamesCount > 0)
				{
					RemoveGameFromList(MpListType.WON_GAMES);
				}
			}
		}

	}

	#region WebCalls
	/// <summary>
	/// Requests a game by "gameid" and adds the pid, oid and createdTs parsed from the id. A
	/// version below 3 uses the plain fetchGame action, and version 3 or above appends "V2".
	/// </summary>
	public static void FetchNewGame(string gameId, long mpVersion)
	{
		string v2String = "V2";
		if (mpVersion < 3)
		{
			v2String = "";
		}
		JSONObject objToSend = new JSONObject();
		objToSend.AddField("gameid", gameId);
		objToSend = GetParamsFromGameId(gameId, objToSend);

		JSONObject obj = new JSONObject();
		obj.AddField("d", objToSend);
		obj.AddField("c", Constants.NetworkController.mpGame.ToString());
		obj.AddField("a", Constants.ActionController.fetchGame.ToString() + v2String);
		ConnectionWrapper connRef = ConnectionWrapper.Conn;
		connRef.SendRequest(Constants.GAME_SERVER, obj, true);
	}
	/// <summary>
	/// Same request shape as FetchNewGame, but always with the fetchSoloMpGame action.
	/// HandleServerResponse decodes that reply as a solo payload encoded twice.
	/// </summary>
	public static void FetchNewSoloMpGame(string gameId)
	{
		JSONObject objToSend = new JSONObject();
		objToSend.AddField("gameid", gameId);
		objToSend = GetParamsFromGameId(gameId, objToSend);

		JSONObject obj = new JSONObject();
		obj.AddField("d", objToSend);
		obj.AddField("c", Constants.NetworkController.mpGame.ToString());
		obj.AddField("a", Constants.ActionController.fetchSoloMpGame.ToString());
		ConnectionWrapper connRef = ConnectionWrapper.Conn;
		connRef.SendRequest(Constants.GAME_SERVER, obj, true);
	}
	/// <summary>
	/// Called from HandleChildChanged when a known game is behind its database entry. The id goes
	/// under "id" rather than "gameid", and "V2" is appended for version 3 or above.
	/// </summary>
	public static void FetchGame(MultiPlayerGame game, long mpVersion)
	{
		string v2String = "V2";
		if (mpVersion < 3)
		{
			v2String = "";
		}
		JSONObject objToSend = new JSONObject();
		objToSend.AddField("id", game.GameId);
		objToSend = GetParamsFromGameId(game.GameId, objToSend);

		JSONObject obj = new JSONObject();
		obj.AddField("d", objToSend);
		obj.AddField("c", Constants.NetworkController.mpGame.ToString());
		// The request goes out as getGame; its reply is applied to the local game like an update's.
		obj.AddField("a", Constants.ActionController.getGame.ToString() + v2String);
		ConnectionWrapper connRef = ConnectionWrapper.Conn;
		connRef.SendRequest(Constants.GAME_SERVER, obj, true);
	}

	public bool OpenGamesSyncDone
	{
		get
		{
			return openGamesSyncDone;
		}
		// Setting the property to true only adds a log line. HandleServerResponse reads and sets
		// the backing field directly.
		set
		{
			openGamesSyncDone = value;
			if (value)
			{
				Debug.LogWarning("open game sync done");
			}
		}
	}


	/// <summary>
	/// Asks the game server for open games from startIndex for the signed-in sync id, with the
	/// database name at the envelope level. An empty sync id sends nothing. A reply with the
	/// openGamesV2 action is what sets openGamesSyncDone.
	/// </summary>
	public void GetOpenMultiPlayerGamesDataV2(int startIndex = 0, string selectedDatabase = "scylla")
	{
		if (UserWrapper.Instance.SyncId == "")
		{
			return;
		}

		JSONObject data = new JSONObject();
		data.AddField("rid", UserWrapper.Instance.SyncId);
		data.AddField("ver", "1");
		data.AddField("startIndex", startIndex.ToString());
		JSONObject objToSend = new JSONObject();
		objToSend.AddField("c", Constants.NetworkController.mpGame.ToString());
		objToSend.AddField("a", Constants.ActionController.openGamesV2.ToString());
		objToSend.AddField("selectedDatabase", selectedDatabase);
		objToSend.AddField("d", data);
		ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, objToSend, true);
	}

	#endregion

	#region HELPER_FUNCTIONS

	/// <summary>
	/// Removes the game from COMPLETED_GAMES only, then saves the game itself.
	/// </summary>
	public void RemoveGameFromCompletedList(MultiPlayerGame mpGame)
	{
		UpdateGamesList(mpGame, MpListType.COMPLETED_GAMES, true);
		mpGame.SaveGame();
	}

	/// <summary>
	/// Linear search of OPEN_GAMES by exact game id. It returns null for an empty id, a missing or
	/// empty list, or no match.
	/// </summary>
	public MultiPlayerGame GetMpgameFromOpenGamesList(string gameId)
	{
		MultiPlayerGame mpGame = null;
		if (!MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES) || string.IsNullOrEmpty(gameId))
		{
			return mpGame;
		}
		List<MultiPlayerGame> openGamesList = MpGameDictionary[MpListType.OPEN_GAMES];
		if (openGamesList == null || openGamesList.Count == 0)
		{
			return mpGame;
		}
		int count = openGamesList.Count;
		for (int i = 0; i < count; i++)
		{
			mpGame = openGamesList[i];
			if (mpGame.GameId.Equals(gameId))
			{
				break;
			}
			// Reset after every miss, so a search that finds nothing returns null and not the last
			// game checked.
			mpGame = null;
		}
		return mpGame;
	}

	public MultiPlayerGame GetMpGameFromOpenGamesListFromOppSyncId(string oppSyncId)
	{
		// Returns the first open game against this opponent.
		// GetMpGamesListFromOpenGamesListFromOppSyncId returns all of them.
		MultiPlayerGame mpGame = null;
		if (!MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			return mpGame;
		}
		List<MultiPlayerGame> openGamesList = MpGameDictionary[MpListType.OPEN_GAMES];
		int count = openGamesList.Count;
		for (int i = 0; i < count; i++)
		{
			mpGame = openGamesList[i];
			if (mpGame.GetOpponentRefId().Equals(oppSyncId))
			{
				break;
			}
			mpGame = null;
		}
		return mpGame;
	}

	public List<MultiPlayerGame> GetMpGamesListFromOpenGamesListFromOppSyncId(string oppSyncId)
	{
		List<MultiPlayerGame> mpGameFromOppSyncList = new List<MultiPlayerGame>();
		if (!MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			return mpGameFromOppSyncList;
		}
		List<MultiPlayerGame> openGamesList = MpGameDictionary[MpListType.OPEN_GAMES];
		int count = openGamesList.Count;
		for (int i = 0; i < count; i++)
		{
			if (openGamesList[i].GetOpponentRefId().Equals(oppSyncId))
			{
				mpGameFromOppSyncList.Add(openGamesList[i]);
			}
		}
		return mpGameFromOppSyncList;
	}

	public MultiPlayerGame GetMpgameFromCompletedGamesList(string gameId)
	{
		// Same search as GetMpgameFromOpenGamesList, run over COMPLETED_GAMES.
		MultiPlayerGame mpGame = null;
		if (!MpGameDictionary.ContainsKey(MpListType.COMPLETED_GAMES))
		{
			return mpGame;
		}
		List<MultiPlayerGame> completedGamesList = MpGameDictionary[MpListType.COMPLETED_GAMES];
		if (completedGamesList == null || completedGamesList.Count == 0)
		{
			return mpGame;
		}
		int count = completedGamesList.Count;
		for (int i = 0; i < count; i++)
		{
			mpGame = completedGamesList[i];
			if (mpGame.GameId.Equals(gameId))
			{
				break;
			}
			mpGame = null;
		}
		return mpGame;
	}

	/// <summary>
	/// number of games that are unplayed, left for the feature to show first play or move on to next.
	/// </summary>
	/// <returns>The open games not played.int </returns>
	public int GetOpenGamesNotPlayed()
	{
		// Counts non-bot YOUR_MOVE games that are on the player's turn, not over, in round 0, and
		// with no moves by the current player.
		int count = 0;
		if (MpGameDictionary.ContainsKey(MpListType.YOUR_MOVE))
		{
			List<MultiPlayerGame> tempYourTurnMpGames = MpGameDictionary[MpListType.YOUR_MOVE];
			foreach (MultiPlayerGame mpGame in tempYourTurnMpGames)
			{
				if (mpGame != null && mpGame.CurrentPlayer != null && mpGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.PlayerTurnState
				&& mpGame.CurrentPlayer.playerMoves.Count == 0 && mpGame.RoundNo == 0 && !mpGame.GameOver && !mpGame.Bot)
				{
					count++;
				}
			}
		}
		return count;
	}
	public int GetOpenYourMoveBotGamesCount()
	{
		// Counts the bot games in YOUR_MOVE, of any bot type.
		int count = 0;
		if (MpGameDictionary.ContainsKey(MpListType.YOUR_MOVE))
		{
			List<MultiPlayerGame> tempYourTurnMpGames = MpGameDictionary[MpListType.YOUR_MOVE];
			foreach (MultiPlayerGame mpGame in tempYourTurnMpGames)
			{
				if (mpGame.Bot)
				{
					count++;
				}
			}
		}
		return count;
	}

	public void AddGamesListRefidsForProfileSync()
	{
		// Collects each distinct, non-empty opponent ref id from non-bot open and completed games
		// and queues them for profile sync at MULTIPLAYER priority. ProfileManager.addProfiles
		// calls it.
		HashSet<String> gamesListRefids = new HashSet<string>();
		string refid;
		List<MultiPlayerGame> openGamesList = new List<MultiPlayerGame>();
		List<MultiPlayerGame> completedGamesList = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			openGamesList = MpGameDictionary[MpListType.OPEN_GAMES];
		}

		if (MpGameDictionary.ContainsKey(MpListType.COMPLETED_GAMES))
		{
			completedGamesList = MpGameDictionary[MpListType.COMPLETED_GAMES];
		}

		foreach (MultiPlayerGame mpGame in openGamesList)
		{
			if (mpGame.Bot)
			{
				continue;
			}
			refid = mpGame.GetOpponentRefId();
			if (Util.IsStringEmptyOrPresentInHashSet(refid, gamesListRefids))
			{
				continue;
			}
			gamesListRefids.Add(refid);
		}

		foreach (MultiPlayerGame mpGame in completedGamesList)
		{
			if (mpGame.Bot)
				continue;
			refid = mpGame.GetOpponentRefId();
			if (Util.IsStringEmptyOrPresentInHashSet(refid, gamesListRefids))
			{
				continue;
			}
			gamesListRefids.Add(refid);
		}
		ProfileManager.profileManager.AddToProfilesToSync(gamesListRefids, ProfileManager.ProfilePriority.MULTIPLAYER);
	}

	public void StoreNotifInfo(long timestamp, string info)
	{
		// The timestamp is stored as text and read back with Convert.ToInt64 in
		// CreateBotStartedGames.
		KeyValuePair<string, string> notifInfo = new KeyValuePair<string, string>(timestamp.ToString(), info);
		if (localNotifInfo != null)
		{
			localNotifInfo.Add(notifInfo);
		}
		else
		{
			localNotifInfo = new List<KeyValuePair<string, string>>();
			localNotifInfo.Add(notifInfo);
		}
	}

	public bool AllowCreateNewDummyGames()
	{
		// Allows new bot-started games while fewer than 10 are held, or when the list does not
		// exist. Example: 9 games gives true and 10 gives false.
		if (!MpGameDictionary.ContainsKey(MpListType.BOT_STARTED_GAMES))
		{
			return true;
		}
		List<MultiPlayerGame> botStartedGames = MpGameDictionary[MpListType.BOT_STARTED_GAMES];
		if (botStartedGames.Count < 10)
		{
			return true;
		}
		return false;
	}

	public void ClearDummyBotStartedGames()
	{
		// Empties the bot-started lists only if they exist. Nothing is created otherwise.
		if (MpGameDictionary.ContainsKey(MpListType.BOT_STARTED_GAMES))
		{
			MpGameDictionary[MpListType.BOT_STARTED_GAMES] = new List<MultiPlayerGame>();
			MpGameIdDictionary[MpListType.BOT_STARTED_GAMES] = new List<string>();
		}
	}

	public void CreateBotStartedGames(bool showNotif = false, bool force = false)
	{
		// Moves games that are due out of BOT_STARTED_GAMES and refiles them through
		// UpdateAssociatedLists. On Android, or when forced, a count of games is taken from the
		// front of the list. On iOS, games are chosen by their due local notification entries.
		if (!MpGameDictionary.ContainsKey(MpListType.BOT_STARTED_GAMES))
		{
			return;
		}
		List<MultiPlayerGame> botStartedGamesList = MpGameDictionary[MpListType.BOT_STARTED_GAMES];
		List<string> botStartedGamesIDList = MpGameIdDictionary[MpListType.BOT_STARTED_GAMES];
		if (Application.platform == RuntimePlatform.Android | force)
		{
			int botStartsIndex = 0;
			// The native count is read, and reset by the plugin call, only when
			// PSUtil.GetPlatform() returns 0. Otherwise it stays 0 unless forced.
			if (PSUtil.GetPlatform() == 0)
			{
				using (AndroidJavaClass utilityPlugin = new AndroidJavaClass("unityutilities.Util"))
				{
					botStartsIndex = utilityPlugin.CallStatic<int>("GetAndResetBotStartsIndex");
				}
			}
			// Force starts up to 3 games; the count is capped at the list size.
			if (force)
			{
				botStartsIndex = 3;
			}
			List<MultiPlayerGame> gamesToStart = new List<MultiPlayerGame>();
			// Example: forcing with only 2 games starts 2, and a native count of 5 with 8 games
			// starts the first 5.
			if (botStartsIndex > botStartedGamesList.Count)
			{
				botStartsIndex = botStartedGamesList.Count;
			}
			for (int i = 0; i < botStartsIndex; i++)
			{
				MultiPlayerGame tempGame = botStartedGamesList[i];

				// Games whose id does not contain the user's sync id are taken out without a new
				// timestamp or a sync.
				if (tempGame != null && !tempGame.GameId.Contains(UserWrapper.Instance.SyncId))
				{
					gamesToStart.Add(tempGame);
					continue;
				}

				if (tempGame.OpponentPlayer != null && tempGame.CurrentPlayer != null)
				{
					// The start time is stamped on the game and on both players before syncing.
					tempGame.LastPlayed = PSUtil.GetCurrentTimestamp();
					tempGame.OpponentPlayer.LastPlayedTimeStamp = tempGame.LastPlayed;
					tempGame.CurrentPlayer.LastPlayedTimeStamp = tempGame.LastPlayed;
				}


				tempGame.SyncToServer(false, false, false);
				gamesToStart.Add(tempGame);
			}
			// Games are removed after the loop, so the indexes used above stay valid.
			foreach (MultiPlayerGame tempGame in gamesToStart)
			{
				botStartedGamesList.Remove(tempGame);
				botStartedGamesIDList.Remove(tempGame.GameId);
				UpdateAssociatedLists(tempGame, 0);
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			long currentTimestamp = PSUtil.GetCurrentTimestamp();
			List<KeyValuePair<string, string>> tempLocalNotifInfo = new List<KeyValuePair<string, string>>();
			List<string> gameIds = new List<string>();
			foreach (KeyValuePair<string, string> tempPair in localNotifInfo)
			{
				// Only MP_BOT_GAME_START entries are considered. Their game ids choose which
				// bot-started games begin.
				long scheduledTime = System.Convert.ToInt64(tempPair.Key);
				JSONObject tempNotifInfoJson = new JSONObject(tempPair.Value);
				string notifType = tempNotifInfoJson.GetField("notifType").str;
				if (notifType == "MP_BOT_GAME_START")
				{
					// Example: at 1000 now, an entry scheduled for 1010 is due and one for 1011 is
					// not.
					if (scheduledTime <= currentTimestamp + 10 /*10 seconds buffer*/ )
					{
						tempLocalNotifInfo.Add(tempPair);
						gameIds.Add(tempNotifInfoJson.GetField("gameId").str);
					}
				}
			}
			// Due entries are removed in a second pass because the list cannot change while it is
			// being enumerated.
			foreach (KeyValuePair<string, string> tempPair in tempLocalNotifInfo)
			{
				localNotifInfo.Remove(tempPair);
			}
			List<MultiPlayerGame> gamesToStart = new List<MultiPlayerGame>();
			foreach (MultiPlayerGame tempGame in botStartedGamesList)
			{
				if (gameIds.Contains(tempGame.GameId))
				{
					tempGame.LastPlayed = PSUtil.GetCurrentTimestamp();
					if (tempGame.OpponentPlayer != null && tempGame.CurrentPlayer != null)
					{
						tempGame.OpponentPlayer.LastPlayedTimeStamp = tempGame.LastPlayed;
						tempGame.CurrentPlayer.LastPlayedTimeStamp = tempGame.LastPlayed;
					}
					tempGame.SyncToServer(false, false, false);
					gamesToStart.Add(tempGame);
				}
			}
			foreach (MultiPlayerGame tempGame in gamesToStart)
			{
				botStartedGamesList.Remove(tempGame);
				botStartedGamesIDList.Remove(tempGame.GameId);
				UpdateAssociatedLists(tempGame, 0);
			}
		}
	}
	void OnApplicationPause(bool pause)
	{
		// Acts only on resume, when it runs the periodic check and starts bot games that are due.
		if (pause == false)
		{
			//sync once to mark every game sync condition again as per current time stamp
			OnPeriodicUpdate();
			TriggerLocalNotifsAndDismiss();
		}
	}
	private static JSONObject GetParamsFromGameId(string gameId, JSONObject obj)
	{
		// Splits the id on "_", dropping empty parts, and adds pid, oid and createdTs. Example:
		// "a_b_c" gives pid a, oid b and createdTs c, while "a_%BOT%_2_c" gives oid "%BOT%_2". Ids
		// that are empty, contain "nogid", or fit neither shape get no fields; the last case also
		// logs an error.
		if (string.IsNullOrEmpty(gameId) || gameId.Contains("nogid"))
		{
			return obj;
		}
		string[] tempGId = gameId.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

		if (gameId.Contains("%BOT%") && tempGId.Length == 4)
		{
			obj.AddField("pid", tempGId[0]);
			obj.AddField("oid", tempGId[1] + "_" + tempGId[2]); // twice the separator to combine the bot game for specific reason - index and bot type integration
			obj.AddField("createdTs", tempGId[3]);
		}
		else
		if (tempGId.Length == 3)
		{
			obj.AddField("pid", tempGId[0]);
			obj.AddField("oid", tempGId[1]);
			obj.AddField("createdTs", tempGId[2]);
		}
		else
		{
			PSGameUtil.LoggerError("MultiplayerGameDataManager", "GetParamsFromGameId", "Wrong game id passed");
		}
		return obj;
	}
	private void RemoveGameFromFirebaseDB(MultiPlayerGame mpGame)
	{
		// For real games with a database reference, deletes the game's entry from the current
		// user's node. The delete is not awaited.
		if (!mpGame.Bot)
		{
			if (FirebaseDB.getDBRef() != null)
			{
				FirebaseDB.getDBRef().Child(Constants.MPGAME_DB).Child(UserWrapper.Instance.SyncId).Child(mpGame.GameId).RemoveValueAsync();
			}
		}
	}

	private Tuple<List<MultiPlayerGame>, List<string>> SortYourMoveGames(List<MultiPlayerGame> yourMoveList)
	{
		// Returns a sorted copy of the list and an id list in the same order, leaving the input
		// list unchanged.
		List<MultiPlayerGame> yourMovelistCopy = new List<MultiPlayerGame>(yourMoveList);
		List<string> gameListIdCopy = new List<string>();

		if (MpGameDictionary.ContainsKey(MpListType.YOUR_MOVE) && MpGameIdDictionary.ContainsKey(MpListType.YOUR_MOVE))
		{
			yourMovelistCopy.Sort(MultiPlayerGame.CompareForYourMoveSectionUi);
			int count = yourMovelistCopy.Count;
			for (int i = 0; i < count; i++)
			{
				gameListIdCopy.Add(yourMovelistCopy[i].GameId);
			}
		}

		return new Tuple<List<MultiPlayerGame>, List<string>>(yourMovelistCopy, gameListIdCopy);
	}


	public int GetYourMoveListCount()
	{
		int count = 0;
		if (MpGameDictionary.ContainsKey(MpListType.YOUR_MOVE))
		{
			List<MultiPlayerGame> yourMoveMpList = new List<MultiPlayerGame>(MpGameDictionary[MpListType.YOUR_MOVE]);
			count = yourMoveMpList.Count;
		}
		return count;
	}

	public List<MultiPlayerGame> GetYourMoveMpGamesList()
	{
		// Returns a copy, so callers can change it without affecting the stored list.
		List<MultiPlayerGame> retVal = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.YOUR_MOVE))
		{
			retVal = new List<MultiPlayerGame>(MpGameDictionary[MpListType.YOUR_MOVE]);
		}
		return retVal;
	}

	/// <summary>
	/// Challenges are your-move games the player has not accepted yet.
	/// </summary>
	public int GetChallengeGamesCount()
	{
		// Null entries are skipped.
		return GetYourMoveMpGamesList().FindAll(game => game != null && !game.IsAcceptedGame()).Count;
	}

	public void ForceSortYourMoveGamesList()
	{
		if (MpGameDictionary.ContainsKey(MpListType.YOUR_MOVE))
		{
			Tuple<List<MultiPlayerGame>, List<string>> sorted = SortYourMoveGames(MpGameDictionary[MpListType.YOUR_MOVE]);
			MpGameDictionary[MpListType.YOUR_MOVE] = sorted.Item1;
			MpGameIdDictionary[MpListType.YOUR_MOVE] = sorted.Item2;
		}
	}

	/// <summary>
	/// Bot-started games (ids with "nogid") in the your-move list with the given id.
	/// </summary>
	public List<MultiPlayerGame> GetNogidBotStartedMpgamesFromYourMoveList(string gameId)
	{
		// Also requires an exact id match, so the result holds only games with that one id.
		return GetYourMoveMpGamesList().FindAll(game => game != null && game.GameId == gameId && game.GameId.Contains("nogid")
			&& game.CreationType == MultiPlayerGame.GameCreationType.BOT_STARTED);
	}
	public List<MultiPlayerGame> GetTheirMoveMpGameList()
	{
		List<MultiPlayerGame> retVal = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.THIER_MOVE))
		{
			retVal = new List<MultiPlayerGame>(MpGameDictionary[MpListType.THIER_MOVE]);
		}
		return retVal;
	}

	/// <summary>
	/// returns list of all won, lost, and completed games
	/// </summary>
	public List<MultiPlayerGame> GetResultMpGameList()
	{
		// Copies won, lost and completed games into one new list and sorts it with
		// CompareResultsGames. The stored lists are not changed.
		List<MultiPlayerGame> results = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.WON_GAMES))
		{
			results = new List<MultiPlayerGame>(MpGameDictionary[MpListType.WON_GAMES]);
		}
		if (MpGameDictionary.ContainsKey(MpListType.LOST_GAMES))
		{
			results.AddRange(new List<MultiPlayerGame>(MpGameDictionary[MpListType.LOST_GAMES]));
		}
		if (MpGameDictionary.ContainsKey(MpListType.COMPLETED_GAMES))
		{
			results.AddRange(new List<MultiPlayerGame>(MpGameDictionary[MpListType.COMPLETED_GAMES]));
		}
		results.Sort(MultiPlayerGame.CompareResultsGames);
		return results;
	}

	public List<MultiPlayerGame> GetOpenMpGamesList()
	{
		List<MultiPlayerGame> retVal = new List<MultiPlayerGame>();
		if (MpGameDictionary.ContainsKey(MpListType.OPEN_GAMES))
		{
			retVal = new List<MultiPlayerGame>(MpGameDictionary[MpListType.OPEN_GAMES]);
		}
		return retVal;
	}


	public int GetInstantBotYourMoveGameCount()
	{
		// Counts YOUR_MOVE bot games of the BOT_INSTANT type, leaving out SOLO_BOT games.
		int count = 0;
		if (MpGameDictionary.ContainsKey(MpListType.YOUR_MOVE))
		{
			List<MultiPlayerGame> yourMoveMpList = new List<MultiPlayerGame>(MpGameDictionary[MpListType.YOUR_MOVE]);
			int countVal = yourMoveMpList.Count;
			for (int i = 0; i < countVal; i++)
			{
				MultiPlayerGame game = yourMoveMpList[i];
				if (game != null)
				{
					if (game.Bot)
					{
						if (game.GetGameType != MultiPlayerGame.GameType.SOLO_BOT)
						{
							if (game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
							{
								count++;
							}
						}
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// These three static checks classify GameType values. REMATCH counts as both a rematch and a
	/// real game, and BOT_REMATCH as both a rematch and a bot game.
	/// </summary>
	public static bool IsMultiPlayerGameRematch(MultiPlayerGame.GameType gameType)
	{
		if (gameType == MultiPlayerGame.GameType.BOT_REMATCH || gameType == MultiPlayerGame.GameType.REMATCH)
		{
			return true;
		}
		return false;
	}
	public static bool IsRealPlayerGame(MultiPlayerGame.GameType gameType)
	{
		if (gameType == MultiPlayerGame.GameType.REAL || gameType == MultiPlayerGame.GameType.REMATCH || gameType == MultiPlayerGame.GameType.MATCH_OF_THE_DAY)
		{
			return true;
		}
		return false;
	}
	public static bool IsBotGame(MultiPlayerGame.GameType gameType)
	{
		if (gameType == MultiPlayerGame.GameType.BOT || gameType == MultiPlayerGame.GameType.BOT_START || gameType == MultiPlayerGame.GameType.BOT_REMATCH || gameType == MultiPlayerGame.GameType.BOT_MATCH_OF_THE_DAY)
		{
			return true;
		}
		return false;
	}

	public void CreateSoloSeriesGame(params object[] trackArgs)
	{
		SoloMultiPlayerGame mpGameStarted = new SoloMultiPlayerGame();
		mpGameStarted.CreateNewGame(trackArgs);
	}
	public List<MultiPlayerGame> GetSoloMpGames()
	{
		// Returns a copy of the solo list, or null when the list does not exist.
		if (MpGameDictionary.ContainsKey(MpListType.SOLO_BOT_GAMES))
		{
			return new List<MultiPlayerGame>(MpGameDictionary[MpListType.SOLO_BOT_GAMES]);
		}
		return null;
	}

	/// <summary>
	/// Gets the retention bot threshold value.
	/// </summary>
	public int GetRetentionBotThresholdValue()
	{
		// Averages the turns played over the last 7 sessions, multiplies by 1.2, truncates, and
		// clamps the result to 10..40; no turns at all gives 40. Example: 35 turns gives 5 per
		// session and 6 after scaling, raised to 10. 175 turns gives 25, then 30. 280 turns gives
		// 40, then 48, capped at 40.
		int botThreshold = 0;
		float avgTurnsInGame = EngagementMetrics.Instance.GetTotalTurnsPlayedInLastNSessions(7) / 7.0f;
		if (avgTurnsInGame == 0)
		{
			botThreshold = 40;
		}
		else
		{
			//Game is ideally played for 5 turns. To give the user an opportunity to play the next game with a human as well the retention bot should ideally start on the 4th round. Moreover a little randomization is added there to make it seem more human. Hence the factor of 1.2.
			botThreshold = (int)(1.2f * avgTurnsInGame);
		}
		if (botThreshold < 10)
		{
			botThreshold = 10;
		}
		else if (botThreshold > 40)
		{
			botThreshold = 40;
		}

		return botThreshold;
	}

	public void CheckAndScheduleGameForfeitNotif()
	{
		// Schedules a game-over notification for every bot game in YOUR_MOVE. It is flagged as a
		// timeout when the player's last move is on round MAX_NO_OF_ROUNDS.
		List<MultiPlayerGame> yourMoveGames = GetYourMoveMpGamesList();
		foreach (MultiPlayerGame game in yourMoveGames)
		{
			if (game.Bot)
			{
				bool isTimeOut = game.CurrentPlayer.LastPlayedMove.PlayerRoundNo == MultiPlayerGame.MAX_NO_OF_ROUNDS;
				BotGameOverNotif botGameOverNotif = new BotGameOverNotif(game, isTimeOut);
				LocalNotificationsV2.Instance.ScheduleLocalNotif(botGameOverNotif, true);
			}
		}
	}

	public void CheckAndScheduleBotTurnNotif()
	{
		// Schedules a bot-turn notification for bot games in THIER_MOVE that have a selected move
		// and whose player's last move is not on round MAX_NO_OF_ROUNDS.
		List<MultiPlayerGame> theirMoveGames = GetTheirMoveMpGameList();
		foreach (MultiPlayerGame game in theirMoveGames)
		{
			if (game.Bot && game.SelectedMove != null && !(game.CurrentPlayer.LastPlayedMove.PlayerRoundNo == MultiPlayerGame.MAX_NO_OF_ROUNDS))
			{
				BotTurnNotif botTurnNotif = new BotTurnNotif(game, false);
				LocalNotificationsV2.Instance.ScheduleLocalNotif(botTurnNotif, true);
			}
		}
	}

	public void CheckAndScheduleForfeitReminder()
	{
		// Schedules at most one reminder: the first kind if its requirements pass, otherwise the
		// second kind if its requirements pass.
		ForfeitReminder1Notif forfeitReminder1Notif = new ForfeitReminder1Notif();
		ForfeitReminder2Notif forfeitReminder2Notif = new ForfeitReminder2Notif();
		if (forfeitReminder1Notif.CheckRequirements())
		{
			LocalNotificationsV2.Instance.ScheduleLocalNotif(forfeitReminder1Notif, false);
		}
		else if (forfeitReminder2Notif.CheckRequirements())
		{
			LocalNotificationsV2.Instance.ScheduleLocalNotif(forfeitReminder2Notif, false);
		}
	}

	public MultiPlayerGame GetMpGameForD0ReminderAndLapserNotif()
	{
		// Returns the first accepted YOUR_MOVE game that is not a match of the day, in the list's
		// sorted order. It reads through the static instance and returns null when there is none
		// or no instance.
		List<MultiPlayerGame> yourMoveGames = new List<MultiPlayerGame>();
		MultiPlayerGame gameToExecute = null;
		if (instance != null)
		{
			yourMoveGames = instance.GetYourMoveMpGamesList();
			if (yourMoveGames.Count == 0)
			{
				return null;
			}
			foreach (MultiPlayerGame game in yourMoveGames)
			{
				if (game.IsAcceptedGame() && !game.IsMultiPlayerGameMatchOfTheDay())
				{
					gameToExecute = game;
					break;
				}
			}
		}
		return gameToExecute;
	}
	#endregion






}
