/*
 * Holds the state of one two-player word game and turns it into a JSONObject for a local save or a
 * server sync. That state covers the ids, player metadata for both sides, the round counter, the
 * grid layout and the tracking objects. It scores a word placed on a grid row by combining letter
 * values from the LetterBag, chosen by how far the player has progressed, with the per-cell
 * multipliers in GridData. The setters for GameId, GameOver and RoundNo have side effects: they
 * move the game between MultiplayerGameDataManager lists, fire tracking and raise GameEvents.
 * Instances count as equal when their GameId matches, and they sort by LastPlayed with the newest
 * first.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// -2 Row Skipped Player Mov.
/// -1 for opponent Move.
/// 0 for the current running round.
/// n where (n>0) is round completed.
/// </summary>
public partial class MultiPlayerGame : Appccelerate.StateMachine.Persistence.IStateMachineSaver<StateMachine.StateMachineManager.GameStates, StateMachine.StateMachineManager.Events>,
        Appccelerate.StateMachine.Persistence.IStateMachineLoader<StateMachine.StateMachineManager.GameStates, StateMachine.StateMachineManager.Events>, IComparable<MultiPlayerGame>, IEqualityComparer<MultiPlayerGame> {

    #region CONST STRINGS
    /// <summary>
    /// Short key names written into the JSON built by GetMultiPlayerGameObject. Changing a value
    /// changes the stored and synced format, so data written under the old key is no longer matched
    /// by it.
    /// </summary>
    public const string PLAYER_META = "pm";
    public const string OPPONENT_PLAYER_META = "opm";
    public const string GAME_ID = "id";
    public const string TEMP_ID = "tempid";
    public const string GAME_CREATED = "gc";
    public const string GAME_TYPE = "gt";
    public const string BOT_GAME_TYPE = "bgt";
    public const string GAME_CREATION_TYPE = "gct";
    public const string DYNAMIC_LINK_GAME = "dlg";
    public const string LAST_UPDATED = "lu";
    public const string GAME_STATUS = "gs";
    public const string GRID_DATA = "gd";
    public const string ROUND_NO = "rn";
    public const string DYNAMAIC_LINK = "dl";
    public const string PLAYER_NAME = "nm";
    public const string FACEBOOK_ID = "fid";
    public const string PLAYER_ID = "pid";
    public const string OPPONENT_PLAYER_ID = "oid";
    public const string LETTER_BAG = "lbg";
    public const string PLAYER_MOVES = "plm";
    public const string ROW_ROUND_MAPPING = "rrm";
    public const string SKIP_TURN = "skt";
    public const string RESIGN_GAME = "rgm";
    public const string LAST_PLAYED_MOVE_TYPE = "lpmt";
    public const string RACK = "rack";
    public const string BACKUP_RACK = "brack";
    public const string NO_OF_SWAPS_USED = "nosu";
    public const string NO_OF_PAID_SWAPS_USED = "pnosu";
    public const string NO_OF_W2E_SWAPS_USED_PER_ROUND = "nowsupr";
    public const string NO_OF_W2E_SWAPS_USED = "nowsu";
    public const string PLAYER_SCORES = "ps";
    public const string PLAYER_ROUND_NO = "prn";
    public const string LAST_PLAYED = "lp";
    public const string LAST_PLAYED_TIMESTAMP = "lpts";
    public const string LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS = "lowfas";
    public const string TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN = "tswts";
    public const string LAST_PLAYED_BY = "lpb";
    public const string BOT_GAME = "bot";
    public const string LAST_WORD_PLAYED = "lwp";
    public const string LAST_ROW_WORD_PLAYED = "lwrp";
    public const string TIME_OUT_COUNTER = "toc";
    public const string GRID = "grid";
    public const string GAME_OVER = "go";
    public const string GAME_COMPLETION_STATUS = "gcs";
    public const string GAME_START_TRACKING = "game_start_tracking";
    public const string GAME_OVER_TRACKING_SENT = "gots";
    public const string GAME_OVER_TEMP_TRACKING_SENT = "gotts";
    public const string LAST_SYNC = "lastSync";
    /// <summary>
    /// Round cap used by IsGameCompleted: a game ends once both players reach this round or either
    /// goes past it.
    /// </summary>
    public const int MAX_NO_OF_ROUNDS = 5;
    /// <summary>
    /// Per-round points credited by CalculateOverallScore in backEndOnly mode for a negative-keyed
    /// row whose recorded score is zero.
    /// </summary>
    public const int NOMINAL_SCORE = 35;
    public const int STARTING_NO_OF_SLOTS = 3;
    public const string PLAYING_AS_OPPONENT = "opponent";
    public const string PSUEDO_DECLINE = "psuedoDecline";
    public const string ACCEPTED_GAME = "acceptedGame";
    public const string MOVE = "sm";
    public const string MOVE_WORD = "mw";
    public const string MOVE_ROUND_NO = "mrn";
    public const string MOVE_SCORE = "mscore";
    public const string MOVE_ROW_NO = "mrowno";
    public const string MOVE_DURATION = "md";
    public const string DIRTY_GAME = "dgs";
    public const string CREATED_BY = "createdBy";
    public const string GAME_MOVE_TRACKING = "game_move_tracking";
    public const string GAME_PLAY_TRACKING = "game_play_tracking";
    public const string GAME_SCORE_TRACKING = "game_score_tracking";
    public const string VERSION = "ver";
    public const string RESULT_PANEL_HOME_SCREEN_VIEW_COUNT = "rphsvc";
    public const string IS_TRANSITIONED_FROM_DYNAMIC_TO_INSTANT = "itfdi";
    public const string LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS = "lrmas";
    public const string GAME_START_SCREEN_VIEWED = "gsscv";
    public const string IS_MOTD_REWARD_GRANTED = "imrg";
    // Push Notification META
    public const string PUSH_NOTIF_META = "pushNotifMeta";
    /// <summary>
    /// Key names for the push notification metadata block; they are plain words rather than the
    /// short codes used above.
    /// </summary>
    public const string SEND_PUSH_NOTIF = "sendPushNotif";
    public const string IOS_NOTIF_MESSAGE = "iosNotifMessage";
    public const string SHOW_BACK_BUTTON = "showBackButton";
    public const string GRID_TYPE = "gridType";
    public const string FTUE_GAME = "ftueGame";
    public const string BEST_WORD = "bestWord";

    // Player Result Screen Tracking
    public const string RESULT_PANEL_HOME_SCREEN_VIEW_TS = "rphscvts";
    public const string PLAYER_RESULT_SCREEN_VIEW = "prsv";
    public const string PLAYER_RESULT_PANEL_HOMESCREEN_VIEW_TIMESTAMP = "prphvt";

    public const string PLAYER_INITIAL_TILE_RACK_INDEX = "pitri";
    public const string CURRENT_LB_ID = "clid";
    public const string ROW_TO_TICKET_STATUS_MAP = "rttsm";
    public const string ROW_TO_TICKET_COUNT_MAP = "rttcm";
    #endregion

    /// <summary>
    /// Per-game timestamps keyed by TimeStamps. GetMultiPlayerGameObject writes only
    /// LastOpponentWordFormedAnimationShownTs and LastRoundMultiplierAnimationShownTs, and only
    /// when the entry exists, so an absent key is simply left out of the save.
    /// </summary>
    public Dictionary<MultiPlayerGame.TimeStamps, long> TimeStampDictionary = new Dictionary<MultiPlayerGame.TimeStamps, long>();

    /// <summary>
    /// Fixed encoded grid string for each GameboardGridType, shared by all instances because it is
    /// static.
    /// </summary>
    private static Dictionary<GameboardGridType, string> _hardCodedGameboardGridTypeToEncodedGridMap = new Dictionary<GameboardGridType, string> { { GameboardGridType.Gb1, "000;0000;0000;00000;00000" }, { GameboardGridType.Gb2, "000;0000;00000;00000;000000" }, { GameboardGridType.Gb3, "000;0000;00000;000000;0000000" } };

    #region Game Properties
    /// <summary>
    /// Taken from the MultiplayerGameDataManager singleton in the constructor. The GameId setter
    /// uses it to move the game between the YOUR_MOVE, THIER_MOVE and OPEN_GAMES lists and to
    /// request a save.
    /// </summary>
    public MultiplayerGameDataManager mpGameDataManager;
    protected StateMachine.StateMachineManager stateManager;
    private Game gameCollection;

    // This is used to check if the game is in process of refreshing and no
    // pending event exists for the game second tap.
    public bool IsSyncInProgress;
    private bool _isPlayingAsOpponent = false;
    private bool _showMpGamePanel = true;

    #region  muatables
    private string _createdBy;
    private string _gameId;
    private long _gameCreated;
    private MultiPlayerGame.BotGameType _botGameType;
    private MultiPlayerGame.GameType _gameType;
    private MultiPlayerGame.GameCreationType _creationType;
    private long lastPlayed;
    private string lastPlayedBy;
    private long _lastUpdated;
    private bool _bot;

    private bool gameOver = false;
    private string _dynamicLink;

    private MultiPlayerGame.PlayerMetaData _currentPlayer;
    /// <summary>
    /// Backup of the current player's metadata. It is serialized alongside _currentPlayer through
    /// GetPlayerMetaJson; the opponent is always serialized with a null backup.
    /// </summary>
    private MultiPlayerGame.PlayerMetaData _currentPlayerBackup = null;
    private MultiPlayerGame.PlayerMetaData _opponentPlayer;

    /// <summary>
    /// Multiplier layout per row index. CalculateRowScore and GetWordMultiplier index it by row,
    /// and position i of a row's list applies to the i-th letter of the word.
    /// </summary>
    public Dictionary<int, List<ScoreMultiplier>> GridData;

    protected int roundNo = 0;
    private LetterBag _letterBag;

    private bool isPseudoDecline = false;
    private MultiPlayerGame.Move _selectedMove;
    private MultiPlayerGame.Move _defaultMove;
    private long duration;

    private Tracking gameStartTracking;
    /// <summary>
    /// One counter per toaster type, three slots by default. Saved as a comma-joined string, for
    /// example "0,2,1".
    /// </summary>
    private List<int> _totalSwapToastersOfTypeShown = new List<int> { 0, 0, 0 };
    private bool gameOverTrackingSent = false;
    private bool gameOverTempTrackingSent = false; //this temp tracking for Game OVer will cover the loss of app force quitting between the game
    private Tracking gameMoveTracking;
    private Tracking gameScoreTracking;
    private Tracking gamePlayTracking;
    private int resultPanelHomeScreenViewCount = 0;
    private bool isTransitionedFromDynamicToInstant = false;
    private bool _isMotdRewardGranted = false;
    private bool sendSilentPushNotif = false;
    private GameSimulationTypeEnum _gameSimulationType = GameSimulationTypeEnum.NONE;
    /// <summary>
    /// Pair of a show flag and an int, starting as (false, -1); this part exposes it only through a
    /// private read-only property.
    /// </summary>
    private KeyValuePair<bool, int> _showGratificationPopup = new KeyValuePair<bool, int>(false, -1);

    private bool _boosterUsed = false;
    private bool _forceBotMovePerGame = false;
    private bool _isPlayerNudged = false;
    private bool _showRandomOpponentSelectAnimation = false;
    private bool _showBackButton = true;
    private bool _isDynamicLinkGame = false;
    private GameboardGridType _gridType;
    private bool _isFTUEGame = false;

    #endregion immutables

    #endregion

    protected DebugMultiPlayerGameInfo _debugMultiPlayerGameInfo;

    #region  Persistance Properties

    public bool IsPlayingAsOpponent {
        get { return _isPlayingAsOpponent; }
        set { _isPlayingAsOpponent = value; }
    }

    public bool ShowMPGamePanel {
        get { return _showMpGamePanel; }
        set { _showMpGamePanel = value; }
    }
    public string CreatedBy {
        get { return _createdBy; }
        set { _createdBy = value; }
    }
    public string GameId {
        get { return _gameId; }
        // The body runs when the stored id is empty or differs from the new one, so assigning the
        // same non-empty id does nothing.
        set {
            if (string.IsNullOrEmpty(_gameId) || _gameId != value) {

                bool needToMove = false;

                // Only the switch from an id containing "nogid" to one without it counts as a
                // move. The game is first passed to UpdateGamesList with true for all three lists
                // while the old id is still in place.
                if (!string.IsNullOrEmpty(_gameId) && !string.IsNullOrEmpty(value) && _gameId.Contains("nogid") && !value.Contains("nogid")) {
                    mpGameDataManager.UpdateGamesList(this, MultiplayerGameDataManager.MpListType.YOUR_MOVE, true);
                    mpGameDataManager.UpdateGamesList(this, MultiplayerGameDataManager.MpListType.THIER_MOVE, true);
                    mpGameDataManager.UpdateGamesList(this, MultiplayerGameDataManager.MpListType.OPEN_GAMES, true);

                    // Muting existing sound effects on ducount game.
                    GameEvents.RaiseOnGamePanelDestroyed(this._gameId);
                    needToMove = true;
                }
                _gameId = value;

                // Any id containing "%SOLOBOT%" is handed to SoloSeriesManager. The "as" cast
                // yields null when this instance is not a SoloMultiPlayerGame.
                if (_gameId.Contains("%SOLOBOT%")) {
                    SoloSeriesManager.instance.SetActiveGameId(this as SoloMultiPlayerGame);
                }
                // This step is skipped for solo-bot ids. Otherwise the game is passed with false
                // to the list matching the current player's state, either YOUR_MOVE on
                // PlayerTurnState or THIER_MOVE on WaitForTurnState or BotTurnState, and always to
                // OPEN_GAMES. Then any pending trackings are fired and a save is requested.
                if (needToMove && mpGameDataManager != null && !_gameId.Contains("%SOLOBOT%")) {
                    if (CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.PlayerTurnState) {
                        mpGameDataManager.UpdateGamesList(this, MultiplayerGameDataManager.MpListType.YOUR_MOVE, false);
                    }
                    else if ((CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.WaitForTurnState ||
                        CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.BotTurnState)) {
                        mpGameDataManager.UpdateGamesList(this, MultiplayerGameDataManager.MpListType.THIER_MOVE, false);
                    }
                    mpGameDataManager.UpdateGamesList(this, MultiplayerGameDataManager.MpListType.OPEN_GAMES, false);

                    if (gameMoveTracking != null) {
                        FireGameMoveTracking();
                    }
                    if (gameScoreTracking != null) {
                        FireGameScoreTracking();
                    }
                    if (gamePlayTracking != null) {
                        FireGamePlayTracking();
                    }
                    PSGameUtil.RequestSaveContent(mpGameDataManager, _isFTUEGame);
                }
            }
        }
    }
    public long GameCreated {
        get { return _gameCreated; }
        set { _gameCreated = value; }
    }
    public MultiPlayerGame.BotGameType GetBotGameType {
        get { return _botGameType; }
        set { _botGameType = value; }
    }
    public MultiPlayerGame.GameType GetGameType {
        get { return _gameType; }
        set { _gameType = value; }
    }
    public MultiPlayerGame.GameCreationType CreationType {
        get { return _creationType; }
        set { this._creationType = value; }
    }
    public long LastPlayed {
        get { return lastPlayed; }
        set { lastPlayed = value; }
    }
    public string LastPlayedBy {
        get { return lastPlayedBy; }
        set { lastPlayedBy = value; }
    }

    public long LastUpdated {
        get { return _lastUpdated; }
        set { _lastUpdated = value; }
    }
    public bool Bot {
        get { return _bot; }
        set { _bot = value; }
    }

    public bool GameOver {
        get { return gameOver; }
        set {
            // Temp tracking fires only on a false to true transition and only if it has not been
            // sent already. Setting true twice, or setting true on a game already over, does not
            // fire it again.
            if (value && !gameOver && !gameOverTempTrackingSent) {
                FireGameOverTempTracking();
            }
            gameOver = value;
        }
    }
    public string DynamicLink {
        get { return _dynamicLink; }
        set { _dynamicLink = value; }
    }

    public MultiPlayerGame.PlayerMetaData CurrentPlayer {
        get { return _currentPlayer; }
        set { _currentPlayer = value; }
    }

    public MultiPlayerGame.PlayerMetaData CurrentPlayerBackUp {
        get { return _currentPlayerBackup; }
        set { _currentPlayerBackup = value; }
    }

    public MultiPlayerGame.PlayerMetaData OpponentPlayer {
        get { return _opponentPlayer; }
        set { _opponentPlayer = value; }
    }

    public int RoundNo {
        get { return roundNo; }
        set {
            // OnRoundChanged is raised only when the value actually changes, so reassigning the
            // current round sends no event.
            if (roundNo != value) {
                roundNo = value;
                GameEvents.RaiseOnRoundChanged(this);
            }
        }
    }
    public LetterBag LBag {
        get { return _letterBag; }
        set { _letterBag = value; }
    }
    public bool IsPseudoDecline {
        get { return isPseudoDecline; }
        set { isPseudoDecline = value; }
    }

    public MultiPlayerGame.Move SelectedMove {
        get { return _selectedMove; }
        set { _selectedMove = value; }
    }
    public MultiPlayerGame.Move DefaultMove {
        get { return _defaultMove; }
        set { _defaultMove = value; }
    }
    public long Duration {
        get { return duration; }
        set { duration = value; }
    }

    public Tracking GameStartTracking {
        get { return gameStartTracking; }
        set { gameStartTracking = value; }
    }

    public List<int> TotalSwapToastersOfTypeShown {
        get { return _totalSwapToastersOfTypeShown; }
        set { _totalSwapToastersOfTypeShown = value; }
    }

    public bool GameOverTrackingSent {
        get { return gameOverTrackingSent; }
        set { gameOverTrackingSent = value; }
    }

    public bool GameOverTempTrackingSent {
        get { return gameOverTempTrackingSent; }
        set { gameOverTempTrackingSent = value; }
    }

    public Tracking GameMoveTracking {
        get { return gameMoveTracking; }
        set { gameMoveTracking = value; }
    }

    public Tracking GameScoreTracking {
        get { return gameScoreTracking; }
        set { gameScoreTracking = value; }
    }
    public Tracking GamePlayTracking {
        get { return gamePlayTracking; }
        set { gamePlayTracking = value; }
    }

    public int ResultPanelHomeScreenViewCount {
        get { return resultPanelHomeScreenViewCount; }
        set { resultPanelHomeScreenViewCount = value; }
    }

    public bool IsTransitionedFromDynamicToInstant {
        get { return isTransitionedFromDynamicToInstant; }
        set { isTransitionedFromDynamicToInstant = value; }
    }

    public bool IsMotdRewardGranted {
        get { return _isMotdRewardGranted; }
        set { _isMotdRewardGranted = value; }
    }
    public bool SendSilentPushNotif {
        get { return sendSilentPushNotif; }
        set { sendSilentPushNotif = value; }
    }
    public GameSimulationTypeEnum GameSimulationType {
        get { return _gameSimulationType; }
        set { _gameSimulationType = value; }
    }

    private KeyValuePair<bool, int> ShouldShowGratificationPopup {
        get { return _showGratificationPopup; }
    }

    public bool BoosterUsed {
        get { return _boosterUsed; }
        set { _boosterUsed = value; }
    }

    public bool ForceBotMovePerGame {
        get { return _forceBotMovePerGame; }
        set { _forceBotMovePerGame = value; }
    }
    public bool IsPlayerNudged {
        get { return _isPlayerNudged; }
        set { _isPlayerNudged = value; }
    }

    public bool ShowRandomOpponentSelectAnimation {
        get { return _showRandomOpponentSelectAnimation; }
        set { _showRandomOpponentSelectAnimation = value; }
    }

    public bool IsDynamicLinkGame {
        get { return _isDynamicLinkGame; }
        set { _isDynamicLinkGame = value; }
    }

    public bool ShowBackButton {
        get { return _showBackButton; }
        set { _showBackButton = value; }
    }

    public GameboardGridType GridType {
        get { return _gridType; }
        set { _gridType = value; }
    }

    public bool IsFTUEGame {
        get { return _isFTUEGame; }
        set { _isFTUEGame = value; }
    }

    #endregion

    #region Equality check
    /// <summary>
    /// Checks completion from each player's last played round. For example 5 and 5 gives true, 5
    /// and 4 gives false, and 6 and 3 gives true because one side is past MAX_NO_OF_ROUNDS. Both
    /// arguments and their LastPlayedMove must be non-null.
    /// </summary>
    public static bool IsGameCompleted(PlayerMetaData m1, PlayerMetaData m2) {
        if (m1.LastPlayedMove.PlayerRoundNo == m2.LastPlayedMove.PlayerRoundNo && m1.LastPlayedMove.PlayerRoundNo == MAX_NO_OF_ROUNDS) {
            return true;
        }
        if (m1.LastPlayedMove.PlayerRoundNo > MAX_NO_OF_ROUNDS || m2.LastPlayedMove.PlayerRoundNo > MAX_NO_OF_ROUNDS) {
            return true;
        }
        return false;
    }
    #endregion

    #region  GameBoard Calculations
    /// <summary>
    /// Returns 0 when the word is empty or the grid or either player is missing. A missing row or
    /// any other exception inside the try is logged, and the method returns the score accumulated
    /// up to that point.
    /// </summary>
    public int CalculateRowScore(string wordSelected, int row, PlayerType type, bool toShow = false)
    {

        if (string.IsNullOrEmpty(wordSelected) || GridData == null || CurrentPlayer == null || OpponentPlayer == null)
        {
            PSGameUtil.LoggerUtil("CalculateRowScore", "Game is null/ wordSelected is empty");
            return 0;
        }
        int score = 0;
        try
        {
            // Letter values depend on progress, which is the chosen side's last played round. It
            // is raised by one for display (toShow) or when the side has not played yet, so round
            // 0 reads as 1, as does round 0 with toShow.
            int currentGameProgress = type == PlayerType.PLAYER ? CurrentPlayer.LastPlayedMove.PlayerRoundNo : OpponentPlayer.LastPlayedMove.PlayerRoundNo;
            if (toShow || currentGameProgress == 0)
            {
                currentGameProgress++;
            }
            if (LBag == null)
            {
                // The LetterBag is created lazily from the same progress value and stays on the
                // game for later calls.
                LBag = new LetterBag(currentGameProgress);
            }
            if (LBag != null && LBag.LetterScoreMap != null && GridData != null)
            {
                var map = LBag.MakeLetterScoreMap(currentGameProgress, false);

                var scoreMultiplierList = GridData[row];

                int wordMultiplier = 1;
                for (int i = 0; i < wordSelected.Length; i++)
                {
                    var letter = wordSelected[i];
                    letter = char.ToUpper(letter);
                    // Letters missing from the score map, and letters past the row's slot count,
                    // add nothing. A word longer than the row is scored only on its first slots.
                    if (map.ContainsKey(letter.ToString()) && i < scoreMultiplierList.Count)
                    {
                        var wordMultiplierType = scoreMultiplierList[i];
                        switch (wordMultiplierType)
                        {
                            case ScoreMultiplier.DL:
                                score += 2 * map[letter.ToString()];
                                break;
                            case ScoreMultiplier.TL:
                                score += 3 * map[letter.ToString()];
                                break;
                            // DW and TW only set the word multiplier, and a later word cell
                            // overwrites an earlier one rather than multiplying with it. Letters
                            // on those cells still add their base value.
                            case ScoreMultiplier.DW:
                                wordMultiplier = 2;
                                score += map[letter.ToString()];
                                break;
                            case ScoreMultiplier.TW:
                                wordMultiplier = 3;
                                score += map[letter.ToString()];
                                break;
                            default:
                                score += map[letter.ToString()];
                                break;
                        }
                    }
                }
                // Worked example: CAT with C=3, A=1, T=1 on cells [NONE, DL, DW] gives 3 + 2 + 1 =
                // 6, and the DW doubling makes 12.
                score = wordMultiplier * score;
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "CalculateRowScore", "Error calculating score ", e);
        }
        return score;
    }

    /// <summary>
    /// Returns the strongest word multiplier covered by the first wordLength cells of the row, or
    /// NONE when the word is longer than the row. It relies on the numeric order of
    /// ScoreMultiplier: values at or above DW count as word multipliers, and the larger value wins.
    /// It has no try block, so a missing row throws.
    /// </summary>
    public ScoreMultiplier GetWordMultiplier(int row, int wordLength)
    {
        var wordMultiplier = ScoreMultiplier.NONE;
        var scoreMultiplierList = GridData[row];

        if (wordLength > scoreMultiplierList.Count)
        {
            return wordMultiplier;
        }
        for (int i = 0; i < wordLength; i++)
        {
            if ((int)scoreMultiplierList[i] >= (int)ScoreMultiplier.DW && (int)scoreMultiplierList[i] >= (int)wordMultiplier)
            {
                wordMultiplier = scoreMultiplierList[i];
            }
        }
        return wordMultiplier;
    }

    /// <summary>
    /// Uses the same progress rule and lazy LetterBag creation as CalculateRowScore. It returns an
    /// empty dictionary when the bag has no LetterScoreMap or when GridData is null.
    /// </summary>
    public Dictionary<string, int> GetTileScores(PlayerType type, bool toShow = false)
    {
        Dictionary<string, int> tileScore = new Dictionary<string, int>();
        int currentGameProgress = type == PlayerType.PLAYER ? CurrentPlayer.LastPlayedMove.PlayerRoundNo : OpponentPlayer.LastPlayedMove.PlayerRoundNo;
        if (toShow || currentGameProgress == 0)
        {
            currentGameProgress++;
        }
        if (LBag == null)
        {
            LBag = new LetterBag(currentGameProgress);
        }
        if (LBag != null && LBag.LetterScoreMap != null && GridData != null)
        {
            tileScore = LBag.MakeLetterScoreMap(currentGameProgress, false);
        }
        return tileScore;
    }

    /// <summary>
    /// Sums every entry of playerScores, parsing each string value as an int. It returns 0 when the
    /// dictionary is null or empty.
    /// </summary>
    public int CalculateOverallScore(PlayerMetaData player, bool backEndOnly = false)
    {
        if (player.playerScores == null || player.playerScores.Count == 0)
        {
            return 0;
        }
        int totalScore = 0;
        var rowRoundMap = player.playerScores;
        var rowMoveMap = player.playerMoves;
        var roundToRowMap = player.rowToRoundMapping;
        foreach (KeyValuePair<int, string> entry in rowRoundMap)
        {
            int score = int.Parse(entry.Value);
            // In backEndOnly mode, a negative key with a zero score that is also present in
            // rowToRoundMapping adds that mapped value times NOMINAL_SCORE. For example, a mapped
            // value of 2 adds 70.
            if (backEndOnly && entry.Key < 0 && score == 0 && roundToRowMap.ContainsKey(entry.Key))
            {
                totalScore += roundToRowMap[entry.Key] * MultiPlayerGame.NOMINAL_SCORE;
            }
            totalScore += score;
        }
        // The flat 100-point bingo bonus is added only for the full score, never in backEndOnly
        // mode.
        if (isBingoGame(player) && !backEndOnly)
        {
            totalScore += 100;
        }
        return totalScore;
    }

    #endregion

    #region Big Bang optimization
    /// <summary>
    /// This is mapping from start index on tile rack to the row on the game board,
    /// means this basically tells us number of slots in each row.
    /// </summary>
    public Dictionary<int, int> gridRowSlotsMap = new Dictionary<int, int>()
    {
        {0,3},
        {1,4},
        {2,5},
        {3,6},
        {4,7}
    };

    /// <summary>
    /// Slot counts per row for the GB_1 layout: 3, 4, 4, 5, 5.
    /// </summary>
    public Dictionary<int, int> gridRowSlotsMapGB_1 = new Dictionary<int, int>()
    {
        {0,3},
        {1,4},
        {2,4},
        {3,5},
        {4,5}
    };

    /// <summary>
    /// Slot counts per row for the GB_2 layout: 3, 4, 5, 5, 6.
    /// </summary>
    public Dictionary<int, int> gridRowSlotsMapGB_2 = new Dictionary<int, int>()
    {
        {0,3},
        {1,4},
        {2,5},
        {3,5},
        {4,6}
    };

    public SortedDictionary<int, List<int>> rowScoreMultiplierMap = new SortedDictionary<int, List<int>>();

    /// <summary>
    /// Per move type flag, starting false for both PLAYER and BOT.
    /// </summary>
    Dictionary<MoveManager.MoveType, bool> isBackgroundWorkerRunning = new Dictionary<MoveManager.MoveType, bool>
            {
                {MoveManager.MoveType.PLAYER,false},
                {MoveManager.MoveType.BOT, false}
            };

    /// <summary>
    /// Cache of possible-move data keyed by rack string. It is created empty in the constructor.
    /// </summary>
    Dictionary<string, PossibleMovesData> rackToPossibleMovesMap;

    /// <summary>
    /// Static and writable, so a change here applies to every game instance.
    /// </summary>
    public static int MAX_POSSIBLE_ATTEMPTS = 1250;
    public static int MaxFreeSwapsAllowed = 2;
    int _botPossibleMoveIndex = 0;
    List<Move> possibleMovesForSelf = new List<Move>();

    /// <summary>
    /// Per move type limit, set to 7 for both PLAYER and BOT.
    /// </summary>
    Dictionary<MoveManager.MoveType, int> limitOnMoves = new Dictionary<MoveManager.MoveType, int>
            {
                {MoveManager.MoveType.PLAYER,7},
                {MoveManager.MoveType.BOT, 7}
            };

    public bool playBingo = false;

    public float minRange = 0.6f;
    public float maxRange = 1.0f;
    public float bingoRange = 0.1f;
    private int maxAttemptsToGenerate = 0;
    public const int MAX_ATTEMPTS = 500;
    #endregion

    #region Constructor
    /// <summary>
    /// Captures whatever the data manager, state machine manager and Game singletons return at
    /// construction time. Creating a game before those exist leaves the fields with that value.
    /// </summary>
    public MultiPlayerGame() {
        mpGameDataManager = MultiplayerGameDataManager.instance;
        stateManager = StateMachine.StateMachineManager.Instance;
        gameCollection = Game.GameInstance;
        rackToPossibleMovesMap = new Dictionary<string, PossibleMovesData>();
    }
    #endregion

    /// <summary>
    /// Compares the other game's LastPlayed against this one, which sorts in descending order so
    /// the most recently played game comes first. A null argument returns -1, so this game sorts
    /// ahead of it.
    /// </summary>
    public int CompareTo(MultiPlayerGame mp) {
        if (mp == null) {
            return -1;
        }
        return mp.LastPlayed.CompareTo(LastPlayed);
    }


    /// <summary>
    /// To Compare two objects
    /// </summary>
    /// <param name="x">First game created</param>
    /// <param name="y">Second game created</param>
    /// <returns>Returns boolean value</returns>
    public bool Equals(MultiPlayerGame x, MultiPlayerGame y) {
        // Equality depends only on GameId; other state, such as the players or the round, plays no
        // part.
        if (x.GameId == y.GameId) return true;
        return false;
    }

    /// <summary>
    /// Gets the hash code of the game
    /// </summary>
    /// <param name="obj">Multi player game</param>
    /// <returns> Hash code of the game</returns>
    public int GetHashCode(MultiPlayerGame obj) {
        // Matches Equals by hashing only GameId, so two games with the same id fall into the same
        // hash bucket.
        return obj.GameId.GetHashCode();
    }

    /// <summary>
    /// The index argument is ignored. A save always produces the full local copy, including the
    /// device-only fields.
    /// </summary>
    public virtual JSONObject SaveContent(int index = -1) {
        return GetMultiPlayerGameObject(true);
    }

    public virtual JSONObject GetMultiPlayerGameObject(bool localCopy = false, bool AsOpponent = false, bool tofetch = false) {
        var multiPlayerObj = new JSONObject();
        // This local copy shadows the field. The swapped layout is used only when the game is
        // played as opponent, the caller did not pass AsOpponent, and the game is not a bot game.
        bool _isPlayingAsOpponent = (this._isPlayingAsOpponent && !AsOpponent && !Bot);

        try {
            multiPlayerObj.AddField(GAME_ID, GameId);
            // In the swapped layout the current player's id and metadata go under the opponent
            // keys and the opponent's go under the player keys, so the object is written from the
            // other side's view. The backup metadata always stays with _currentPlayer.
            if (_isPlayingAsOpponent) {
                multiPlayerObj.AddField(OPPONENT_PLAYER_ID, _currentPlayer.PlayerId);
                // With tofetch set, the side stored under PLAYER_ID in the swapped layout, the
                // opponent metadata in the normal layout, and LAST_PLAYED_BY are left out.
                if (!tofetch) {
                    multiPlayerObj.AddField(PLAYER_ID, _opponentPlayer.PlayerId);
                }
                multiPlayerObj.AddField(OPPONENT_PLAYER_META,PSUtil.StringifyInnerJson(GetPlayerMetaJson(this._currentPlayer, this._currentPlayerBackup, localCopy, tofetch)));
                multiPlayerObj.AddField(PLAYER_META, PSUtil.StringifyInnerJson(GetPlayerMetaJson(this._opponentPlayer,null, localCopy, tofetch)));
            } else {
                multiPlayerObj.AddField(PLAYER_ID, _currentPlayer.PlayerId);
                multiPlayerObj.AddField(OPPONENT_PLAYER_ID, _opponentPlayer.PlayerId);
                multiPlayerObj.AddField(PLAYER_META, PSUtil.StringifyInnerJson(GetPlayerMetaJson(this._currentPlayer,this._currentPlayerBackup, localCopy, tofetch)));
                if (!tofetch) {
                    multiPlayerObj.AddField(OPPONENT_PLAYER_META, PSUtil.StringifyInnerJson(GetPlayerMetaJson(this._opponentPlayer,null, localCopy, tofetch)));
                }
            }
            multiPlayerObj.AddField(LAST_PLAYED, LastPlayed.ToString());
            if (!tofetch) {
                multiPlayerObj.AddField(LAST_PLAYED_BY, LastPlayedBy);
            }
            multiPlayerObj.AddField(GAME_CREATED, GameCreated.ToString());
            multiPlayerObj.AddField(GAME_TYPE, GetGameType.ToString());
            multiPlayerObj.AddField(BOT_GAME_TYPE, GetBotGameType.ToString());
            multiPlayerObj.AddField(GAME_CREATION_TYPE, CreationType.ToString());
            multiPlayerObj.AddField(DYNAMIC_LINK_GAME, IsDynamicLinkGame.ToString());
            multiPlayerObj.AddField(LAST_UPDATED, LastUpdated.ToString());
            multiPlayerObj.AddField(ROUND_NO, RoundNo.ToString());
            // The grid dictionary is flattened to one string using "[:]" and "[*]" as separators.
            multiPlayerObj.AddField(GRID_DATA, PSUtil.ConvertAnyDictToString(GetGridDataJson(),"[:]", "[*]"));
            multiPlayerObj.AddField(BOT_GAME, Bot.ToString());
            multiPlayerObj.AddField(GAME_OVER, GameOver.ToString());

            // These fields are written only for localCopy, which SaveContent always requests. Sync
            // payloads built without it carry only the shared game fields.
            if (localCopy) {
                multiPlayerObj.AddField(PLAYING_AS_OPPONENT, IsPlayingAsOpponent.ToString());
                multiPlayerObj.AddField(DYNAMAIC_LINK, DynamicLink);
                multiPlayerObj.AddField(PSUEDO_DECLINE, IsPseudoDecline.ToString());
                multiPlayerObj.AddField(MOVE, GetSelectedMoveJson(SelectedMove));
                multiPlayerObj.AddField(MOVE_DURATION, duration);
                if (TimeStampDictionary.ContainsKey(MultiPlayerGame.TimeStamps.LastOpponentWordFormedAnimationShownTs)) {
                    multiPlayerObj.AddField(MultiPlayerGame.LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS, TimeStampDictionary[MultiPlayerGame.TimeStamps.LastOpponentWordFormedAnimationShownTs].ToString());
                }
                if (TimeStampDictionary.ContainsKey(MultiPlayerGame.TimeStamps.LastRoundMultiplierAnimationShownTs)) {
                    multiPlayerObj.AddField(MultiPlayerGame.LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS, TimeStampDictionary[MultiPlayerGame.TimeStamps.LastRoundMultiplierAnimationShownTs].ToString());
                }
                multiPlayerObj.AddField(TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN, PSUtil.ConvertIntListToString(TotalSwapToastersOfTypeShown, ","));
                if (gameStartTracking != null) {
                    multiPlayerObj.AddField(GAME_START_TRACKING, PSUtil.StringifyInnerJson(gameStartTracking.GetJsonObj()));
                }
                multiPlayerObj.AddField(GAME_OVER_TRACKING_SENT, GameOverTrackingSent.ToString());
                multiPlayerObj.AddField(GAME_OVER_TEMP_TRACKING_SENT, GameOverTempTrackingSent.ToString());
                multiPlayerObj.AddField(DIRTY_GAME, IsSyncInProgress.ToString());
                if (gameMoveTracking != null) {
                    multiPlayerObj.AddField(GAME_MOVE_TRACKING, PSUtil.StringifyInnerJson(gameMoveTracking.GetJsonObj()));
                }
                if (gameScoreTracking != null) {
                    multiPlayerObj.AddField(GAME_SCORE_TRACKING, PSUtil.StringifyInnerJson(gameScoreTracking.GetJsonObj()));
                }
                if (gamePlayTracking != null) {
                    multiPlayerObj.AddField(GAME_PLAY_TRACKING, PSUtil.StringifyInnerJson(gamePlayTracking.GetJsonObj()));
                }
                multiPlayerObj.AddField(RESULT_PANEL_HOME_SCREEN_VIEW_COUNT, ResultPanelHomeScreenViewCount.ToString());
                multiPlayerObj.AddField(IS_TRANSITIONED_FROM_DYNAMIC_TO_INSTANT, IsTransitionedFromDynamicToInstant.ToString());                
                multiPlayerObj.AddField(SHOW_BACK_BUTTON, ShowBackButton.ToString());
            }
            multiPlayerObj.AddField(CREATED_BY, CreatedBy);

            // The reward flag is written only for a match of the day that the current player
            // created.
            if (IsMultiPlayerGameMatchOfTheDay()) {
                multiPlayerObj.AddField(IS_MOTD_REWARD_GRANTED, _isMotdRewardGranted.ToString());
            }

            multiPlayerObj.AddField(GRID_TYPE, GridType.ToString());
            multiPlayerObj.AddField(FTUE_GAME, IsFTUEGame.ToString());
        } catch (Exception e) {
            // A failure part-way through is logged, and the partially filled object is still
            // returned.
            PSGameUtil.LogException("MultiplayerGame", "GetMultiPlayerGameObject", "Error in creating mpgame data ", e);
        }
        return multiPlayerObj;
    }

    public bool IsMultiPlayerGameMatchOfTheDay() {
        // True only when the current player created the game and its type is BOT_MATCH_OF_THE_DAY
        // or MATCH_OF_THE_DAY. CreatedBy must be non-null.
        if (CreatedBy.Equals(CurrentPlayer.PlayerId) && (GetGameType == MultiPlayerGame.GameType.BOT_MATCH_OF_THE_DAY || GetGameType == MultiPlayerGame.GameType.MATCH_OF_THE_DAY)) {
            return true;
        }
        return false;
    }
}
