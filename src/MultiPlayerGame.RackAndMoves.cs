/*
 * Handles the letter side of a two-player word game: it deals racks from each player's letter bag,
 * swaps tiles, totals scores and picks the bot's move. Candidate words come from a dictionary scan
 * filtered by the rack's letter counts. Bot words are cached per rack string in
 * rackToPossibleMovesMap, and the player's own options go into possibleMovesForSelf, sorted best
 * score first. GenerateMoves runs on a BackgroundWorker and raises a per-type running flag, so the
 * AreMovesGenerated checks stay false until it finishes. ResetMovesForTurn and
 * ResetSelfMovesForTurn must run before a new turn's generation, because the generators skip
 * cached racks or append to the existing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using System.Linq;
using Firebase.Database;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Appccelerate.StateMachine.Persistence;
using UnityEngine.Purchasing;
using StateMachine;
using StateMachine.GameStates;
using UnityEngine.Profiling;

public partial class MultiPlayerGame : IStateMachineSaver<StateMachineManager.GameStates, StateMachineManager.Events>,
    IStateMachineLoader<StateMachineManager.GameStates, StateMachineManager.Events>, IComparable<MultiPlayerGame>,
    IEqualityComparer<MultiPlayerGame>
{
    /// <summary>
    /// Returns the letters handed back for a swap and, in the normal case, rotates the bag. The
    /// scripted branch applies only to a first swap of all seven tiles while the player still holds
    /// an easy onboarding rack with a valid index. In that case a prepared key is returned and the
    /// bag is left untouched.
    /// </summary>
    public virtual string FetchLettersToSwap(int noOfLettersToSwap, string lettersToAppend)
    {
        var lettersToSwap = "";
        var dictionaryKeys =
            ClassifiedDictionaryScriptableObject.SwapTileRacksOnboardingChanges.Keys.ToList();
        if (noOfLettersToSwap == 7 &&
            CurrentPlayer.InitialRackIndex <
            RuntimeWrapper.EasyRackCount &&
            D0TileRackData.InitialRacksIndex <= dictionaryKeys.Count &&
            CurrentPlayer.NoofSwapsUsed == 0 &&
            CurrentPlayer.InitialRackIndex >= 0 &&
            ClassifiedDictionaryScriptableObject.EasyTileRack
                .ContainsKey(CurrentPlayer.Rack))
        {
            lettersToSwap = dictionaryKeys[CurrentPlayer.InitialRackIndex];
        }
        else
        {
            // The new letters come from the front of the bag and the returned letters go to the
            // back. For example, bag "ABCDEFGHIJ", swap 3 and append "XYZ": the result is "ABC"
            // and the bag becomes "DEFGHIJXYZ". The Substring must come before the Remove, or the
            // wrong letters would be handed out.
            lettersToSwap = CurrentPlayer.LetterBag.Substring(0, noOfLettersToSwap);
            CurrentPlayer.LetterBag += lettersToAppend;
            CurrentPlayer.LetterBag = CurrentPlayer.LetterBag.Remove(0, noOfLettersToSwap);
        }

        return lettersToSwap;
    }

    /// <summary>
    /// Deals a seven-letter rack from the front of the bag. The opponent always draws from its own
    /// bag. For the player, a non-empty rack argument is used as given and the bag is not consumed.
    /// </summary>
    public virtual void SaveRack(string rack = "", PlayerType type = PlayerType.PLAYER)
    {
        if (type == PlayerType.OPPONENT)
        {
            // Substring(0, 7) throws if the opponent's bag holds fewer than seven letters.
            _opponentPlayer.Rack = _opponentPlayer.LetterBag.Substring(0, 7);
            _opponentPlayer.LetterBag = _opponentPlayer.LetterBag.Remove(0, 7);
            if (_botGameType != BotGameType.NONE)
            {
                // Labels the tracking event by bot kind; any bot type other than instant is
                // reported as "multi_bot".
                var game_type = "multi_bot";
                if (_botGameType == BotGameType.BOT_INSTANT)
                {
                    game_type = "instant_bot";
                }

                Track.TrackCounter("game", GetGameIdForTracking(), "rack_assign",
                    (_opponentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(),
                    _opponentPlayer.Rack,
                    playBingo.ToString(), game_type);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(rack))
            {
                // The default rack is the next seven bag letters. The onboarding branch below may
                // swap in a scripted easy rack instead.
                string givenRack = _currentPlayer.LetterBag.Substring(0, 7);
                if (CurrentPlayer.LastPlayedMove.PlayerRoundNo < MAX_NO_OF_ROUNDS)
                {
                    // While the initial-racks FTUE is unplayed, racks are taken in order from the
                    // easy rack table. The shared InitialRacksIndex moves forward so the next game
                    // gets the next rack, and the index is stored on the player for
                    // FetchLettersToSwap.
                    if (!FTUEManager.Instance.isFTUEPlayed("FTUE_Initial_Racks")
                        &&
                        D0TileRackData.InitialRacksIndex <
                        RuntimeWrapper.EasyRackCount &&
                        D0TileRackData.InitialRacksIndex <
                        ClassifiedDictionaryScriptableObject.EasyTileRack.Count)
                    {
                        var keys = ClassifiedDictionaryScriptableObject.EasyTileRack.Keys.ToList();
                        givenRack = keys[D0TileRackData.InitialRacksIndex];
                        CurrentPlayer.InitialRackIndex = D0TileRackData.InitialRacksIndex;
                        D0TileRackData.InitialRacksIndex++;
                    }
                }

                _currentPlayer.Rack = givenRack;
                // The seven bag letters are removed even when an easy rack replaced them, so the
                // bag advances the same way in both cases.
                _currentPlayer.LetterBag = _currentPlayer.LetterBag.Remove(0, 7);
            }
            else
            {
                _currentPlayer.Rack = rack;
            }

            // A new rack makes any earlier word prompt stale, so it is cleared here.
            _currentPlayer.WordPrompt = string.Empty;
            Track.TrackCounter("game", GetGameIdForTracking(), "rack_assign",
                (_currentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(), _currentPlayer.Rack,
                "", GetOpponentRefIdForTracking());
        }
    }

    /// <summary>
    /// Returns the opponent's player id with the "%BOT%_" marker rewritten as "%BOT%^". Other ids
    /// are returned unchanged.
    /// </summary>
    public string GetOpponentRefId()
    {
        String opponentRefId = _opponentPlayer.PlayerId;
        if (opponentRefId.Contains("%BOT%_"))
        {
            opponentRefId = opponentRefId.Replace("%BOT%_", "%BOT%^");
        }

        return opponentRefId;
    }

    public string GetOpponentName()
    {
        return _opponentPlayer.PlayerName;
    }

    public string GetOpponentFbId()
    {
        return _opponentPlayer.PlayerFacebookId;
    }


    /// <summary>
    /// Scores are stored as strings per row. Any value that does not parse counts as 0, because
    /// TryParse leaves rowScore at 0.
    /// </summary>
    public int GetUserScore(bool addBingoScore = true)
    {
        int retScore = 0;
        if (_currentPlayer.playerScores == null)
        {
            return retScore;
        }

        foreach (KeyValuePair<int, string> kpair in _currentPlayer.playerScores)
        {
            int rowScore;
            Int32.TryParse(kpair.Value, out rowScore);
            retScore = retScore + rowScore;
        }
        if (addBingoScore && isBingoGame(_currentPlayer))
        {
            retScore = retScore + 100;
        }

        return retScore;
    }

    /// <summary>
    /// Sums the opponent's row scores in dictionary enumeration order, stopping after maxRounds
    /// entries. With the default of -1 the counter never matches, so every row is added. Rows that
    /// do not parse add 0.
    /// </summary>
    public int GetOpponentScore(int maxRounds = -1)
    {
        int retScore = 0;
        if (_opponentPlayer.playerScores == null)
        {
            return retScore;
        }

        int round = 0;
        foreach (KeyValuePair<int, string> kpair in _opponentPlayer.playerScores)
        {
            if (round == maxRounds)
            {
                break;
            }

            int rowScore;
            Int32.TryParse(kpair.Value, out rowScore);
            retScore = retScore + rowScore;
            round = round + 1;
        }

        // The 100-point bingo bonus is added only once the current player has five moves. For
        // example, rows "10","20","30" on a bingo game give 60 before that point and 160 after.
        if (_currentPlayer.playerMoves.Count == 5
            && isBingoGame(_opponentPlayer))
        {
            retScore = retScore + 100;
        }

        return retScore;
    }

    /// <summary>
    /// Inserts or overwrites the timestamp for this key, so repeated calls keep only the latest
    /// value.
    /// </summary>
    public void SetLastShownTimeStamp(TimeStamps en, long ts)
    {
        if (TimeStampDictionary.ContainsKey(en))
            TimeStampDictionary[en] = ts;
        else
            TimeStampDictionary.Add(en, ts);
    }

    public bool IsMyTurn()
    {
        return (_currentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState);
    }

    /// <summary>
    /// Swap price read from runtime configuration on every access.
    /// </summary>
    public static int MaximumCoinsForSwap => RuntimeWrapper.SwapPricing.swapPriceNewEconomy;

    /// <summary>
    /// Marks the game over and records the resignation as the last move. It then syncs the move
    /// before handing control to PlayTurn, so the synced state already shows the loss.
    /// </summary>
    public void Resign()
    {
        GameOver = true;
        _currentPlayer.LastPlayedMove.LastMoveType = MoveType.RESIGN;
        _currentPlayer.GameCompletionStatus = GameCompletionType.LOSS_BY_RESIGN;
        SyncLastPlayedMove(PlayerType.PLAYER, MoveType.RESIGN, "", -1, -1);
        PlayTurn();
    }

    public void SkipCurrentTurn()
    {
        _currentPlayer.LastPlayedMove.LastMoveType = MoveType.SKIP;
        // The JSON round trip makes a copy of the player that does not share references with
        // CurrentPlayer, so later changes to the live player do not alter the backup.
        string json = JsonConvert.SerializeObject(CurrentPlayer);
        CurrentPlayerBackUp = JsonConvert.DeserializeObject<PlayerMetaData>(json);
        SyncLastPlayedMove(PlayerType.PLAYER, MoveType.SKIP, "", -1, -1);
        PlayTurn();
    }

    public Dictionary<MoveManager.MoveType, bool> IsBackgroundWorkerRunning
    {
        get { return isBackgroundWorkerRunning; }
        set { isBackgroundWorkerRunning = value; }
    }

    public Dictionary<string, PossibleMovesData> RackToPossibleMovesMap
    {
        get => rackToPossibleMovesMap;
        set => rackToPossibleMovesMap = value;
    }

    /// <summary>
    /// Looks up the cached bot words for a rack. A rack with no cached entry yields a fresh empty
    /// dictionary that is not stored in the map.
    /// </summary>
    public virtual Dictionary<int, List<string>> GetPossibleMoves(string rack)
    {
        if(!rackToPossibleMovesMap.ContainsKey(rack)) return new Dictionary<int, List<string>>();
        return rackToPossibleMovesMap[rack].PossibleMoves;
    }

    /// <summary>
    /// Counts word lengths, not words: a length is counted when at least one of its words is not
    /// explicit. For example, {3: ["CAT"], 4: [explicit word only]} gives 1.
    /// </summary>
    public virtual int GetPossibleMovesCount()
    {
        var opponentPossibleMoves = GetPossibleMoves(OpponentPlayer.Rack);
        return opponentPossibleMoves.Count(moves => moves.Value.Any(word => !WordListManager.CheckIfExplicitWord(word)));
    }

    public int BotPossibleMoveIndex
    {
        get => _botPossibleMoveIndex;
        set => _botPossibleMoveIndex = value;
    }

    public int LargestPossibleWordLengthForSelf { get; private set; } = 0;

    public List<Move> PossibleMovesForSelf
    {
        get => possibleMovesForSelf;
    }

    public virtual bool AreMovesGenerated(MoveManager.MoveType moveType)
    {
        return moveType == MoveManager.MoveType.PLAYER ? AreSelfMovesGenerated() : AreBotMovesGenerated();
    }


    /// <summary>
    /// True only when the bot worker has finished, MoveManager exists, the opponent's rack has
    /// cached words, and this game's id is queued in MoveManager.botGamesToPerform.
    /// </summary>
    public virtual bool AreBotMovesGenerated()
    {
        var opponentPossibleMoves = GetPossibleMoves(OpponentPlayer.Rack);
        if (!isBackgroundWorkerRunning[MoveManager.MoveType.BOT] && MoveManager.Instance != null &&
            opponentPossibleMoves.Count > 0)
        {
            foreach(var currGame in MoveManager.Instance.botGamesToPerform) {
                if(currGame.GameId == GameId) {
                       return true; 
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Relies on the list being non-empty after generation. A rack that forms no words therefore
    /// reads as not generated.
    /// </summary>
    public bool AreSelfMovesGenerated()
    {
        if (!isBackgroundWorkerRunning[MoveManager.MoveType.PLAYER] && MoveManager.Instance != null &&
            possibleMovesForSelf.Count > 0)
        {
            return true;
        }

        return false;
    }
    

    /// <summary>
    /// Rates the last played row against the best score the player could have made. Entry [0] is
    /// the best because GeneratePossibeMovesForSelf sorts by score, highest first.
    /// </summary>
    public void SetGratificationPopupValues()
    {
        if (!AreSelfMovesGenerated() || !CanShowGratificationPopup()) return;

        bool showPopup = false;
        int index = -1;

        int bestScorePossible = possibleMovesForSelf[0].CalculatedScore;
        int rowPlayed = CurrentPlayer.LastPlayedMove.LastRowPlayed;
        // Scores are read from the row the player just filled, keyed by LastRowPlayed.
        int actualScorePlayed = int.Parse(CurrentPlayer.playerScores[rowPlayed]);

        // The bands are 25–40%, 40–55%, 55–80% and above 80% of the best score, giving indexes 0
        // to 3. For example, a best of 100 and a played score of 50 gives index 1. At or below
        // 25%, no popup is shown and the index stays -1.
        if (actualScorePlayed > 0.25f * bestScorePossible && actualScorePlayed <= 0.4f * bestScorePossible)
        {
            index = 0;
            showPopup = true;
        }
        else if (actualScorePlayed > 0.4f * bestScorePossible && actualScorePlayed <= 0.55f * bestScorePossible)
        {
            index = 1;
            showPopup = true;
        }
        else if (actualScorePlayed > 0.55f * bestScorePossible && actualScorePlayed <= 0.8f * bestScorePossible)
        {
            index = 2;
            showPopup = true;
        }
        else if (actualScorePlayed > 0.8f * bestScorePossible)
        {
            index = 3;
            showPopup = true;
        }

        // A bingo game suppresses the popup, but the computed index is still stored.
        _showGratificationPopup = new KeyValuePair<bool, int>(showPopup && !isBingoGame(CurrentPlayer), index);
    }

    public int GetGratificationPopupIndex()
    {
        return _showGratificationPopup.Value;
    }

    /// <summary>
    /// A popup is allowed only when the word fills its whole row or has at least five letters.
    /// </summary>
    private bool CanShowGratificationPopup()
    {
        string wordPlayed = CurrentPlayer.LastPlayedMove.LastWordPlayed;
        int rowPlayed = CurrentPlayer.LastPlayedMove.LastRowPlayed;
        int rowLength = GetSlotsForRow(rowPlayed);
        if (wordPlayed.Length == rowLength) return true;

        if (wordPlayed.Length >= 5) return true;

        return false;
    }

    /// <summary>
    /// The static helpers check the state machine and the current game for null first, so callers
    /// get false instead of an exception when no game is active.
    /// </summary>
    public static bool ShouldShowGratificationPopupForCurrentGame()
    {
        if (StateMachineManager.Instance == null ||
            StateMachineManager.Instance.CurrentlyPlayedGame == null) return false;

        return StateMachineManager.Instance.CurrentlyPlayedGame.ShouldShowGratificationPopup.Key;
    }

    public static bool ShouldShowOpponentWordFormedAnimationForCurrentGame()
    {
        if (StateMachineManager.Instance == null ||
            StateMachineManager.Instance.CurrentlyPlayedGame == null) return false;

        return StateMachineManager.Instance.CurrentlyPlayedGame.ShouldShowOpponentWordFormedAnimation();
    }


    public static bool ShouldShowRoundMultiplierAnimationForCurrentGame()
    {
        if (StateMachineManager.Instance == null ||
            StateMachineManager.Instance.CurrentlyPlayedGame == null) return false;

        return StateMachineManager.Instance.CurrentlyPlayedGame.ShouldShowRoundMultiplierAnimation();
    }

    /// <summary>
    /// Without a recorded timestamp the animation is always allowed. Otherwise
    /// PSUtil.PassesBasicSyncChecks decides, using the configured cooldown converted from minutes
    /// to seconds.
    /// </summary>
    public bool ShouldShowOpponentWordFormedAnimation()
    {
        if (TimeStampDictionary.ContainsKey(TimeStamps.LastOpponentWordFormedAnimationShownTs))
        {
            return PSUtil.PassesBasicSyncChecks(
                TimeStampDictionary[TimeStamps.LastOpponentWordFormedAnimationShownTs],
                RuntimeWrapper.OpponentWordPlayedAnimationCooldownInMinutes * 60);
        }

        return true;
    }

    public bool ShouldShowRoundMultiplierAnimation()
    {
        if (TimeStampDictionary.ContainsKey(TimeStamps.LastRoundMultiplierAnimationShownTs))
        {
            return PSUtil.PassesBasicSyncChecks(
                TimeStampDictionary[TimeStamps.LastRoundMultiplierAnimationShownTs],
                RuntimeWrapper.OpponentWordPlayedAnimationCooldownInMinutes * 60);
        }

        return true;
    }

    /// <summary>
    /// Clears the per-turn bot cache and the chosen moves, so GeneratePossibleMoves recomputes them
    /// instead of returning early on a rack it has already seen.
    /// </summary>
    public void ResetMovesForTurn()
    {
        rackToPossibleMovesMap = new Dictionary<string, PossibleMovesData>();
        SelectedMove = null;
        DefaultMove = null;
        duration = 0L;
        if (IsTransitionedFromDynamicToInstant)
        {
            IsTransitionedFromDynamicToInstant = false;
            // Resets the manager's static dynamic-to-instant flag together with this game's flag,
            // but only when this game is the one that set it.
            MultiplayerGameDataManager.isAnyGameTransitionedToInstantFromDynamic = false;
        }
    }
    
    /// <summary>
    /// Stores the limit per move type. GenerateMoves later reads it by the same key.
    /// </summary>
    public void SetLimitForMoveComputation(int limit, MoveManager.MoveType moveType)
    {
        limitOnMoves[moveType] = limit;
    }

    /// <summary>
    /// Must run before GeneratePossibeMovesForSelf, because that method appends to the list and
    /// never clears it.
    /// </summary>
    public void ResetSelfMovesForTurn()
    {
        _showGratificationPopup = new KeyValuePair<bool, int>(false, -1);
        possibleMovesForSelf = new List<Move>();
        LargestPossibleWordLengthForSelf = 0;
    }
    

    /// <summary>
    /// BackgroundWorker DoWork handler. The running flag stays true for the whole generation, so
    /// the AreMovesGenerated checks report false until the work is done.
    /// </summary>
    public void GenerateMoves(object sender, DoWorkEventArgs e)
    {
        var moveType = (MoveManager.MoveType) e.Argument;
        isBackgroundWorkerRunning[moveType] = true;

        GenerateMovesForType(moveType, limitOnMoves[moveType]);
        isBackgroundWorkerRunning[moveType] = false;

        // Hands this game back through the worker's result, so the completion handler knows which
        // game finished.
        e.Result = this;
    }

    /// <summary>
    /// Simulates removing the bot's last word from its rack, one matching letter at a time. Letters
    /// missing from the rack are skipped. For example, rack "ABCDEFG" and word "bad" give "ACDEFG",
    /// then "CDEFG", then "CEFG". If no letter matches, the result stays empty.
    /// </summary>
    public string GetRemainingCharacters()
    {
        string remainingChars = String.Empty;
        if (Bot && OpponentPlayer != null && !String.IsNullOrEmpty(OpponentPlayer.Rack) && !GameOver)
        {
            string currRack = OpponentPlayer.Rack;
            string wordPlayed = OpponentPlayer.LastPlayedMove.LastWordPlayed;

            for (int i = 0; i < wordPlayed.Length; i++)
            {
                Char winWordLetter = wordPlayed[i];
                // Rack letters are compared in upper case, so the word's letters are upper-cased
                // before each lookup.
                winWordLetter = Char.ToUpper(winWordLetter);
                int index = currRack.IndexOf(winWordLetter);
                if (index == -1)
                {
                    continue;
                }
                else if (index == 0)
                {
                    remainingChars = currRack.Substring(index + 1);
                }
                else if (index == currRack.Length - 1)
                {
                    remainingChars = currRack.Substring(0, index);
                }
                else
                {
                    remainingChars = currRack.Substring(0, index) +
                                     currRack.Substring(index + 1);
                }

                currRack = remainingChars;
            }
        }

        return remainingChars;
    }

    /// <summary>
    /// Appends every 3- to 7-letter dictionary word, grouped by length, into the word dictionary
    /// returned for the opponent's rack. Existing cached lists are extended in place rather than
    /// replaced.
    /// </summary>
    public void SetDefaultPossibleMovesForBot()
    {
        var dictionary = WordListManager.GetDictionaryList();
        var opponentPossibleMoves = GetPossibleMoves(OpponentPlayer.Rack);
        for (var index = 0; index < dictionary.Count; index++)
        {
            var word = dictionary[index];
            var wordLength = word.Length;
            if (wordLength < 3 ||
                wordLength > 7)
                continue;

            if (opponentPossibleMoves.ContainsKey(wordLength))
            {
                var tempList = opponentPossibleMoves[wordLength];
                tempList.Add(word);
                opponentPossibleMoves[wordLength] = tempList;
            }
            else
            {
                opponentPossibleMoves.Add(wordLength, new List<string> { word });
            }
        }
    }

    /// <summary>
    /// Builds and caches the bot's candidate words for a rack string. Only bot games do this, and a
    /// rack already in the cache returns at once.
    /// </summary>
    protected void GeneratePossibleMoves(string allowedInputChars, bool useBotOnlyDictionary = false,
        int maxLength = 7)
    {
        if (!Bot) return;
        
        if (rackToPossibleMovesMap.ContainsKey(allowedInputChars))
        {
            return;
        }

        // An empty rack still gets an empty entry in the cache, so later calls for it also return
        // early.
        var possibleMoves = new Dictionary<int,List<string>>();
        if (!string.IsNullOrEmpty(allowedInputChars))
        {
            var dictionary = WordListManager.GetDictionaryList(useBotOnlyDictionary);
            int[] allowedInputCharsFrequency = Util.FindFrequency(allowedInputChars);
            for (var index = 0; index < dictionary.Count; index++)
            {
                var word = dictionary[index];
                var wordLength = word.Length;
                if (wordLength < 3 ||
                    wordLength > maxLength)
                    continue;

                int[] wordFrequency = Util.FindFrequency(word);
                // A word is kept when Util.MatchFrequency accepts its letter counts against the
                // rack's letter counts.
                if (Util.MatchFrequency(allowedInputCharsFrequency, wordFrequency))
                {
                    if (possibleMoves.ContainsKey(wordLength))
                    {
                        var tempList = possibleMoves[wordLength];
                        tempList.Add(word);
                        possibleMoves[wordLength] = tempList;
                    }
                    else
                    {
                        possibleMoves.Add(wordLength, new List<string> { word });
                    }
                }
            }
        }
        rackToPossibleMovesMap.Add(allowedInputChars, new PossibleMovesData(possibleMoves));
    }

    /// <summary>
    /// Lists every placement of a rack-formable 3- to 7-letter word into each empty row, with its
    /// score, then sorts the list so the best move comes first.
    /// </summary>
    public virtual void GeneratePossibeMovesForSelf()
    {
        if (CurrentPlayer != null && !string.IsNullOrEmpty(CurrentPlayer.Rack) && !GameOver)
        {
            var currRack = CurrentPlayer.Rack;

            var dictionary = WordListManager.GetDictionaryList();
            int[] rackFrequency = Util.FindFrequency(currRack);
            for (var index = 0; index < dictionary.Count; index++)
            {
                var word = dictionary[index];
                var wordLength = word.Length;
                if (wordLength < 3 ||
                    wordLength > 7)
                    continue;

                int[] wordFrequency = Util.FindFrequency(word);
                if (Util.MatchFrequency(rackFrequency, wordFrequency))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (!CurrentPlayer.playerMoves.ContainsKey(i))
                        {
                            // Row i takes words of at most i + 3 letters. For example, a
                            // five-letter word is placed in rows 2, 3 and 4, if those rows are
                            // still empty.
                            if (word.Length > i + 3)
                                continue;
                            int score = CalculateRowScore(word, i, PlayerType.PLAYER, true);
                            Move tempMove = new Move(word, i, RoundNo, score);
                            possibleMovesForSelf.Add(tempMove);
                            if (LargestPossibleWordLengthForSelf < wordLength)
                            {
                                LargestPossibleWordLengthForSelf = wordLength;
                            }
                        }
                    }
                }
            }

            // Sorts from the highest score down. SetGratificationPopupValues depends on this order
            // when it reads entry [0].
            possibleMovesForSelf.Sort((m1, m2) => m2.CalculatedScore.CompareTo(m1.CalculatedScore));
        }
    }

    /// <summary>
    /// BOT fills the per-rack cache for the opponent, and PLAYER fills the player's own move list.
    /// Any other type does nothing.
    /// </summary>
    public virtual void GenerateMovesForType(MoveManager.MoveType moveType, int maxLength = 7)
    {
        switch (moveType)
        {
            case MoveManager.MoveType.BOT:
                GeneratePossibleMoves(_opponentPlayer.Rack);
                break;
            case MoveManager.MoveType.PLAYER:
                GeneratePossibeMovesForSelf();
                break;
        }
    }


    public void ForceBingo()
    {
        playBingo = true;
    }

    public virtual void CalculateFixedParams(Game.LEVEL level)
    {
        minRange = RuntimeWrapper.BotDifficultyTuning[level][0] / 100f;
        maxRange = RuntimeWrapper.BotDifficultyTuning[level][1] / 100f;
        bingoRange = RuntimeWrapper.BotDifficultyTuning[level][2] / 100f;
        minRange = RuntimeWrapper.BotDifficultyTuningControl[level][0] / 100f;
        maxRange = RuntimeWrapper.BotDifficultyTuningControl[level][1] / 100f;
        bingoRange = RuntimeWrapper.BotDifficultyTuningControl[level][2] / 100f;


        // The bingo roll happens only before the bot's first round. A random value below
        // bingoRange turns on bingo play for this game.
        if (OpponentPlayer != null && OpponentPlayer.LastPlayedMove != null &&
            OpponentPlayer.LastPlayedMove.PlayerRoundNo == 0)
        {
            double number = PSUtil.GetRandomDouble();
            if (number < bingoRange)
            {
                playBingo = true;
            }
        }
    }

    /// <summary>
    /// Accepts a bot score that falls within a band around the player's last row score, with the
    /// top end raised when bingo is on. For example, with a player score of 20, minRange 0.8,
    /// maxRange 1.2 and no bingo, the band is 16 to 24. The bounds are truncated to integers.
    /// </summary>
    protected virtual bool IsWordInRange(int score, int player_score)
    {
        if (!(CurrentPlayer != null && OpponentPlayer != null && CurrentPlayer.LastPlayedMove != null))
        {
            return false;
        }

        if (CurrentPlayer.LastPlayedMove.LastRowPlayed < 0)
        {
            return false;
        }

        float bingoMultiplier = playBingo ? RuntimeWrapper.BotBingoMultiplier : 1.0f;
        int lowerBound = (int) (player_score * minRange);
        int upperBound = (int) (player_score * maxRange * bingoMultiplier);
        if (score >= lowerBound && score <= upperBound)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Quick bot choice: picks a random word length and a random cached word of that length, placed
    /// in row lenWord − 3. SelectedMove is set only if a word was found and it scored above zero.
    /// </summary>
    private void CalculateLimitedMoves()
    {
        string movePlayed = string.Empty;
        int rowPlayed = 1;
        int score = 0;
        int lenWord = PSUtil.GetRandomIntInRange(3, 5);
        var opponentPossibleMoves = GetPossibleMoves(OpponentPlayer.Rack);
        if (opponentPossibleMoves.ContainsKey(lenWord))
        {
            var possibleMovesList = opponentPossibleMoves[lenWord];
            var wordIndex = PSUtil.GetRandomIntInRange(0, possibleMovesList.Count);
            movePlayed = possibleMovesList[wordIndex];
            score = CalculateRowScore(movePlayed, lenWord - 3, PlayerType.PLAYER, false);
        }

        if (!string.IsNullOrEmpty(movePlayed) && score > 0)
        {
            SelectedMove = new Move(movePlayed, lenWord - 3, rowPlayed, score);
        }
    }

    /// <summary>
    /// Maps the player's 1-based level to the enum by subtracting one, so player level 1 becomes
    /// the enum's value 0. Simulated games use their own level lookup.
    /// </summary>
    public virtual Game.LEVEL FetchPlayerLevel()
    {
        if (GameSimulationType != GameSimulationTypeEnum.NONE)
        {
            return FetchPlayerLevelForSimulatedGame();
        }

        if (Game.GameInstance == null)
        {
            return Game.LEVEL.LEVEL1;
        }

        return (Game.LEVEL) (Game.GameInstance.PlayerLevel - 1);
    }

    /// <summary>
    /// Chooses the bot's move by scanning every empty opponent row and every word length that fits
    /// it. Words scoring near the player's last score are collected, and otherwise the closest
    /// score is kept as a fallback.
    /// </summary>
    public virtual void CalculateMoveToPlay(bool limited = false)
    {
        if (limited)
        {
            CalculateLimitedMoves();
            return;
        }

        string playerMove = "";
        int rowPlayed = -1;
        List<Move> possibleMoves = new List<Move>();
        Move moveBkp = null;
        int minDiff = Int32.MaxValue;
        int roundPlayed = CurrentPlayer.LastPlayedMove.PlayerRoundNo;
        int playerScore = 0;


        // The player's last row score is the reference value. It stays 0 when that row has no
        // score.
        int id = CurrentPlayer.LastPlayedMove.LastRowPlayed;
        if (CurrentPlayer.playerScores.ContainsKey(id))
        {
            playerScore = int.Parse(CurrentPlayer.playerScores[id]);
        }


        // Fixed parameters are set before scoring, because IsWordInRange reads minRange, maxRange
        // and playBingo.
        CalculateFixedParams(FetchPlayerLevel());
        for (int i = 0; i < 5; i++)
        {
            if (OpponentPlayer.playerMoves.ContainsKey(i))
            {
                continue;
            }

            int left = GetSlotsForRow(i);
            var opponentPossibleMoves = GetPossibleMoves(OpponentPlayer.Rack);
            for (int move = 3; move <= left; move++)
            {
                if (opponentPossibleMoves.ContainsKey(move))
                {
                    var possibleWords = opponentPossibleMoves[move];
                    foreach (string winWord in possibleWords)
                    {
                        if (WordListManager.CheckIfExplicitWord(winWord))
                        {
                            continue;
                        }

                        // On the first turn of the game, the bot does not reply with the same word
                        // the player just played, ignoring case.
                        if (Game.GameInstance.TotalTurnCount == 1)
                        {
                            var playerWord = CurrentPlayer.LastPlayedMove.LastWordPlayed;
                            if(string.Equals(playerWord, winWord, StringComparison.OrdinalIgnoreCase)) {
                                //ignore bot words same as player
                                continue;
                            }
                        }
                        int score = CalculateRowScore(winWord, i, PlayerType.PLAYER, false);

                        if (GameSimulationType != GameSimulationTypeEnum.NONE)
                        {
                            // Simulated games may settle the move themselves. A true result ends
                            // the whole calculation at once.
                            var completeMoveCalculation = CalculateMoveToPlayForSimulatedGame(score, playerScore,
                                winWord, i,
                                roundPlayed);
                            if (completeMoveCalculation)
                            {
                                return;
                            }
                        }


                        if (IsWordInRange(score, playerScore))
                        {
                            playerMove = winWord;
                            rowPlayed = i;
                            possibleMoves.Add(new Move(playerMove, rowPlayed, roundPlayed, score));
                        }
                        else
                        {
                            // Tracks the word whose score is closest to the player's. Ties keep
                            // the earlier candidate, because the comparison is strict.
                            int currDiff = Mathf.Abs(playerScore - score);
                            if (currDiff < minDiff)
                            {
                                moveBkp = new Move(winWord, i, roundPlayed, score);
                                minDiff = currDiff;
                            }
                        }
                    }
                }
            }
        }

        if (possibleMoves.Count == 0)
        {
            SelectedMove = moveBkp;
        }
        else
        {
            var pickRandomMove = PickRandomMove(possibleMoves);
            // If no candidate is picked, or an error occurred during the pick, the closest-score
            // fallback is used instead, and it may also be null.
            SelectedMove = pickRandomMove ?? moveBkp;
        }
    }

    /// <summary>
    /// Shuffles the candidates and checks them in order, up to MAX_ATTEMPTS of them. A candidate
    /// passes if it fills its row exactly (in bingo mode) or passes AllowSelectedMove. If none
    /// passes, the last candidate examined is returned. Exceptions are logged and give null.
    /// </summary>
    public virtual Move PickRandomMove(List<Move> possibleMovesSet)
    {
        try
        {
            if (possibleMovesSet.Count == 0)
            {
                return null;
            }

            PSUtil.Shuffle(possibleMovesSet);
            var move = Util.RandomFromList(possibleMovesSet);
            bool foundPlayableMove = false;
            // The attempt counter is a field, so it is reset here on every call.
            maxAttemptsToGenerate = 0;
            var possibleMovesSetCount = possibleMovesSet.Count > MAX_ATTEMPTS ? MAX_ATTEMPTS : possibleMovesSet.Count;
            while (!foundPlayableMove)
            {
                if (maxAttemptsToGenerate >= possibleMovesSetCount)
                {
                    break;
                }

                move = possibleMovesSet[maxAttemptsToGenerate];

                maxAttemptsToGenerate++;

                //if bingling, wordsize is max slots
                if (playBingo)
                {
                    if (move.WordSelected.Length == GetSlotsForRow(move.RowSelected))
                    {
                        foundPlayableMove = true;
                    }
                }
                else if (AllowSelectedMove(move))
                {
                    foundPlayableMove = true;
                }
            }

            return move;
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "PickRandomMove", "error selecting bot move ", e);
        }

        return null;
    }

    /// <summary>
    /// Limits which rows and word lengths the bot may use in each round, measured against the slot
    /// count of row (round − 1). For example, if that row has 5 slots, rounds 1 and 2 allow up to 6
    /// letters, round 3 allows 4 to 6, and rounds 4 and 5 allow 3 to 5. Any other round is
    /// rejected.
    /// </summary>
    public virtual bool AllowSelectedMove(Move m)
    {
        var performingRow = m.RowSelected;
        var roundPlayed = m.RoundPlayed;
        var randomWord = m.WordSelected;
        var wordLength = randomWord.Length;

        switch (roundPlayed)
        {
            case 1:
                if (performingRow <= roundPlayed && wordLength <= GetSlotsForRow(roundPlayed - 1) + 1)
                {
                    return true;
                }

                break;
            case 2:
                if (performingRow <= roundPlayed && wordLength <= GetSlotsForRow(roundPlayed - 1) + 1)
                {
                    return true;
                }

                break;
            case 3:
                // Round 3 also rules out row 0, unlike rounds 1 and 2.
                if (performingRow >= 1 &&
                    performingRow <= roundPlayed &&
                    wordLength >= GetSlotsForRow(roundPlayed - 1) - 1 &&
                    wordLength <= GetSlotsForRow(roundPlayed - 1) + 1)
                {
                    return true;
                }

                break;
            case 4:
                if (wordLength >= GetSlotsForRow(roundPlayed - 1) - 2 &&
                    wordLength <= GetSlotsForRow(roundPlayed - 1))
                {
                    return true;
                }

                break;
            case 5:
                if (wordLength >= GetSlotsForRow(roundPlayed - 1) - 2 &&
                    wordLength <= GetSlotsForRow(roundPlayed - 1))
                {
                    return true;
                }

                break;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Created on first read, so callers never get null unless null is assigned through the setter.
    /// </summary>
    public DebugMultiPlayerGameInfo DebugMultiPlayerGameInfo
    {
        get
        {
            if (_debugMultiPlayerGameInfo == null)
            {
                _debugMultiPlayerGameInfo = new DebugMultiPlayerGameInfo();
            }

            return _debugMultiPlayerGameInfo;
        }
        set => _debugMultiPlayerGameInfo = value;
    }

    /// <summary>
    /// Creates a game against a random bot that makes the opening move itself. It returns null if
    /// there is no data manager.
    /// </summary>
    public static MultiPlayerGame CreateBotStartGame()
    {
        MultiplayerGameDataManager multiplayerGameDataManager = MultiplayerGameDataManager.instance;
        if (multiplayerGameDataManager != null)
        {

            var randomBot = multiplayerGameDataManager.GetRandomBotToPlay();
            var trackGamePlayParam1 = "botStartGame";
            var trackGamePlayParam2 = "main";
            var trackGamePlayParam3 =
                FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(randomBot.RefId);

            // Passing continueGame false with BOT_STARTED makes CreateNewGame set up the grid and
            // bag, but not select or save the game.
            MultiPlayerGame botStartGame =
                CreateNewGame(randomBot, GameType.BOT_START, BotGameType.NONE, false,
                    GameCreationType.BOT_STARTED, showRandomOpponentSelectAnimation: false, isDynamicLinkGame: false,
                    trackArgs: new[] { trackGamePlayParam1, trackGamePlayParam2, trackGamePlayParam3});
            

            StateMachine.GameStates.BotTurnState.PlayOutFirstMove(botStartGame);

            // The opening move is synced as the opponent's move only if the bot actually selected
            // one.
            if (botStartGame != null && botStartGame.SelectedMove != null)
            {
                botStartGame.SyncLastPlayedMove(PlayerType.OPPONENT,
                    MoveType.PLAY, botStartGame.SelectedMove.WordSelected, botStartGame.SelectedMove.RowSelected, -1);
            }

            return botStartGame;
        }

        return null;
    }

    /// <summary>
    /// Builds a game and returns null when offline, when the profile is the user's own, or when the
    /// generated game id lacks the user's sync id.
    /// </summary>
    public static MultiPlayerGame CreateNewGame(ProfileData pd,
        GameType gameType = GameType.REAL,
        BotGameType botgameType = BotGameType.NONE,
        bool continueGame = true,
        GameCreationType gameCreationType = GameCreationType.SELF_STARTED_MANUAL,
        bool showRandomOpponentSelectAnimation = false,
        bool isDynamicLinkGame = false,
        GameboardGridType gridType = GameboardGridType.GbDefault,
        bool isFtueGame = false,
        bool useBotResponseProbability = false,
        params object[] trackArgs
    )
    {

        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return null;
        }

        var mpGame = new MultiPlayerGame();
        mpGame.IsFTUEGame = isFtueGame;
        mpGame.ShowRandomOpponentSelectAnimation = showRandomOpponentSelectAnimation;
        mpGame.CreateMpGame(pd, gameType, botgameType, continueGame, gameCreationType, isDynamicLinkGame, gridType, useBotResponseProbability, trackArgs);
        if (pd.RefId.Equals(UserWrapper.Instance.SyncId) ||
            !mpGame.GameId.Contains(UserWrapper.Instance.SyncId))
        {
            return null;
        }

        var isBotStarted = gameCreationType == GameCreationType.BOT_STARTED;
        if (!continueGame)
        {
            // A new game gets its grid and letter bag here. Self-started games also become the
            // selected game and are saved right away, while bot-started games are left to the
            // caller.
            mpGame.InitGridAndLetterBag(!isBotStarted);
            if (!isBotStarted && StateMachineManager.Instance != null)
            {
                StateMachineManager.Instance.CurrentlySelectedGame = mpGame;
                mpGame.SaveAndSyncGame();
            }
        }

        // The engagement metric counts a game as a bot game only when the user started it.
        EngagementMetrics.Instance.OnGameCreated(mpGame.Bot && !isBotStarted);
        return mpGame;
    }
}
