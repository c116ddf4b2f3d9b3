/*
 * Rebuilds a multiplayer game from a JSON snapshot, decides whether a restored game has ended,
 * moves turns through the state machine and creates new games. RestoreContent picks a parser from
 * the version and the copy kind. RestoreContentV2 reads every top-level value as a string, while
 * RestoreContentV1 reads server numbers and booleans natively and reads local copies as strings.
 * Both fill the same fields and the player metadata that CheckForGameCompletion and
 * CheckForGameCompletionByTimeOut later read, and RestoreContent then asks the current state in
 * stateManager to check for completion. CreateMpGame builds a fresh game, registers it, then
 * requests save, sync and start tracking in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using StateMachine;
using Appccelerate.StateMachine.Persistence;
using Appccelerate.StateMachine.Syntax.On;
using JetBrains.Annotations;
using Newtonsoft.Json;

public partial class MultiPlayerGame : IStateMachineSaver<StateMachineManager.GameStates, StateMachineManager.Events>, IStateMachineLoader<StateMachineManager.GameStates, StateMachineManager.Events>,
                               IComparable<MultiPlayerGame>, IEqualityComparer<MultiPlayerGame>
{
    #region RealTimeMultiplayer 

    /// <summary>
    /// Parses a snapshot whose top-level values are all strings, in layers that run in order.
    /// Fields read on every call come first, then fields read only for a local copy, then player,
    /// type and grid data read when syncAhead or localCopy is set, and last the grid type and FTUE
    /// flag, which are read on every call. Any exception stops the remaining steps and leaves the
    /// fields assigned so far in place.
    /// </summary>
    public void RestoreContentV2(JSONObject obj, int index, bool localCopy = false, bool syncAhead = false)
    {
        try
        {
            GameId = obj.GetField(GAME_ID).str;
            Bot = bool.Parse(obj.GetField(BOT_GAME).str);

            // For a bot game a LastPlayed already above zero is kept, so a server snapshot does
            // not overwrite it; a human game, or a bot game with no value yet, takes the stored
            // value.
            if (!Bot || LastPlayed <= 0)
            {
                LastPlayed = long.Parse(obj.GetField(LAST_PLAYED).str);
            }

            // GameCreated, LastUpdated and RoundNo are taken from the snapshot on every call;
            // RoundNo may still be lowered by the round repair further down.
            GameCreated = long.Parse(obj.GetField(GAME_CREATED).str);
            LastUpdated = long.Parse(obj.GetField(LAST_UPDATED).str);
            RoundNo = int.Parse(obj.GetField(ROUND_NO).str);

            // Only a local copy carries client-side state such as the selected move, animation
            // timestamps, toaster counts and tracking payloads; a server snapshot leaves all of
            // these untouched.
            if (localCopy)
            {
                DynamicLink = obj.GetField(DYNAMAIC_LINK).str;
                IsPlayingAsOpponent = bool.Parse(obj.GetField(PLAYING_AS_OPPONENT).str);
                IsPseudoDecline = bool.Parse(obj.GetField(PSUEDO_DECLINE).str);
                SelectedMove = SetSelectedMoveMetaFromJson(obj.GetField(MOVE));
                Duration = long.Parse(obj.GetField(MOVE_DURATION).str);
                // Bot and LastPlayed are read again here without the bot check, so for a local
                // copy the stored values replace whatever the check above kept.
                Bot = bool.Parse(obj.GetField(BOT_GAME).str);
                LastPlayed = int.Parse(obj.GetField(LAST_PLAYED).str);
                if (obj.HasField(GAME_CREATED))
                {
                    JSONObject gcObj = obj.GetField(GAME_CREATED);
                    GameCreated = int.Parse(gcObj.str);
                }

                LastUpdated = int.Parse(obj.GetField(LAST_UPDATED).str);
                RoundNo = int.Parse(obj.GetField(ROUND_NO).str);

                if (obj.HasField(LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS))
                {
                    // Each animation timestamp is restored only when its key is present; otherwise
                    // any existing dictionary entry stays as it was.
                    TimeStampDictionary[TimeStamps.LastOpponentWordFormedAnimationShownTs] = long.Parse(obj.GetField(LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS).str);
                }

                if (obj.HasField(LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS))
                {
                    TimeStampDictionary[TimeStamps.LastRoundMultiplierAnimationShownTs] = long.Parse(obj.GetField(LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS).str);
                }

                if (obj.HasField(TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN))
                {
                    var totalToastersShownStr = obj.GetField(TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN).str;
                    TotalSwapToastersOfTypeShown = PSUtil.ConvertStringToIntList(totalToastersShownStr);
                }

                if (obj.HasField(GAME_START_TRACKING))
                {
                    string gameStartTrackingString = obj.GetField(GAME_START_TRACKING).str;
                    // Tracking payloads are stored as text with escaped quotes, and each \" is
                    // turned back into " before JSONObject parses the text; the move, play and
                    // score tracking below are unescaped the same way.
                    gameStartTrackingString = gameStartTrackingString.Replace("\\\"", "\"");
                    GameStartTracking = new Tracking(new JSONObject(gameStartTrackingString));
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
                    // The stored DIRTY_GAME flag restores IsSyncInProgress.
                    IsSyncInProgress = bool.Parse(obj.GetField(DIRTY_GAME).str);
                }

                if (obj.HasField(GAME_MOVE_TRACKING))
                {
                    string gameMoveTrackingString = obj.GetField(GAME_MOVE_TRACKING).str;
                    gameMoveTrackingString = gameMoveTrackingString.Replace("\\\"", "\"");
                    GameMoveTracking = new Tracking(new JSONObject(gameMoveTrackingString));
                }

                if (obj.HasField(GAME_PLAY_TRACKING))
                {
                    string gamePlayTrackingString = obj.GetField(GAME_PLAY_TRACKING).str;
                    gamePlayTrackingString = gamePlayTrackingString.Replace("\\\"", "\"");
                    GamePlayTracking = new Tracking(new JSONObject(gamePlayTrackingString));
                }

                if (obj.HasField(GAME_SCORE_TRACKING))
                {
                    string gameScoreTrackingString = obj.GetField(GAME_SCORE_TRACKING).str;
                    gameScoreTrackingString = gameScoreTrackingString.Replace("\\\"", "\"");
                    GameScoreTracking = new Tracking(new JSONObject(gameScoreTrackingString));
                }

                if (obj.HasField(RESULT_PANEL_HOME_SCREEN_VIEW_COUNT))
                {
                    ResultPanelHomeScreenViewCount = int.Parse(obj.GetField(RESULT_PANEL_HOME_SCREEN_VIEW_COUNT).str);
                }
                
                if (obj.HasField(IS_TRANSITIONED_FROM_DYNAMIC_TO_INSTANT))
                {
                    IsTransitionedFromDynamicToInstant = bool.Parse(obj.GetField(IS_TRANSITIONED_FROM_DYNAMIC_TO_INSTANT).str);
                }

                if (obj.HasField(SHOW_BACK_BUTTON))
                {
                    // bool.TryParse sets _showBackButton to false when the text is not a boolean.
                    bool.TryParse(obj.GetField(SHOW_BACK_BUTTON).str, out _showBackButton);
                }
            }

            // Player metadata, game type, grid and game-over state are read only when syncAhead or
            // localCopy is set; a plain server restore with neither keeps the in-memory players
            // and types.
            if ((syncAhead || localCopy))
            {
                LastPlayedBy = obj.GetField(LAST_PLAYED_BY).str;
                if (obj.HasField(CREATED_BY)) { CreatedBy = obj.GetField(CREATED_BY).str; }

                // Both metadata blocks are read as strings and passed through
                // PSUtil.DestringifyInnerJsonString before JSONObject parses them.
                JSONObject playersMetaObj = new JSONObject(PSUtil.DestringifyInnerJsonString(obj.GetField(PLAYER_META).str));
                JSONObject opponentsMetaObj = new JSONObject(PSUtil.DestringifyInnerJsonString(obj.GetField(OPPONENT_PLAYER_META).str));

                string firstMetaPlayerId = playersMetaObj.GetField(PLAYER_ID).str;
                // If the first block's id is not the local user's SyncId, the local user is the
                // opponent and the two blocks swap roles below. For example, with "A" in the first
                // block and local user "B" this gives true, so the opponent block fills
                // _currentPlayer.
                _isPlayingAsOpponent = (UserWrapper.Instance.SyncId != firstMetaPlayerId);

                // The opponent's last move type is captured before the metadata is overwritten, so
                // the accept check below can tell whether this restore changed it.
                MoveType prevMoveType = _opponentPlayer!=null && _opponentPlayer.LastPlayedMove!=null ?  _opponentPlayer.LastPlayedMove.LastMoveType : MoveType.NONE;

                if (IsPlayingAsOpponent)
                {
                    // An existing local player is overwritten only from a local copy; a sync-ahead
                    // server snapshot keeps the in-memory local player and refreshes only the
                    // opponent.
                    if (localCopy || _currentPlayer == null)
                    {
                        _currentPlayer = SetPlayerMetaFromJson2(_currentPlayer, opponentsMetaObj, PlayerType.PLAYER, localCopy);
                    }
                    _opponentPlayer = SetPlayerMetaFromJson2(_opponentPlayer, playersMetaObj, PlayerType.OPPONENT, localCopy);
                }
                else
                {
                    if (localCopy || _currentPlayer == null)
                    {
                        _currentPlayer = SetPlayerMetaFromJson2(_currentPlayer, playersMetaObj, PlayerType.PLAYER, localCopy);
                    }

                    // In a bot game an existing opponent object is replaced only from a local
                    // copy; a server snapshot fills it only when none exists yet.
                    if (localCopy || !Bot || _opponentPlayer == null)
                    {
                        _opponentPlayer = SetPlayerMetaFromJson2(_opponentPlayer, opponentsMetaObj, PlayerType.OPPONENT, localCopy);
                    }
                }

                // handle accept move, i.e. updating in game timestamp - to avoid instant completion by time expire for client between opp & self accept
                if (!localCopy && _opponentPlayer != null && _opponentPlayer.LastPlayedMove != null && _opponentPlayer.LastPlayedMove.LastMoveType != prevMoveType && _opponentPlayer.LastPlayedMove.LastMoveType == MoveType.ACCEPTGAME)
                {
                    // Only a server snapshot can reset this timestamp; restoring a local copy
                    // never does.
                    _currentPlayer.LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp();
                }

                GameType gt;
                // The result of TryParse is ignored, so an unrecognised GAME_TYPE string leaves gt
                // at the enum's default value.
                Enum.TryParse<GameType>(obj.GetField(GAME_TYPE).str, out gt);
                GetGameType = gt;

                // Bot variants are derived here rather than stored. For example, a stored REMATCH
                // with Bot true becomes BOT_REMATCH, while a human game keeps gt as read.
                if (gt == GameType.MATCH_OF_THE_DAY && Bot) { GetGameType = GameType.BOT_MATCH_OF_THE_DAY; }
                if (gt == GameType.REMATCH && Bot) { GetGameType = GameType.BOT_REMATCH; }

                BotGameType bgt;
                Enum.TryParse<BotGameType>(obj.GetField(BOT_GAME_TYPE).str, out bgt);
                GetBotGameType = bgt;

                if (obj.HasField(GAME_CREATION_TYPE))
                {
                    GameCreationType creationType;
                    Enum.TryParse<GameCreationType>(obj.GetField(GAME_CREATION_TYPE).str, out creationType);
                    CreationType = creationType;
                }

                if (obj.HasField(DYNAMIC_LINK_GAME))
                {
                    // A DYNAMIC_LINK_GAME value that is not a boolean sets _isDynamicLinkGame to
                    // false.
                    bool.TryParse(obj.GetField(DYNAMIC_LINK_GAME).str, out _isDynamicLinkGame);
                }

                GridData = DecodeGridData(obj.GetField(GRID_DATA).str);

                //NOTE: If player and opponent round numbers differ, set the game round number to the lower of the two, for repairing...
                if(!(_currentPlayer.LastPlayedMove.PlayerRoundNo == _opponentPlayer.LastPlayedMove.PlayerRoundNo))
                {
                    // Example: current player at round 5 and opponent at round 4 gives RoundNo 4.
                    // Both players need a LastPlayedMove at this point, since both round numbers
                    // are read directly.
                    RoundNo = Mathf.Min(_currentPlayer.LastPlayedMove.PlayerRoundNo, _opponentPlayer.LastPlayedMove.PlayerRoundNo);
                }

                // In this parser GameOver is always parsed from text, while V1 reads a native
                // boolean for server copies.
                GameOver = bool.Parse(obj.GetField(GAME_OVER).str);

                // The reward flag is restored only for match-of-the-day games, judged after the
                // game type above has been set.
                if (IsMultiPlayerGameMatchOfTheDay())
                {
                    if (obj.HasField(IS_MOTD_REWARD_GRANTED))
                    {
                        // The flag may be stored as a JSON boolean or as text; both forms are
                        // accepted, and text that is not a boolean counts as false.
                        if (obj.GetField(IS_MOTD_REWARD_GRANTED).IsBool)
                        {
                            IsMotdRewardGranted = obj.GetField(IS_MOTD_REWARD_GRANTED).b;
                        }
                        else
                        {
                            bool isMotdRewardGranted = false;
                            bool.TryParse(obj.GetField(IS_MOTD_REWARD_GRANTED).str, out isMotdRewardGranted);
                            IsMotdRewardGranted = isMotdRewardGranted;
                        }
                    }
                }
            }

            // Grid type and the FTUE flag are read outside the sync block, so every restore path
            // applies them; a GRID_TYPE that fails to parse sets _gridType to the enum default.
            if (obj.HasField(GRID_TYPE))
            {
                Enum.TryParse<GameboardGridType>(obj.GetField(GRID_TYPE).str, out _gridType);
            }
            else
            {
                // previous games will not have the grid type; hence setting the regular grid type
                _gridType = GameboardGridType.GbDefault;
            }

            if (obj.HasField(FTUE_GAME))
            {
                // Without FTUE_GAME, _isFTUEGame keeps its current value.
                bool.TryParse(obj.GetField(FTUE_GAME).str, out _isFTUEGame);
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed, so callers cannot tell a partial restore from
            // a complete one.
            PSGameUtil.LogException("MultiplayerGame", "RestoreContent", "Error while restoringContent : ", ex);
        }
    }

    #endregion

    // mpGameVersion will be 2 for V1
    private void RestoreContentV1(JSONObject obj, int index, bool localCopy = false, bool syncAhead = false)
    {
        // Parses the older layout. On a server copy, top-level numbers and booleans are read
        // natively through .i and .b and player metadata arrives as nested objects, while a local
        // copy stores these as strings. Step order, the role swap, the round repair and the catch
        // behaviour match RestoreContentV2; the differences are noted where they occur.
        try
        {
            GameId = obj.GetField(GAME_ID).str;
            // A server snapshot holds BOT_GAME as a JSON boolean; a local copy reads it again as
            // text further down.
            Bot = obj.GetField(BOT_GAME).b;

            if (!Bot || LastPlayed <= 0)
            {
                LastPlayed = obj.GetField(LAST_PLAYED).i;
            }

            GameCreated = obj.GetField(GAME_CREATED).i;
            LastUpdated = obj.GetField(LAST_UPDATED).i;
            // ROUND_NO is read as a JSON integer and cast to int.
            RoundNo = (int)obj.GetField(ROUND_NO).i;

            if (localCopy)
            {
                DynamicLink = obj.GetField(DYNAMAIC_LINK).str;
                IsPlayingAsOpponent = bool.Parse(obj.GetField(PLAYING_AS_OPPONENT).str);
                IsPseudoDecline = bool.Parse(obj.GetField(PSUEDO_DECLINE).str);
                SelectedMove = SetSelectedMoveMetaFromJson(obj.GetField(MOVE));
                Duration = obj.GetField(MOVE_DURATION).i;
                Bot = bool.Parse(obj.GetField(BOT_GAME).str);
                LastPlayed = Int32.Parse(obj.GetField(LAST_PLAYED).str);
                if (obj.HasField(GAME_CREATED))
                {
                    JSONObject gcObj = obj.GetField(GAME_CREATED);
                    // In a local copy GAME_CREATED may be a number or a string; any other kind of
                    // value leaves the earlier assignment in place.
                    if (gcObj.IsNumber) { GameCreated = gcObj.i; }
                    else if (gcObj.IsString) { GameCreated = Int32.Parse(gcObj.str); }
                }

                LastUpdated = Int32.Parse(obj.GetField(LAST_UPDATED).str);
                RoundNo = Int32.Parse(obj.GetField(ROUND_NO).str);

                if (obj.HasField(LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS))
                {
                    TimeStampDictionary[TimeStamps.LastOpponentWordFormedAnimationShownTs] = long.Parse(obj.GetField(LAST_OPPONENT_WORD_FORMED_ANIMATION_SHOWN_TS).str);
                }

                if (obj.HasField(LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS))
                {
                    TimeStampDictionary[TimeStamps.LastRoundMultiplierAnimationShownTs] = long.Parse(obj.GetField(LAST_ROUND_MULTIPLIER_ANIM_SHOWN_TS).str);
                }

                if (obj.HasField(TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN))
                {
                    var totalToastersShownStr = obj.GetField(TOTAL_SWAP_TOASTERS_OF_TYPE_SHOWN).str;
                    TotalSwapToastersOfTypeShown = PSUtil.ConvertStringToIntList(totalToastersShownStr);
                }

                if (obj.HasField(GAME_START_TRACKING))
                {
                    string gameStartTrackingString = obj.GetField(GAME_START_TRACKING).str;
                    gameStartTrackingString = gameStartTrackingString.Replace("\\\"", "\"");
                    GameStartTracking = new Tracking(new JSONObject(gameStartTrackingString));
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
                    string gameMoveTrackingString = obj.GetField(GAME_MOVE_TRACKING).str;
                    gameMoveTrackingString = gameMoveTrackingString.Replace("\\\"", "\"");
                    GameMoveTracking = new Tracking(new JSONObject(gameMoveTrackingString));
                }

                if (obj.HasField(GAME_PLAY_TRACKING))
                {
                    string gamePlayTrackingString = obj.GetField(GAME_PLAY_TRACKING).str;
                    gamePlayTrackingString = gamePlayTrackingString.Replace("\\\"", "\"");
                    GamePlayTracking = new Tracking(new JSONObject(gamePlayTrackingString));
                }

                if (obj.HasField(GAME_SCORE_TRACKING))
                {
                    string gameScoreTrackingString = obj.GetField(GAME_SCORE_TRACKING).str;
                    gameScoreTrackingString = gameScoreTrackingString.Replace("\\\"", "\"");
                    GameScoreTracking = new Tracking(new JSONObject(gameScoreTrackingString));
                }

                if (obj.HasField(RESULT_PANEL_HOME_SCREEN_VIEW_COUNT))
                {
                    ResultPanelHomeScreenViewCount = int.Parse(obj.GetField(RESULT_PANEL_HOME_SCREEN_VIEW_COUNT).str);
                }
                
                if (obj.HasField(IS_TRANSITIONED_FROM_DYNAMIC_TO_INSTANT))
                {
                    IsTransitionedFromDynamicToInstant = bool.Parse(obj.GetField(IS_TRANSITIONED_FROM_DYNAMIC_TO_INSTANT).str);
                }

                if (obj.HasField(SHOW_BACK_BUTTON))
                {
                    bool.TryParse(obj.GetField(SHOW_BACK_BUTTON).str, out _showBackButton);
                }
            }
            if ((syncAhead || localCopy))
            {
                LastPlayedBy = obj.GetField(LAST_PLAYED_BY).str;
                if (obj.HasField(CREATED_BY)) { CreatedBy = obj.GetField(CREATED_BY).str; }

                JSONObject playersMetaObj = obj.GetField(PLAYER_META);
                JSONObject opponentsMetaObj = obj.GetField(OPPONENT_PLAYER_META);

                // Both fields are assigned again here: a server copy keeps the nested objects as
                // read, and a local copy parses them from their stored string form.
                if (!localCopy)
                {
                    playersMetaObj = (obj.GetField(PLAYER_META));
                    opponentsMetaObj = (obj.GetField(OPPONENT_PLAYER_META));
                }
                else
                {
                    playersMetaObj = new JSONObject(PSUtil.DestringifyInnerJsonString(obj.GetField(PLAYER_META).str));
                    opponentsMetaObj = new JSONObject(PSUtil.DestringifyInnerJsonString(obj.GetField(OPPONENT_PLAYER_META).str));
                }

                string firstMetaPlayerId = playersMetaObj.GetField(PLAYER_ID).str;
                _isPlayingAsOpponent = (UserWrapper.Instance.SyncId != firstMetaPlayerId);

                MoveType prevMoveType = _opponentPlayer != null && _opponentPlayer.LastPlayedMove != null ? _opponentPlayer.LastPlayedMove.LastMoveType : MoveType.NONE;

                if (IsPlayingAsOpponent)
                {
                    if (localCopy || _currentPlayer == null)
                    {
                        // This parser fills players with SetPlayerMetaFromJson, where
                        // RestoreContentV2 uses SetPlayerMetaFromJson2 for the same roles.
                        _currentPlayer = SetPlayerMetaFromJson(_currentPlayer, opponentsMetaObj, PlayerType.PLAYER, localCopy);
                    }
                    _opponentPlayer = SetPlayerMetaFromJson(_opponentPlayer, playersMetaObj, PlayerType.OPPONENT, localCopy);
                }
                else
                {
                    if (localCopy || _currentPlayer == null)
                    {
                        _currentPlayer = SetPlayerMetaFromJson(_currentPlayer, playersMetaObj, PlayerType.PLAYER, localCopy);
                    }

                    if ((localCopy || !Bot) || _opponentPlayer == null)
                    {
                        _opponentPlayer = SetPlayerMetaFromJson(_opponentPlayer, opponentsMetaObj, PlayerType.OPPONENT, localCopy);
                    }
                }

                // handle accept move, i.e. updating in game timestamp - to avoid instant completion by time expire for client between opp & self accept
                if (!localCopy && _opponentPlayer!=null && _opponentPlayer.LastPlayedMove!=null && _opponentPlayer.LastPlayedMove.LastMoveType != prevMoveType && _opponentPlayer.LastPlayedMove.LastMoveType == MoveType.ACCEPTGAME)
                {
                    _currentPlayer.LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp();
                }

                GameType gt;
                Enum.TryParse<GameType>(obj.GetField(GAME_TYPE).str, out gt);
                GetGameType = gt;

                if (gt == GameType.MATCH_OF_THE_DAY && Bot) { GetGameType = GameType.BOT_MATCH_OF_THE_DAY; }
                if (gt == GameType.REMATCH && Bot) { GetGameType = GameType.BOT_REMATCH; }

                BotGameType bgt;
                Enum.TryParse<BotGameType>(obj.GetField(BOT_GAME_TYPE).str, out bgt);
                GetBotGameType = bgt;

                if (obj.HasField(GAME_CREATION_TYPE))
                {
                    GameCreationType creationType;
                    Enum.TryParse<GameCreationType>(obj.GetField(GAME_CREATION_TYPE).str, out creationType);
                    CreationType = creationType;
                }

                if (obj.HasField(DYNAMIC_LINK_GAME))
                {
                    bool.TryParse(obj.GetField(DYNAMIC_LINK_GAME).str, out _isDynamicLinkGame);
                }

                GridData = DecodeGridData(obj.GetField(GRID_DATA).str);

                //NOTE: If player and opponent round numbers differ, set the game round number to the lower of the two, for repairing...
                if (!(_currentPlayer.LastPlayedMove.PlayerRoundNo == _opponentPlayer.LastPlayedMove.PlayerRoundNo))
                {
                    RoundNo = Mathf.Min(_currentPlayer.LastPlayedMove.PlayerRoundNo, _opponentPlayer.LastPlayedMove.PlayerRoundNo);
                }

                // GAME_OVER is text in a local copy and a native boolean in a server copy.
                if (localCopy)
                {
                    GameOver = bool.Parse(obj.GetField(GAME_OVER).str);
                }
                else
                {
                    GameOver = obj.GetField(GAME_OVER).b;
                }

                if (IsMultiPlayerGameMatchOfTheDay())
                {
                    if (obj.HasField(IS_MOTD_REWARD_GRANTED))
                    {
                        if (obj.GetField(IS_MOTD_REWARD_GRANTED).IsBool)
                        {
                            IsMotdRewardGranted = obj.GetField(IS_MOTD_REWARD_GRANTED).b;
                        }
                        else
                        {
                            bool isMotdRewardGranted = false;
                            bool.TryParse(obj.GetField(IS_MOTD_REWARD_GRANTED).str, out isMotdRewardGranted);
                            IsMotdRewardGranted = isMotdRewardGranted;
                        }
                    }
                }
            }

            if (obj.HasField(GRID_TYPE))
            {
                Enum.TryParse<GameboardGridType>(obj.GetField(GRID_TYPE).str, out _gridType);
            }
            else
            {
                // previous games will not have the grid type; hence setting the regular grid type
                _gridType = GameboardGridType.GbDefault;
            }

            if (obj.HasField(FTUE_GAME))
            {
                bool.TryParse(obj.GetField(FTUE_GAME).str, out _isFTUEGame);
            }
        }
        catch (Exception ex)
        {
            PSGameUtil.LogException("MultiplayerGame", "RestoreContent", "Error while restoringContent V1: ", ex);
        }
    }

    public virtual void RestoreContent(JSONObject obj, int index, int mpGameVersion = 3, bool localCopy = false, bool syncAhead = false)
    {
        // Only a server snapshot at version 3 uses RestoreContentV2; every local copy, and a
        // server snapshot at any other version, uses RestoreContentV1. For example, localCopy true
        // with version 3 still goes to V1.
        if (!localCopy && mpGameVersion == 3)
        {
            RestoreContentV2(obj, index, localCopy, syncAhead);
        }
        else
        {
            RestoreContentV1(obj, index, localCopy, syncAhead);
        }

        // After a server restore of a human game, the state that matches CurrentPlayer.GameStatus
        // gets the first chance to settle the game. Nothing runs without stateManager or without a
        // registered state for that status.
        if (!localCopy  && !Bot && CurrentPlayer != null && (stateManager != null && stateManager.AllStates.ContainsKey(CurrentPlayer.GameStatus)))
        {
            var waitState = stateManager.AllStates[CurrentPlayer.GameStatus];
            // When InitialCheckForCompletion reports that it handled completion, the progress
            // check below is skipped.
            bool ifSelfCompletionHandled = waitState.InitialCheckForCompletion(this);

            // proceed only if no self completion 
            if (!ifSelfCompletionHandled)
            {
                if (!Bot)
                {
                    // Only WaitForTurnState offers CheckForProgress; other states stop after the
                    // completion check.
                    var isWaiting = waitState as StateMachine.GameStates.WaitForTurnState;
                    if (isWaiting != null)
                    {
                        isWaiting.CheckForProgress(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hands this game to stateManager.LoadExistingGameContent.
    /// </summary>
    public void LoadGameState()
    {
        stateManager.LoadExistingGameContent(this);
    }

    /// <summary>
    /// Passes the turn by firing an event on stateManager chosen from the current player's status.
    /// PlayerTurnState passes to the bot or opponent, WaitForTurnState and BotTurnState pass back
    /// to the player, and a finished game fires Loss instead. Nothing happens when there is no
    /// current player or that player has not accepted the game.
    /// </summary>
    public void PlayTurn()
    {
        if (CurrentPlayer == null || !CurrentPlayer.AcceptedGame)
            return;

        if (!gameOver)
        {
            switch (CurrentPlayer.GameStatus)
            {
                case StateMachineManager.GameStates.PlayerTurnState:
                    var gameState = Bot ? StateMachineManager.Events.PassToBot : StateMachineManager.Events.PassToOpponent;
                    stateManager.ApplyTurn(this, gameState);
                    break;
                case StateMachineManager.GameStates.WaitForTurnState:
                case StateMachineManager.GameStates.BotTurnState:
                    stateManager.ApplyTurn(this, StateMachineManager.Events.PassToPlayer);
                    break;
                default:
                    // Any other status is logged and no event fires.
                    PSGameUtil.LoggerError("MultiplayerGame", "PlayTurn", "Can only be player or opponents turn");
                    break;
            }
        }
        else
        {
            // Loss fires whenever gameOver is set, whatever the current status is.
            stateManager.ApplyTurn(this, StateMachineManager.Events.Loss);
        }
    }

    // Game completion functions
    public GameCompletionType DetermineGameCompletionType()
    {
        // Returns the status that CheckForGameCompletion stored without recomputing it, and NONE
        // when there is no current player.
        if (CurrentPlayer == null)
        {
            return GameCompletionType.NONE;
        }
        return CurrentPlayer.GameCompletionStatus;
    }
    /// <summary>
    /// Decides whether the game has ended, records the result on CurrentPlayer.GameCompletionStatus
    /// and returns the winning side (PLAYER also for a draw) or NONE. Checks run in a fixed order
    /// and the first match returns: opponent decline, timeout either way, own resign, opponent
    /// resign, then score once IsGameCompleted reports the end. Decline and resign results leave
    /// GameOver unchanged; timeout and score results set it.
    /// </summary>
    public PlayerType CheckForGameCompletion()
    {
        if (CurrentPlayer == null)
        {
            return PlayerType.NONE;
        }

        if (OpponentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_DECLINE)
        {
            CurrentPlayer.GameCompletionStatus = GameCompletionType.WON_BY_DECLINE;
            return PlayerType.PLAYER;
        }

        // A result of OPPONENT means the timeout was found during the opponent's turn, so the
        // current player is recorded as the winner.
        if (CheckForGameCompletionByTimeOut() == PlayerType.OPPONENT)
        {
            CurrentPlayer.GameCompletionStatus = GameCompletionType.WON_BY_TIMEOUT;
            GameOver = true;
            return PlayerType.PLAYER;
        }
        if (CheckForGameCompletionByTimeOut() == PlayerType.PLAYER)
        {
            CurrentPlayer.GameCompletionStatus = GameCompletionType.LOSS_BY_TIMEOUT;
            GameOver = true;
            return PlayerType.OPPONENT;
        }
        if (CurrentPlayer.LastPlayedMove.ResignGame)
        {
            CurrentPlayer.GameCompletionStatus = GameCompletionType.LOSS_BY_RESIGN;
            return PlayerType.OPPONENT;
        }
        if (OpponentPlayer.LastPlayedMove.ResignGame)
        {
            CurrentPlayer.GameCompletionStatus = GameCompletionType.WON_BY_RESIGN;
            return PlayerType.PLAYER;
        }
        if (IsGameCompleted(CurrentPlayer, OpponentPlayer))
        {
            // Calculate game winner based on score.
            int CurrentPlayerScore = CalculateOverallScore(CurrentPlayer);
            // Example: 120 against 95 gives WON and returns PLAYER, 95 against 120 gives LOST and
            // returns OPPONENT, and equal scores give DRAW, also returned as PLAYER.
            int OpponentPlayerScore = CalculateOverallScore(OpponentPlayer);
            if (CurrentPlayerScore == OpponentPlayerScore)
            {
                GameOver = true;
                CurrentPlayer.GameCompletionStatus = GameCompletionType.DRAW;
                return PlayerType.PLAYER;
            }
            else if (CurrentPlayerScore > OpponentPlayerScore)
            {
                GameOver = true;
                CurrentPlayer.GameCompletionStatus = GameCompletionType.WON;
                return PlayerType.PLAYER;
            }
            else
            {
                GameOver = true;
                CurrentPlayer.GameCompletionStatus = GameCompletionType.LOST;
                return PlayerType.OPPONENT;
            }
        }
        return PlayerType.NONE;
    }

    /// <summary>
    /// Returns PLAYER when a timeout is found during the local player's turn, OPPONENT when one is
    /// found during the opponent's or bot's turn, and NONE otherwise; CheckForGameCompletion maps
    /// these to LOSS_BY_TIMEOUT and WON_BY_TIMEOUT. Both players must be set.
    /// </summary>
    public PlayerType CheckForGameCompletionByTimeOut()
    {
        // Game Completion checks
        bool isPlayerTurn = CurrentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState;
        // A bot turn counts as the opponent's turn.
        bool isOpponentTurn = (CurrentPlayer.GameStatus == StateMachineManager.GameStates.WaitForTurnState || CurrentPlayer.GameStatus == StateMachineManager.GameStates.BotTurnState);
        PlayerType whoWon = PlayerType.NONE;

        // The timeout check uses CurrentPlayer when its id equals LastPlayedBy and OpponentPlayer
        // in every other case, including when neither id matches.
        PlayerMetaData waitingPlayerMeta = CurrentPlayer.PlayerId == LastPlayedBy ? CurrentPlayer : OpponentPlayer;
        if (isPlayerTurn && waitingPlayerMeta.CheckForTimeouts())
        {
            whoWon = PlayerType.PLAYER;
        }
        else if (isOpponentTurn && waitingPlayerMeta.CheckForTimeouts())
        {
            whoWon = PlayerType.OPPONENT;
        }
        return whoWon;
    }

    /// <summary>
    /// Returns the opponent's last move for OPPONENT and the current player's for any other value,
    /// including NONE.
    /// </summary>
    public LastPlayedMove GetLastPlayedSet(PlayerType type = PlayerType.PLAYER)
    {
        PlayerMetaData meta = type == PlayerType.OPPONENT ? _opponentPlayer : _currentPlayer;
        return meta.LastPlayedMove;
    }

    /// <summary>
    /// Moves are refused while either player is missing or while the id still contains "nogid",
    /// which CreateMpGame puts into every id it builds.
    /// </summary>
    public bool CanAllowPlayerMove()
    {
        if (CurrentPlayer == null || OpponentPlayer == null)
        {
            return false;
        }

        if (GameId.Contains("nogid"))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Starts a new game with the local user as current player against the given profile. It
    /// returns without changes for a null opponent, an empty local SyncId or the user as their own
    /// opponent. Otherwise it builds both players, the id, statuses, acceptance, types and grid,
    /// and then registers the game, requests sync and save, and fires tracking and the start event.
    /// </summary>
    public virtual void CreateMpGame(ProfileData opponent, GameType gameType, BotGameType botGameType = BotGameType.NONE, bool continueGame = true, GameCreationType gameCreationType = GameCreationType.SELF_STARTED_MANUAL, bool isDynamicLinkGame = false, GameboardGridType gridType = GameboardGridType.GbDefault, 
                                                      bool useBotResponseProbability = false, params object[] trackArgs)
    {
        if (opponent == null || string.IsNullOrEmpty(UserWrapper.Instance.SyncId) || opponent.RefId == UserWrapper.Instance.SyncId) { return; }

        if (gameCreationType == GameCreationType.SELF_STARTED_MANUAL)
        {
            // Only SELF_STARTED_MANUAL games call gameCollection.UpdateGameCreated.
            gameCollection.UpdateGameCreated();
        }

        _isPlayingAsOpponent = false;
        // The local player is created with version 3, the value that sends a server restore to
        // RestoreContentV2; the opponent keeps the version from its profile.
        _currentPlayer = new PlayerMetaData(UserWrapper.Instance.SyncId, Game.GameInstance.Name, UserWrapper.Instance.Fbbid, 3);
        _opponentPlayer = new PlayerMetaData(opponent.RefId, opponent.Name, opponent.FbId, opponent.MpGameVersion);
        _bot = false;
        CreationType = gameCreationType;

        // An opponent RefId containing "%BOT%" marks a bot game.
        if (opponent.RefId.Contains("%BOT%"))
        {
            _bot = true;
        }

        // Example: players "u1" and "u2" give "u1_u2_nogid_" followed by the current timestamp.
        GameId = _currentPlayer.PlayerId + "_" + _opponentPlayer.PlayerId + "_nogid_" + PSUtil.GetCurrentTimestamp().ToString();

        // Both sides start in PlayerTurnState, so the first PlayTurn fires PassToBot or
        // PassToOpponent once the current player has accepted.
        CurrentPlayer.GameStatus = StateMachineManager.GameStates.PlayerTurnState;
        OpponentPlayer.GameStatus = StateMachineManager.GameStates.PlayerTurnState;

        GameOver = false;
        lastPlayed = PSUtil.GetCurrentTimestamp();
        lastPlayedBy = _currentPlayer.PlayerId;
        CreatedBy = _currentPlayer.PlayerId;
        _gameType = gameType;
        _isDynamicLinkGame = isDynamicLinkGame;

        // A REAL game against a bot becomes BOT; every other requested type is kept.
        if (_bot && _gameType == GameType.REAL)
        {
            _gameType = GameType.BOT;
        }


        CurrentPlayer.AcceptedGame = true;
        // A bot or dynamic-link opponent counts as having accepted at once; a human opponent
        // starts unaccepted.
        if (Bot | isDynamicLinkGame)
        {
            OpponentPlayer.AcceptedGame = true;
        }
        else
        {
            OpponentPlayer.AcceptedGame = false;
        }

        // BOT_START reverses the roles: the opponent is recorded as creator and last player and
        // has accepted, while the local player has not, so PlayTurn does nothing until the local
        // player accepts.
        if (GetGameType == GameType.BOT_START)
        {
            lastPlayedBy = _opponentPlayer.PlayerId;
            CurrentPlayer.AcceptedGame = false;
            OpponentPlayer.AcceptedGame = true;
            CreatedBy = _opponentPlayer.PlayerId;
        }

        // An explicit bot type is used as given; otherwise a bot opponent's type is looked up by
        // RefId, and a human game gets NONE.
        if (botGameType != BotGameType.NONE)
        {
            _botGameType = botGameType;
        }
        else
        {
            BotGameType typeToUpdate = _bot ? mpGameDataManager.GetMpGameBotType(opponent.RefId) : BotGameType.NONE;
            _botGameType = typeToUpdate;
        }

        GridType = CheckAndGetGridType(this, gridType);

        CheckAndSetLbId();

        string friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(opponent.RefId);

        // Only when the caller asks to continue and the user did not decline does this become the
        // currently played game, with the board and selection cleared first.
        if (continueGame && gameCreationType != GameCreationType.USER_DECLINED)
        {
            //NOTE: set the stateManager MainGameBoard to null, so that while loading the new gameBoard it will be loaded  properly...
            stateManager.MainGameBoard = null;
            stateManager.CurrentlySelectedGame = null;
            stateManager.CurrentlyPlayedGame = this;
        }

        // A declined game is not added to the associated lists, but the playing-games total,
        // server sync and save still run.
        if (gameCreationType != GameCreationType.USER_DECLINED)
        {
            mpGameDataManager.UpdateAssociatedLists(this, 0);
        }
        gameCollection.UpdateTotalPlayingGames();

        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
        PSGameUtil.RequestSaveContent(Game.GameInstance, false);

        // Both completion statuses are set to NONE before tracking and the started event fire.
        CurrentPlayer.GameCompletionStatus = GameCompletionType.NONE;
        OpponentPlayer.GameCompletionStatus = GameCompletionType.NONE;

        // Temporary start tracking fires first, the same arguments are then stored as start
        // tracking, and the started event is raised last with the finished game.
        FireTempGameStartTracking(trackArgs);
        StoreGameStartTracking(trackArgs);
        GameEvents.RaiseOnMultiplayerGameStarted(this);
    }

    /// <summary>
    /// Requests a save through mpGameDataManager first and then syncs to the server.
    /// </summary>
    public void SaveAndSyncGame()
    {
        PSGameUtil.RequestSaveContent(mpGameDataManager, false);
        SyncToServer(false, false, false);
    }
}
