/*
 * Converts one multiplayer game's per-player metadata, selected moves and score-multiplier grid to
 * and from JSONObject records, and lets the game act as the persistence store for its Appccelerate
 * state machine. The writers (GetPlayerMetaJson, GetSelectedMoveJson, GetGridDataJson) store every
 * value as a string, with dictionaries flattened using "[:]" and "[*]" delimiters; the readers
 * parse those strings back. SetPlayerMetaFromJson also accepts native JSON numbers and booleans
 * when the record is not a local copy. For the state machine, only the current state is kept, in
 * CurrentPlayer.GameStatus; saving a changed state updates the data manager's lists and then
 * either syncs the game or raises completion events. History and event records are neither stored
 * nor restored, and two small helpers edit the letter bags and the bot's rack.
 */
using System;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Persistence;
using System.Collections.Generic;
using StateMachine;
using UnityEngine;

/// <summary>
/// Class for the data structure to hold a state of game
/// </summary>
public partial class MultiPlayerGame : IStateMachineSaver<StateMachineManager.GameStates, StateMachineManager.Events>,
    IStateMachineLoader<StateMachineManager.GameStates, StateMachineManager.Events>, IComparable<MultiPlayerGame>,
    IEqualityComparer<MultiPlayerGame>
{
    /// <summary>
    /// Gets the meta player from json.
    /// </summary>
    /// <returns>The meta player from json.</returns>
    /// <param name="pmd">Pmd.</param>
    /// <param name="playerMetaJson">Player meta json.</param>
    /// <param name="type">Type.</param>
    protected virtual PlayerMetaData SetPlayerMetaFromJson2(PlayerMetaData pmd, JSONObject playerMetaJson, PlayerType type, bool localCopy = false)
    {
        // Every field read below is written into this fresh object as it goes, so an exception
        // partway through returns a partly filled object: fields after the failing one keep their
        // defaults, and the error is only logged.
        var returnPmd = new PlayerMetaData();
        try
        {
            returnPmd.PlayerId = playerMetaJson.GetField(PLAYER_ID).str;
            returnPmd.PlayerFacebookId = playerMetaJson.GetField(FACEBOOK_ID).str;
            returnPmd.PlayerName = playerMetaJson.GetField(PLAYER_NAME).str;

            // This variant reads every numeric field as a string and parses it, which suits
            // records written by GetPlayerMetaJson, where all values are stored through ToString.
            int playerRound = int.Parse(playerMetaJson.GetField(PLAYER_ROUND_NO).str);
            int lastRowPlayed = int.Parse(playerMetaJson.GetField(LAST_ROW_WORD_PLAYED).str);
            int timeOutCounter = int.Parse(playerMetaJson.GetField(TIME_OUT_COUNTER).str);
            bool resignGame = false;
            bool skipTurn = false;
            int lastPlayedMoveTypeInt = 0;
            if (playerMetaJson.HasField(LAST_PLAYED_TIMESTAMP))
            {
                returnPmd.LastPlayedTimeStamp = (long.Parse(playerMetaJson.GetField(LAST_PLAYED_TIMESTAMP).str));
            }
            // A missing or zero timestamp falls back to the game's own LastPlayed value, so the
            // player never ends up with a zero last-played time.
            if (returnPmd.LastPlayedTimeStamp == 0)
            {
                returnPmd.LastPlayedTimeStamp = LastPlayed;
            }
            // Once either key is present, both keys are read together, so records are expected to
            // carry RESIGN_GAME and SKIP_TURN as a pair.
            if (playerMetaJson.HasField(RESIGN_GAME) || playerMetaJson.HasField(SKIP_TURN))
            {
                resignGame = bool.Parse(playerMetaJson.GetField(RESIGN_GAME).str);
                skipTurn = bool.Parse(playerMetaJson.GetField(SKIP_TURN).str);
            }

            if (playerMetaJson.HasField(LAST_PLAYED_MOVE_TYPE))
            {
                lastPlayedMoveTypeInt = int.Parse(playerMetaJson.GetField(LAST_PLAYED_MOVE_TYPE).str);
            }

            returnPmd.NoofSwapsUsed = int.Parse(playerMetaJson.GetField(NO_OF_SWAPS_USED).str);
            if (playerMetaJson.HasField(NO_OF_W2E_SWAPS_USED_PER_ROUND))
            {
                returnPmd.NoOfW2ESwapsUsedPerRound = int.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED_PER_ROUND).str);
                returnPmd.NoOfW2ESwapsUsed = int.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED).str);
            }
            bool isAccepted = false;
            if (playerMetaJson.HasField(ACCEPTED_GAME))
            {
                isAccepted = bool.Parse(playerMetaJson.GetField(ACCEPTED_GAME).str);
            }
            // For local copies the same string fields are parsed again. The move type is read here
            // only when neither resign nor skip is present, and the initial rack index is read
            // only on this path.
            if (localCopy)
            {
                playerRound = int.Parse(playerMetaJson.GetField(PLAYER_ROUND_NO).str);
                lastRowPlayed = int.Parse(playerMetaJson.GetField(LAST_ROW_WORD_PLAYED).str);
                returnPmd.NoofSwapsUsed = int.Parse(playerMetaJson.GetField(NO_OF_SWAPS_USED).str);
                if (playerMetaJson.HasField(NO_OF_W2E_SWAPS_USED_PER_ROUND))
                {
                    returnPmd.NoOfW2ESwapsUsedPerRound = int.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED_PER_ROUND).str);
                    returnPmd.NoOfW2ESwapsUsed = int.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED).str);
                }
                timeOutCounter = int.Parse(playerMetaJson.GetField(TIME_OUT_COUNTER).str);
                if (playerMetaJson.HasField(RESIGN_GAME) || playerMetaJson.HasField(SKIP_TURN))
                {
                    resignGame = bool.Parse(playerMetaJson.GetField(RESIGN_GAME).str);
                    skipTurn = bool.Parse(playerMetaJson.GetField(SKIP_TURN).str);
                }
                else if (playerMetaJson.HasField(LAST_PLAYED_MOVE_TYPE))
                {
                    lastPlayedMoveTypeInt = int.Parse(playerMetaJson.GetField(LAST_PLAYED_MOVE_TYPE).str);
                }

                if (playerMetaJson.HasField(ACCEPTED_GAME))
                    isAccepted = bool.Parse(playerMetaJson.GetField(ACCEPTED_GAME).str);

                if (playerMetaJson.HasField(PLAYER_INITIAL_TILE_RACK_INDEX))
                    returnPmd.InitialRackIndex = ExtensionMethod.TryParseToInt(playerMetaJson.GetField(PLAYER_INITIAL_TILE_RACK_INDEX).str);

            }

            if (playerMetaJson.HasField(GAME_START_SCREEN_VIEWED))
            {
                if (playerMetaJson.GetField(GAME_START_SCREEN_VIEWED).IsBool)
                {
                    returnPmd.IsGameStartScreenViewed = playerMetaJson.GetField(GAME_START_SCREEN_VIEWED).b;
                }
                else
                {
                    returnPmd.IsGameStartScreenViewed = bool.Parse(playerMetaJson.GetField(GAME_START_SCREEN_VIEWED).str);
                }
            }

            if (playerMetaJson.HasField(PLAYER_RESULT_SCREEN_VIEW))
            {
                returnPmd.PlayerResultScreenView = int.Parse(playerMetaJson.GetField(PLAYER_RESULT_SCREEN_VIEW).str);
            }

            if (playerMetaJson.HasField(PLAYER_RESULT_PANEL_HOMESCREEN_VIEW_TIMESTAMP))
            {
                returnPmd.PlayerResultPanelHomeScreenViewTs = long.Parse(playerMetaJson.GetField(PLAYER_RESULT_PANEL_HOMESCREEN_VIEW_TIMESTAMP).str);
            }
            //LocalCopy brings the game-start screen for the first move as well which needs to be avoided
            if (roundNo <= 1 && playerRound <= 1 && returnPmd.playerMoves.Keys.Count < 1)
            {
                //Actual Local to be always set
            }
            else
            {
                returnPmd.IsGameStartScreenViewed = true;
            }

            string lastWordPlayed = playerMetaJson.GetField(LAST_WORD_PLAYED).str;
            returnPmd.LastPlayedMove = new LastPlayedMove(lastWordPlayed, lastRowPlayed, playerRound, true);

            // The stored move type is applied first and is then overridden by the resign and skip
            // flags. Because skip is checked last, a record with both flags true ends up as
            // MoveType.SKIP.
            returnPmd.LastPlayedMove.LastMoveType = (MoveType)lastPlayedMoveTypeInt;

            if (resignGame)
            {
                returnPmd.LastPlayedMove.LastMoveType = MoveType.RESIGN;
            }
            if (skipTurn)
            {
                returnPmd.LastPlayedMove.LastMoveType = MoveType.SKIP;
            }

            returnPmd.TimeOutCounter = timeOutCounter;
            returnPmd.AcceptedGame = isAccepted;
            returnPmd.Rack = playerMetaJson.GetField(RACK).str;
            if (playerMetaJson.HasField(BACKUP_RACK))
                returnPmd.BackUpRack = playerMetaJson.GetField(BACKUP_RACK).str;
            returnPmd.LetterBag = playerMetaJson.GetField(LETTER_BAG).str;

            string playerMovesDecodeString = playerMetaJson.GetField(PLAYER_MOVES).str;
            playerMovesDecodeString.Replace("\\\"", "\"");

            // The moves, scores and row-to-round maps are rebuilt with the same "[:]" and "[*]"
            // delimiters that GetPlayerMetaJson uses to write them.
            returnPmd.playerMoves = PSUtil.ConvertStringToIntStringDictionary(playerMovesDecodeString, "[:]", "[*]");
            string playerScoresDecodeString = playerMetaJson.GetField(PLAYER_SCORES).str;
            playerScoresDecodeString.Replace("\\\"", "\"");
            returnPmd.playerScores = PSUtil.ConvertStringToIntStringDictionary(playerScoresDecodeString, "[:]", "[*]");
            string rowRoundMappingStr = playerMetaJson.GetField(ROW_ROUND_MAPPING).str;
            rowRoundMappingStr.Replace("\\\"", "\"");
            returnPmd.rowToRoundMapping = PSUtil.ConvertStringToIntIntDictionary(rowRoundMappingStr, "[:]", "[*]");

            string gameStateStr = playerMetaJson.GetField(GAME_STATUS).str;

            StateMachineManager.GameStates gameStateObj;
            // If the stored text names no GameStates member, Enum.TryParse leaves gameStateObj at
            // the enum's default (zero) value instead of throwing.
            Enum.TryParse(gameStateStr, false, out gameStateObj);
            // For the local player's server record, when an existing pmd is supplied, the status
            // already held in memory wins over the JSON. Opponent data and local copies take their
            // status and completion type from the JSON.
            if ((localCopy == false && type != PlayerType.OPPONENT) && (pmd != null))
            {
                returnPmd.GameStatus = pmd.GameStatus;
                returnPmd.GameCompletionStatus = pmd.GameCompletionStatus;
            }
            else
            {
                returnPmd.GameStatus = gameStateObj;
                GameCompletionType gameCompletionTypestatus;
                string gameCompletionTypestr = playerMetaJson.GetField(GAME_COMPLETION_STATUS).str;
                Enum.TryParse(gameCompletionTypestr, false, out gameCompletionTypestatus);
                returnPmd.GameCompletionStatus = gameCompletionTypestatus;
            }

            int version = 0;
            if (playerMetaJson.HasField(VERSION))
            {
                version = int.Parse(playerMetaJson.GetField(VERSION).str);
            }
            // Version is raised only when the stored value exceeds the new object's default; for
            // example, a stored 4 replaces a default of 0, while an absent field leaves the
            // default unchanged.
            if (version > returnPmd.Version)
            {
                returnPmd.Version = version;
            }

            if (playerMetaJson.HasField(BEST_WORD))
            {
                returnPmd.BestWordFormed = returnPmd.DeserializeBestWord(playerMetaJson.GetField(BEST_WORD).str);
            }
            // When no best word was stored, or deserialization produced null, the PlayerMetaData
            // is asked to work it out itself.
            if (returnPmd.BestWordFormed == null)
            {
                returnPmd.CheckAndSetBestWordForPlayer();
            }

            if (playerMetaJson.HasField(CURRENT_LB_ID))
            {
                int lbId = (0);
                ExtensionMethod.TryParseToInt(playerMetaJson.GetField(CURRENT_LB_ID).str, out lbId);
                returnPmd.CurrentLbId = lbId;
            }

            // The ticket maps are optional fields. Unlike the maps above, the unescaped string is
            // assigned back here before it is converted.
            if (playerMetaJson.HasField(ROW_TO_TICKET_STATUS_MAP))
            {
                string rowToTicketStatusMapString = playerMetaJson.GetField(ROW_TO_TICKET_STATUS_MAP).str;
                rowToTicketStatusMapString = rowToTicketStatusMapString.Replace("\\\"", "\"");

                returnPmd.RowToTicketStatusMap = PSUtil.ConvertStringToIntIntDictionary(rowToTicketStatusMapString, "[:]", "[*]");
            }

            if (playerMetaJson.HasField(ROW_TO_TICKET_COUNT_MAP))
            {
                string rowToTicketCountMapString = playerMetaJson.GetField(ROW_TO_TICKET_COUNT_MAP).str;
                rowToTicketCountMapString = rowToTicketCountMapString.Replace("\\\"", "\"");

                returnPmd.RowToTicketCountMap = PSUtil.ConvertStringToIntIntDictionary(rowToTicketCountMapString, "[:]", "[*]");
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "SetPlayerMetaFromJson", "Error while setting player data from local ", e);
        }
        return returnPmd;
    }

    /// <summary>
    /// Gets the meta player from json.
    /// </summary>
    /// <returns>The meta player from json.</returns>
    /// <param name="pmd">Pmd.</param>
    /// <param name="playerMetaJson">Player meta json.</param>
    /// <param name="type">Type.</param>
    protected virtual PlayerMetaData SetPlayerMetaFromJson(PlayerMetaData pmd, JSONObject playerMetaJson, PlayerType type, bool localCopy = false)
    {
        var returnPmd = new PlayerMetaData();
        try
        {
            returnPmd.PlayerId = playerMetaJson.GetField(PLAYER_ID).str;
            returnPmd.PlayerFacebookId = playerMetaJson.GetField(FACEBOOK_ID).str;
            returnPmd.PlayerName = playerMetaJson.GetField(PLAYER_NAME).str;

            // Unlike SetPlayerMetaFromJson2, this reader first takes the numbers as native JSON
            // numbers (.i) and the flags as JSON booleans (.b), which fits records that arrive
            // from the server in that form.
            int playerRound = (int)playerMetaJson.GetField(PLAYER_ROUND_NO).i;
            int lastRowPlayed = (int)playerMetaJson.GetField(LAST_ROW_WORD_PLAYED).i;
            int timeOutCounter = (int)playerMetaJson.GetField(TIME_OUT_COUNTER).i;
            bool resignGame = false;
            bool skipTurn = false;
            int lastPlayedMoveTypeInt = 0;

            if (playerMetaJson.HasField(LAST_PLAYED_TIMESTAMP))
            {
                // Local copies store the timestamp as text, so it is parsed from .str; other
                // sources carry it as a JSON number.
                if (localCopy)
                {
                    returnPmd.LastPlayedTimeStamp = long.Parse(playerMetaJson.GetField(LAST_PLAYED_TIMESTAMP).str);
                }
                else
                {
                    returnPmd.LastPlayedTimeStamp = (playerMetaJson.GetField(LAST_PLAYED_TIMESTAMP).i);
                }
            }
            // A zero timestamp, whether the field was missing or stored as 0, is replaced by the
            // game's LastPlayed value.
            if (returnPmd.LastPlayedTimeStamp == 0)
            {
                returnPmd.LastPlayedTimeStamp = LastPlayed;
            }

            // Both flags are read as JSON booleans as soon as either key exists.
            if (playerMetaJson.HasField(RESIGN_GAME) || playerMetaJson.HasField(SKIP_TURN))
            {
                resignGame = (playerMetaJson.GetField(RESIGN_GAME).b);
                skipTurn = (playerMetaJson.GetField(SKIP_TURN).b);
            }

            if (playerMetaJson.HasField(LAST_PLAYED_MOVE_TYPE))
            {
                lastPlayedMoveTypeInt = (int)playerMetaJson.GetField(LAST_PLAYED_MOVE_TYPE).i;
            }

            returnPmd.NoofSwapsUsed = (int)playerMetaJson.GetField(NO_OF_SWAPS_USED).i;
            if (playerMetaJson.HasField(NO_OF_W2E_SWAPS_USED_PER_ROUND))
            {
                returnPmd.NoOfW2ESwapsUsedPerRound = (int)playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED_PER_ROUND).i;
                returnPmd.NoOfW2ESwapsUsed = (int)playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED).i;
            }
            // Paid swaps are optional in the record and are left at the default when the field is
            // absent.
            if (playerMetaJson.HasField(NO_OF_PAID_SWAPS_USED))
            {
                returnPmd.NoOfPaidSwapsUsed = (int)playerMetaJson.GetField(NO_OF_PAID_SWAPS_USED).i;
            }
            bool isAccepted = false;
            if (playerMetaJson.HasField(ACCEPTED_GAME))
            {
                isAccepted = (playerMetaJson.GetField(ACCEPTED_GAME).b);
            }

            // Local copies were written by GetPlayerMetaJson with every value as a string, so the
            // numeric and boolean fields read above are parsed again here from .str, overriding
            // the earlier native reads.
            if (localCopy)
            {
                playerRound = int.Parse(playerMetaJson.GetField(PLAYER_ROUND_NO).str);
                lastRowPlayed = int.Parse(playerMetaJson.GetField(LAST_ROW_WORD_PLAYED).str);
                returnPmd.NoofSwapsUsed = int.Parse(playerMetaJson.GetField(NO_OF_SWAPS_USED).str);
                if (playerMetaJson.HasField(NO_OF_W2E_SWAPS_USED_PER_ROUND))
                {
                    returnPmd.NoOfW2ESwapsUsedPerRound = int.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED_PER_ROUND).str);
                    returnPmd.NoOfW2ESwapsUsed = int.Parse(playerMetaJson.GetField(NO_OF_W2E_SWAPS_USED).str);
                }
                if (playerMetaJson.HasField(NO_OF_PAID_SWAPS_USED))
                {
                    returnPmd.NoOfPaidSwapsUsed = int.Parse(playerMetaJson.GetField(NO_OF_PAID_SWAPS_USED).str);
                }
                timeOutCounter = int.Parse(playerMetaJson.GetField(TIME_OUT_COUNTER).str);
                if (playerMetaJson.HasField(RESIGN_GAME) || playerMetaJson.HasField(SKIP_TURN))
                {
                    resignGame = bool.Parse(playerMetaJson.GetField(RESIGN_GAME).str);
                    skipTurn = bool.Parse(playerMetaJson.GetField(SKIP_TURN).str);
                }
                else if (playerMetaJson.HasField(LAST_PLAYED_MOVE_TYPE))
                {
                    lastPlayedMoveTypeInt = int.Parse(playerMetaJson.GetField(LAST_PLAYED_MOVE_TYPE).str);
                }

                if (playerMetaJson.HasField(ACCEPTED_GAME))
                    isAccepted = bool.Parse(playerMetaJson.GetField(ACCEPTED_GAME).str);

                if (playerMetaJson.HasField(PLAYER_INITIAL_TILE_RACK_INDEX))
                    returnPmd.InitialRackIndex = ExtensionMethod.TryParseToInt(playerMetaJson.GetField(PLAYER_INITIAL_TILE_RACK_INDEX).str);
            }

            // The flag may be stored as a JSON boolean or as text such as "True", and both forms
            // are accepted; bool.Parse ignores case.
            if (playerMetaJson.HasField(GAME_START_SCREEN_VIEWED))
            {
                if (playerMetaJson.GetField(GAME_START_SCREEN_VIEWED).IsBool)
                {
                    returnPmd.IsGameStartScreenViewed = playerMetaJson.GetField(GAME_START_SCREEN_VIEWED).b;
                }
                else
                {
                    returnPmd.IsGameStartScreenViewed = bool.Parse(playerMetaJson.GetField(GAME_START_SCREEN_VIEWED).str);
                }
            }

            if (playerMetaJson.HasField(PLAYER_RESULT_SCREEN_VIEW))
            {
                returnPmd.PlayerResultScreenView = int.Parse(playerMetaJson.GetField(PLAYER_RESULT_SCREEN_VIEW).str);
            }

            if (playerMetaJson.HasField(PLAYER_RESULT_PANEL_HOMESCREEN_VIEW_TIMESTAMP))
            {
                returnPmd.PlayerResultPanelHomeScreenViewTs = long.Parse(playerMetaJson.GetField(PLAYER_RESULT_PANEL_HOMESCREEN_VIEW_TIMESTAMP).str);
            }
            //LocalCopy brings the game-start screen for the first move as well which needs to be avoided
            if (roundNo <= 1 && playerRound <= 1 && returnPmd.playerMoves.Keys.Count < 1)
            {
                //Actual Local to be always set
            }
            else
            {
                returnPmd.IsGameStartScreenViewed = true;
            }

            string lastWordPlayed = playerMetaJson.GetField(LAST_WORD_PLAYED).str;
            returnPmd.LastPlayedMove = new LastPlayedMove(lastWordPlayed, lastRowPlayed, playerRound, true);

            // The stored move type is applied first; a true resign flag overrides it, and a true
            // skip flag overrides both.
            returnPmd.LastPlayedMove.LastMoveType = (MoveType)lastPlayedMoveTypeInt;

            if (resignGame)
            {
                returnPmd.LastPlayedMove.LastMoveType = MoveType.RESIGN;
            }
            if (skipTurn)
            {
                returnPmd.LastPlayedMove.LastMoveType = MoveType.SKIP;
            }

            returnPmd.TimeOutCounter = timeOutCounter;
            returnPmd.AcceptedGame = isAccepted;
            returnPmd.Rack = playerMetaJson.GetField(RACK).str;
            if (playerMetaJson.HasField(BACKUP_RACK))
                returnPmd.BackUpRack = playerMetaJson.GetField(BACKUP_RACK).str;
            returnPmd.LetterBag = playerMetaJson.GetField(LETTER_BAG).str;

            string playerMovesDecodeString = playerMetaJson.GetField(PLAYER_MOVES).str;
            playerMovesDecodeString.Replace("\\\"", "\"");

            returnPmd.playerMoves = PSUtil.ConvertStringToIntStringDictionary(playerMovesDecodeString, "[:]", "[*]");
            string playerScoresDecodeString = playerMetaJson.GetField(PLAYER_SCORES).str;
            playerScoresDecodeString.Replace("\\\"", "\"");
            returnPmd.playerScores = PSUtil.ConvertStringToIntStringDictionary(playerScoresDecodeString, "[:]", "[*]");
            string rowRoundMappingStr = playerMetaJson.GetField(ROW_ROUND_MAPPING).str;
            rowRoundMappingStr.Replace("\\\"", "\"");
            returnPmd.rowToRoundMapping = PSUtil.ConvertStringToIntIntDictionary(rowRoundMappingStr, "[:]", "[*]");

            string gameStateStr = playerMetaJson.GetField(GAME_STATUS).str;

            StateMachineManager.GameStates gameStateObj;
            Enum.TryParse(gameStateStr, false, out gameStateObj);
            // An in-memory status from pmd is kept for the local player's server data. Otherwise
            // the JSON status is parsed, and an unknown name becomes the enum's zero value.
            if ((localCopy == false && type != PlayerType.OPPONENT) && (pmd != null))
            {
                returnPmd.GameStatus = pmd.GameStatus;
                returnPmd.GameCompletionStatus = pmd.GameCompletionStatus;
            }
            else
            {
                returnPmd.GameStatus = gameStateObj;
                GameCompletionType gameCompletionTypestatus;
                string gameCompletionTypestr = playerMetaJson.GetField(GAME_COMPLETION_STATUS).str;
                Enum.TryParse(gameCompletionTypestr, false, out gameCompletionTypestatus);
                returnPmd.GameCompletionStatus = gameCompletionTypestatus;
            }

            int version = 0;
            if (playerMetaJson.HasField(VERSION))
            {
                // VERSION may arrive as a JSON number or as a numeric string. The value is applied
                // only when it is greater than the default on the new object.
                if (playerMetaJson.GetField(VERSION).IsNumber)
                {
                    version = (int)playerMetaJson.GetField(VERSION).i;
                }else
                {
                    version = int.Parse(playerMetaJson.GetField(VERSION).str);
                }
            }
            if (version > returnPmd.Version)
            {
                returnPmd.Version = version;
            }

            if (playerMetaJson.HasField(BEST_WORD))
            {
                returnPmd.BestWordFormed = returnPmd.DeserializeBestWord(playerMetaJson.GetField(BEST_WORD).str);
            }
            // The best word is computed when the record had none or when it deserialized to null.
            if (returnPmd.BestWordFormed == null)
            {
                returnPmd.CheckAndSetBestWordForPlayer();
            }

            // The leaderboard id is read through the helper's out parameter, and the value it
            // leaves in lbId is stored.
            if (playerMetaJson.HasField(CURRENT_LB_ID))
            {
                int lbId = (0);
                ExtensionMethod.TryParseToInt(playerMetaJson.GetField(CURRENT_LB_ID).str, out lbId);
                returnPmd.CurrentLbId = lbId;
            }

            if (playerMetaJson.HasField(ROW_TO_TICKET_STATUS_MAP))
            {
                string rowToTicketStatusMapString = playerMetaJson.GetField(ROW_TO_TICKET_STATUS_MAP).str;
                rowToTicketStatusMapString = rowToTicketStatusMapString.Replace("\\\"", "\"");

                returnPmd.RowToTicketStatusMap = PSUtil.ConvertStringToIntIntDictionary(rowToTicketStatusMapString, "[:]", "[*]");
            }

            if (playerMetaJson.HasField(ROW_TO_TICKET_COUNT_MAP))
            {
                string rowToTicketCountMapString = playerMetaJson.GetField(ROW_TO_TICKET_COUNT_MAP).str;
                rowToTicketCountMapString = rowToTicketCountMapString.Replace("\\\"", "\"");

                returnPmd.RowToTicketCountMap = PSUtil.ConvertStringToIntIntDictionary(rowToTicketCountMapString, "[:]", "[*]");
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "SetPlayerMetaFromJson", "Error while setting player data from local " , e);
        }
        return returnPmd;
    }

    /// <summary>
    /// Gets the selected move json.
    /// </summary>
    /// <returns>The selected move json.</returns>
    /// <param name="selectedMove">Selected move.</param>
    private JSONObject GetSelectedMoveJson(Move selectedMove)
    {
        // A null move produces an empty JSON object rather than null, so callers can always attach
        // the result.
        var returnJson = new JSONObject();
        try
        {
            if (selectedMove != null)
            {
                returnJson.AddField(MOVE_WORD, selectedMove.WordSelected);
                // Numbers are written as strings, and SetSelectedMoveMetaFromJson parses them back
                // with int.Parse.
                returnJson.AddField(MOVE_ROW_NO, selectedMove.RowSelected.ToString());
                returnJson.AddField(MOVE_ROUND_NO, selectedMove.RoundPlayed.ToString());
                returnJson.AddField(MOVE_SCORE, selectedMove.CalculatedScore.ToString());
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "GetSelectedMoveJson", "Error in getting selected move ", e);
        }
        return returnJson;
    }
    /// <summary>
    /// Sets the selected move meta from json.
    /// </summary>
    /// <returns>The selected move meta from json.</returns>
    /// <param name="moveJson">Move json.</param>
    protected Move SetSelectedMoveMetaFromJson(JSONObject moveJson)
    {
        // Returns null when the JSON is judged null by PSUtil and also when any field fails to
        // parse; the failure is logged instead of being thrown.
        Move retMove = null;
        try
        {
            if (PSUtil.IsJsonObjectNull(moveJson))
            {
                return null;
            }
            string wordSelected = moveJson.GetField(MOVE_WORD).str;
            int rowSelected = int.Parse(moveJson.GetField(MOVE_ROW_NO).str);
            int moveRoundNo = int.Parse(moveJson.GetField(MOVE_ROUND_NO).str);
            int moveScore = int.Parse(moveJson.GetField(MOVE_SCORE).str);
            retMove = new Move(wordSelected, rowSelected, moveRoundNo, moveScore);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "SetSelectedMoveMetaFromJson", "Error in setting move from json ", e);
        }
        return retMove;
    }
    /// <summary>
    /// Gets the player meta json.
    /// </summary>
    /// <returns>The player meta json.</returns>
    /// <param name="playerObj">Player object.</param>
    /// <param name="backupPlayerObj">Backup player object.</param>
    /// <param name="localCopy">If set to <c>true</c> local copy.</param>
    private JSONObject GetPlayerMetaJson(PlayerMetaData playerObj, PlayerMetaData backupPlayerObj, bool localCopy, bool tofetch = false)
    {
        var returnJson = new JSONObject();
        try
        {
            // For a local copy whose last move spans more than zero rounds per move, the backup
            // player data is serialized in place of the live data, as long as a backup exists.
            if (localCopy && playerObj.LastPlayedMove.RoundsPerMove > 0 && backupPlayerObj != null)
            {
                playerObj = backupPlayerObj;
            }
            returnJson.AddField(PLAYER_NAME, playerObj.PlayerName);
            returnJson.AddField(FACEBOOK_ID, playerObj.PlayerFacebookId);
            returnJson.AddField(PLAYER_ID, playerObj.PlayerId);
            // Every value is written through ToString, so readers must parse .str;
            // SetPlayerMetaFromJson does this on its localCopy path and SetPlayerMetaFromJson2
            // throughout.
            returnJson.AddField(PLAYER_ROUND_NO, playerObj.LastPlayedMove.PlayerRoundNo.ToString());
            returnJson.AddField(TIME_OUT_COUNTER, playerObj.TimeOutCounter.ToString());
            returnJson.AddField(LAST_WORD_PLAYED, playerObj.LastPlayedMove.LastWordPlayed);
            returnJson.AddField(LAST_ROW_WORD_PLAYED, playerObj.LastPlayedMove.LastRowPlayed.ToString());
            returnJson.AddField(RACK, playerObj.Rack);
            if (!String.IsNullOrEmpty(BACKUP_RACK))
            {
                returnJson.AddField(BACKUP_RACK, playerObj.BackUpRack);
            }
            returnJson.AddField(NO_OF_SWAPS_USED, playerObj.NoofSwapsUsed.ToString());
            returnJson.AddField(NO_OF_W2E_SWAPS_USED_PER_ROUND, playerObj.NoOfW2ESwapsUsedPerRound.ToString());
            returnJson.AddField(NO_OF_W2E_SWAPS_USED, playerObj.NoOfW2ESwapsUsed.ToString());
            returnJson.AddField(NO_OF_PAID_SWAPS_USED, playerObj.NoOfPaidSwapsUsed.ToString());
            returnJson.AddField(LETTER_BAG, playerObj.LetterBag);
            returnJson.AddField(PLAYER_MOVES, PSUtil.ConvertAnyDictToString<int, string>(playerObj.playerMoves, "[:]", "[*]"));
            returnJson.AddField(PLAYER_SCORES, PSUtil.ConvertAnyDictToString<int, string>(playerObj.playerScores, "[:]", "[*]"));
            returnJson.AddField(ROW_ROUND_MAPPING, PSUtil.ConvertAnyDictToString<int, int>(playerObj.rowToRoundMapping, "[:]", "[*]"));
            int lastMoveTypeInt = (int)playerObj.LastPlayedMove.LastMoveType;
            returnJson.AddField(LAST_PLAYED_MOVE_TYPE, lastMoveTypeInt.ToString());
            // Booleans are written as "True" or "False", which bool.Parse reads back without
            // regard to case.
            returnJson.AddField(ACCEPTED_GAME, playerObj.AcceptedGame.ToString());
            returnJson.AddField(LAST_PLAYED_TIMESTAMP, playerObj.LastPlayedTimeStamp.ToString());
            // When tofetch is true, the game status and completion status are left out of the
            // record.
            if (!tofetch)
            {
                returnJson.AddField(GAME_STATUS, playerObj.GameStatus.ToString());
                returnJson.AddField(GAME_COMPLETION_STATUS, playerObj.GameCompletionStatus.ToString());
            }
            returnJson.AddField(VERSION, playerObj.Version.ToString());
            returnJson.AddField(GAME_START_SCREEN_VIEWED, playerObj.IsGameStartScreenViewed.ToString());
            returnJson.AddField(BEST_WORD, playerObj.SerializeBestWord());
            returnJson.AddField(PLAYER_RESULT_SCREEN_VIEW, playerObj.PlayerResultScreenView.ToString());
            returnJson.AddField(PLAYER_RESULT_PANEL_HOMESCREEN_VIEW_TIMESTAMP, playerObj.PlayerResultPanelHomeScreenViewTs.ToString());
            returnJson.AddField(CURRENT_LB_ID, playerObj.CurrentLbId.ToString());
            returnJson.AddField(ROW_TO_TICKET_STATUS_MAP, PSUtil.ConvertAnyDictToString<int, int>(playerObj.RowToTicketStatusMap, "[:]", "[*]"));
            returnJson.AddField(ROW_TO_TICKET_COUNT_MAP, PSUtil.ConvertAnyDictToString<int, int>(playerObj.RowToTicketCountMap, "[:]", "[*]"));
            // The initial rack index is written only for local copies, which matches the readers,
            // since they read it only when localCopy is true.
            if (localCopy)
            {
                returnJson.AddField(PLAYER_INITIAL_TILE_RACK_INDEX, playerObj.InitialRackIndex.ToString());
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "GetPlayerMetaJson", "Error in getting player meta ", e);
        }
        return returnJson;
    }
    /// <summary>
    /// Encodes the grid value.
    /// </summary>
    /// <returns>The grid value.</returns>
    /// <param name="rowId">Row identifier.</param>
    private string EncodeGridValue(int rowId)
    {
        // Turns one grid row into a digit string by writing each ScoreMultiplier's integer value
        // in order. For example, a row whose multipliers have values 0, 2 and 1 becomes "021". A
        // row that is missing gives "".
        string retString = "";

        // Besides the key lookup, rowId must not exceed the number of rows held in GridData.
        if (GridData.Count >= rowId && GridData.ContainsKey(rowId))
        {
            for (int rowEleIndex = 0; rowEleIndex < GridData[rowId].Count; rowEleIndex++)
            {
                List<ScoreMultiplier> rowData = GridData[rowId];
                if (rowData.Count > rowEleIndex)
                {
                    var scoreMultiplier = (int)rowData[rowEleIndex];
                    retString += scoreMultiplier.ToString();
                }
            }
        }
        return retString;
    }

    /// <summary>
    /// Rebuilds the grid from the text produced by GetGridDataJson, reading each character of a row
    /// as one multiplier value. Rows are numbered 0, 1, 2 and so on in the order the parsed
    /// dictionary enumerates them, not from their string keys. This round-trip therefore holds only
    /// while every multiplier's integer value is a single digit.
    /// </summary>
    protected Dictionary<int, List<ScoreMultiplier>> DecodeGridData(string gridData)
    {
        Dictionary<int, List<ScoreMultiplier>> retData = new Dictionary<int, List<ScoreMultiplier>>();
        // This conversion runs before the try block, so an exception from it reaches the caller
        // instead of being logged.
        Dictionary<string, string> gridStrData = PSUtil.ConvertStringToStringDictionary(gridData, "[:]", "[*]");

        try
        {
            int index = 0;
            foreach (KeyValuePair<string, string> row in gridStrData)
            {
                retData[index] = new List<ScoreMultiplier>();
                for (int j = 0; j < row.Value.Length; j++)
                {
                    string val = row.Value[j].ToString();
                    // A character that is not a digit throws here. The exception is logged, and
                    // the rows decoded so far are returned, including a partly filled current row.
                    int smVal = int.Parse(val);
                    retData[index].Add((ScoreMultiplier)smVal); //current  value.
                }
                index++;
            }
        }
        catch(Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "DecodeGridData", "Error while decoding grid data ", e);
        }
        
        return retData;
    }

    /// <summary>
    /// Builds a map with the keys "0" through "4", each holding that row's digit string from
    /// EncodeGridValue. Rows beyond index 4 are not included, and rows that are missing are stored
    /// as "".
    /// </summary>
    private Dictionary<string, string> GetGridDataJson()
    {
        var gridDictionaryJsonData = new Dictionary<string, string>();
        try
        {
            for (int rowIndex = 0; rowIndex < 5; rowIndex++)
            {
                gridDictionaryJsonData.Add(rowIndex.ToString(), EncodeGridValue(rowIndex));
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("MultiplayerGame", "GetGridDataJson", "Error in getting grid data ", e);
        }
        return gridDictionaryJsonData;
    }

    /// <summary>
    /// Called by the state machine when its current state changes. It stores the new state on
    /// CurrentPlayer and decides whether to save and sync the game or, once the game is over, to
    /// raise a completion event. Nothing happens unless the state is initialized and a current
    /// player exists.
    /// </summary>
    public void SaveCurrentState(IInitializable<StateMachineManager.GameStates> currentStateId)
    {
        if (currentStateId.IsInitialized && CurrentPlayer != null)
        {
            bool saveAndSyncGame = false;
            var newGameStatus = currentStateId.ExtractOrThrow();
            var previousGameStatus = CurrentPlayer.GameStatus;
            // A game id containing "nogid" passes this check even when the status has not changed,
            // so such games still go through the update below.
            if (CurrentPlayer.GameStatus != newGameStatus || GameId.Contains("nogid"))
            {
                CurrentPlayer.GameStatus = newGameStatus;
                // The associated lists are refreshed with the new status before any save or event,
                // so they already reflect the new state.
                mpGameDataManager.UpdateAssociatedLists(this);
                if (!gameOver)
                {
                    if (!Bot)
                    {
                        // For games against a human, leaving WaitForTurnState does not trigger a
                        // sync; any other previous state does.
                        if (previousGameStatus != StateMachineManager.GameStates.WaitForTurnState)
                        {
                            saveAndSyncGame = true;
                        }
                    }
                    else
                    {
                        //To account for the game start screen view where we save. current state but dont save and sync game to server.
                        if (!(GetBotGameType == BotGameType.BOT_INSTANT &&
                             previousGameStatus != StateMachineManager.GameStates.BotTurnState) ||
                            CurrentPlayer.LastPlayedMove != null && CurrentPlayer.LastPlayedMove.PlayerRoundNo == 0)
                        {
                            saveAndSyncGame = true;
                        }
                    }
                }
                else
                {
                    // When the game is over, no sync happens here. Won and lost states raise the
                    // completion event with true or false respectively, and any other state raises
                    // nothing.
                    if (CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameWonState)
                    {
                        GameEvents.RaiseOnMultiPlayerGameCompleted(this, true);
                    }

                    if (CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameLostState)
                    {
                        GameEvents.RaiseOnMultiPlayerGameCompleted(this, false);
                    }
                }
            }

            if (saveAndSyncGame)
            {
                SaveAndSyncGame();
            }
        }
    }

    /// <summary>
    /// History states are not persisted, and LoadHistoryStates returns null to match.
    /// </summary>
    public void SaveHistoryStates(IReadOnlyDictionary<StateMachineManager.GameStates, StateMachineManager.GameStates> historyStates)
    {
    }

    /// <summary>
    /// Events are not persisted, and LoadEvents returns null to match.
    /// </summary>
    public void SaveEvents(IReadOnlyCollection<EventInformation<StateMachineManager.Events>> events)
    {
    }

    /// <summary>
    /// The state machine restores its current state from CurrentPlayer.GameStatus, the same field
    /// that SaveCurrentState writes to. It returns null when there is no current player.
    /// </summary>
    public IInitializable<StateMachineManager.GameStates> LoadCurrentState()
    {
        if (CurrentPlayer != null)
        {
            return Initializable<StateMachineManager.GameStates>.Initialized(CurrentPlayer.GameStatus);
        }

        return null;
    }

    public IReadOnlyDictionary<StateMachineManager.GameStates, StateMachineManager.GameStates> LoadHistoryStates()
    {
        return null;
    }

    public IReadOnlyCollection<EventInformation<StateMachineManager.Events>> LoadEvents()
    {
        return null;
    }

    /// <summary>
    /// Any type other than OPPONENT, including the default PLAYER, writes to the current player's
    /// bag.
    /// </summary>
    public void SaveLetterBag(string lb, PlayerType type = PlayerType.PLAYER)
    {
        if (type == PlayerType.OPPONENT)
        {
            _opponentPlayer.LetterBag = lb;
        }
        else
        {
            _currentPlayer.LetterBag = lb;
        }
    }

    /// <summary>
    /// Swaps the bot's whole rack: the first seven letters of the opponent's bag become the new
    /// rack, and the old rack is appended to the end of the bag. For example, bag "ABCDEFGHIJ" with
    /// rack "XYZ" becomes rack "ABCDEFG" and bag "HIJXYZ". The bag must hold at least seven
    /// letters, or Substring throws.
    /// </summary>
    public void ChangeBotRack()
    {
        string currentRack = _opponentPlayer.Rack;
        _opponentPlayer.Rack = _opponentPlayer.LetterBag.Substring(0, 7);
        _opponentPlayer.LetterBag = _opponentPlayer.LetterBag.Remove(0, 7);
        // The old rack is read before the rack is overwritten, so its letters return to the bag
        // and the total number of letters stays the same.
        _opponentPlayer.LetterBag += currentRack;
    }
}
