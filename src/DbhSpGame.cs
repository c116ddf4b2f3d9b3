/*
 * Holds one daily single-player word game: a rack string, a grid of score-multiplier rows, the
 * word placed in each row and the hint data, with the persisted fields marked for Newtonsoft JSON.
 * CreateNewGame or ResetSpGameForFtue clears the game and then builds hint lists. To do that it
 * scans the word list for words the rack's letters can form, groups them by length and sorts each
 * group by popularity. UpdateSpGame records each placed word, advances RoundNo up to
 * MAX_NO_OF_ROUNDS, refreshes the current hint, raises the instance and static events, then asks
 * for a save and a server sync. SetDbhHintData, GetHint and the reveal methods share
 * CurrentHintRowIndex, CurrentHintWord and CurrentHintRevealIndex.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using System.Linq;

/// <summary>
/// This class wll hold information of the sp game for dbh.
/// This will also be used as intermediatery to sync gamedata to the backend
/// </summary>
public class DbhSpGame
{
    /// <summary>
    /// Current no of rounds in this instance of sps
    /// </summary>
    [JsonProperty]
    public int RoundNo { get; private set; } = 0;

    /// <summary>
    /// Word in the rack
    /// </summary>
    [JsonProperty]
    public string Rack = "";
    /// <summary>
    /// Dictionary holds the rows for which we have a word placed.
    /// This will directly tell us the number of rounds completed, hence this data acts like 2 in 1.
    /// </summary>
    [JsonProperty]
    public Dictionary<int, string> RowToWordMapping = new Dictionary<int, string>();

    /// <summary>
    /// Keyed by row index from 0, one multiplier per character of that row's layout, so a row's
    /// list Count is the word length that row takes, which is how GetHint picks a hint length.
    /// </summary>
    [JsonProperty]
    public Dictionary<int, List<ScoreMultiplier>> GridData = new Dictionary<int, List<ScoreMultiplier>>();

    [JsonProperty]
    public long CreatedTs = 0;

    [JsonProperty]
    public string TempId = "";

    [JsonProperty]
    public string GameId = "";

    [JsonProperty]
    public DbhStateMachine.States CurrentState = DbhStateMachine.States.NotSet;

    [JsonProperty]
    public bool GameOver = false;

    /// <summary>
    /// Not serialized; only GenerateMoves fills it, and only the trimmed copy in HintDictionary is
    /// saved.
    /// </summary>
    [JsonIgnore]
    private Dictionary<int, List<string>> _possibleMovesDictionary = new Dictionary<int, List<string>>();

    /// <summary>
    /// Maps word length to the top candidates for that length, most popular first.
    /// </summary>
    [JsonProperty]
    public Dictionary<int, List<string>> HintDictionary = new Dictionary<int, List<string>>();

    [JsonIgnore]
    public Action OnGameOver;

    /// <summary>
    /// First argument is the roundsCompleted
    /// </summary>
    [JsonIgnore]
    public Action<int> OnRoundComplete;

    /// <summary>
    /// -1 means nothing is revealed; otherwise it is the last revealed character position, so for a
    /// five-letter hint the whole word shows at 4.
    /// </summary>
    [JsonProperty]
    public int CurrentHintRevealIndex = -1;

    [JsonProperty]
    public string CurrentHintWord = "";

    [JsonProperty]
    public int CurrentHintRowIndex = -1;

    [JsonProperty]
    public bool GameStartShown = false;

    /// <summary>
    /// Words shorter than this are skipped when candidates are generated.
    /// </summary>
    const int MIN_ROW_LENGTH = 5;

    /// <summary>
    /// Static, so these fire for every instance's play, unlike the per-instance OnGameOver and
    /// OnRoundComplete.
    /// </summary>
    public static Action OnTurnPlayedInDbhSpGame;
    public static Action OnDbhSpGameCompleted;

    public const int MAX_NO_OF_ROUNDS = 5;

    /// <summary>
    /// Each Raise helper returns quietly when nothing is subscribed.
    /// </summary>
    private void RaiseOnGameOver()
    {
        if (OnGameOver == null)
        {
            return;
        }
        OnGameOver();
    }

    private void RaiseOnRoundComplete(int roundsCompleted)
    {
        if (OnRoundComplete == null)
        {
            return;
        }
        OnRoundComplete(roundsCompleted);
    }

    static void RaiseOnTurnPlayedInDbhSpGame()
    {
        if (OnTurnPlayedInDbhSpGame == null)
        {
            return;
        }
        OnTurnPlayedInDbhSpGame();
    }

    static void RaiseOnDbhSpGameCompleted()
    {
        if (OnDbhSpGameCompleted == null)
        {
            return;
        }
        OnDbhSpGameCompleted();
    }

    /// <summary>
    /// Every persisted field is reset and the grid is rebuilt from the default layout before hints
    /// are built, because hint building reads Rack and GridData; returns this so the call can be
    /// chained.
    /// </summary>
    public DbhSpGame CreateNewGame(string rack)
    {
        RoundNo = 0;
        Rack = rack;
        TempId = GetTempId();
        CreatedTs = 0;
        GameId = "";
        RowToWordMapping = new Dictionary<int, string>();
        GridData = GetGrid(Constants.DEFAULT_GRID_LAYOUT);
        CurrentState = DbhStateMachine.States.NotSet;
        GameOver = false;
        _possibleMovesDictionary = new Dictionary<int, List<string>>();
        HintDictionary = new Dictionary<int, List<string>>();
        CurrentHintRevealIndex = -1;
        CurrentHintWord = "";
        CurrentHintRowIndex = -1;
        GameStartShown = false;

        RunBackGroundWorkerForPossibleMoves();
        return this;
    }

    /// <summary>
    /// Unlike CreateNewGame, this keeps TempId, GameId, CreatedTs, GridData, CurrentState,
    /// GameStartShown and CurrentHintRowIndex. The hint is still recomputed because CurrentHintWord
    /// is cleared to "", which matches SetDbhHintData's default wordPlayed.
    /// </summary>
    public void ResetSpGameForFtue(string rack)
    {
        RoundNo = 0;
        Rack = rack;
        RowToWordMapping = new Dictionary<int, string>();
        GameOver = false;
        _possibleMovesDictionary = new Dictionary<int, List<string>>();
        HintDictionary = new Dictionary<int, List<string>>();
        CurrentHintRevealIndex = -1;
        CurrentHintWord = "";

        RunBackGroundWorkerForPossibleMoves();
    }

    /// <summary>
    /// Fills HintDictionary from freshly generated moves and then picks the first hint. Lengths
    /// present in the new moves replace any existing entry for that length.
    /// </summary>
    public void RunBackGroundWorkerForPossibleMoves()
    {
        GenerateMoves();
        foreach (KeyValuePair<int, List<string>> item in _possibleMovesDictionary)
        {
            List<string> topHintCount = item.Value;
            if (item.Key == Constants.FIVE_LETTER_WORD)
            {
                // Five-letter words use their own limit. For example, with 3 candidates and a
                // larger limit, hintCount drops to 3, so GetRange never runs past the list end.
                int hintCount = Constants.TOP_N_WORDS_FIVE_LETTER;
                if (item.Value.Count < Constants.TOP_N_WORDS_FIVE_LETTER)
                {
                    hintCount = item.Value.Count;
                }
                topHintCount = topHintCount.GetRange(0, hintCount);
            }
            else
            {
                // Other lengths take at most TOP_N_WORDS entries.
                topHintCount = topHintCount.GetRange(0, Math.Min(item.Value.Count, Constants.TOP_N_WORDS));
            }
            if (HintDictionary.ContainsKey(item.Key))
            {
                HintDictionary[item.Key] = topHintCount;
            }
            else
            {
                HintDictionary.Add(item.Key, topHintCount);
            }
        }
        // Called with defaults: rowPlayed -1 matches the reset CurrentHintRowIndex of -1, so a
        // hint for the first unused row is chosen.
        SetDbhHintData();
    }

    private void GenerateMoves()
    {
        _possibleMovesDictionary = GeneratePossibleMoves(rack: Rack, Constants.MAX_ROW_LENGTH);
    }

    /// <summary>
    /// Joins game type, user sync id, the no-game-id constant and the current timestamp with
    /// underscores.
    /// </summary>
    private string GetTempId()
    {
        StringBuilder sbTempId = new StringBuilder();
        sbTempId.Append(Constants.GAME_TYPE_DAILY_BINGO_HUNT);
        sbTempId.Append("_");
        sbTempId.Append(UserWrapper.Instance.SyncId);
        sbTempId.Append("_");
        sbTempId.Append(Constants.GAME_NO_GAME_ID);
        sbTempId.Append("_");
        sbTempId.Append(PSUtil.GetCurrentTimestamp());
        return sbTempId.ToString();
    }

    /// <summary>
    /// Rows are split on semicolons, and empty rows are dropped so row indices stay contiguous.
    /// Each character is parsed as a digit and cast to ScoreMultiplier; a non-digit parses to 0. An
    /// exception is logged and whatever rows were built so far are returned.
    /// </summary>
    protected Dictionary<int, List<ScoreMultiplier>> GetGrid(string gridData)
    {
        Dictionary<int, List<ScoreMultiplier>> grid = new Dictionary<int, List<ScoreMultiplier>>();
        try
        {
            string[] gridRows = gridData.Split(new string[] { Constants.SEMICOLON_STR }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0, iLen = gridRows.Length; i < iLen; i++)
            {
                string gridRow = gridRows[i];
                List<ScoreMultiplier> lstScoreMultiplier = new List<ScoreMultiplier>();
                for (int j = 0; j < gridRow.Length; j++)
                {
                    int.TryParse(gridRow[j].ToString(), out int intScoreMux);
                    ScoreMultiplier scoreMultiplier = (ScoreMultiplier)intScoreMux;
                    lstScoreMultiplier.Add(scoreMultiplier);
                }
                grid[i] = lstScoreMultiplier;
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "GetGrid", "Error while getting grid data ", e);
        }
        return grid;
    }
    /// <summary>
    /// Saves with force, then syncs with force, in that order.
    /// </summary>
    public void SetCurrentState(DbhStateMachine.States state)
    {
        CurrentState = state;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance, true);
        SyncToServer(Constants.ActionController.updateDailyBingoHuntGame, true);
    }
    /// <summary>
    /// Each call counts one round, even if rowIndex already held a word, because the mapping entry
    /// is simply overwritten and RoundNo still increments.
    /// </summary>
    public void UpdateSpGame(int rowIndex, string wordSelected)
    {
        RowToWordMapping[rowIndex] = wordSelected;
        RoundNo += 1;
        if (RoundNo >= MAX_NO_OF_ROUNDS)
        {
            RoundNo = MAX_NO_OF_ROUNDS;
        }
        // RoundNo is already clamped here, so on the final round SetDbhHintData returns early and
        // the hint is left as it was.
        SetDbhHintData(rowIndex, wordSelected);
        RaiseOnRoundComplete(RoundNo);
        RaiseOnTurnPlayedInDbhSpGame();
        // GameOver is set before the game-over events fire, so handlers see it; the save and sync
        // then run unforced for every round.
        if (RoundNo == MAX_NO_OF_ROUNDS)
        {
            GameOver = true;
            RaiseOnGameOver();
            RaiseOnDbhSpGameCompleted();
        }
        PSGameUtil.RequestSaveContent(DbhDataManager.instance);
        SyncToServer(Constants.ActionController.updateDailyBingoHuntGame);
    }

    /// <summary>
    /// generate possible moves 
    /// </summary>
    /// <param name="rack"></param>
    /// <param name="maxLength"></param>
    /// <returns></returns>
    protected Dictionary<int, List<string>> GeneratePossibleMoves(string rack, int maxLength = 7)
    {
        // A null or empty rack yields an empty dictionary. Otherwise every dictionary word from
        // MIN_ROW_LENGTH to maxLength whose letter frequencies Util.MatchFrequency accepts against
        // the rack's is added under its length.
        Dictionary<int, List<string>> possibleMoves = new Dictionary<int, List<string>>();
        if (!string.IsNullOrEmpty(rack))
        {
            List<string> allWords = WordListManager.GetDictionaryList();
            int[] arrRackFrequency = Util.FindFrequency(rack);
            for (int i = 0; i < allWords.Count; i++)
            {
                string dictionaryWord = allWords[i];
                int length = dictionaryWord.Length;
                if (length < MIN_ROW_LENGTH || length > maxLength)
                {
                    continue;
                }
                int[] wordFrequency = Util.FindFrequency(dictionaryWord);
                bool containerHasWord = Util.MatchFrequency(arrRackFrequency, wordFrequency);
                if (containerHasWord)
                {
                    if (possibleMoves.ContainsKey(length))
                    {
                        List<string> listMoves = possibleMoves[length];
                        listMoves.Add(dictionaryWord);
                        possibleMoves[length] = listMoves;
                    }
                    else
                    {
                        possibleMoves.Add(length, new List<string>() { dictionaryWord });
                    }
                }
            }
        }

        // The copy holds the same list objects, so sorting through cData sorts the lists in place.
        Dictionary<int, List<string>> cData = new Dictionary<int, List<string>>(possibleMoves);
        foreach (KeyValuePair<int, List<string>> kvp in cData)
        {
            List<string> moves = kvp.Value;
            moves.Sort(SortOnPopularityScore);
        }
        possibleMoves = cData;

        return possibleMoves;
    }
    /// <summary>
    /// Sort based on popularity scores
    /// </summary>
    /// <param name="word1"></param>
    /// <param name="word2"></param>
    /// <returns></returns>
    private static int SortOnPopularityScore(string word1, string word2)
    {
        int popularityScore1 = WordListManager.ScoreDictMap[word1];
        int popularityScore2 = WordListManager.ScoreDictMap[word2];
        // Negating the comparison sorts descending. For example, scores 90 and 40 give CompareTo
        // 1, negated to -1, so the 90-scored word comes first.
        return -1 * popularityScore1.CompareTo(popularityScore2);
    }

    /// <summary>
    /// This function will be updating the hint related info.
    /// The current word will clear if the hint rows and the round won matches.
    /// Or if the current word is found in the round won.
    /// Signifying that the hint was used
    /// </summary>
    public void SetDbhHintData(int rowPlayed = -1, string wordPlayed = "")
    {
        // After the final round the hint fields stay frozen.
        if(GameOver || RoundNo == MAX_NO_OF_ROUNDS)
        {
            return;
        }
        // The hint moves on only when the hinted row was filled or the hinted word was played
        // elsewhere; otherwise the current hint and its reveal progress stay.
        if (rowPlayed == CurrentHintRowIndex || wordPlayed.Equals(CurrentHintWord))
        {
            CurrentHintRevealIndex = -1;
            // With no unused rows left, CurrentHintRowIndex keeps its previous value.
            if (GetUnsedRowsList().Count > 0)
                CurrentHintRowIndex = GetUnsedRowsList()[0];
            CurrentHintWord = GetHint();
            PSGameUtil.RequestSaveContent(DbhDataManager.instance, true);
        }
    }

    /// <summary>
    /// Takes the lowest-numbered unused row, looks up candidates of that row's length, and returns
    /// the first one not already placed, uppercased. It returns empty when no row is free, no hints
    /// exist or no list exists for that length.
    /// </summary>
    public string GetHint()
    {
        int emptyRow = -1;
        if (GetUnsedRowsList().Count > 0)
        {
            emptyRow = GetUnsedRowsList()[0];
        }
        if(emptyRow == -1)
        {
            return string.Empty;
        }
        if (HintDictionary.Count == 0)
        {
            return string.Empty;
        }
        // For example, a row with 6 multipliers looks up HintDictionary[6].
        int wordLength = GridData[emptyRow].Count;
        if(!HintDictionary.ContainsKey(wordLength))
        {
            return string.Empty;
        }
        string wordHint = "";
        List<string> words = HintDictionary[wordLength];
        int wordsCount = words.Count;
        List<string> playedWordList = RowToWordMapping.Values.ToList();

        // If every candidate is already placed, the loop ends holding the last candidate.
        for (int i = 0; i < wordsCount; i++)
        {
            wordHint = words[i].ToUpper();
            if (playedWordList.Contains(wordHint))
            {
                continue;
            }
            break;
        }

        return wordHint.ToUpper();
    }

    /// <summary>
    /// True when the reveal index reaches the last character. For "APPLE", Length 5 minus 1 equals
    /// index 4.
    /// </summary>
    public bool IsFullHintRevealed()
    {
        return (CurrentHintWord.Length - 1 == CurrentHintRevealIndex);
    }

    /// <summary>
    /// Saves with force, but the sync is not forced.
    /// </summary>
    public void SetHintRevealIndex(int currentHintRevealIndex)
    {
        CurrentHintRevealIndex = currentHintRevealIndex;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance, true);
        SyncToServer(Constants.ActionController.updateDailyBingoHuntGame);
    }

    /// <summary>
    /// Walks indices 0 to GridData.Count-1 in ascending order, so the first entry is always the
    /// lowest free row; ContainsKey skips any gap in the grid keys.
    /// </summary>
    public List<int> GetUnsedRowsList()
    {
        List<int> unusedRows = new List<int>();
        List<int> playedRowList = RowToWordMapping.Keys.ToList();
        int gridRowCount = GridData.Count;
        for (int i = 0; i < gridRowCount; i++)
        {
            if (GridData.ContainsKey(i))
            {
                if (playedRowList.Contains(i))
                {
                    continue;
                }
                unusedRows.Add(i);
            }
        }
        return unusedRows;
    }

    /// <summary>
    /// Returns each distinct placed word once, even if two rows hold the same word.
    /// </summary>
    public List<string> GetWordsPlayedOnGrid()
    {
        List<string> playedWords = new List<string>();
        foreach (var rowWord in this.RowToWordMapping)
        {
            if (!playedWords.Contains(rowWord.Value))
            {
                playedWords.Add(rowWord.Value);
            }
        }
        return playedWords;
    }

    /// <summary>
    /// Sends the action's enum name as the action string, with DbhDataManager.instance as the
    /// component to sync.
    /// </summary>
    public void SyncToServer(Constants.ActionController actionController, bool forceSync = false)
    {
        PSEngineEvents.RaiseSyncToServer(DbhDataManager.instance, forceSync, actionController.ToString());
    }


    /// <summary>
    /// Fixed slot counts for rows 0 to 4, separate from GridData. GetMoveForRow uses these counts,
    /// while GetHint uses GridData row lengths.
    /// </summary>
    Dictionary<int, int> gridRowSlotMap = new Dictionary<int, int>
    {
        {0, 5},
        {1, 5},
        {2, 5},
        {3, 6},
        {4, 7}
    };

    /// <summary>
    /// A row number outside 0 to 4 throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    private int GetSlotsForRow(int rowNumber)
    {
        return gridRowSlotMap[rowNumber];
    }
    /// <summary>
    /// Returns the most popular candidate of the row's slot length not already on the grid,
    /// uppercased, or "" when none is left.
    /// </summary>
    public string GetMoveForRow(int _rowIndex)
    {
        int slotsForRow = GetSlotsForRow(_rowIndex);
        if (!HintDictionary.ContainsKey(slotsForRow))
        {
            return "";
        }
        for(int i = 0; i < HintDictionary[slotsForRow].Count; i++)
        {
            if (IsWordAlreadyPlayedOnGrid(HintDictionary[slotsForRow][i].ToUpper()))
            {
                continue;
            }
            return HintDictionary[slotsForRow][i].ToUpper();
        }
        return "";
    }

    /// <summary>
    /// Checks if a word is already played on grid
    /// </summary>
    private bool IsWordAlreadyPlayedOnGrid(string word)
    {
        // The played list is rebuilt on every call, so GetMoveForRow rescans the grid once per
        // candidate it checks.
        var playedWords = GetWordsPlayedOnGrid();
        return playedWords.Contains(word);
    }
}
