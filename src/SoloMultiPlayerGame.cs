/*
 * Runs one game of a solo series against a bot of the day and keeps it in step with the server and
 * with tracking. CreateNewGame builds the game locally with a temporary id containing "nogid",
 * registers it with SoloSeriesManager and the game lists, then saves and syncs. SyncToServer sends
 * a start action while the id still holds "nogid", and an update or complete action after that.
 * HandleServerResponse restores the game from the reply and, on start, fires start tracking. Board
 * layout comes from per-level tables indexed by the active game level minus one. The game-over
 * tracking built at creation is persisted by SaveContent and RestoreContent so
 * FireGameOverTracking can use it later.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using StateMachine;
using GameStates = StateMachine.StateMachineManager.GameStates;

public class SoloMultiPlayerGame : MultiPlayerGame
{
    /// <summary>
    /// JSON key for the serialized game-over tracking. SaveContent writes it and RestoreContent
    /// reads it back, so both must use this same key.
    /// </summary>
    private const string SOLO_GAME_OVER_TRACKING = "solo_game_over_tracking";
   
    /// <summary>
    /// Built by StoreGameOverTracking during CreateNewGame. It stays null for a game restored from
    /// JSON that lacks the key, and the game-over methods then fall back to literal tracking
    /// values.
    /// </summary>
    private Tracking _soloMpGameOverTracking;

    public Tracking SoloMpGameOverTracking
    {
        get { return _soloMpGameOverTracking; }
        set { _soloMpGameOverTracking = value; }
    }

    /// <summary>
    /// Set from SoloSeriesManager when the game is created and round-tripped under the "sbdl" key.
    /// FetchPlayerLevel reads the level from SoloSeriesManager, not from this field.
    /// </summary>
    private int _soloBotDifficultyLevel;

    public int SoloBotDifficultyLevel
    {
        get { return _soloBotDifficultyLevel; }
        set { _soloBotDifficultyLevel = value; }
    }

    private const string SOLO_BOT_DIFFICULTY_LEVEL = "sbdl";

    /// <summary>
    /// Number of distinct rows that get each multiplier, indexed by active game level minus one.
    /// For example, level 3 uses index 2, which gives 4 DL rows, 2 TL rows, 2 DW rows and 1 TW row.
    /// Each array has five entries, so only levels 1 to 5 can be looked up.
    /// </summary>
    public Dictionary<ScoreMultiplier, int[]> AllowedBonusTilesData = new Dictionary<ScoreMultiplier, int[]>()
    {
        // 0 1 2 3 4 -> Indices of level starting from least to most difficult
        {ScoreMultiplier.DL, new int[] {3,3,4,4,5}},
        {ScoreMultiplier.TL, new int[] {2,2,2,3,3}},
        {ScoreMultiplier.DW, new int[] {1,2,2,2,2}},
        {ScoreMultiplier.TW, new int[] {1,1,1,1,2}}
    };

    //Creating dictionary of int arrays to support all the present and future solo_series
    public Dictionary<int, int[]> MinSlotsPerRow = new Dictionary<int, int[]>
    {
        {
            //Each arrary value represents the Min Number of Tile Slots available for a given row 
            // at that particular level
            //index 0 -> LEVEL 1, 1 -> Level 2...
            //Eg Row 0: LEVEL 1-> 3, LEVEL 2 -> 3...
            
            0, new int[] { 3, 3, 3, 4, 5 }  //Min Slots available for row 0
        },
        {
            1, new int[] { 4, 4, 4, 5, 5 }   //Min Slots available for row 1
        },
        {
            2, new int[] { 4, 5, 5, 5, 6 }   //Min Slots available for row 2
        },
        {
            3, new int[] { 5, 5, 6, 6, 7 }   //Min Slots available for row 3
        },
        {
            4, new int[] { 6, 6, 6, 7, 7 }   //Min Slots available for row 4
        }
    };
    
    /// <summary>
    /// Paired with MinSlotsPerRow in GenerateGridSlotsRowMap. Every Max entry is at least the
    /// matching Min entry, so each random range is non-empty; for example, row 2 at level 2 draws
    /// between 5 and 6 slots.
    /// </summary>
    public Dictionary<int, int[]> MaxSlotsPerRow = new Dictionary<int, int[]>
    {
        {
            //Each arrary value represents the Max Number of Tile Slots available for a given row 
            // at that particular level
            //index 0 -> LEVEL 1, 1 -> Level 2...
            //Eg Row 0: LEVEL 1-> 3, LEVEL 2 -> 4...
            
            0, new int[] { 3, 4, 5, 5, 6 }   //Max Slots available for row 0
        },
        {
            1, new int[] { 4, 5, 5, 6, 6 }   //Max Slots available for row 1
        },
        {
            2, new int[] { 5, 6, 6, 7, 7 }   //Max Slots available for row 2
        },
        {
            3, new int[] { 6, 6, 7, 7, 7 }    //Max Slots available for row 3
        },
        {
            4, new int[] { 7, 7, 7, 7, 7 }    //Max Slots available for row 4
        }
    };

    /// <summary>
    /// Declared with new, so it hides the base method: a call through a MultiPlayerGame reference
    /// runs the base version. Each guard returns without creating anything. After the guards,
    /// players and ids are set before the tracking and sync calls, because those calls read GameId
    /// and the player data.
    /// </summary>
    public new void CreateNewGame(params object[] trackArgs)
    {
		if (!UIController.instance.CheckForInternet(false))
		{
        	// Offline is the only guard that tells the user anything; every other guard below
        	// returns silently.
        	GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
			return;
		}

        Dictionary<MultiplayerGameDataManager.MpListType, List<MultiPlayerGame>> mpGameDictionary = MultiplayerGameDataManager.instance.MpGameDictionary;
        // Only one solo bot game may be listed at a time, so a second call while one exists does
        // nothing.
        if (mpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.SOLO_BOT_GAMES) && mpGameDictionary[MultiplayerGameDataManager.MpListType.SOLO_BOT_GAMES].Count > 0)
        {
            // If there are any solo bot games still listed, return silently without doing anything.
            return;
        }
        if (SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            return;
        }
        SoloSeriesBot botOfTheDay = SoloSeriesManager.instance.GetBotOfTheDay();
        // The bot-of-the-day enum is passed as its integer value to pick the bot profile.
        ProfileData botToPlaySoloMpGame = SoloBotStats.GetSoloBotToPlay((int)botOfTheDay);
        // Both ids and the bot name are needed for the PlayerMetaData and GameId built below, so
        // any empty value stops creation.
        if (String.IsNullOrEmpty(UserWrapper.Instance.SyncId) || botToPlaySoloMpGame == null || String.IsNullOrEmpty(botToPlaySoloMpGame.RefId) || String.IsNullOrEmpty(botToPlaySoloMpGame.Name))
        {
            return;
        }

        Game.GameInstance.UpdateGameCreated();
        IsPlayingAsOpponent = false;
        CurrentPlayer = new PlayerMetaData(UserWrapper.Instance.SyncId, Game.GameInstance.Name, UserWrapper.Instance.Fbbid);
        OpponentPlayer = new PlayerMetaData(botToPlaySoloMpGame.RefId, botToPlaySoloMpGame.Name, "");
        Bot = true;
        GetGameType = GameType.SOLO_BOT;
        // Temporary id of the form "<playerId>_<botRefId>_nogid_<timestamp>". SyncToServer looks
        // for "nogid" to send the start action, and GetGameIdForTracking splits this id on
        // underscores.
        GameId = CurrentPlayer.PlayerId + "_" + OpponentPlayer.PlayerId + "_nogid_" + PSUtil.GetCurrentTimestamp().ToString();
        // Both sides start in PlayerTurnState and have already accepted the game, since a bot game
        // needs no invitation step.
        CurrentPlayer.GameStatus = GameStates.PlayerTurnState;
        OpponentPlayer.GameStatus = GameStates.PlayerTurnState;
        GameOver = false;
        LastPlayed = PSUtil.GetCurrentTimestamp();
        LastPlayedBy = CurrentPlayer.PlayerId;
        CreatedBy = CurrentPlayer.PlayerId;
        CurrentPlayer.AcceptedGame = true;
        OpponentPlayer.AcceptedGame = true;
        GetBotGameType = BotGameType.BOT_INSTANT;
        // Copied onto the game so GetMultiPlayerGameObject can send it to the server under "sbdl".
        SoloBotDifficultyLevel = SoloSeriesManager.instance.GetBotDifficultyLevel();
        // Clears the board and the selected game, then makes this game the one being played, so
        // the state machine works on the new game.
        StateMachineManager.Instance.MainGameBoard = null;
        StateMachineManager.Instance.CurrentlySelectedGame = null;
        StateMachineManager.Instance.CurrentlyPlayedGame = this;
        mpGameDataManager.UpdateAssociatedLists(this, 0);
        Game.GameInstance.UpdateTotalPlayingGames();
        CurrentPlayer.GameCompletionStatus = GameCompletionType.NONE;
        OpponentPlayer.GameCompletionStatus = GameCompletionType.NONE;
        // SetActiveGameId is called again in HandleServerResponse once the server's reply has
        // replaced GameId.
        SoloSeriesManager.instance.IncrementTotalSoloMpGamesCreated();
        SoloSeriesManager.instance.SetActiveGameId(this);
        SoloSeriesManager.instance.CheckAndSetActiveGameLevel(this);
        // The tracking helpers read GameId and trackArgs, so they must run after GameId is
        // assigned. StoreGameOverTracking uses the fourth argument only when exactly four
        // arguments are passed.
        FireTempGameStartTracking(trackArgs);
        StoreGameStartTracking(trackArgs);
        StoreGameOverTracking(trackArgs);
        // Sync is raised before the local save; IsSyncInProgress is set inside SyncToServer
        // itself.
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false);
        PSGameUtil.RequestSaveContent(Game.GameInstance, true);
    }

    /// <summary>
    /// Returns the lowest row from 0 to 4 that has no multiplier yet, so repeated calls keep
    /// returning the same row until that row gets a multiplier. Once all five rows hold something,
    /// it falls back to GetRowsForDL.
    /// </summary>
    private int PickEmptyRows()
    {
        for (int i = 0; i < 5; i++)
        {
            if (!rowScoreMultiplierMap.ContainsKey(i))
            {
                return i;
            }
        }
        return GetRowsForDL();
    }

    /// <summary>
    /// Places the four multiplier kinds in a fixed order: DL, TL, DW, then TW. Each loop keeps
    /// picking rows until its count for the level is met, and a rejected pick just loops again.
    /// Rows placed earlier count against the free slots checked by later loops.
    /// </summary>
    public override void GenerateGridData()
    {
        // Converts the 1-based active level to an array index. A level outside 1 to 5 makes the
        // AllowedBonusTilesData lookups below throw.
        int globalLevelIndex = SoloSeriesManager.instance.GetActiveGameLevel() - 1;
        List<int> dlRows = new List<int>();
        // DL rows only need to be distinct. At level 5 all five rows get a DL, which leaves no
        // empty row for PickEmptyRows.
        while (dlRows.Count < AllowedBonusTilesData[ScoreMultiplier.DL][globalLevelIndex])
        {
            int pickedRow = GetRowsForDL();
            if (!dlRows.Contains(pickedRow))
            {
                dlRows.Add(pickedRow);
                CheckAndAddDataInGridMap(ScoreMultiplier.DL, pickedRow);
            }
        }

        List<int> tlRows = new List<int>();
        while (tlRows.Count < AllowedBonusTilesData[ScoreMultiplier.TL][globalLevelIndex])
        {
            int pickedRow = GetRowsForDL();
            int totalSlotsInPickedRow = GetSlotsForRow(pickedRow);
            int alreadyAddedToPickedRow = rowScoreMultiplierMap.ContainsKey(pickedRow) ? rowScoreMultiplierMap[pickedRow].Count : 0;
            // A row is accepted only if, after adding this bonus, at least one slot stays without
            // a bonus. For example, a 4-slot row with 2 bonuses gives 2 + 1 = 3 < 4, so it is
            // accepted; with 3 bonuses, 4 < 4 fails.
            if (!tlRows.Contains(pickedRow) && ((alreadyAddedToPickedRow + 1) < totalSlotsInPickedRow))
            {
                tlRows.Add(pickedRow);
                CheckAndAddDataInGridMap(ScoreMultiplier.TL, pickedRow);
            }
        }

        List<int> dwRows = new List<int>();
        while (dwRows.Count < AllowedBonusTilesData[ScoreMultiplier.DW][globalLevelIndex])
        {
            // DW prefers rows with no multiplier yet, via PickEmptyRows, and only reuses rows once
            // none are empty.
            int pickedRow = PickEmptyRows();
            int totalSlotsInPickedRow = GetSlotsForRow(pickedRow);
            int alreadyAddedToPickedRow = rowScoreMultiplierMap.ContainsKey(pickedRow) ? rowScoreMultiplierMap[pickedRow].Count : 0;
            if (!dwRows.Contains(pickedRow) && ((alreadyAddedToPickedRow + 1) < totalSlotsInPickedRow))
            {
                dwRows.Add(pickedRow);
                CheckAndAddDataInGridMap(ScoreMultiplier.DW, pickedRow);
            }
        }

        List<int> twRows = new List<int>();
        while (twRows.Count < AllowedBonusTilesData[ScoreMultiplier.TW][globalLevelIndex])
        {
            int pickedRow = PickEmptyRows();
            int totalSlotsInPickedRow = GetSlotsForRow(pickedRow);
            int alreadyAddedToPickedRow = rowScoreMultiplierMap.ContainsKey(pickedRow) ? rowScoreMultiplierMap[pickedRow].Count : 0;
            // TW also skips rows chosen for DW, so a row never carries both word multipliers.
            if (!twRows.Contains(pickedRow) && !dwRows.Contains(pickedRow) && ((alreadyAddedToPickedRow + 1) < totalSlotsInPickedRow))
            {
                twRows.Add(pickedRow);
                CheckAndAddDataInGridMap(ScoreMultiplier.TW, pickedRow);
            }
        }

        // Runs only after all four multipliers have been recorded in rowScoreMultiplierMap.
        FormulateGridData();
    }

    /// <summary>
    /// Reads a game from JSON in which most values are stored as strings and parsed. Any parse
    /// failure jumps to the catch, which logs and keeps whatever fields were already set, so a bad
    /// record can leave a partly restored game. localCopy marks JSON from local storage, which
    /// carries extra local-only fields; server JSON leaves the existing local player state mostly
    /// untouched.
    /// </summary>
    public override void RestoreContent(JSONObject obj, int index, int mpGameVersion = 3, bool localCopy = false, bool syncAhead = false)
    {
        try
        {
            GameId = obj.GetField(GAME_ID).str;
            // Move selection, duration and pseudo-decline exist only in the local copy, so they
            // are read only when localCopy is true.
            if (localCopy)
            {
                IsPlayingAsOpponent = bool.Parse(obj.GetField(PLAYING_AS_OPPONENT).str);
                IsPseudoDecline = bool.Parse(obj.GetField(PSUEDO_DECLINE).str);
                SelectedMove = SetSelectedMoveMetaFromJson(obj.GetField(MOVE));
                Duration = obj.GetField(MOVE_DURATION).i;
            }

            Bot = bool.Parse(obj.GetField(BOT_GAME).str);
            LastPlayed = Int32.Parse(obj.GetField(LAST_PLAYED).str);
            // GameCreated may arrive as a number or as a string; any other JSON type leaves it
            // unchanged.
            if (obj.HasField(GAME_CREATED))
            {
                JSONObject gameCreatedJson = obj.GetField(GAME_CREATED);
                if (gameCreatedJson.IsNumber)
                {
                    GameCreated = gameCreatedJson.i;
                }
                else if (gameCreatedJson.IsString)
                {
                    GameCreated = Int32.Parse(gameCreatedJson.str);
                }
            }
            LastUpdated = Int32.Parse(obj.GetField(LAST_UPDATED).str);
            RoundNo = Int32.Parse(obj.GetField(ROUND_NO).str);
            if (obj.HasField(LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS))
            {
                SetLastShownTimeStamp(TimeStamps.LastOpponentWordFormedAnimationShownTs, Int64.Parse(obj.GetField(LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS).str));
            }
            if (obj.HasField(LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS))
            {
                SetLastShownTimeStamp(TimeStamps.LastRoundMultiplierAnimationShownTs, Int64.Parse(obj.GetField(LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS).str));
            }
            if (obj.HasField(TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN))
            {
                string totalSwapToastersOfTypeShownString = obj.GetField(TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN).str;
                TotalSwapToastersOfTypeShown = PSUtil.ConvertStringToIntList(totalSwapToastersOfTypeShownString, ",");
            }
            if (obj.HasField(GAME_START_TRACKING))
            {
                string gameStartTracking = obj.GetField(GAME_START_TRACKING).str;
                // Tracking values are stored as JSON text with escaped quotes; the quotes are
                // unescaped before the text is parsed into a Tracking object.
                gameStartTracking = gameStartTracking.Replace("\\\"", "\"");
                GameStartTracking = new Tracking(new JSONObject(gameStartTracking));
            }
            if (obj.HasField(GAME_OVER_TRACKING_SENT))
            {
                GameOverTrackingSent = bool.Parse(obj.GetField(GAME_OVER_TRACKING_SENT).str);
            }
            
            if (obj.HasField(GAME_OVER_TEMP_TRACKING_SENT))
            {
                GameOverTempTrackingSent = bool.Parse(obj.GetField(GAME_OVER_TEMP_TRACKING_SENT).str);
            }
            if (obj.HasField(DIRTY_GAME))
            {
                IsSyncInProgress = bool.Parse(obj.GetField(DIRTY_GAME).str);
            }
            if (obj.HasField(GAME_MOVE_TRACKING))
            {
                string gameMoveTracking = obj.GetField(GAME_MOVE_TRACKING).str;
                gameMoveTracking = gameMoveTracking.Replace("\\\"", "\"");
                GameMoveTracking = new Tracking(new JSONObject(gameMoveTracking));
            }
            if (obj.HasField(GAME_PLAY_TRACKING))
            {
                string gameMoveTracking = obj.GetField(GAME_PLAY_TRACKING).str;
                gameMoveTracking = gameMoveTracking.Replace("\\\"", "\"");
                GamePlayTracking = new Tracking(new JSONObject(gameMoveTracking));
            }
            if (obj.HasField(GAME_SCORE_TRACKING))
            {
                string gameMoveTracking = obj.GetField(GAME_SCORE_TRACKING).str;
                gameMoveTracking = gameMoveTracking.Replace("\\\"", "\"");
                GameScoreTracking = new Tracking(new JSONObject(gameMoveTracking));
            }
            if (obj.HasField(SOLO_GAME_OVER_TRACKING))
            {
                string soloMpGameOverTracking = obj.GetField(SOLO_GAME_OVER_TRACKING).str;
                soloMpGameOverTracking = soloMpGameOverTracking.Replace("\\\"", "\"");
                SoloMpGameOverTracking = new Tracking(new JSONObject(soloMpGameOverTracking));
            }
            if (obj.HasField(SOLO_BOT_DIFFICULTY_LEVEL))
            {
                int botDifficultyLevel;
                // A non-numeric value leaves the level at 0, because TryParse outputs 0 on
                // failure.
                int.TryParse(obj.GetField(SOLO_BOT_DIFFICULTY_LEVEL).str, out botDifficultyLevel);
                SoloBotDifficultyLevel = botDifficultyLevel;
            }
            LastPlayedBy = obj.GetField(LAST_PLAYED_BY).str;
            if (obj.HasField(CREATED_BY))
            {
                CreatedBy = obj.GetField(CREATED_BY).str;
            }
            JSONObject playerMetaDataJson = new JSONObject(PSUtil.DestringifyInnerJsonString(obj.GetField(PLAYER_META).str));
            JSONObject opponentMetaDataJson = new JSONObject(PSUtil.DestringifyInnerJsonString(obj.GetField(OPPONENT_PLAYER_META).str));
            string playerId = playerMetaDataJson.GetField(PLAYER_ID).str;
            // The user is treated as the opponent when the player-meta id is not the user's sync
            // id. In that case the JSON's opponent meta describes this user and is loaded as
            // CurrentPlayer.
            IsPlayingAsOpponent = UserWrapper.Instance.SyncId != playerId;
            // The opponent's previous move type is captured before the opponent is reloaded, so
            // the check below can detect a change to ACCEPTGAME.
            var oldMoveType = OpponentPlayer != null && OpponentPlayer.LastPlayedMove != null ? OpponentPlayer.LastPlayedMove.LastMoveType : MoveType.NONE;
            if (IsPlayingAsOpponent)
            {
                // On a server restore, an existing CurrentPlayer is kept, so local player state is
                // not overwritten by the reply.
                if (localCopy || CurrentPlayer == null)
                {
                    CurrentPlayer = SetPlayerMetaFromJson(CurrentPlayer, opponentMetaDataJson, PlayerType.PLAYER, localCopy);
                }
                OpponentPlayer = SetPlayerMetaFromJson(OpponentPlayer, playerMetaDataJson, PlayerType.OPPONENT, localCopy);
            }
            else
            {
                if (localCopy || CurrentPlayer == null)
                {
                    CurrentPlayer = SetPlayerMetaFromJson(CurrentPlayer, playerMetaDataJson, PlayerType.PLAYER, localCopy);
                }
                // For a bot game restored from the server, an existing OpponentPlayer is also
                // kept.
                if (localCopy || !Bot || OpponentPlayer == null)
                {
                    OpponentPlayer = SetPlayerMetaFromJson(OpponentPlayer, opponentMetaDataJson, PlayerType.OPPONENT, localCopy);
                }
            }
            // When the opponent has just moved to ACCEPTGAME, their last-played time is stamped
            // with the current time.
            if (!localCopy && OpponentPlayer != null && OpponentPlayer.LastPlayedMove != null && oldMoveType != OpponentPlayer.LastPlayedMove.LastMoveType && OpponentPlayer.LastPlayedMove.LastMoveType == MoveType.ACCEPTGAME)
            {
                OpponentPlayer.LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp();
            }
            GameType getGameType;
            // Unparseable type strings leave each enum at its default value.
            Enum.TryParse(obj.GetField(GAME_TYPE).str, out getGameType);
            GetGameType = getGameType;
            BotGameType getBotGameType;
            Enum.TryParse(obj.GetField(BOT_GAME_TYPE).str, out getBotGameType);
            GetBotGameType = getBotGameType;
            GridData = DecodeGridData(obj.GetField(GRID_DATA).str);

            // When the two sides are on different rounds, the game round is the lower one; for
            // example, player round 3 and opponent round 2 give RoundNo 2. A null LastPlayedMove
            // on either side would throw here and end the restore in the catch.
            if (CurrentPlayer.LastPlayedMove.PlayerRoundNo != OpponentPlayer.LastPlayedMove.PlayerRoundNo)
            {
                RoundNo = Mathf.Min(CurrentPlayer.LastPlayedMove.PlayerRoundNo, OpponentPlayer.LastPlayedMove.PlayerRoundNo);
            }

            // The local copy stores GameOver as a string, while server JSON carries a real
            // boolean.
            if (localCopy)
            {
                GameOver = bool.Parse(obj.GetField(GAME_OVER).str);
            }
            else
            {
                GameOver = obj.GetField(GAME_OVER).b;
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "RestoreContent", "Error while restoringContent : ", e);
        }
    }
    
    /// <summary>
    /// Always builds a new PlayerMetaData and never returns null; if parsing fails partway, the
    /// partly filled object is returned after logging. pmd is used only to keep the current
    /// player's existing status on server restores.
    /// </summary>
    protected override PlayerMetaData SetPlayerMetaFromJson(PlayerMetaData pmd, JSONObject playerMetaJson, PlayerType type, bool localCopy = false)
    {
        PlayerMetaData playerMetaData = new PlayerMetaData();
        try
        {
            bool resignGame = false;
            bool skipTurn = false;
            int lastPlayedMoveType = 0;
            bool acceptedGame = false;
            playerMetaData.PlayerId = playerMetaJson.GetField(PLAYER_ID).str;
            playerMetaData.PlayerFacebookId = playerMetaJson.GetField(FACEBOOK_ID).str;
            playerMetaData.PlayerName = playerMetaJson.GetField(PLAYER_NAME).str;
            var gamePlayerRoundNo = Int32.Parse(playerMetaJson.GetField(PLAYER_ROUND_NO).str);
            int playerLastRowWordPlayed = Int32.Parse(playerMetaJson.GetField(LAST_ROW_WORD_PLAYED).str);
            playerMetaData.NoofSwapsUsed = Int32.Parse(playerMetaJson.GetField(NO_OF_SWAPS_USED).str);

            // The two W2E swap counts are read together; the per-round field being present means
            // the total field must exist too.
            if (playerMetaJson.HasField(NO_OF_W2E_SWAPS_USED_PER_ROUND))
            {
                playerMetaData.NoOfW2ESwapsUsedPerRound = Int32.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED_PER_ROUND).str);
                playerMetaData.NoOfW2ESwapsUsed = Int32.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED).str);
            }

            int playerTimeOutCounter = Int32.Parse(playerMetaJson.GetField(TIME_OUT_COUNTER).str);
            if (playerMetaJson.HasField(LAST_PLAYED_TIMESTAMP))
            {
                playerMetaData.LastPlayedTimeStamp = Int64.Parse(playerMetaJson.GetField(LAST_PLAYED_TIMESTAMP).str);
            }

            // If either the resign or the skip flag is present, both are parsed and the numeric
            // move type is ignored, staying 0. Otherwise the numeric move type is used when
            // present.
            if(playerMetaJson.HasField(RESIGN_GAME) || playerMetaJson.HasField(SKIP_TURN))
            {
                resignGame = bool.Parse(playerMetaJson.GetField(RESIGN_GAME).str);
                skipTurn = bool.Parse(playerMetaJson.GetField(SKIP_TURN).str);
            }
            else if (playerMetaJson.HasField(LAST_PLAYED_MOVE_TYPE))
            {
                lastPlayedMoveType = int.Parse(playerMetaJson.GetField(LAST_PLAYED_MOVE_TYPE).str);
            }

            if (playerMetaJson.HasField(ACCEPTED_GAME))
            {
                acceptedGame = bool.Parse(playerMetaJson.GetField(ACCEPTED_GAME).str);
            }
            string lastWordPlayed = playerMetaJson.GetField(LAST_WORD_PLAYED).str;

            playerMetaData.LastPlayedMove = new LastPlayedMove(lastWordPlayed, playerLastRowWordPlayed, gamePlayerRoundNo, true);
            playerMetaData.LastPlayedMove.LastMoveType = (MoveType)lastPlayedMoveType;
            // The flags override the numeric move type, and skip is applied last, so a record with
            // both flags set ends up as SKIP.
            if (resignGame)
            {
                playerMetaData.LastPlayedMove.LastMoveType = MoveType.RESIGN;
            }
            if (skipTurn)
            {
                playerMetaData.LastPlayedMove.LastMoveType = MoveType.SKIP;
            }

            playerMetaData.TimeOutCounter = playerTimeOutCounter;
            playerMetaData.AcceptedGame = acceptedGame;
            playerMetaData.Rack = playerMetaJson.GetField(RACK).str;
            playerMetaData.BackUpRack = "";
            playerMetaData.LetterBag = playerMetaJson.GetField(LETTER_BAG).str;

            string keyValPlayerMovesString = playerMetaJson.GetField(PLAYER_MOVES).str;
            keyValPlayerMovesString.Replace("\\\"", "\"");
            // playerMoves is also read below to decide whether the start screen counts as viewed.
            playerMetaData.playerMoves = PSUtil.ConvertStringToIntStringDictionary(keyValPlayerMovesString, "[:]", "[*]");

            string keyValPlayerScoresString = playerMetaJson.GetField(PLAYER_SCORES).str;
            keyValPlayerScoresString.Replace("\\\"", "\"");
            playerMetaData.playerScores = PSUtil.ConvertStringToIntStringDictionary(keyValPlayerScoresString, "[:]", "[*]");

            string keyValRowToRoundMappingString = playerMetaJson.GetField(ROW_ROUND_MAPPING).str;
            keyValRowToRoundMappingString.Replace("\\\"", "\"");
            playerMetaData.rowToRoundMapping = PSUtil.ConvertStringToIntIntDictionary(keyValRowToRoundMappingString, "[:]", "[*]");

            GameStates playerGameStatus;
            string playerStatus = playerMetaJson.GetField(GAME_STATUS).str;
            Enum.TryParse(playerStatus, false, out playerGameStatus);
            // Status is taken from JSON for local copies, for the opponent, or when there is no
            // earlier data. Otherwise the current player's status and completion state from pmd
            // are carried over.
            if (localCopy || type == PlayerType.OPPONENT || pmd == null)
            {
                playerMetaData.GameStatus = playerGameStatus;
                GameCompletionType gameCompletionStatus;
                string playerCompletionStatus = playerMetaJson.GetField(GAME_COMPLETION_STATUS).str;
                Enum.TryParse(playerCompletionStatus, false, out gameCompletionStatus);
                playerMetaData.GameCompletionStatus = gameCompletionStatus;
            }
            else
            {
                playerMetaData.GameStatus = pmd.GameStatus;
                playerMetaData.GameCompletionStatus = pmd.GameCompletionStatus;
            }
            if (playerMetaJson.HasField(GAME_START_SCREEN_VIEWED))
            {
                playerMetaData.IsGameStartScreenViewed = playerMetaJson.GetField(GAME_START_SCREEN_VIEWED).b;
            }
            // The start screen is forced to viewed once either the game round or this player's
            // round is past 1, or the player has at least one recorded move. For example, game
            // round 1, player round 0 and no moves keep the JSON value.
            if (!(roundNo <= 1 && gamePlayerRoundNo <= 1) || playerMetaData.playerMoves.Keys.Count >= 1)
            {
                playerMetaData.IsGameStartScreenViewed = true;
            }
            int propVersion = 0;
            if (playerMetaJson.HasField(VERSION))
            {
                // Version is read as a JSON number; when the field is missing it stays 0.
                propVersion = (int) playerMetaJson.GetField(VERSION).i;
            }
            playerMetaData.Version = propVersion;
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("SoloMultiplayerGame", "SetPlayerMetaFromJson", "Error while setting player data from local ", e);
        }
        return playerMetaData;
    }


    public override JSONObject SaveContent(int index = -1)
    {
        // Extends the base save with the solo game-over tracking, stored as stringified JSON,
        // which RestoreContent unescapes.
        JSONObject soloGameJson = base.SaveContent(index);
        if (_soloMpGameOverTracking != null)
        {
            soloGameJson.AddField(SOLO_GAME_OVER_TRACKING, PSUtil.StringifyInnerJson(_soloMpGameOverTracking.GetJsonObj()));
        }
        return soloGameJson;
    }

    /// <summary>
    /// Sends the start action while GameId still contains "nogid". Otherwise it sends complete or
    /// update depending on GameOver, but only if CanAllowPlayerMove allows it. IsSyncInProgress is
    /// set first and cleared in HandleServerResponse.
    /// </summary>
    public override void SyncToServer(bool forceSync = false, bool AsOpponent = false, bool tofetch = false)
    {
        IsSyncInProgress = true;
        JSONObject syncJson = new JSONObject();
        JSONObject dataJson = new JSONObject();
        // Goes through the overridden GetMultiPlayerGameObject, so the payload includes the bot
        // difficulty level.
        dataJson.AddField("soloMpGameObj", PSUtil.StringifyInnerJsons(GetMultiPlayerGameObject()));
        //loggedIn InstantBotSoloPlay dude will start soloSeries and in the end we need to create a new solo game for prior soloseries player
        if (GameId.Contains("nogid")) {
            syncJson.AddField("a", Constants.ActionController.startSoloMpGame.ToString());
        }
        else
        {
            if (!CanAllowPlayerMove())
                return;
            if (GameOver)
            {
                syncJson.AddField("a", Constants.ActionController.completeSoloMpGame.ToString());
            }
            else
            {
                syncJson.AddField("a", Constants.ActionController.updateSoloMpGame.ToString());
            }
        }
        syncJson.AddField("c", Constants.NetworkController.mpGame.ToString());
        syncJson.AddField("d", dataJson);
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        // When SyncFlag is false, the request is built but not sent.
        if (MultiplayerGameDataManager.instance.SyncFlag)
        {
            conn.SendRequest(Constants.GAME_SERVER, syncJson, true);
        }
    }

    /// <summary>
    /// Restores from the server reply as a non-local copy, which replaces GameId with the reply's
    /// value. Only the start action triggers tracking and re-registers the game with
    /// SoloSeriesManager under its new id.
    /// </summary>
    public override void HandleServerResponse(JSONObject responseData, Constants.ActionController actionType, int mpGameVersion = 3)
    {
        RestoreContent(responseData, 0);
        switch (actionType)
        {
            case Constants.ActionController.startSoloMpGame:
                FireGameStartTracking();
                FireBotDifficultyLevelTracking();
                SoloSeriesManager.instance.SetActiveGameId(this);
                break;
            case Constants.ActionController.updateSoloMpGame:
                break;
            case Constants.ActionController.completeSoloMpGame:
                break;
        }
        IsSyncInProgress = false;
    }
    
    /// <summary>
    /// Every move is accepted in solo games.
    /// </summary>
    public override bool AllowSelectedMove(Move m)
    {
        return true;
    }

    /// <summary>
    /// Simulated games take their own level path. Otherwise the 1-based bot level becomes a 0-based
    /// Game.LEVEL, so level 1 maps to enum value 0.
    /// </summary>
    public override Game.LEVEL FetchPlayerLevel()
    {
        if (GameSimulationType != GameSimulationTypeEnum.NONE)
        {
            return FetchPlayerLevelForSimulatedGame();
        }
        int botDifficultyLevel = SoloSeriesManager.instance.GetBotDifficultyLevel() - 1;
        return (Game.LEVEL)botDifficultyLevel;
    }

    public override void GenerateGridSlotsRowMap()
    {
        int globalLevelIndex = SoloSeriesManager.instance.GetActiveGameLevel() - 1;
        // Does nothing while no active level is set, which gives an index of -1.
        if (globalLevelIndex > -1)
        {
            for (int row = 0; row < 5; row++)
            {
                // Draws each row's slot count between that row's Min and Max for the level,
                // passing Max + 1 as the upper argument.
                gridRowSlotsMap[row] = PSUtil.GetRandomIntInRange(MinSlotsPerRow[row][globalLevelIndex],
                    MaxSlotsPerRow[row][globalLevelIndex] + 1);
            }
        }
    }

    public override void CalculateFixedParams(Game.LEVEL level)
    {
        // The tuning values are percentages; for example, 35 becomes 0.35.
        minRange = RuntimeWrapper.SoloSeriesDifficultyTuning[level].minRange / 100f;
        maxRange = RuntimeWrapper.SoloSeriesDifficultyTuning[level].maxRange / 100f;
        bingoRange = RuntimeWrapper.SoloSeriesDifficultyTuning[level].bingoRange / 100f;

        // Only in the bot's first round (round 0) does a random draw below bingoRange set
        // playBingo. This method never sets playBingo back to false.
        if (OpponentPlayer != null && OpponentPlayer.LastPlayedMove != null &&
            OpponentPlayer.LastPlayedMove.PlayerRoundNo == 0)
        {
            //This is the first round, we assign probability of playing at least one bingo to the bot round 1
            double roundOneBonusProbability = PSUtil.GetRandomDouble();
            if (roundOneBonusProbability < bingoRange)
            {
                playBingo = true;
            }
        }
    }

    /// <summary>
    /// Captures the end-of-game tracking at creation time; the resign-or-freeze tag comes only from
    /// a fourth argument, and is null if that argument is not a string.
    /// </summary>
    private void StoreGameOverTracking(params object[] trackArgs)
    {
        string resignOrFreeze = "";
        if (trackArgs.Length == 4)
        {
            resignOrFreeze = trackArgs[3] as string;
        }
        _soloMpGameOverTracking = new Tracking();
        _soloMpGameOverTracking.K = "game";
        _soloMpGameOverTracking.P = GetGameIdForTracking();
        _soloMpGameOverTracking.C = "end";
        _soloMpGameOverTracking.O = "solo_series";
        _soloMpGameOverTracking.S = resignOrFreeze;
    }

    /// <summary>
    /// The result comes from the game status first, then falls back to the completion type. Decline
    /// outcomes still set a result, but leave typeOfLoss empty. The game id is recomputed by
    /// GetGameIdTrackingForGameOver instead of using the stored P value.
    /// </summary>
    public override void FireGameOverTracking()
    {
        string typeOfLoss = "";
        string result = "";
        if (CurrentPlayer.GameStatus == GameStates.GameWonState)
        {
            result = "won";
        }
        else if (CurrentPlayer.GameStatus == GameStates.GameLostState)
        {
            result = "lost";
        }

        if (string.IsNullOrEmpty(result))
        {
            if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON ||
                CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
                CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_DECLINE ||
                CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT)
            {
                result = "won";
            }
            else if (CurrentPlayer.GameCompletionStatus == GameCompletionType.LOST ||
                     CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN ||
                     CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_DECLINE ||
                     CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
            {
                result = "lost";
            }
        }
        
        if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON ||
            CurrentPlayer.GameCompletionStatus == GameCompletionType.LOST)
        {
            typeOfLoss = "finish";
        }
        else if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
                 CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN)
        {
            typeOfLoss = "resign";
        }
        else if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT ||
                 CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
        {
            typeOfLoss = "forfeit";
        }
        if (_soloMpGameOverTracking != null)
        {
            Track.TrackCounter(_soloMpGameOverTracking.K, GetGameIdTrackingForGameOver(),
                                    _soloMpGameOverTracking.C, _soloMpGameOverTracking.O,
                                    typeOfLoss, result, _soloMpGameOverTracking.S, "", "");
        }
        else
        {
            Track.TrackCounter("game", GetGameIdTrackingForGameOver(),
                "end", "solo_series",
                typeOfLoss, result, GetOpponentRefIdForTracking());
        }
        GameOverTrackingSent = true;
    }

    /// <summary>
    /// Same result and loss-type rules as FireGameOverTracking, but sent as "end_temp" with the
    /// current level id. It returns without setting the sent flag when either player is missing.
    /// </summary>
    protected override void FireGameOverTempTracking()
    {
        string typeOfLoss = "";
        string result = "";
        if (CurrentPlayer == null || OpponentPlayer == null)
        {
            return;
        }
        if (CurrentPlayer.GameStatus == GameStates.GameWonState)
        {
            result = "won";
        }
        else if (CurrentPlayer.GameStatus == GameStates.GameLostState)
        {
            result = "lost";
        }

        if (string.IsNullOrEmpty(result))
        {
            if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON ||
                CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
                CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_DECLINE ||
                CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT)
            {
                result = "won";
            }
            else if (CurrentPlayer.GameCompletionStatus == GameCompletionType.LOST ||
                     CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN ||
                     CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_DECLINE ||
                     CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
            {
                result = "lost";
            }
        }

        if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON ||
            CurrentPlayer.GameCompletionStatus == GameCompletionType.LOST)
        {
            typeOfLoss = "finish";
        }
        else if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
                 CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN)
        {
            typeOfLoss = "resign";
        }
        else if (CurrentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT ||
                 CurrentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
        {
            typeOfLoss = "forfeit";
        }
        if (_soloMpGameOverTracking != null)
        {
            Track.TrackCounter(_soloMpGameOverTracking.K, GetGameIdForTracking(), "end_temp",
                _soloMpGameOverTracking.O,
                typeOfLoss, result, _soloMpGameOverTracking.S);
        }
        else
        {
            Track.TrackCounter("game", GetGameIdForTracking(), "end_temp", "solo_series",
                typeOfLoss, result, GetOpponentRefIdForTracking());
        }
        GameOverTempTrackingSent = true;
    }

    /// <summary>
    /// Rewrites the underscore-split GameId for tracking; the second part, the opponent, is
    /// dropped. For example, "u1_b7_nogid_99" at level 2 becomes "i_u1_-SOLOPLAY-_2_nogid_99". A
    /// three-part id omits the last segment, and any other part count returns GameId unchanged.
    /// Empty parts from doubled underscores are not counted.
    /// </summary>
    public override string GetGameIdForTracking()
    {
        StringBuilder gameIdSb = new StringBuilder();
        string[] ids = GameId.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
        if (ids.Length == 3)
        {
            gameIdSb.Append("i_");
            gameIdSb.Append(ids[0]);
            gameIdSb.Append("_");
            gameIdSb.Append("-SOLOPLAY-_");
            gameIdSb.Append(SoloSeriesManager.instance.GetActiveGameLevel());
            gameIdSb.Append("_");
            gameIdSb.Append(ids[2]);
        }
        else if (ids.Length == 4)
        {
            gameIdSb.Append("i_");
            gameIdSb.Append(ids[0]);
            gameIdSb.Append("_");
            gameIdSb.Append("-SOLOPLAY-_");
            gameIdSb.Append(SoloSeriesManager.instance.GetActiveGameLevel());
            gameIdSb.Append("_");
            gameIdSb.Append(ids[2]);
            gameIdSb.Append("_");
            gameIdSb.Append(ids[3]);
        }
        else
        {
            gameIdSb.Append(GameId);
        }
        return gameIdSb.ToString();
    }

    public string GetGameIdTrackingForGameOver()
    {
        int totalGamesToPlay = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        // When the level is within the series length, the game is WON and the series is not
        // complete, the reported level is one lower. For example, level 3 of 5 after a win gives
        // 2.
        if (activeGameLevel <= totalGamesToPlay)
        {
            GameCompletionType gameCompletionType = DetermineGameCompletionType();
            if (gameCompletionType == GameCompletionType.WON && !SoloSeriesManager.instance.IsSoloSeriesComplete())
            {
                activeGameLevel -= 1;
            }
        }

        StringBuilder gameIdSb = new StringBuilder();
        string[] ids = GameId.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
        if (ids.Length == 3)
        {
            gameIdSb.Append("i_");
            gameIdSb.Append(ids[0]);
            gameIdSb.Append("_");
            gameIdSb.Append("-SOLOPLAY-_");
            gameIdSb.Append(activeGameLevel);
            gameIdSb.Append("_");
            gameIdSb.Append(ids[2]);
        }
        else if (ids.Length == 4)
        {
            gameIdSb.Append("i_");
            gameIdSb.Append(ids[0]);
            gameIdSb.Append("_");
            gameIdSb.Append("-SOLOPLAY-_");
            gameIdSb.Append(activeGameLevel);
            gameIdSb.Append("_");
            gameIdSb.Append(ids[2]);
            gameIdSb.Append("_");
            gameIdSb.Append(ids[3]);
        }
        else
        {
            gameIdSb.Append(GameId);
        }
        return gameIdSb.ToString();
    }

    private void FireBotDifficultyLevelTracking()
    {
        Track.TrackCounter("bot_level", GetGameIdForTracking(), "",
              "", "solo_series", SoloSeriesManager.instance.GetBotDifficultyLevel().ToString(),
                UserWrapper.Instance.SyncId, "", "");
    }

    public override JSONObject GetMultiPlayerGameObject(bool localCopy = false, bool AsOpponent = false, bool tofetch = false)
    {
        JSONObject mpJson = base.GetMultiPlayerGameObject(localCopy, AsOpponent, tofetch);
        // Stored as a string; RestoreContent reads it back with TryParse.
        mpJson.AddField(SOLO_BOT_DIFFICULTY_LEVEL, _soloBotDifficultyLevel.ToString());
        return mpJson;
    }

    /// <summary>
    /// Callers pass three or four arguments: user type, request type, opponent type, then an
    /// optional interaction type. Empty values fall back to the opponent tracking id and "solo".
    /// </summary>
    public override void FireTempGameStartTracking(params object[] trackArgs)
    {
        string userType = "";
        string requestType = "";
        string opponentTypeStr = "";
        string interactionType = "";
        if (trackArgs.Length <= 4)
        {
            userType = trackArgs[0] as string;
            requestType = trackArgs[1] as string;
            opponentTypeStr = trackArgs[2] as string;
        }

        if ( trackArgs.Length == 4)
        {
            interactionType = trackArgs[3] as string;
        }
        ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(GetOpponentRefId());

        if (string.IsNullOrEmpty(interactionType))
        {
            interactionType = GetOpponentRefIdForTracking();
        }

        if (string.IsNullOrEmpty(opponentTypeStr))
        {
            opponentTypeStr = "solo";
        }

        // Opponent status is "1" only when a profile exists and reports being online; otherwise it
        // is "0".
        string opponentStatus = (opponentProfile != null && opponentProfile.IsOnline()) ? "1" : "0";
        Track.TrackCounter("game", GetGameIdForTracking(), "start_temp",
                userType, requestType, opponentTypeStr, interactionType,opponentStatus);
    }

    public override void FireGameStartTracking()
    {
        // Uses the start tracking saved with the game when present; otherwise sends fixed
        // solo-series values.
        if (GameStartTracking != null)
        {
            Track.TrackCounter(GameStartTracking.K, GetGameIdForTracking(),
                                GameStartTracking.C, GameStartTracking.O,
                                GameStartTracking.F, GameStartTracking.G,
                                GameStartTracking.S, GameStartTracking.Co);

            //Sends the logged in player's level
            if (Game.GameInstance != null && Bot)
            {
                Track.TrackCounter("bot_level", GetGameIdForTracking(), "", Game.GameInstance.PlayerLevel.ToString(), GameStartTracking.G, GetOpponentRefIdForTracking(), CurrentPlayer.PlayerId);
            }
        }
        else
        {
            string opponentRefId = GetOpponentRefId();
            ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(opponentRefId);

            string activeGameIdType = "solo";
            string opponentTypeStr = GetOpponentRefIdForTracking();
            string opponentStatus = (opponentProfile != null && opponentProfile.IsOnline()) ? "1" : "0";
            Track.TrackCounter("game", GetGameIdForTracking(), "start", "solo_series", "main", activeGameIdType, opponentTypeStr, opponentStatus);

            //Sends the logged in player's level
            if (Game.GameInstance != null && Bot)
            {
                Track.TrackCounter("bot_level", GetGameIdForTracking(),
                                            "", Game.GameInstance.PlayerLevel.ToString(),
                                            "solo", opponentTypeStr, CurrentPlayer.PlayerId);
            }
        }

        // Any bot game type other than the default also logs the opponent's rack. Round numbers
        // are sent one-based, so round 0 is reported as "1".
        if (GetBotGameType != default(BotGameType))
        {
            string instantBSPortalTap = "instant_bot";
            Track.TrackCounter("game", GetGameIdForTracking(), 
                "rack_assign", (OpponentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(),
                OpponentPlayer.Rack, "", instantBSPortalTap);
       }

        Track.TrackCounter("game", GetGameIdForTracking(), "rack_assign", 
            (CurrentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(),
            CurrentPlayer.Rack, "", GetOpponentRefIdForTracking());
    }

    /// <summary>
    /// Turns the bot's id into "&lt;first part&gt;_&lt;level&gt;". After the marker replacement and
    /// sanitizing, the first underscore-separated part is kept; for example, "abc_def" at level 4
    /// gives "abc_4".
    /// </summary>
    public override string GetOpponentRefIdForTracking()
    {
        StringBuilder sb = new StringBuilder();
        String opponentId = OpponentPlayer.PlayerId;
        opponentId = opponentId.Replace("%SOLOBOT%^", "%SOLOPLAY%_");
        opponentId = Util.SanitizeBotRefIdForTracking(opponentId);
        string[] ids = opponentId.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
        sb.Append(ids[0]);
        sb.Append("_");
        sb.Append(SoloSeriesManager.instance.GetActiveGameLevel());
        return sb.ToString();
    }
}
