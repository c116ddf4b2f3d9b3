/*
 * Drives the bot opponent's turn. On entry, MoveManager performs any bot moves it has already
 * generated, a delay is stored in game.Duration, and the selected move is played at once if
 * CanPlayMove allows. The turn then passes to the player, unless the completion check ends the
 * game. CheckForBotMoves runs the same decision as a coroutine for a game that may not be on
 * screen: it computes a move when none is selected, waits frame by frame for MoveManager, records
 * the move and saves the game with the player's turn set. Both paths share the game's SelectedMove
 * and Duration, and the LastPlayed timestamp that Duration is measured from.
 */
using Common.StateMachine;
using Library.GameAssets;
using Library.LocalNotifications;
using StateMachine.GameStates;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace StateMachine.GameStates
{
    public class BotTurnState : WaitForTurnState
    {
        /// <summary>
        /// Static, so it is shared by every instance and game. When true, CanPlayMove returns true
        /// as soon as the privacy and server-time checks pass, skipping the internet,
        /// turn-frequency and delay checks; nothing in this class sets it back to false.
        /// </summary>
        public static bool ForceBotMove = false;

        /// <summary>
        /// Returns at once; the move is computed, played and saved over later frames by
        /// CheckAndPlayBotMove.
        /// </summary>
        public void CheckForBotMoves(MultiPlayerGame _game)
        {
            StartCoroutine(CheckAndPlayBotMove(_game));
        }

        /// <summary>
        /// Synchronous path: computes BOT moves with the argument 4 and performs them in the same
        /// call, with none of the frame waiting or CanPlayMove checks used elsewhere. Does nothing
        /// when the game or MoveManager is missing.
        /// </summary>
        public static void PlayOutFirstMove(MultiPlayerGame _game)
        {
            if (_game != null && MoveManager.Instance != null)
            {
                MoveManager.Instance.ComputeMovesDirectly(_game, MoveManager.MoveType.BOT, 4);
                MoveManager.Instance.CheckAndPerformBotMovesDirectly(_game);
            }
        }

        private IEnumerator CheckAndPlayBotMove(MultiPlayerGame _game)
        {
            // A game with no last move for the current player, or whose last move is a
            // resignation, never gets a bot reply here.
            if (_game != null && _game.CurrentPlayer != null && _game.CurrentPlayer.LastPlayedMove != null && !_game.CurrentPlayer.LastPlayedMove.ResignGame && MoveManager.Instance != null)
            {                
                //Calculate the next biggest move if you couldn't find one with the lower level algorithm
                if (_game.CurrentPlayer.GameStatus == StateMachineManager.GameStates.BotTurnState && !CanPlayMove(_game))
                {
                    // Reached only when CanPlayMove says no. With a move already selected, the
                    // move is simply not due yet, so the coroutine stops at the else branch and
                    // leaves it for a later check. Only a missing move leads to a fresh
                    // computation, this time with the argument 7.
                    if (_game.SelectedMove == null)
                    {
                        if (MoveManager.Instance != null)
                        {
                            MoveManager.Instance.ComputeMovesForGame(_game, MoveManager.MoveType.BOT, 7);
                            // Waits one frame at a time, with no timeout, until MoveManager
                            // reports BOT moves generated.
                            while (!_game.AreMovesGenerated(MoveManager.MoveType.BOT))
                            {
                                yield return null;
                            }
                            // The loop below then waits, again frame by frame, until SelectedMove
                            // has been set.
                            MoveManager.Instance.CheckAndPerformBotMoves(_game, false);
                            while (_game.SelectedMove == null)
                            {
                                yield return null;
                            }
                        }
                    }
                    else
                    {
                        yield break;
                    }
                }

                // Reached directly when CanPlayMove allows play, or after the computation above. A
                // null move ends the coroutine with the game unchanged.
                var computedMove = _game.SelectedMove;
                if (computedMove != null)
                {
                    //Track WordPlayed    

                    bool isBotMovePlayedAheadOfTime = IsBotMovePlayedAheadOfTime(_game);
                    // Tracking round: the opponent's last played round, plus 1 unless the bot
                    // already moved ahead of time. Example: last round 3 gives 4, or 3 when played
                    // ahead.
                    int roundNoForTracking = _game.GetLastPlayedSet(MultiPlayerGame.PlayerType.OPPONENT).PlayerRoundNo + (isBotMovePlayedAheadOfTime ? 0 : 1);
                    // Tracked total is the opponent's current score plus this move's score.
                    // Example: 120 + 18 gives 138.
                    int oppTotalScore = _game.GetOpponentScore(-1) + computedMove.CalculatedScore;

                    // Label is instant_bot for BOT_INSTANT and multi_bot otherwise, and SOLO_BOT
                    // games override either one with solo_series.
                    string track_s = _game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT ? "instant_bot" : "multi_bot";
                    if (_game.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
                    {
                        track_s = "solo_series";
                    }

                    Track.TrackCounter("move", _game.GetGameIdForTracking(), roundNoForTracking.ToString(), Util.SegregateStringBasedOnDelimiter(_game.OpponentPlayer.Rack), Util.SegregateStringBasedOnDelimiter(computedMove.WordSelected.ToUpper()), computedMove.RowSelected.ToString(), track_s);
                    Track.TrackCounter("score", _game.GetGameIdForTracking(), roundNoForTracking.ToString(), computedMove.CalculatedScore.ToString(), oppTotalScore.ToString(), computedMove.WordSelected.Length.ToString(), track_s);

                    Track.TrackCounter("bot_logic", _game.GetGameIdForTracking(), "actual_response", roundNoForTracking.ToString(), game.IsTransitionedFromDynamicToInstant ? "1" : "0");


                    // Records the move as the opponent's last played move. Unlike
                    // WaitForFixedTime, no score argument is passed and UpdatePlayerMovesScores is
                    // not called.
                    _game.SyncLastPlayedMove(MultiPlayerGame.PlayerType.OPPONENT, MultiPlayerGame.MoveType.PLAY, computedMove.WordSelected.ToUpper(), computedMove.RowSelected);

                    // With MpBotTurnFrequency at 1, the game's bot-turn notification is checked
                    // and cancelled now that the bot has moved.
                    if (Experiments.MpBotTurnFrequency == 1)
                    {
                        LocalNotifs.Instance.CheckAndCancelBotTurnNotif(_game);
                    }


                    //Checking for game completion
                    if (!InitialCheckForCompletion(_game))
                    {
                        // When this game is the one open on the board, the state machine takes
                        // over through PassToPlayer; otherwise the game is updated and saved
                        // without any state change.
                        if (CheckIfCurrentGame(_game))
                        {
                            TriggerState(StateMachineManager.Events.PassToPlayer);
                            yield break;
                        }
                        else
                        {
                            //Continue

                            if (_game.CurrentPlayer != null)
                            {
                                // Order in the background path: set the player's turn, refresh the
                                // lists, select the game, assign the opponent's rack, save, and
                                // only then ResetMovesForTurn.
                                _game.CurrentPlayer.GameStatus = StateMachineManager.GameStates.PlayerTurnState;
                                _game.mpGameDataManager.UpdateAssociatedLists(_game);
                                stateManager.CurrentlySelectedGame = _game;
                                //Assign randomly selected letters to Opponent

                                _game.CheckAndAssignRack(MultiPlayerGame.PlayerType.OPPONENT);
                                //Save the game data before moving into next state 

                                _game.SaveAndSyncGame();

                                _game.ResetMovesForTurn();
                                yield break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by OnEntry and OnEntryFromStorage. When BOT moves are already generated, it
        /// performs them, or clears the scheduled ones if the bot already moved ahead of time.
        /// Then, for a game that is not complete, it sets the delay, tries to play now and
        /// schedules a local notification.
        /// </summary>
        private void CommonEntryFunc(bool fromStorage = true)
        {
            if (game != null && game.CurrentPlayer != null && game.CurrentPlayer.LastPlayedMove != null && !game.CurrentPlayer.LastPlayedMove.ResignGame && game.AreMovesGenerated(MoveManager.MoveType.BOT) && MoveManager.Instance != null)
            {
                
                if (!IsBotMovePlayedAheadOfTime(game))
                {
                    MoveManager.Instance.CheckAndPerformBotMoves(game, false);
                }
                else
                {
                    MoveManager.Instance.ClearUpScheduledBotMoves(game);
                }
            }

            //Checking for game completion
            if (!InitialCheckForCompletion(game))
            {
                // Duration must be set before WaitForFixedTime, because CanPlayMove compares the
                // time elapsed since LastPlayed against it.
                SetBotMoveDuration(game.GetBotGameType);

                // Plays the move only if CanPlayMove allows it now; otherwise nothing is played on
                // this entry.
                WaitForFixedTime(game.GetBotGameType);

                if (game.Bot)
                {
                    if (!game.GameOver)
                    {
                        // Notifications are scheduled only for short, long and dynamic bot games;
                        // BOT_INSTANT games get none.
                        if ((game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_SHORT || game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_LONG) ||
                            (game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_DYNAMIC))
                        {
                            if (Experiments.MpBotTurnFrequency == 1)
                            {
                                // With MpBotTurnFrequency at 1, no notification is scheduled when
                                // the game round equals the current player's last round.
                                if (game.CurrentPlayer != null && game.RoundNo == game.CurrentPlayer.LastPlayedMove.PlayerRoundNo)
                                {
                                    return;
                                }
                            }

                            // Below round 5, a bot-turn notification is scheduled if a move is
                            // selected; from round 5 on, a game-over notification is scheduled
                            // instead. NotificationsOpts 2 uses LocalNotificationsV2, and any
                            // other value uses LocalNotifs.
                            if (game.CurrentPlayer.LastPlayedMove.PlayerRoundNo < 5)
                            {
                                if (game.SelectedMove != null)
                                {
                                    if (Experiments.NotificationsOpts == 2)
                                    {
                                        var botTurnNotif = new BotTurnNotif(game, true);
                                        Library.LocalNotifications.LocalNotificationsV2.Instance.ScheduleLocalNotif(botTurnNotif);
                                    }
                                    else
                                    {
                                        LocalNotifs.Instance.ScheduleBotTurnNotif(game);
                                    }
                                }
                            }
                            else
                            {
                                if (Experiments.NotificationsOpts == 2)
                                {
                                    var botGameOverNotif = new BotGameOverNotif(game, true);
                                    Library.LocalNotifications.LocalNotificationsV2.Instance.ScheduleLocalNotif(botGameOverNotif);
                                }
                                else
                                {
                                    LocalNotifs.Instance.ScheduleGameOverNotif(game, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The checks run in this order: blocked gameplay or unknown server time gives false; a
        /// forced move gives true; no internet gives false; a move played ahead of time gives true;
        /// no selected move gives false. Then come the turn-frequency rule and finally the delay:
        /// with LastPlayed 1000 and Duration 600, it returns false at 1500 and true at 1600.
        /// </summary>
        private bool CanPlayMove(MultiPlayerGame _game)
        {
            if(common_infra.Unity.PSPrivacyHelper.Instance.BlockGameplay())
            {
                return false;
            }

            if (!TimeManager.Instance.IsServerTimeFetched) 
            {
                return false;
            }

            // The per-game force applies only with a move selected, and it is cleared, so it
            // forces a single move.
            if(ForceBotMove || (_game.ForceBotMovePerGame && _game.SelectedMove != null) )
            {
                _game.ForceBotMovePerGame = false;
                return true;
            }
            else if (!UIController.instance.CheckForInternet(false))
            {
                return false;
            }
            else if (IsBotMovePlayedAheadOfTime(_game))
            {
                return true;
            }
            else if (_game.SelectedMove == null)
            {
                return false;
            }

            if (Experiments.MpBotTurnFrequency == 1)
            {
                if (_game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_SHORT || _game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_LONG)
                {
                    // With MpBotTurnFrequency 1, short and long bots answer at once on alternate
                    // rounds: even rounds in BOT_START games, odd rounds in the others. Example:
                    // BOT_START at round 2 returns true, while round 3 falls through to the delay
                    // check.
                    if (_game.GetGameType == MultiPlayerGame.GameType.BOT_START && _game.RoundNo % 2 == 0)
                    {
                        return true;
                    }
                    else if (_game.GetGameType != MultiPlayerGame.GameType.BOT_START && _game.RoundNo % 2 == 1)
                    {
                        return true;
                    }
                }
            }

            // Duration is in seconds, as set by SetBotMoveDuration.
            if ((PSUtil.GetCurrentTimestamp() - _game.LastPlayed) >= _game.Duration)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses the bot's delay in seconds and stores it in game.Duration, keeping any positive
        /// value already there. Dynamic bots derive it from open games and the turns played this
        /// session, measured against the retention threshold and capped at one day. Other types
        /// draw a random value from their response-rate range.
        /// </summary>
        private void SetBotMoveDuration(MultiPlayerGame.BotGameType gameType)
        {
            int openGames = MultiplayerGameDataManager.instance.GetYourMoveListCount();


            if (gameType == MultiPlayerGame.BotGameType.BOT_DYNAMIC)
            {
                if(game.Duration > 0)
                {
                    return;
                }

                long duration = 0;

                
                if (EngagementMetrics.Instance.GetTurnsPlayedInCurrentSession() < MultiplayerGameDataManager.instance.GetRetentionBotThresholdValue())
                {

                    // Below the threshold: (0.2 × open games + 0.8 × turns) × 10, with the
                    // fraction truncated. Example: 5 open games and 3 turns give (1 + 2.4) × 10 =
                    // 34 seconds.
                    duration = (long)((0.2f * openGames + 0.8f * EngagementMetrics.Instance.GetTurnsPlayedInCurrentSession()) * 10);
                }
                else
                {                    
                    // At or above the threshold: (turns − threshold) × threshold × 10. Example:
                    // threshold 4 and 10 turns give 240 seconds. Equal values give 0, which leaves
                    // Duration unset, so it is recomputed on the next entry and the delay check
                    // passes at once.
                    duration = (EngagementMetrics.Instance.GetTurnsPlayedInCurrentSession() - MultiplayerGameDataManager.instance.GetRetentionBotThresholdValue()) * MultiplayerGameDataManager.instance.GetRetentionBotThresholdValue() * 10;
                }
                if (duration > PSConstants.SECONDS_IN_DAY)
                {
                    duration = PSConstants.SECONDS_IN_DAY;
                }
                game.Duration = duration;
                SetDebugMultiplayerGameValues();
            }
            else
            {
                // Range entries are minutes, converted to whole seconds. Example: 1 and 5 give a
                // random value drawn with bounds 60 and 300.
                double minTime = RuntimeWrapper.BotResponseRate[gameType][0];
                double maxTime = RuntimeWrapper.botResponseRate[gameType][1];

                if (!(game.Duration > 0))
                {
                    long maxDuration = 0;

                    maxDuration = PSUtil.GetRandomIntInRange((int)(minTime * 60), (int)(maxTime * 60));
                    game.Duration = maxDuration;
                }
            }

            // Tracks the next round number along with the chosen delay and its inputs.
            Track.TrackCounter("bot_logic", game.GetGameIdForTracking(), "schedule_response", (game.RoundNo + 1).ToString(), game.Duration.ToString(), openGames.ToString(), EngagementMetrics.Instance.GetTurnsPlayedInCurrentSession().ToString());
        }

        /// <summary>
        /// Plays the selected move now if CanPlayMove allows it: tracks the move, records it and
        /// its score unless it was already played ahead of time, then passes the turn to the player
        /// unless the game is complete. gameType is used only for the tracking label.
        /// </summary>
        private void WaitForFixedTime(MultiPlayerGame.BotGameType gameType)
        {
            if (CanPlayMove(game) && game != null && game.SelectedMove != null)
            {
                var computedMove = game.SelectedMove;

                //Track WordPlayed    

                string track_s = gameType == MultiPlayerGame.BotGameType.BOT_INSTANT ? "instant_bot" : "multi_bot";
                if(game.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
                {
                    track_s = "solo_series";
                }

                bool isBotMovePlayedAheadOfTime = IsBotMovePlayedAheadOfTime(game);
                int roundNoForTracking = game.GetLastPlayedSet(MultiPlayerGame.PlayerType.OPPONENT).PlayerRoundNo + (isBotMovePlayedAheadOfTime ? 0 : 1);

                Track.TrackCounter("move", game.GetGameIdForTracking(), roundNoForTracking.ToString(), Util.SegregateStringBasedOnDelimiter(game.OpponentPlayer.Rack), Util.SegregateStringBasedOnDelimiter(computedMove.WordSelected.ToUpper()), computedMove.RowSelected.ToString(), track_s);


                int score;

                // A move played ahead of time is already recorded, so it is only tracked, not
                // synced again.
                if (!isBotMovePlayedAheadOfTime)
                {
                    game.SyncLastPlayedMove(MultiPlayerGame.PlayerType.OPPONENT, MultiPlayerGame.MoveType.PLAY, computedMove.WordSelected.ToUpper(), computedMove.RowSelected, computedMove.CalculatedScore);

                    int moveScore = computedMove.CalculatedScore;
                    int roundNumber = game.OpponentPlayer.LastPlayedMove.PlayerRoundNo;

                    game.OpponentPlayer.UpdatePlayerMovesScores(computedMove.RowSelected, computedMove.WordSelected.ToUpper(), moveScore, roundNumber);
                }

                // Read after the sync, so the score includes this move whenever it was recorded
                // just above.
                score = game.GetOpponentScore();
                Track.TrackCounter("score", game.GetGameIdForTracking(), roundNoForTracking.ToString(), computedMove.CalculatedScore.ToString(), score.ToString(), computedMove.WordSelected.Length.ToString(), track_s);

                //Checking for game completion
                if (!InitialCheckForCompletion(game))
                {
                    //Trigger Player Turn
                    TriggerState(StateMachineManager.Events.PassToPlayer);
                }
            }
        }

        /// <summary>
        /// True only in BOT_START games where the opponent's last move has the same round as the
        /// current player's last move. Example: both at round 3 gives true, so the bot's reply for
        /// that round already exists.
        /// </summary>
        private bool IsBotMovePlayedAheadOfTime(MultiPlayerGame _game)
        {
            if (_game.GetGameType == MultiPlayerGame.GameType.BOT_START
                && _game.OpponentPlayer != null 
                && _game.OpponentPlayer.LastPlayedMove != null 
                && _game.OpponentPlayer.LastPlayedMove.PlayerRoundNo == _game.CurrentPlayer.LastPlayedMove.PlayerRoundNo)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The base entry first loads the game and board from the state manager. Exceptions are
        /// logged with a dump of the game and are not rethrown.
        /// </summary>
        public override void OnEntry()
        {
            try
            {
                base.OnEntry();
                CommonEntryFunc();
            }
            catch (Exception ex)
            {
                PSGameUtil.LoggerUtil("BotTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("BotTurnState", "OnEntry", "Error in Entry ", ex);
            }
        }

        public override void OnExit()
        {
            try
            {
                // The base exit and move reset run only for games with a last move that is not a
                // resignation.
                if (game != null && game.CurrentPlayer != null && game.CurrentPlayer.LastPlayedMove != null && !game.CurrentPlayer.LastPlayedMove.ResignGame)
                {
                    base.OnExit();
                    game.ResetMovesForTurn();
                }                
            }
            catch (Exception ex)
            {
                PSGameUtil.LoggerUtil("BotTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("BotTurnState", "OnExit", "Error in Exit ", ex);
            }
        }

        /// <summary>
        /// Same flow as OnEntry for a state restored from storage.
        /// </summary>
        public override void OnEntryFromStorage()
        {
            try
            {
                base.OnEntryFromStorage();
                CommonEntryFunc();
            }
            catch (Exception ex)
            {
                PSGameUtil.LoggerUtil("BotTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("BotTurnState", "OnEntryFromStorage", "Error in EntryFromStorage ", ex);
            }
        }

        private bool IsCurrentState
        {
            get
            {
                if (StateMachineManager.Instance.currentStateExtension.CurrentGameState == StateMachineManager.GameStates.BotTurnState)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Fires the event on the shared state machine; the base version does nothing.
        /// </summary>
        public override void TriggerState(StateMachineManager.Events curEvent)
        {
            StateMachineManager.Instance.GetStateMachine().Fire(curEvent);
        }

        /// <summary>
        /// Copies the delay inputs into the game's debug info. The average is the turns over the
        /// last 7 sessions divided by 7; for example, 42 gives 6.0.
        /// </summary>
        private void SetDebugMultiplayerGameValues()
        {
            game.DebugMultiPlayerGameInfo.Duration = game.Duration;
            game.DebugMultiPlayerGameInfo.ThresholdValue = MultiplayerGameDataManager.instance.GetRetentionBotThresholdValue();
            game.DebugMultiPlayerGameInfo.MovesPlayedInCurrentSession = EngagementMetrics.Instance.GetTurnsPlayedInCurrentSession();
            game.DebugMultiPlayerGameInfo.AvgMovesInLast7Sessions = EngagementMetrics.Instance.GetTotalTurnsPlayedInLastNSessions(7) / (float) 7.0;
            game.DebugMultiPlayerGameInfo.OpenGames = MultiplayerGameDataManager.instance.GetYourMoveListCount();
        }
    }
}
