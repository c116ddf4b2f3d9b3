/*
 * Keeps a two-player word game in step with its server and builds its score-multiplier board. A
 * move is recorded in the player's last-move record and score tables, then flagged for the UI and
 * for tracking; SyncToServer then packs the game state into a request, and HandleServerResponse
 * restores the reply and clears IsSyncInProgress. Board setup happens in InitGridAndLetterBag,
 * which needs RoundNo and both players in place: it fills the shared letter bag, builds GridData
 * for the board type, then deals the racks. Random boards are built by collecting multipliers per
 * row in rowScoreMultiplierMap and then laying each row out as a string of digits in
 * FormulateGridData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class MultiPlayerGame : IComparable<MultiPlayerGame>, IEqualityComparer<MultiPlayerGame>,
    Appccelerate.StateMachine.Persistence.IStateMachineSaver<StateMachine.StateMachineManager.GameStates, StateMachine.StateMachineManager.Events>,
    Appccelerate.StateMachine.Persistence.IStateMachineLoader<StateMachine.StateMachineManager.GameStates, StateMachine.StateMachineManager.Events>
{
    /// <summary>
    /// Asks PSGameUtil to save the content held by mpGameDataManager; nothing about this game is
    /// passed directly.
    /// </summary>
    public void SaveGame()
    {
        PSGameUtil.RequestSaveContent(mpGameDataManager);
    }

    public void SyncLastPlayedMove(PlayerType type = PlayerType.PLAYER, MoveType moveType = MoveType.PLAY, string wordPlayed = "",
        int rowNo = -1, int wordScore = -1)
    {
        // Without both players there is nothing to update, so the move is dropped silently.
        if (CurrentPlayer == null || OpponentPlayer == null)
        {
            return;
        }

        // Accepting a game stamps the time and the move type for the local player but does not
        // advance PlayerRoundNo or touch scores.
        if (moveType == MoveType.ACCEPTGAME && type == PlayerType.PLAYER)
        {
            LastPlayed = PSUtil.GetCurrentTimestamp();
            LastPlayedBy = UserWrapper.Instance.SyncId;

            CurrentPlayer.LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp();
            CurrentPlayer.LastPlayedMove.LastMoveType = moveType;
            UpdateRowToTicketStatusMap();
        }
        else
        {
            var player = type == PlayerType.PLAYER ? CurrentPlayer : OpponentPlayer;
            var lastMove = type == PlayerType.PLAYER ? CurrentPlayer.LastPlayedMove : OpponentPlayer.LastPlayedMove;
            // A negative row number stands for a move with no board row, and it is scaled by
            // roundNo + 1 so that each round gets its own key; for example -1 with roundNo 2
            // becomes -3.
            rowNo = rowNo < 0 ? rowNo * (roundNo + 1) : rowNo;

            // The move is applied only if this row is not already in playerMoves and the stored
            // move count equals PlayerRoundNo, so syncing the same move a second time does not
            // record it twice or skip a round.
            if (lastMove != null && !player.playerMoves.ContainsKey(rowNo) &&
                player.playerMoves.Count == lastMove.PlayerRoundNo)
            {
                lastMove.LastMoveType = moveType;
                if (lastMove.PlayerRoundNo >= 0 && lastMove.PlayerRoundNo < MAX_NO_OF_ROUNDS && moveType != MoveType.RESIGN) // max 5 rounds
                {
                    lastMove.LastWordPlayed = wordPlayed;
                    lastMove.LastRowPlayed = rowNo;
                    // The slot flagged here is the one before the increment, and it is the same
                    // index PlayerRoundNo - 1 that CheckForReflection and IsReflectedOnUI read
                    // afterwards.
                    lastMove.ReflectedOnUi[lastMove.PlayerRoundNo] = false;
                    lastMove.PlayerRoundNo++;
                    lastMove.RoundsPerMove = 1;
                    // This is taken after the increment, so the scores are stored under a 1-based
                    // round number; for example, the first move stores round 1.
                    int playerRoundNo = lastMove.PlayerRoundNo;
                    int calculatedScore = CalculateRowScore(wordPlayed, rowNo, type);
                    // For a bot opponent, the score of the move the bot chose replaces the score
                    // worked out from the row.
                    if (Bot && SelectedMove != null && type != PlayerType.PLAYER)
                    {
                        calculatedScore = SelectedMove.CalculatedScore;
                    }

                    // Swap counters are per round, so each recorded word resets them.
                    player.NoofSwapsUsed = 0;
                    player.NoOfW2ESwapsUsedPerRound = 0;
                    player.UpdatePlayerMovesScores(rowNo, wordPlayed, calculatedScore, playerRoundNo);
                    if (type == PlayerType.PLAYER && !string.IsNullOrEmpty(wordPlayed))
                    {
                        CurrentPlayer.TimeOutCounter = 0;
                    }
                }
            }

            // The opponent's record is written back and LastPlayedBy moves to the opponent; a bot
            // also gets its online status refreshed.
            if (type == PlayerType.OPPONENT)
            {
                OpponentPlayer.LastPlayedMove = lastMove;
                LastPlayedBy = OpponentPlayer.PlayerId;
                OpponentPlayer.LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp();
                if (Bot)
                {
                    if (ProfileManager.profileManager != null)
                    {
                        ProfileManager.profileManager.UpdateBotOnlineStatus(OpponentPlayer.PlayerId);
                    }
                }
            }
            else
            {
                // On a local move, both animation timestamps are set to 0, and a key is added if
                // it is missing so that later lookups find it.
                if (TimeStampDictionary.ContainsKey(TimeStamps.LastOpponentWordFormedAnimationShownTs))
                {
                    TimeStampDictionary[TimeStamps.LastOpponentWordFormedAnimationShownTs] = 0;
                }
                else
                {
                    TimeStampDictionary.Add(TimeStamps.LastOpponentWordFormedAnimationShownTs, 0);
                }

                CurrentPlayer.LastPlayedMove = lastMove;
                LastPlayedBy = UserWrapper.Instance.SyncId;
                // This runs before CurrentPlayer.LastPlayedTimeStamp is refreshed, so the cooldown
                // check measures time since the player's previous move.
                CheckAndSetSendSilentNotif();
                CurrentPlayer.LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp();
                if (TimeStampDictionary.ContainsKey(TimeStamps.LastRoundMultiplierAnimationShownTs))
                {
                    TimeStampDictionary[TimeStamps.LastRoundMultiplierAnimationShownTs] = 0;
                }
                else
                {
                    TimeStampDictionary.Add(TimeStamps.LastRoundMultiplierAnimationShownTs, 0);
                }
                UpdateRowToTicketStatusMap(true);
            }

            // RoundNo moves forward only once both players have played the same number of rounds.
            if (CurrentPlayer.LastPlayedMove.PlayerRoundNo == OpponentPlayer.LastPlayedMove.PlayerRoundNo)
            {
                RoundNo = CurrentPlayer.LastPlayedMove.PlayerRoundNo;
            }

            LastPlayed = PSUtil.GetCurrentTimestamp();
            // A skip by the local player is tracked with a score of "0".
            if (moveType == MoveType.SKIP && type == PlayerType.PLAYER)
            {
                SendMoveTracking(lastMove, 0.ToString());
            }
            SendMoveDebugTracking(type);
            CheckAndUpdateBestWordFormed(type, player, rowNo, wordScore, wordPlayed);
        }
    }

    /// <summary>
    /// Keeps the player's highest-scoring word; the row must already have a score in playerScores,
    /// or nothing changes.
    /// </summary>
    private void CheckAndUpdateBestWordFormed(PlayerType type, PlayerMetaData player, int rowNo, int wordScore, string wordPlayed)
    {
        if (player.playerScores == null || player.playerScores.Count == 0 || !player.playerScores.ContainsKey(rowNo))
        {
            return;
        }

        bool updateBestWord = false;
        int latestWordScore = wordScore;
        if (type == PlayerType.PLAYER)
        {
            // The local player's score is read back from the stored string, and a failed parse
            // yields 0; the opponent uses the wordScore argument, which defaults to -1.
            int.TryParse(player.playerScores[rowNo], out int latestWordScoreParsed);
            latestWordScore = latestWordScoreParsed;
        }
        // The first scored word is always stored; after that, only a strictly higher score
        // replaces it, so a tie keeps the earlier word.
        if (player.BestWordFormed == null)
        {
            player.BestWordFormed = new BestWord();
            updateBestWord = true;
        }
        else
        {
            if (player.BestWordFormed.score < latestWordScore)
            {
                updateBestWord = true;
            }
        }
        if (updateBestWord)
        {
            player.BestWordFormed.score = latestWordScore;
            player.BestWordFormed.rowIndex = rowNo;
            player.BestWordFormed.word = wordPlayed;
        }
    }

    private void SendMoveDebugTracking(PlayerType type)
    {
        // A value of 0 for LastPlayedTimeStampTracking turns this debug tracking off.
        if (RuntimeWrapper.LastPlayedTimeStampTracking == 0 || CurrentPlayer == null || OpponentPlayer == null)
        {
            return;
        }
        // Local moves report the opponent reference; opponent moves are tracked only in bot games,
        // tagged by bot kind.
        if (type == PlayerType.PLAYER)
        {
            Track.TrackCounter("debug", GetGameIdForTracking(), LAST_PLAYED_TIMESTAMP, CurrentPlayer.LastPlayedTimeStamp.ToString(), "", "", GetOpponentRefIdForTracking(), "", "");
            return;
        }

        if (Bot)
        {
            string gamePayload = "";
            if (_botGameType == BotGameType.BOT_INSTANT)
            {
                gamePayload = "instant_bot";
            }
            else
            {
                gamePayload = "multi_bot";
            }

            // SOLO_BOT overrides the instant or multi tag chosen just above.
            if (GetGameType == GameType.SOLO_BOT)
            {
                gamePayload = "solo_series";
            }

            Track.TrackCounter("debug", GetGameIdForTracking(), LAST_PLAYED_TIMESTAMP, CurrentPlayer.LastPlayedTimeStamp.ToString(), "", "", gamePayload, "", "");
        }
    }

    /// <summary>
    /// Decides whether the next turn push is sent silently; it is reset to false on each call and
    /// then set by either rule below.
    /// </summary>
    private void CheckAndSetSendSilentNotif()
    {
        SendSilentPushNotif = false;
        // Silent when the current player also made the last move within the cooldown, which is
        // multiplied by 60 before it is compared with the timestamp difference.
        if ((LastPlayedBy == CurrentPlayer.PlayerId) &&
            (PSUtil.GetCurrentTimestamp() - CurrentPlayer.LastPlayedTimeStamp <
            (RuntimeWrapper.TurnNotifCooldown.cooldown * 60)))
        {
            SendSilentPushNotif = true;
        }

        // When this experiment value is 1, every push is silent, whatever the cooldown says.
        if (Experiments.NotificationsOptsV2 == 1)
        {
            SendSilentPushNotif = true;
        }

    }

    /// <summary>
    /// Returns true when the local player's latest round has not yet been shown on the UI; it
    /// returns false before any round has been played.
    /// </summary>
    public bool CheckForReflection()
    {
        if (CurrentPlayer != null &&
            CurrentPlayer.LastPlayedMove != null &&
            CurrentPlayer.LastPlayedMove.PlayerRoundNo > 0)
        {
            return !CurrentPlayer.LastPlayedMove.ReflectedOnUi[CurrentPlayer.LastPlayedMove.PlayerRoundNo - 1];
        }

        return false;
    }

    /// <summary>
    /// Reports whether the last move of the given side has been shown on the UI; with either player
    /// missing, it reports true so callers do nothing.
    /// </summary>
    public bool IsReflectedOnUI(PlayerType type = PlayerType.OPPONENT)
    {
        if (CurrentPlayer == null || OpponentPlayer == null)
        {
            return true;
        }

        var lastMove = type == PlayerType.OPPONENT ? OpponentPlayer.LastPlayedMove : CurrentPlayer.LastPlayedMove;
        // The round index comes from the other side's record, so the check looks at the move that
        // matches the round the viewer has reached.
        var round = type == PlayerType.OPPONENT ? CurrentPlayer.LastPlayedMove.PlayerRoundNo : OpponentPlayer.LastPlayedMove.PlayerRoundNo;
        // A skipped turn with both players level on rounds always counts as not yet shown.
        if (lastMove.SkipTurn && CurrentPlayer.LastPlayedMove.PlayerRoundNo == OpponentPlayer.LastPlayedMove.PlayerRoundNo)
        {
            return false;
        }

        // An index outside ReflectedOnUi, or round 0, is treated as already shown.
        if (lastMove.ReflectedOnUi.Count > round && round > 0)
        {
            return lastMove.ReflectedOnUi[round - 1];
        }
        return true;
    }

    /// <summary>
    /// Helps us to determine whether we can apply the new mp_game version or not
    /// Determines based on the version of both the players
    /// </summary>
    public bool CanApplyNewMpGameVersion()
    {
        // Both players must be on version 3 or higher; otherwise the older payload format is used.
        if (CurrentPlayer.Version < 3 ||
            OpponentPlayer.Version < 3)
        {
            return false;
        }
        else if (Bot)
        {
            return true;
        }

        return true;
    }

    public virtual void SyncToServer(bool forceSync = false, bool AsOpponent = false, bool tofetch = false)
    {

        // A sync already in flight blocks a new one; HandleServerResponse clears the flag.
        if (IsSyncInProgress) return;
        string isNewVersion = "";
        IsSyncInProgress = true;
        JSONObject requestObj = new JSONObject();
        JSONObject jobj = new JSONObject();
        // In the V2 format the game object is nested as a stringified field, and each action name
        // gets a "V2" suffix; otherwise the game object itself is the payload.
        if (CanApplyNewMpGameVersion())
        {
            jobj.AddField("MpGameObj", PSUtil.StringifyInnerJsons(GetMultiPlayerGameObject(false, AsOpponent, tofetch)));
            isNewVersion = "V2";
        }
        else
        {
            jobj = GetMultiPlayerGameObject(false, AsOpponent, tofetch);
        }
        // A game id containing "nogid" has not been created on the server yet, so the start action
        // is sent.
        if (_gameId.Contains("nogid"))
        {
            requestObj.AddField("a", Constants.ActionController.start.ToString() + isNewVersion);
        }
        else
        {
            // For an existing game, no request is built when CanAllowPlayerMove refuses the move.
            if (!CanAllowPlayerMove())
            {
                return;
            }
            if (gameOver)
            {
                requestObj.AddField("a", Constants.ActionController.completeGame.ToString() + isNewVersion);
            }
            else
            {
                requestObj.AddField("a", Constants.ActionController.updateGame.ToString() + isNewVersion);
                // Push notification metadata is added only to plain updates, not to the start or
                // complete actions.
                AddPushNotifMeta(jobj, Constants.ActionController.updateGame);
            }
        }

        requestObj.AddField("c", Constants.NetworkController.mpGame.ToString());

        // pack the JSON obj to send as dictionary

        requestObj.AddField("d", jobj);
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        // With SyncFlag off, the request is built but never sent.
        if(!MultiplayerGameDataManager.instance.SyncFlag)
        {
            return;
        }
        conn.SendRequest(Constants.GAME_SERVER, requestObj, true);

    }

    /// <summary>
    /// Adds the opponent-facing push fields to an update payload, choosing the kind of message from
    /// who is ahead in rounds.
    /// </summary>
    private void AddPushNotifMeta(JSONObject jobj, Constants.ActionController action)
    {
        if (action == Constants.ActionController.updateGame)
        {
            // Accepting a game does not notify the opponent.
            var sendPush = CurrentPlayer.LastPlayedMove.LastMoveType != MoveType.ACCEPTGAME;
            MultiPlayerGamePushNotifType notifType = MultiPlayerGamePushNotifType.laggingTurnNotif;
            // Leading means the local player has more rounds played than the opponent; when level
            // or behind, the lagging message is used and the silent flag is cleared.
            if (CurrentPlayer.LastPlayedMove.PlayerRoundNo > OpponentPlayer.LastPlayedMove.PlayerRoundNo)
            {
                notifType = MultiPlayerGamePushNotifType.leadingTurnNotif;
            }
            else
            {
                notifType = MultiPlayerGamePushNotifType.laggingTurnNotif;
                SendSilentPushNotif = false;
            }
            var pushNotifMeta = new MultiPlayerGamePushNotifMeta(notifType, this, SendSilentPushNotif, sendPush);
            // When no profile is cached, a fallback is built from the opponent's stored id,
            // Facebook id and name, so the name substitution below still has a value.
            ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(OpponentPlayer.PlayerId, false);
            if (opponentProfile == null)
            {
                opponentProfile = new ProfileData(OpponentPlayer.PlayerId, OpponentPlayer.PlayerFacebookId,
                    OpponentPlayer.PlayerName, 3);
            }

            // Opponents whose MpGamePushNotifVersion is 0 get an empty metadata string instead of
            // the serialized object.
            jobj.AddField(PUSH_NOTIF_META, opponentProfile.MpGamePushNotifVersion == 0 ? "" : PSUtil.StringifyInnerJson(new JSONObject(
                Newtonsoft.Json.JsonConvert.SerializeObject(pushNotifMeta))));
            jobj.AddField(SEND_PUSH_NOTIF, sendPush.ToString());
            jobj.AddField(IOS_NOTIF_MESSAGE, pushNotifMeta.Message.Replace("%NAME%", Util.GetFirstName(opponentProfile.Name)));
        }


    }

    /// <summary>
    /// Sets Bot from the response as a side effect; version 3 sends the flag as text, which
    /// Boolean.Parse expects to be "True" or "False".
    /// </summary>
    protected bool CanOverrideLocalData(JSONObject obj, Constants.ActionController actionType, int mpGameVersion)
    {
        if (mpGameVersion == 3)
        {
            Bot = Boolean.Parse(obj.GetField(BOT_GAME).str);
        }
        else
        {
            Bot = obj.GetField(BOT_GAME).b;
        }
        // Non-bot games, and any fetch or open-games action, take the server data; for bot games,
        // start, update and complete replies do not override local data.
        if (!Bot ||
            actionType == Constants.ActionController.fetchGame ||
            actionType == Constants.ActionController.openGames ||
            actionType == Constants.ActionController.openGamesV2 ||
            actionType == Constants.ActionController.fetchGameV2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Restores the game from the reply first, so the tracking below sees the updated gameOver
    /// state.
    /// </summary>
    public virtual void HandleServerResponse(JSONObject responseData, Constants.ActionController actionType, int mpGameVersion = 3)
    {
        RestoreContent(responseData, 0, mpGameVersion, false, CanOverrideLocalData(responseData, actionType, mpGameVersion));
        //Handle the state after syncing
        switch (actionType)
        {
            case Constants.ActionController.start:
            case Constants.ActionController.startV2:
                FireGameStartTracking();
                FireGameboardVariationTracking();
                break;

            case Constants.ActionController.updateGame:
            case Constants.ActionController.updateGameV2:
                {
                    // Game-over tracking is fired only while gameOverTrackingSent is false.
                    if (gameOver && !gameOverTrackingSent)
                    {
                        FireGameOverTracking();
                    }
                }
                break;

            case Constants.ActionController.completeGame:
            case Constants.ActionController.completeGameV2:
                {
                    if (gameOver && !gameOverTrackingSent)
                    {
                        FireGameOverTracking();
                    }
                }
                break;
        }



        IsSyncInProgress = false;
    }

    private void FireGameboardVariationTracking()
    {
        Track.TrackCounter("game", GetGameIdForTracking(), "board_variation", _gridType.ToString(), "", "", "", "", "");
    }

    /// <summary>
    /// All the variables required for MP game to function has to initialized here
    /// </summary>
    public virtual void InitGridAndLetterBag(bool useHardCodedRack = true)
    {
        // The letter bag is sized from the round count, which is one more than the zero-based
        // RoundNo.
        int mpRounds = RoundNo + 1;

        LBag = new LetterBag(mpRounds);

        // Both players draw from the same queue, which is generated only when both bags are empty,
        // so restored games keep their letters.
        if (String.IsNullOrEmpty(_currentPlayer.LetterBag) && String.IsNullOrEmpty(_opponentPlayer.LetterBag))
        {
            _currentPlayer.LetterBag = _opponentPlayer.LetterBag = LBag.MakeLetterQueue(useHardCodedRack);
            if (useHardCodedRack)
            {
                // Marks the hard-coded rack just used by stepping back one from the shared
                // InitialRacksIndex.
                CurrentPlayer.InitialRackIndex = D0TileRackData.InitialRacksIndex - 1;
            }
        }

        // The board is built only when there is no grid yet; a board type not listed here leaves
        // GridData empty.
        if (GridData == null || GridData.Count == 0)
        {
            GenerateGridSlotsRowMap();
            if (_gridType == GameboardGridType.GbDefault)
            {
                GenerateGridData();
            }
            else if (_gridType == GameboardGridType.Gb1 || _gridType == GameboardGridType.Gb2 || _gridType == GameboardGridType.Gb3)
            {
                // Boards Gb1, Gb2 and Gb3 are fixed strings decoded the same way as generated
                // ones.
                string hardCodedGrid = _hardCodedGameboardGridTypeToEncodedGridMap[_gridType];
                GridData = EncodeGrid(hardCodedGrid);
            }
            else if (_gridType == GameboardGridType.Gb4)
            {
                GenerateGridData();
            }
            else if (_gridType == GameboardGridType.Gb5 || _gridType == GameboardGridType.Gb6)
            {
                GenerateGridDataForGb5AndGb6();
            }
        }

        // Racks are dealt last because they are taken from the letter bags filled above.
        AssignRack();
    }

    /// <summary>
    /// Gives boards Gb5 and Gb6 a fixed set of multipliers per row; the order matters because
    /// GetSlotIndex places each one into the row built so far.
    /// </summary>
    private void GenerateGridDataForGb5AndGb6()
    {
        if (_gridType == GameboardGridType.Gb5)
        {
            CheckAndAddDataInGridMap(ScoreMultiplier.DL, 0);
            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 1);

            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 2);
            CheckAndAddDataInGridMap(ScoreMultiplier.DW, 2);

            CheckAndAddDataInGridMap(ScoreMultiplier.DL, 3);
            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 3);
            CheckAndAddDataInGridMap(ScoreMultiplier.TW, 3);

            CheckAndAddDataInGridMap(ScoreMultiplier.DL, 4);
            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 4);
            CheckAndAddDataInGridMap(ScoreMultiplier.TW, 4);
        }
        else if (_gridType == GameboardGridType.Gb6)
        {
            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 0);

            CheckAndAddDataInGridMap(ScoreMultiplier.DL, 1);
            CheckAndAddDataInGridMap(ScoreMultiplier.DW, 1);

            CheckAndAddDataInGridMap(ScoreMultiplier.DL, 2);
            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 2);
            CheckAndAddDataInGridMap(ScoreMultiplier.DW, 2);

            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 3);
            CheckAndAddDataInGridMap(ScoreMultiplier.DL, 3);
            CheckAndAddDataInGridMap(ScoreMultiplier.TW, 3);

            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 4);
            CheckAndAddDataInGridMap(ScoreMultiplier.DL, 4);
            // Row 4 of Gb6 receives TL twice; GetSlotIndex places the second TL at index 5 once a
            // TL digit is already in the row.
            CheckAndAddDataInGridMap(ScoreMultiplier.TL, 4);
            CheckAndAddDataInGridMap(ScoreMultiplier.TW, 4);
        }

        FormulateGridData();
    }

    /// <summary>
    /// Deals the first 7 letters of a player's bag as the rack and removes them from the bag; the
    /// bag must hold at least 7 letters, or Substring throws.
    /// </summary>
    protected virtual void AssignRack()
    {
        if (string.IsNullOrEmpty(_currentPlayer.Rack))
        {
            _currentPlayer.Rack = _currentPlayer.LetterBag.Substring(0, 7);
            _currentPlayer.LetterBag = _currentPlayer.LetterBag.Remove(0, 7);
        }

        if (string.IsNullOrEmpty(_opponentPlayer.Rack))
        {
            _opponentPlayer.Rack = _opponentPlayer.LetterBag.Substring(0, 7);
            _opponentPlayer.LetterBag = _opponentPlayer.LetterBag.Remove(0, 7);
        }
    }

    /// <summary>
    /// this function can only be called when the rack is empty for the player and there are no letters on the tray.
    /// </summary>
    public void CheckAndAssignRack(PlayerType type = PlayerType.PLAYER)
    {
        // Beyond the last round there is nothing to refill.
        if (GetLastPlayedSet(type).PlayerRoundNo > MAX_NO_OF_ROUNDS)
        {
            return;
        }
        string letterInBoard = string.Empty;
        string letterBag = CurrentPlayer.LetterBag;

        // For a bot opponent, the letters still on its tray are added back to its own bag.
        if (Bot && type == PlayerType.OPPONENT)
        {
            letterInBoard = GetRemainingCharacters();
            letterBag = OpponentPlayer.LetterBag;
        }

        letterBag += letterInBoard; // letter inside tray

        // The rack is cleared, so a later deal takes fresh letters from the saved bag.
        SaveLetterBag(letterBag, type);
        SaveRack("", type);
}

    protected void FormulateGridData()
    {
        // The mismatch is only logged; the loop below still builds exactly rows 0 to 4.
        if (rowScoreMultiplierMap.Count != 5)
        {
            PSGameUtil.LoggerError("MultiplayerGame", "GenerateGridData", "Something wrong with logic.. Please check where it is broken");
        }
        List<int> sortedKeys = new List<int>(rowScoreMultiplierMap.Keys);
        sortedKeys.Sort();

        StringBuilder gridData = new StringBuilder();
        // Each row becomes a string of one digit per slot, and rows are joined with ";"; for
        // example, a 6-slot row with DL and TW starts as four zeros, DL is inserted into them, and
        // TW is appended, giving 6 digits.
        for (int i = 0; i < 5; i++)
        {
            StringBuilder rowGrid = new StringBuilder();
            if (rowScoreMultiplierMap.ContainsKey(i))
            {
                List<int> list = rowScoreMultiplierMap[i];
                int maxSlots = GetSlotsForRow(i);
              // Filler zeros are counted so that, once every multiplier is inserted, the row has
              // exactly maxSlots digits.
              int alreadyGeneratedRows = maxSlots - list.Count;

                for(int j =0;j< alreadyGeneratedRows; j++)
                {
                    rowGrid.Append(0);
                }

                for (int j = 0; j < list.Count; j++)
                {
                    // Each multiplier is written as its enum value, and EncodeGrid reads one
                    // character per slot.
                    int index = GetSlotIndex(maxSlots, (ScoreMultiplier)list[j], rowGrid, i);
                    rowGrid.Insert(index, list[j]);
                }
            }
            else
            {
                int maxSlots = GetSlotsForRow(i);
                for (int j = 0; j < maxSlots; ++j)
                {
                    rowGrid.Append(0);
                }
            }
            gridData.Append(rowGrid);
            gridData.Append(";");
        }
        GridData = EncodeGrid(gridData.ToString());
    }

    /// <summary>
    /// Picks where a multiplier digit goes in the partly built row; Gb5 and Gb6 pin or narrow the
    /// range for TL and DL in certain rows.
    /// </summary>
    private int GetSlotIndex(int maxSlots, ScoreMultiplier scoreMultiplier, StringBuilder rowGrid, int rowIndex)
    {
        int index = PSUtil.GetRandomIntInRange(0, maxSlots);
        if (_gridType == GameboardGridType.Gb5)
        {
            if (scoreMultiplier == ScoreMultiplier.TL)
            {
                if (rowIndex == 2)// row 3
                {
                    index = PSUtil.GetRandomIntInRange(0, maxSlots - 1); // last letter should not be TL
                }
                
                if (rowIndex == 3)// row 4
                {
                    index = 4;
                }
                else if (rowIndex == 4)// row 5
                {
                    index = 5;
                }
            } else if (scoreMultiplier == ScoreMultiplier.DL)
            {
                if (rowIndex == 3 || rowIndex == 4)
                {
                    index = PSUtil.GetRandomIntInRange(0, maxSlots - 2);
                }
            }

        }
        else if (_gridType == GameboardGridType.Gb6)
        {
            if (scoreMultiplier == ScoreMultiplier.TL)
            {
                // The TL digit is looked for in the row text to tell whether this row already has
                // a TL.
                string TL = ((int)scoreMultiplier).ToString();
                if (rowIndex == 2)// row 3
                {
                    index = 3;
                }
                else if (rowIndex == 3)// row 4
                {
                    index = PSUtil.GetRandomIntInRange(0, maxSlots - 2);
                }
                else if (rowIndex == 4)// row 5
                {
                    if (rowGrid.ToString().Contains(TL)){
                        index = 5;
                    }
                    else
                    {
                        index = PSUtil.GetRandomIntInRange(0, maxSlots - 2);
                    }
                }
            }
            else if (scoreMultiplier == ScoreMultiplier.DL)
            {
                if (rowIndex == 1) // row 2
                {
                    index = PSUtil.GetRandomIntInRange(0, maxSlots - 1);
                }
                else if(rowIndex == 2) // row 3
                {
                    index = PSUtil.GetRandomIntInRange(0, maxSlots - 2);
                }
                else if(rowIndex == 3) // row 4
                {
                    index = 4;
                }
            }
        }

        // Any index past the current end is clamped to the end, and DW and TW are always appended,
        // so word multipliers sit after the letter multipliers already placed.
        if (index >= rowGrid.Length || scoreMultiplier == ScoreMultiplier.DW || scoreMultiplier == ScoreMultiplier.TW)
        {
            index = rowGrid.Length;
        }

        return index;
    }

    /// <summary>
    /// Generates Grid data for newer versions. There should be at least one DL, TL, DW, TW on the grid.
    /// each of these gets assigned multiple rows randomly.
    /// there could be more than one type in single row.
    /// </summary>
    public virtual void GenerateGridData()
    {
        // Three distinct random rows get a DL, and the loop keeps drawing until three different
        // rows have been found.
        List<int> tlRows = new List<int>();
        while (tlRows.Count < 3)
        {
            int row = GetRowsForDL();
            if (!tlRows.Contains(row))
            {
                tlRows.Add(row);
                CheckAndAddDataInGridMap(ScoreMultiplier.DL, row);
            }
        }

        List<int> dlRows = new List<int>();
        // The two rows without a DL get a TL, so every row ends up with exactly one letter
        // multiplier.
        for (int i = 0; i < 5; i++)
        {
            if (!tlRows.Contains(i))
            {
                dlRows.Add(i);
                CheckAndAddDataInGridMap(ScoreMultiplier.TL, i);
            }
        }

        // Word multipliers go at fixed rows: DW on row 2 except on Gb4, DW on row 3, and TW on row
        // 4.
        if (_gridType != GameboardGridType.Gb4)
        {
            CheckAndAddDataInGridMap(ScoreMultiplier.DW, 2);
        }
        CheckAndAddDataInGridMap(ScoreMultiplier.DW, 3);
        CheckAndAddDataInGridMap(ScoreMultiplier.TW, 4);

        FormulateGridData();
    }

    /// <summary>
    /// A negative row has no slots; Gb1 and Gb2 use their own slot tables, and every other board
    /// uses the default table.
    /// </summary>
    public int GetSlotsForRow(int rowNumber)
    {
        if (rowNumber < 0)
        {
            return 0;
        }

        if (_gridType == GameboardGridType.Gb1)
        {
            return gridRowSlotsMapGB_1[rowNumber];
        }
        else if (_gridType == GameboardGridType.Gb2)
        {
            return gridRowSlotsMapGB_2[rowNumber];
        }
        else
        {
            // default case
            return gridRowSlotsMap[rowNumber];
        }
    }


    /// <summary>
    /// Does nothing here; InitGridAndLetterBag calls it before any grid is generated, so an
    /// override can prepare slot data first.
    /// </summary>
    public virtual void GenerateGridSlotsRowMap()
    {

    }

    /// <summary>
    /// Returns a random row index, which GenerateGridData uses to pick rows for DL.
    /// </summary>
    public int GetRowsForDL()
    {
        return PSUtil.GetRandomIntInRange(0, 5);
    }

    /// <summary>
    /// Turns a ";"-separated grid string into one list of multipliers per row; each character is
    /// read as a single digit, and any non-digit becomes 0.
    /// </summary>
    private Dictionary<int, List<ScoreMultiplier>> EncodeGrid(string gridData)
    {
        var returnVal = new Dictionary<int, List<ScoreMultiplier>>();
        // Empty segments are dropped, so the row keys follow the segments that remain.
        var gridDataSplitStringList = gridData.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < gridDataSplitStringList.Length; i++)
        {
            var gridDataSplitString = gridDataSplitStringList[i];
            var list = new List<ScoreMultiplier>();
            for (int k = 0; k < gridDataSplitString.Length; k++)
            {
                int.TryParse(gridDataSplitString[k].ToString(), out int parsedValue);
                ScoreMultiplier scoreMultiplier = (ScoreMultiplier)parsedValue;
                list.Add(scoreMultiplier);
            }

            returnVal[i] = list;
        }
        return returnVal;
    }
    /// <summary>
    /// Appends the multiplier to the row's list, creating the list if needed; duplicates are kept,
    /// so a row can hold the same multiplier twice.
    /// </summary>
    public void CheckAndAddDataInGridMap(ScoreMultiplier scoreMultiplierType, int rowIndex)
    {
        var scoreMultiplierValue = (int)scoreMultiplierType;
        var list = rowScoreMultiplierMap.ContainsKey(rowIndex)
            ?
            rowScoreMultiplierMap[rowIndex]
            : new List<int>();
        list.Add(scoreMultiplierValue);
        rowScoreMultiplierMap[rowIndex] = list;
    }




}
