/*
 * Holds the word of the day state and the scoring details of a player's highest-scoring word.
 * HighestWordScoreMeta rebuilds per-letter scores from the word, the multipliers of the tiles it
 * covered and that round's letter values. WotdData is a JSON-mapped record of the word, per-letter
 * tile statuses, collection and grid-play flags, progress status and animation step flags, stored
 * under short keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class HighestWordScoreMeta
{
    public string Word;
    public int RowPlayedOn;
    public List<ScoreMultiplier> ScoreMultipliers;
    public int RoundPlayedOn;
    public int TotalScore;

    public HighestWordScoreMeta(string word, int rowPlayedOn, List<ScoreMultiplier> scoreMultipliers, int roundPlayedOn, int totalScore )
    {
        this.Word = word;
        this.RowPlayedOn = rowPlayedOn;
        this.ScoreMultipliers = scoreMultipliers;
        this.RoundPlayedOn = roundPlayedOn;
        this.TotalScore = totalScore;
    }

    /// <summary>
    /// Letter values come from the LetterBag of RoundPlayedOn. DL and TL scale only their own
    /// letter, while DW and TW compound into one word multiplier applied to every letter at the
    /// end. For example, with assumed letter values C=3, A=1, T=1 and multipliers DL, none, DW, the
    /// letters score 6, 1, 1, and the word multiplier 2 gives [12, 2, 2].
    /// </summary>
    public List<int> GetHighestWordIndividualLetterScoreList()
    {
        LetterBag letterBag = new LetterBag(RoundPlayedOn);
        List<int> individualLetterScore = new List<int>();
        int letterScore = 0; //This variable is used to track a single letter score
        var letterScoreMap = letterBag.MakeLetterScoreMap(RoundPlayedOn);
        int multiplier = 1;

        for (int j = 0; j < Word.Length; j++)
        {
            char letter = Word[j];
            letter = char.ToUpper(letter);

            // Letters missing from the score map, or beyond the multiplier list, are skipped, so
            // the result can be shorter than the word.
            if (letterScoreMap.ContainsKey(letter.ToString()) && j < ScoreMultipliers.Count)
            {
                var score = ScoreMultipliers[j];
                int letterScoreMultiplier = 1;
                switch (score)
                {
                    case ScoreMultiplier.DL:
                        letterScoreMultiplier = 2;
                        break;
                    case ScoreMultiplier.TL:
                        letterScoreMultiplier = 3;
                        break;
                    // A DW or TW tile counts its own letter at face value; DW and TW together make
                    // the word multiplier 6.
                    case ScoreMultiplier.DW:
                        multiplier *= 2;
                        break;
                    case ScoreMultiplier.TW:
                        multiplier *= 3;
                        break;
                }

                letterScore = letterScoreMultiplier * letterScoreMap[letter.ToString()];
                individualLetterScore.Add(letterScore);
            }
        }

        //Word score is added to the individual letter scores because text particle are spawned by merging letter score and word score
        for (int j = 0; j < individualLetterScore.Count; j++)
        {
            individualLetterScore[j] = individualLetterScore[j] * multiplier;
        }

        return individualLetterScore;
    }
}

public class WotdData
{
    #region Private Fields

    private List<KeyValuePair<string, WotdTileStatus>> _letterToTileStatusMap;
    private DictionaryWord _wotd;
    private bool _isWotdCollectedForToday;
    private bool _isWotdPlayedOnGrid;
    private WotdProgressStatus _wotdProgressStatus;
    private bool _isStep1AnimComplete;
    private bool _isStep2AnimComplete;
    private bool _isStep3AnimComplete;
    #endregion Private Fields

    #region Public Properties

    /// <summary>
    /// Newtonsoft matches saved JSON by these keys, so renaming one stops older saved data from
    /// loading into that property.
    /// </summary>
    [JsonProperty("ltsm")]
    public List<KeyValuePair<string, WotdTileStatus>> LetterToTileStatusMap
    {
        get { return _letterToTileStatusMap; }
        set { _letterToTileStatusMap = value; }
    }

    [JsonProperty("wotd")]
    public DictionaryWord Wotd
    {
        get { return _wotd; }
        set { _wotd = value; }
    }

    [JsonProperty("iwcft")]
    public bool IsWotdCollectedForToday
    {
        get { return _isWotdCollectedForToday; }
        set { _isWotdCollectedForToday = value; }
    }

    [JsonProperty("iwpog")]
    public bool IsWotdPlayedOnGrid
    {
        get { return _isWotdPlayedOnGrid; }
        set { _isWotdPlayedOnGrid = value; }
    }

    [JsonProperty("wps")]
    public WotdProgressStatus WotdProgressStatus
    {
        get { return _wotdProgressStatus; }
        set { _wotdProgressStatus = value; }
    }

    [JsonProperty("is1ac")]
    public bool IsStep1AnimComplete
    {
        get { return _isStep1AnimComplete; }
        set { _isStep1AnimComplete = value; }
    }

    [JsonProperty("is2ac")]
    public bool IsStep2AnimComplete
    {
        get { return _isStep2AnimComplete; }
        set { _isStep2AnimComplete = value; }
    }
    #endregion Public Properties

    #region Constructor
    /// <summary>
    /// Starts with an empty letter map, an empty word, every flag false and progress None, so a
    /// fresh record is never null-filled.
    /// </summary>
    public WotdData()
    {
        LetterToTileStatusMap = new List<KeyValuePair<string, WotdTileStatus>>();
        Wotd = new DictionaryWord();
        IsWotdCollectedForToday = false;
        IsWotdPlayedOnGrid = false;
        WotdProgressStatus = WotdProgressStatus.None;
        IsStep1AnimComplete = false;
        IsStep2AnimComplete = false;
    }
    #endregion Constructor
}
