/*
 * Per-game helpers and nested data types for MultiPlayerGame, covering tracking ids and events,
 * leaderboard ticket state per row, bot move picks, result sorting, and per-player state.
 * Leaderboard ticket flow: CheckAndSetLbId detects a newer leaderboard id, fills
 * RowToTicketCountMap, and resets or refreshes RowToTicketStatusMap. After a synced play,
 * UpdateRowToTicketStatusMap(true) marks the played row Collected or Missed, and
 * IsAnyLbTicketCollected and GetNewLbCollectedTickets read the result. SendMoveTracking builds its
 * ids through GetGameIdForTracking and GetOpponentRefIdForTracking. The move pickers scan
 * PossibleMovesForSelf against GetSlotsForRow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Rand = UnityEngine.Random;
using Debug = UnityEngine.Debug;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Persistence;
using System.Linq;
using StateMachine;
using Newtonsoft.Json.Linq;

/// <summary>
/// MultiPlayerGame
/// Responsible for storing the metadata for both players in game
/// </summary>
public partial class MultiPlayerGame : IStateMachineSaver<StateMachineManager.GameStates, StateMachineManager.Events>,
    IStateMachineLoader<StateMachineManager.GameStates, StateMachineManager.Events>, IComparable<MultiPlayerGame>, IEqualityComparer<MultiPlayerGame>
{
    /// <summary>
    /// Returns false as soon as the current player's last move has a round number above 0.
    /// Otherwise it compares the rack with the first limitToCheck keys of EasyTileRack, in that
    /// dictionary's enumeration order. With the default of 0 the loop never runs, so the result is
    /// false. limitToCheck must not exceed the key count, because indexing past the end of the list
    /// throws.
    /// </summary>
    public bool IsFirstRackFromFTUERacksList(int limitToCheck = 0)
    {
        if (CurrentPlayer.LastPlayedMove.PlayerRoundNo > 0)
            return false;
        List<string> allEasyRacks = ClassifiedDictionaryScriptableObject.EasyTileRack.Keys.ToList();
        for (int i = 0; i < limitToCheck; i++)
        {
            if (CurrentPlayer.Rack == allEasyRacks[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The opponent's player id is passed through Util.SanitizeBotRefIdForTracking before it is
    /// used in every tracking call of SendMoveTracking.
    /// </summary>
    public virtual String GetOpponentRefIdForTracking()
    {
        var finalId = _opponentPlayer.PlayerId;
        finalId = Util.SanitizeBotRefIdForTracking(finalId);
        return finalId;
    }

    /// <summary>
    /// Replaces every "%BOT%^" in the game id with "%BOT%_" and then prefixes it by bot type: "i_"
    /// for instant, "s_" for short, "l_" for long. NONE and BOT_DYNAMIC get no prefix. Example:
    /// "%BOT%^abc" with BOT_SHORT becomes "s_%BOT%_abc".
    /// </summary>
    public virtual String GetGameIdForTracking()
    {
        var finalId = _gameId;
        if (finalId.Contains("%BOT%^"))
        {
            finalId = finalId.Replace("%BOT%^", "%BOT%_");
        }

        if (_botGameType == BotGameType.BOT_INSTANT)
        {
            finalId = "i_" + finalId;
        }
        else if (_botGameType == BotGameType.BOT_SHORT)
        {
            finalId = "s_" + finalId;
        }
        else if (_botGameType == BotGameType.BOT_LONG)
        {
            finalId = "l_" + finalId;
        }
        return finalId;
    }

    /// <summary>
    /// The scheduled bot-turn local notification is cancelled only when both conditions hold: this
    /// is a bot game and the game is over.
    /// </summary>
    public void CheckAndCancelScheduledBotTurnNotif()
    {
        if (_bot && gameOver)
        {
            LocalNotifs.Instance.CheckAndCancelBotTurnNotif(this);
        }
    }

    /// <summary>
    /// The sub-category is "play", or "skip" for a SKIP move. The score event always reports the
    /// word length and the slot count of the last row played. The move event carries the previous
    /// rack and the word, each split with commas, and is never sent for skips.
    /// </summary>
    public void SendMoveTracking(LastPlayedMove playMove, String score)
    {
        var subCategory = "play";
        var playMoveCategory = "move";
        var scoreMovecategory = "score";

        if (playMove.LastMoveType == MoveType.SKIP)
        {
            subCategory = "skip";
        }

        // When the game id contains "nogid", the three events are first stored through
        // StoreGame*Tracking under the normal category names. The live counters below are then
        // sent under the "_temp" names, so the two sets stay apart.
        if (GameId.Contains("nogid"))
        {
            StoreGamePlayTracking("game", GetGameIdForTracking(), subCategory, playMove.PlayerRoundNo.ToString(), playMove.LastWordPlayed, score, GetOpponentRefIdForTracking());
            StoreGameScoreTracking(scoreMovecategory, GetGameIdForTracking(), playMove.PlayerRoundNo.ToString(), score, GetUserScore(true).ToString(), playMove.LastWordPlayed.Length.ToString(), GetSlotsForRow(playMove.LastRowPlayed).ToString());
            if (!(playMove.LastMoveType == MoveType.SKIP))
            {
                StoreGameMoveTracking(playMoveCategory, GetGameIdForTracking(), playMove.PlayerRoundNo.ToString(), Util.SegregateStringBasedOnDelimiter(CurrentPlayer.PrevRack, ","), Util.SegregateStringBasedOnDelimiter(playMove.LastWordPlayed, ","), playMove.LastRowPlayed.ToString(), GetOpponentRefIdForTracking());
            }
            subCategory = "play_temp";
            playMoveCategory = "move_temp";
            scoreMovecategory = "score_temp";
        }
        Track.TrackCounter("game", GetGameIdForTracking(), subCategory, playMove.PlayerRoundNo.ToString(), playMove.LastWordPlayed, score, GetOpponentRefIdForTracking());
        Track.TrackCounter(scoreMovecategory, GetGameIdForTracking(), playMove.PlayerRoundNo.ToString(), score, GetUserScore(true).ToString(), playMove.LastWordPlayed.Length.ToString(), GetSlotsForRow(playMove.LastRowPlayed).ToString());

        if (!(playMove.LastMoveType == MoveType.SKIP))
        {
            Track.TrackCounter(playMoveCategory, GetGameIdForTracking(), playMove.PlayerRoundNo.ToString(), Util.SegregateStringBasedOnDelimiter(CurrentPlayer.PrevRack, ","), Util.SegregateStringBasedOnDelimiter(playMove.LastWordPlayed, ","), playMove.LastRowPlayed.ToString(), GetOpponentRefIdForTracking());
        }

    }


    /// <summary>
    /// Returns true only when every recorded move of the current player is on a row index of 0 or
    /// more and has a word exactly as long as that row's slot count. No moves at all also gives
    /// true. Example: "CRANE" on a 5-slot row passes, while "CAN" on the same row fails and stops
    /// the scan.
    /// </summary>
    public bool IsBingoPossible()
    {
        var isBingo = true;
        foreach (var x in _currentPlayer.playerMoves)
        {
            String wordPlayed = x.Value;
            var wordLength = wordPlayed.Length;
            var rowid = x.Key;
            if (rowid <= -1)
            {
                isBingo = false;
                break;
            }
            var slots = GetSlotsForRow(rowid);
            if (slots != wordLength)
            {
                isBingo = false;
                break;
            }
        }
        return isBingo;
    }

    /// <summary>
    /// The game counts as accepted only once both players have accepted it.
    /// </summary>
    public bool IsAcceptedGame()
    {
        if (CurrentPlayer.AcceptedGame && OpponentPlayer.AcceptedGame)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A win counts only once gameOver is set, and any of the four WON variants of the current
    /// player's completion status qualifies.
    /// </summary>
    public bool HasUserWon()
    {
        return gameOver && (_currentPlayer.GameCompletionStatus == GameCompletionType.WON || _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN || _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_DECLINE || _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT);
    }

    /// <summary>
    /// Sorts by RoundNo, highest first, by negating the natural comparison. Example: rounds 3 and 5
    /// give -1 * -1 = 1, so the round-5 game sorts first. If either argument is null the result is
    /// always -1.
    /// </summary>
    public static int CompareToRoundNumberDecreasing(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        if (obj1 == null || obj2 == null)
        {
            return -1;
        }
        return -1 * (obj1.RoundNo.CompareTo(obj2.RoundNo));
    }

    /// <summary>
    /// Duration is written only for bot games, and the call is ignored otherwise.
    /// </summary>
    public void UpdateGameDurationForBots(long duration)
    {
        if (Bot)
        {
            Duration = duration;
        }
    }

    /// <summary>
    /// Orders games by their ResultGamePriorty value. Games with the same priority fall back to
    /// CompareToIncreasing for the tie-break.
    /// </summary>
    public static int CompareResultsGames(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        MultiplayerGameDataManager.ResultGamePriorty game1ResultGamePriority = CalculateResultGamePriority(obj1);
        MultiplayerGameDataManager.ResultGamePriorty game2ResultGamePriority = CalculateResultGamePriority(obj2);
        if (game1ResultGamePriority.CompareTo(game2ResultGamePriority) == 0)
        {
            return CompareToIncreasing(obj1, obj2);
        }
        else
        {
            return game1ResultGamePriority.CompareTo(game2ResultGamePriority);
        }
    }

    /// <summary>
    /// Uses DetermineGameCompletionType rather than the stored status. Plain win, loss and draw,
    /// along with losses by resign or decline, all share COMPLETED. Each other-player outcome
    /// (timeout, decline, resign) and losing by own timeout gets its own bucket. NONE, or any value
    /// not listed, stays NONE.
    /// </summary>
    private static MultiplayerGameDataManager.ResultGamePriorty CalculateResultGamePriority(MultiPlayerGame mpGame)
    {
        var resultGameCategory = MultiplayerGameDataManager.ResultGamePriorty.NONE;
        GameCompletionType gameCompletionType = mpGame.DetermineGameCompletionType();
        switch (gameCompletionType)
        {
            case GameCompletionType.LOSS_BY_RESIGN:
            case GameCompletionType.WON:
            case GameCompletionType.LOST:
            case GameCompletionType.LOSS_BY_DECLINE:
            case GameCompletionType.DRAW:
                resultGameCategory = MultiplayerGameDataManager.ResultGamePriorty.COMPLETED;
                break;
            case GameCompletionType.WON_BY_TIMEOUT:
                resultGameCategory = MultiplayerGameDataManager.ResultGamePriorty.THEY_TIMED_OUT;
                break;
            case GameCompletionType.WON_BY_DECLINE:
                resultGameCategory = MultiplayerGameDataManager.ResultGamePriorty.THEY_DECLINED;
                break;
            case GameCompletionType.LOSS_BY_TIMEOUT:
                resultGameCategory = MultiplayerGameDataManager.ResultGamePriorty.YOU_TIMED_OUT;
                break;
            case GameCompletionType.WON_BY_RESIGN:
                resultGameCategory = MultiplayerGameDataManager.ResultGamePriorty.THEY_RESIGNED;
                break;
        }
        return resultGameCategory;
    }

    /// <summary>
    /// Does nothing unless the new leaderboard is enabled. The target id is the current
    /// leaderboard's event id while it is in its active period, and 0 otherwise. The map work
    /// happens only when the target is greater than the stored CurrentLbId, so the stored id only
    /// moves forward. Example: stored -1 with no active board gives target 0, so the id becomes 0
    /// and the status map is reset. A later event 42 then resets it again, since 0 is not above 0.
    /// </summary>
    public void CheckAndSetLbId()
    {
        if (!(LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled()))
        {
            return;
        }
        var currentPlayerLbId = CurrentPlayer.CurrentLbId;
        var leaderboardIdToCheckWith = (LeaderBoardDataManager.Instance.CurrentLeaderBoard != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderBoardInActivePeriod()) ? LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardEventID() : 0;
        if ((leaderboardIdToCheckWith > currentPlayerLbId))
        {
            // The count map is built only when it is empty, so a later leaderboard change keeps
            // the counts already stored.
            if (CurrentPlayer.RowToTicketCountMap.Count == 0)
            {
                CreateRowToTicketCountMap();
            }
            CurrentPlayer.CurrentLbId = leaderboardIdToCheckWith;
            // A player with no earlier positive id gets a fresh status map. A player moving from
            // one positive id to a newer one keeps the existing statuses, and only their played
            // rows are re-marked.
            if (currentPlayerLbId <= 0)
            {
                ResetRowToTicketStatusMap();
            }
            else if (currentPlayerLbId > 0)
            {
                UpdateRowToTicketStatusMap(false, true);
            }
        }
    }

    /// <summary>
    /// Copies every pair from the configured ticket mapping into RowToTicketCountMap, using the key
    /// as the row and the value as the ticket count. Rows already present are overwritten, not
    /// duplicated.
    /// </summary>
    private void CreateRowToTicketCountMap()
    {
        foreach (var countMap in RuntimeWrapper.NewLeaderboardTicket.ticketToRowMapping)
        {
            var tileRowForTicketCount = countMap.Key;
            var ticketCount = countMap.Value;
            if (!CurrentPlayer.RowToTicketCountMap.ContainsKey(tileRowForTicketCount))
            {
                CurrentPlayer.RowToTicketCountMap.Add(tileRowForTicketCount, ticketCount);
            }
            else
            {
                CurrentPlayer.RowToTicketCountMap[tileRowForTicketCount] = ticketCount;
            }
        }
    }

    /// <summary>
    /// Replaces the status map with rows 0 to 4, each set to the raw value 0. Every row in that
    /// range where the player already has a move is then set to Played. Move rows outside 0 to 4
    /// are ignored.
    /// </summary>
    private void ResetRowToTicketStatusMap()
    {
        CurrentPlayer.RowToTicketStatusMap = new Dictionary<int, int>
         {
             {0,0 },{1,0 },{2,0 },{3,0 },{4,0 }
         };
        foreach (var x in CurrentPlayer.playerMoves)
        {
            var rowToCheckForStatus = x.Key;
            if (CurrentPlayer.RowToTicketStatusMap.ContainsKey(rowToCheckForStatus))
            {
                CurrentPlayer.RowToTicketStatusMap[rowToCheckForStatus] = (int)MpGameTicketStatus.Played;
            }
        }
    }

    /// <summary>
    /// With lbChanged, played rows are first set to Played. The status loop then enumerates a copy,
    /// so the writes to the live map never touch the collection being enumerated. Entries whose
    /// stored int is not a defined MpGameTicketStatus are skipped. Without lastPlayedSynced, the
    /// loop changes nothing.
    /// </summary>
    public void UpdateRowToTicketStatusMap(bool lastPlayedSynced = false, bool lbChanged = false)
    {
        if (lbChanged)
        {
            foreach (var x in CurrentPlayer.playerMoves)
            {
                var rowToCheckForStatus = x.Key;
                if (CurrentPlayer.RowToTicketStatusMap.ContainsKey(rowToCheckForStatus))
                {
                    CurrentPlayer.RowToTicketStatusMap[rowToCheckForStatus] = (int)MpGameTicketStatus.Played;
                }
            }
        }
        var copyRowToStatusMap = new Dictionary<int, int>(CurrentPlayer.RowToTicketStatusMap);
        foreach (var ticketRowStatusPair in copyRowToStatusMap)
        {
            var mapRowIndex = ticketRowStatusPair.Key;
            var mapStatus = ticketRowStatusPair.Value;
            if (Enum.IsDefined(typeof(MpGameTicketStatus), mapStatus))
            {
                var mapStatusEnum = (MpGameTicketStatus)mapStatus;
                if (lastPlayedSynced)
                {
                    // Only the entry for the last row played is rewritten, and only after a PLAY
                    // move. Example: on a 6-slot row, a 6-letter word gives Collected and a
                    // 4-letter word gives Missed. A fresh LastPlayedMove has row -1, which matches
                    // no key.
                    if (CurrentPlayer.LastPlayedMove.LastMoveType == MoveType.PLAY && mapRowIndex == CurrentPlayer.LastPlayedMove.LastRowPlayed)
                    {
                        var tilesUsed = GetSlotsForRow(CurrentPlayer.LastPlayedMove.LastRowPlayed);
                        if ((tilesUsed == CurrentPlayer.LastPlayedMove.LastWordPlayed.Length))
                        {
                            mapStatusEnum = MpGameTicketStatus.Collected;
                        }
                        else
                        {
                            mapStatusEnum = MpGameTicketStatus.Missed;
                        }
                        CurrentPlayer.RowToTicketStatusMap[CurrentPlayer.LastPlayedMove.LastRowPlayed] = (int)mapStatusEnum;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false while the new leaderboard is disabled. Otherwise it returns true at the first
    /// entry holding the Collected status.
    /// </summary>
    public bool IsAnyLbTicketCollected()
    {
        var isLbCollected = false;
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
            return isLbCollected;
        }
        foreach (var ticketRowStatusPair in CurrentPlayer.RowToTicketStatusMap)
        {
            var mapStatus = ticketRowStatusPair.Value;
            if (Enum.IsDefined(typeof(MpGameTicketStatus), mapStatus))
            {
                var mapStatusEnum = (MpGameTicketStatus)mapStatus;
                if (mapStatusEnum == MpGameTicketStatus.Collected)
                {
                    isLbCollected = true;
                    break;
                }
            }
        }
        return isLbCollected;
    }

    /// <summary>
    /// Adds one ticket per Collected row, and a second one when that row's ticket count is exactly
    /// 2. Example: rows 1 and 4 collected with counts {1:1, 4:2} give 3. Every Collected row must
    /// have an entry in RowToTicketCountMap, or the indexer throws.
    /// </summary>
    public int GetNewLbCollectedTickets()
    {
        int collectedTickets = 0;
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
            return 0;
        }
        foreach (var ticketRowStatusPair in CurrentPlayer.RowToTicketStatusMap)
        {
            var mapStatus = ticketRowStatusPair.Value;
            var rowNo = ticketRowStatusPair.Key;
            if (Enum.IsDefined(typeof(MpGameTicketStatus), mapStatus))
            {
                var mapStatusEnum = (MpGameTicketStatus)mapStatus;
                if (mapStatusEnum == MpGameTicketStatus.Collected)
                {
                    collectedTickets++;
                    if (CurrentPlayer.RowToTicketCountMap[rowNo] == 2)
                    {
                        collectedTickets++;
                    }
                }
            }
        }
        return collectedTickets;
    }

    /// <summary>
    /// Scans PossibleMovesForSelf from the front and returns the first move whose word fits in the
    /// row's slots, or null when none fits. Which move counts as best rests on the list's order,
    /// which this method does not change.
    /// </summary>
    public Move GetBestPossibleMoveForRow(int _rowIndex)
    {
        int slotsAtRow = GetSlotsForRow(_rowIndex);
        int possibleMovesCount = PossibleMovesForSelf.Count;
        for (int i = 0; i < possibleMovesCount; i++)
        {
            if (slotsAtRow >= PossibleMovesForSelf[i].WordSelected.Length)
            {
                return PossibleMovesForSelf[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The same fit test as GetBestPossibleMoveForRow, scanned from the end of
    /// PossibleMovesForSelf, so it picks the fitting entry furthest back in the list.
    /// </summary>
    public Move GetWorstPossibleMoveForRow(int _rowIndex)
    {
        int slotsAtRow = GetSlotsForRow(_rowIndex);
        int possibleMovesCount = PossibleMovesForSelf.Count;
        for (int i = possibleMovesCount - 1 ; i >= 0 ; i--)
        {
            if (slotsAtRow >= PossibleMovesForSelf[i].WordSelected.Length)
            {
                return PossibleMovesForSelf[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Gathers every move whose word fits in the row's slots and then picks one of them through
    /// PSUtil.GetRandomIntInRange over 0 to the option count. It returns null when nothing fits.
    /// </summary>
    public Move GetRandomMoveForRow(int _rowIndex)
    {
        int slotsAtRow = GetSlotsForRow(_rowIndex);
        int possibleMovesCount = PossibleMovesForSelf.Count;
        var possibleMoveOptions = new List<Move>();
        for (int i = 0; i < possibleMovesCount; i++)
        {
            if (PossibleMovesForSelf[i].WordSelected.Length <= slotsAtRow)
            {
                possibleMoveOptions.Add(PossibleMovesForSelf[i]);
            }
        }
        if (possibleMoveOptions.Count > 0)
        {
            return possibleMoveOptions[PSUtil.GetRandomIntInRange(0, possibleMoveOptions.Count)];
        }
        return null;
    }

    /// <summary>
    /// A simulated LOSS plays at LEVEL5. WIN and NONE both play at LEVEL1.
    /// </summary>
    protected Game.LEVEL FetchPlayerLevelForSimulatedGame()
    {
        if (GameSimulationType == GameSimulationTypeEnum.LOSS)
        {
            return Game.LEVEL.LEVEL5;
        }
        else
        {
            return Game.LEVEL.LEVEL1;
        }
    }

    /// <summary>
    /// A candidate is accepted only if it moves the game toward the simulated result: for LOSS its
    /// score must beat the player's, and for WIN it must be strictly lower. Example: with the
    /// player on 20 under LOSS, a 25 is selected and a 20 is rejected. Accepting a move sets
    /// SelectedMove and returns true, while NONE never accepts.
    /// </summary>
    protected bool CalculateMoveToPlayForSimulatedGame(int calculatedScore, int playerScore, String wordSelected, int rowSelected, int currentRound)
    {
        if (calculatedScore > playerScore && GameSimulationType == GameSimulationTypeEnum.LOSS)
        {
            SelectedMove = new Move(wordSelected, rowSelected, currentRound, calculatedScore);
            return true;
        }
        else
        if (calculatedScore < playerScore && GameSimulationType == GameSimulationTypeEnum.WIN)
        {
            SelectedMove = new Move(wordSelected, rowSelected, currentRound, calculatedScore);
            return true;
        }
        return false;
    }

    /// <summary>
    /// GetGameIdForTracking reads this value to choose the id prefix. BOT_DYNAMIC and NONE get no
    /// prefix.
    /// </summary>
    public enum BotGameType
    {
        NONE,
        BOT_INSTANT,
        BOT_LONG,
        BOT_SHORT,
        BOT_DYNAMIC
    }

    /// <summary>
    /// HasUserWon treats the four WON values as wins, and CalculateResultGamePriority maps each
    /// value to a result bucket.
    /// </summary>
    public enum GameCompletionType
    {
        NONE,
        LOSS_BY_TIMEOUT,
        WON_BY_TIMEOUT,
        WON_BY_RESIGN,
        LOSS_BY_RESIGN,
        WON,
        LOST,
        WON_BY_DECLINE,
        LOSS_BY_DECLINE,
        DRAW
    }

    public enum GameCreationType
    {
        BOT_STARTED,
        SELF_STARTED_MANUAL,
        SELF_STARTED_AUTOMATIC_IN_BACKGROUND,
        USER_DECLINED
    }

    public enum GameSimulationTypeEnum
    {
        NONE,
        LOSS,
        WIN
    }

    public enum GameType
    {
        REAL,
        MATCH_OF_THE_DAY,
        REMATCH,
        BOT,
        BOT_MATCH_OF_THE_DAY,
        BOT_START,
        BOT_REMATCH,
        SOLO_BOT
    }

    public enum GameboardGridType
    {
        GbDefault,
        Gb1,
        Gb2,
        Gb3,
        Gb4,
        Gb5,
        Gb6
    }

    /// <summary>
    /// PLAY is the enum's default value, so a LastPlayedMove whose type was never set reads as
    /// PLAY.
    /// </summary>
    public enum MoveType
    {
        PLAY,
        SKIP,
        RESIGN,
        ACCEPTGAME,
        NONE
    }

    public enum PlayerType
    {
        NONE,
        OPPONENT,
        PLAYER
    }

    public enum TimeStamps
    {
        LastOpponentWordFormedAnimationShownTs,
        LastRoundMultiplierAnimationShownTs
    }

    /// <summary>
    /// Serializable state for one player in a game: identity, racks, moves and scores by row, last
    /// move, timers, best word and leaderboard ticket maps.
    /// </summary>
    [System.Serializable]
    public class PlayerMetaData
    {
        private bool _acceptedGame;
        private StateMachineManager.GameStates _gameStatus;
        private GameCompletionType _gameCompletionType;
        private String _playerId;
        private String _playerName;
        private String _playerFacebookId;
        private String _rack;
        private String _backUpRack;
        private string wordPrompt;
        private String _prevRack;
        public String LetterBag;
        public int NoofSwapsUsed;
        public int NoOfPaidSwapsUsed;
        public int NoOfW2ESwapsUsedPerRound;
        public int NoOfW2ESwapsUsed;
        /// <summary>
        /// These three maps are keyed by row index and filled together by UpdatePlayerMovesScores.
        /// Scores are stored as strings and parsed again in CheckAndSetBestWordForPlayer.
        /// </summary>
        public Dictionary<int, String> playerMoves;
        public Dictionary<int, String> playerScores;
        public Dictionary<int, int> rowToRoundMapping;
        public LastPlayedMove LastPlayedMove;
        private int timeOutCounter = 0;
        private int version = 0;
        private long lastPlayedTimeStamp = 0;
        private int _playerResultScreenView = 0;
        private bool _isGameStartScreenViewed = false;
        private long _playerResultPanelHomeScreenViewTs = 0;
        private BestWord _bestWordFormed;
        private int initialRackIndex = -1;
        /// <summary>
        /// -1 means no leaderboard has been recorded yet, so CheckAndSetLbId treats any target id
        /// of 0 or more as newer.
        /// </summary>
        public int _currentLbId = -1;
        /// <summary>
        /// Maps a row to the raw int of an MpGameTicketStatus. Values that are not defined members
        /// are skipped by every reader in this class.
        /// </summary>
        public Dictionary<int, int> _rowToTicketStatusMap = new Dictionary<int, int>();
        /// <summary>
        /// Maps a row to its configured ticket count. GetNewLbCollectedTickets gives one extra
        /// ticket for rows whose count is 2.
        /// </summary>
        public Dictionary<int, int> _rowToTicketCountMap = new Dictionary<int, int>();
        /// <summary>
        /// Leaves the ids null and the timestamp and Version at 0. The other constructor sets
        /// Version to 3 by default.
        /// </summary>
        public PlayerMetaData()
        {
            playerScores = new Dictionary<int, String>();
            playerMoves = new Dictionary<int, String>();
            rowToRoundMapping = new Dictionary<int, int>();
            LastPlayedMove = new LastPlayedMove("", -1, 0);
        }

        /// <summary>
        /// Stamps LastPlayedTimeStamp with the current time, so CheckForTimeouts measures from
        /// creation until a move updates it.
        /// </summary>
        public PlayerMetaData(String playerId, String playerName, String fbId, int version = 3)
        {
            PlayerId = playerId;
            PlayerName = playerName;
            PlayerFacebookId = fbId;

            LastPlayedMove = new LastPlayedMove("", -1, 0);
            playerScores = new Dictionary<int, String>();
            playerMoves = new Dictionary<int, String>();
            rowToRoundMapping = new Dictionary<int, int>();
            LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp();
            PlayerResultScreenView = 0;
            PlayerResultPanelHomeScreenViewTs = 0;
            Version = version;
        }

        /// <summary>
        /// A row is written only if it is absent from all three maps. Otherwise the call is logged
        /// and nothing changes, which keeps the maps aligned with each row written once.
        /// </summary>
        public void UpdatePlayerMovesScores(int rowNo, String wordSelected, int score, int roundNo)
        {
            if (playerMoves.ContainsKey(rowNo) || playerScores.ContainsKey(rowNo) || rowToRoundMapping.ContainsKey(rowNo))
            {
                PSGameUtil.LoggerUtil("UpdatePlayerMovesScores", "Row move already completed");
                return;
            }
            playerMoves.Add(rowNo, wordSelected);
            playerScores.Add(rowNo, score.ToString());
            rowToRoundMapping.Add(rowNo, roundNo);
        }


        /// <summary>
        /// The minutes setting is multiplied by 60, so the check treats timestamps as seconds.
        /// Example: a 30-minute setting times out at exactly 1800 elapsed seconds, because the test
        /// uses &gt;=.
        /// </summary>
        public bool CheckForTimeouts()
        {
            if (((PSUtil.GetCurrentTimestamp() - LastPlayedTimeStamp) >= (RuntimeWrapper.BotTimeOutInMinutes * 60)))
            {
                return true;
            }
            return false;
        }

        public bool AcceptedGame
        {
            get => _acceptedGame;
            set => _acceptedGame = value;
        }

        public StateMachineManager.GameStates GameStatus
        {
            get => _gameStatus;
            set
            {
                // Setting the same state again is ignored, except for NotSet, which is always
                // written.
                if (_gameStatus != StateMachineManager.GameStates.NotSet && _gameStatus == value)
                {
                    return;
                }
                _gameStatus = value;
            }
        }

        public GameCompletionType GameCompletionStatus
        {
            get => _gameCompletionType;
            set => _gameCompletionType = value;
        }

        public String PlayerId
        {
            get => _playerId;
            set => _playerId = value;
        }

        public String PlayerName
        {
            get => _playerName;
            set => _playerName = value;
        }

        public String PlayerFacebookId
        {
            get => _playerFacebookId;
            set => _playerFacebookId = value;
        }

        public String Rack
        {
            get => _rack;
            set => _rack = value;
        }

        public String BackUpRack
        {
            get => _backUpRack;
            set => _backUpRack = value;
        }

        public String WordPrompt
        {
            get => wordPrompt;
            set => wordPrompt = value;
        }

        public String PrevRack
        {
            get => _prevRack;
            set => _prevRack = value;
        }

        public int TimeOutCounter
        {
            get => timeOutCounter;
            set => timeOutCounter = value;
        }

        public int Version
        {
            get => version;
            set => version = value;
        }

        public long LastPlayedTimeStamp
        {
            get => lastPlayedTimeStamp;
            set => lastPlayedTimeStamp = value;
        }

        public bool IsGameStartScreenViewed
        {
            get => _isGameStartScreenViewed;
            set => _isGameStartScreenViewed = value;
        }

        public int PlayerResultScreenView
        {
            get => _playerResultScreenView;
            set => _playerResultScreenView = value;
        }

        public long PlayerResultPanelHomeScreenViewTs
        {
            get => _playerResultPanelHomeScreenViewTs;
            set => _playerResultPanelHomeScreenViewTs = value;
        }

        public BestWord BestWordFormed
        {
            get => _bestWordFormed;
            set => _bestWordFormed = value;
        }

        public int InitialRackIndex
        {
            get => initialRackIndex;
            set => initialRackIndex = value;
        }

        public int CurrentLbId
        {
            get => _currentLbId;
            set => _currentLbId = value;
        }

        public Dictionary<int, int> RowToTicketStatusMap
        {
            get => _rowToTicketStatusMap;
            set => _rowToTicketStatusMap = value;
        }

        public Dictionary<int, int> RowToTicketCountMap
        {
            get => _rowToTicketCountMap;
            set => _rowToTicketCountMap = value;
        }

        /// <summary>
        /// Runs only when the move and score counts match, and keeps the row with the highest
        /// parsed score. Unparseable scores count as 0, which still beats the starting -1. Ties
        /// keep whichever row is enumerated first, because the test is strictly greater. With no
        /// moves, BestWordFormed becomes word "", score -1, row -1. The lookup into playerMoves
        /// relies on both maps sharing keys, as UpdatePlayerMovesScores keeps them.
        /// </summary>
        public void CheckAndSetBestWordForPlayer()
        {
            var bestWordRowIndex = -1;
            var bestWordStr = "";
            var bestWordScore = -1;
            if (playerMoves.Count == playerScores.Count)
            {
                foreach(KeyValuePair<int, String> moveRowToScoreMap in playerScores)
                {
                    var score = 0;
                    int.TryParse(moveRowToScoreMap.Value, out score);
                    if(score > bestWordScore)
                    {
                        bestWordScore = score;
                        bestWordRowIndex = moveRowToScoreMap.Key;
                    }
                }
            }
            if(bestWordRowIndex > -1)
            {
                bestWordStr = playerMoves[bestWordRowIndex];
            }
            BestWordFormed = new BestWord();
            BestWordFormed.score = bestWordScore;
            BestWordFormed.word = bestWordStr;
            BestWordFormed.rowIndex = bestWordRowIndex;

        }

        /// <summary>
        /// Parses the "word:score:row" format that SerializeBestWord writes, dropping empty parts.
        /// Example: "QUIZ:42:3" gives QUIZ, 42, 3. Null or empty input leaves BestWordFormed null.
        /// With fewer than three parts the exception is logged and the partly filled object is
        /// returned. A numeric part that fails to parse becomes 0.
        /// </summary>
        public BestWord DeserializeBestWord(String bestWordStr)
        {
            BestWordFormed = null;
            if(string.IsNullOrEmpty(bestWordStr))
            {
                return BestWordFormed;
            }
            try
            {
                String[] strSplits = bestWordStr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                BestWordFormed = new BestWord();
                BestWordFormed.word = strSplits[0];
                int.TryParse(strSplits[1], out BestWordFormed.score);
                int.TryParse(strSplits[2], out BestWordFormed.rowIndex);
            }catch(Exception e)
            {
                PSGameUtil.LogException("MultiplayerGame", "DeserializeBestWord", "Exception when deserializing the best word : " + bestWordStr, e);
            }
            return BestWordFormed;
        }

        /// <summary>
        /// Returns "" when there is no best word or its word is empty, so the -1 default comes back
        /// as null from DeserializeBestWord. A word containing ':' would split into extra parts
        /// when read back.
        /// </summary>
        public String SerializeBestWord()
        {
            StringBuilder bestWordStrBuilder = new StringBuilder();
            if(BestWordFormed == null || string.IsNullOrEmpty(BestWordFormed.word))
            {
                return "";
            }
            bestWordStrBuilder.Append(BestWordFormed.word);
            bestWordStrBuilder.Append(":");
            bestWordStrBuilder.Append(BestWordFormed.score);
            bestWordStrBuilder.Append(":");
            bestWordStrBuilder.Append(BestWordFormed.rowIndex);
            return bestWordStrBuilder.ToString();
        }
    }

    /// <summary>
    /// A row index and score of -1 mark that no best word was found.
    /// </summary>
    public class BestWord
    {
        public String word;
        public int score;
        public int rowIndex;
    }

    /// <summary>
    /// A candidate or chosen word placement. The move pickers compare WordSelected's length with
    /// the row's slot count.
    /// </summary>
    public class Move
    {
        private int rowSelected;
        private int roundPlayed;
        private String wordSelected;
        private int calculatedScore;

        public int RowSelected
        {
            get => rowSelected;
            set => rowSelected = value;
        }

        public int RoundPlayed
        {
            get => roundPlayed;
            set => roundPlayed = value;
        }

        public String WordSelected
        {
            get => wordSelected;
            set => wordSelected = value;
        }

        public int CalculatedScore
        {
            get => calculatedScore;
            set => calculatedScore = value;
        }

        public Move(String word, int row, int round, int score)
        {
            WordSelected = word;
            RowSelected = row;
            RoundPlayed = round;
            CalculatedScore = score;
        }
    }

    public class LastPlayedMove
    {
        private MoveType _lastMoveType;
        private List<bool> _reflectedOnUI;
        private int _playerRoundNo;
        private String _lastWordPlayed;
        private int _lastRowPlayed;

        public MoveType LastMoveType {
            get => _lastMoveType;
            set
            {
                _lastMoveType = value;
            }
        }

        /// <summary>
        /// ResignGame and SkipTurn are read-only and derived from LastMoveType, with no storage of
        /// their own.
        /// </summary>
        public bool ResignGame {
            get {
                if (_lastMoveType == MoveType.RESIGN)
                {
                    return true;
                }
                return false;
            }
        }

        public bool SkipTurn {
            get {
                if (_lastMoveType == MoveType.SKIP)
                {
                    return true;
                }
                return false;
            }
        }

        public List<bool> ReflectedOnUi {
            get => _reflectedOnUI;
            set => _reflectedOnUI = value;
        }

        public int PlayerRoundNo
        {
            get => _playerRoundNo;
            set => _playerRoundNo = value;
        }

        public String LastWordPlayed
        {
            get => _lastWordPlayed;
            set => _lastWordPlayed = value;
        }

        public int LastRowPlayed
        {
            get => _lastRowPlayed;
            set => _lastRowPlayed = value;
        }

        /// <summary>
        /// RoundsPerMove is not set by the constructor and stays 0 until assigned.
        /// </summary>
        private int _roundsPerMove = 0;
        public int RoundsPerMove {
            get => _roundsPerMove;
            set => _roundsPerMove = value;
        }

        /// <summary>
        /// ReflectedOnUi always holds five entries, all true. With setUIReflection, the first
        /// min(roundNo, 5) entries become false. Example: round 3 gives [false, false, false, true,
        /// true], and round 7 clears all five. A round of 0 or less changes nothing. LastMoveType
        /// is not set here, so it starts as PLAY.
        /// </summary>
        public LastPlayedMove(String word, int rowNo, int roundNo, bool setUIReflection = false)
        {
            _lastWordPlayed = word;
            _lastRowPlayed = rowNo;
            _playerRoundNo = roundNo;
            _reflectedOnUI = new List<bool>();
            for (int i = 0; i < 5; i++)
            {
                _reflectedOnUI.Add(true);
            }
            if (setUIReflection)
            {
                var playerRounds = (_playerRoundNo > 5) ? 5 : _playerRoundNo;
                for (int i = 0; i < playerRounds; i++)
                {
                    _reflectedOnUI[i] = false;
                }
            }
        }
    }

    /// <summary>
    /// Wraps a map from int keys to lists of words. The constructor replaces the initial empty
    /// dictionary with its argument, so passing null leaves PossibleMoves null.
    /// </summary>
    public class PossibleMovesData
    {
        public Dictionary<int, List<string>> PossibleMoves = new Dictionary<int, List<string>>();

        public PossibleMovesData(Dictionary<int, List<string>> listOfMoves)
        {
            PossibleMoves = listOfMoves;
        }
    }
}
