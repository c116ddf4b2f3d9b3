/*
 * Decides per-game rules for multiplayer games and records and sends their analytics counters. It
 * picks a board grid type from the opponent's profile, the creation type and first-time-experience
 * flags, and looks up games by id across the your-move and their-move lists. It moves a game into
 * accepted or completed status and then selects, saves and syncs it. Several static helpers read
 * StateMachineManager.Instance.CurrentlyPlayedGame to answer display questions such as bingo,
 * thinking animation or start screen. The game-start, play, score and move events are first stored
 * in Tracking fields by the Store methods and sent later by the matching Fire methods, which clear
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Persistence;
using StateMachine;
using StateMachine.GameStates;

 	//FILENAME : MultiPlayerGame.mpgame.cs
	//CLASSNAME : MultiPlayerGame
	//FILE DESCRIPTION: Multiplayer Game logic

public partial class MultiPlayerGame : IStateMachineSaver<StateMachineManager.GameStates, StateMachineManager.Events>,
        IStateMachineLoader<StateMachineManager.GameStates, StateMachineManager.Events>, IComparable<MultiPlayerGame>, IEqualityComparer<MultiPlayerGame>
{
    /// <summary>
    /// Returns gridType unchanged when it is already one of Gb1, Gb2 or Gb3. Otherwise the result
    /// depends on the creation type, then on the opponent's grid-variation experiment variant or a
    /// bot opponent, and falls back to GbDefault. This method can change first-time-experience
    /// state, so calling it twice for the same game may give different results.
    /// </summary>
    private static GameboardGridType CheckAndGetGridType(MultiPlayerGame mpGame, GameboardGridType gridType)
    {
        // A grid type of Gb1, Gb2 or Gb3 passed in is kept as it is, and no profile or
        // first-time-experience state is read.
        if (gridType == GameboardGridType.Gb1 || gridType == GameboardGridType.Gb2 || gridType == GameboardGridType.Gb3)
        {
            return gridType;
        }
        
        // When no cached profile exists, a ProfileData is built from the game's own opponent ref
        // id, fb id and name, so GbVariationExpVariant is read from that new object.
        var opProfileData = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId());
        if (opProfileData == null)
        {
            opProfileData = new ProfileData(mpGame.GetOpponentRefId(), mpGame.GetOpponentFbId(), mpGame.GetOpponentName(), 3);
        }
        
        int expVariant = opProfileData.GbVariationExpVariant;
        bool isBotGame = mpGame.Bot;
        
        // Games started by a bot take a random grid type, whatever the experiment variant is.
        if (mpGame._creationType == GameCreationType.BOT_STARTED)
        {
            // The random integer is cast straight to GameboardGridType, so the enum values in this
            // range must stay valid grid types.
            int randomIntegerInRange = PSUtil.GetRandomIntInRange(4, 7);
            
            gridType = (GameboardGridType)randomIntegerInRange;
        }
        else if (expVariant != 0 || isBotGame)
        {
            // Only opponents with a non-zero experiment variant, and bot games, reach this branch.
            // A real opponent with variant 0 gets GbDefault.
            bool shouldHaveDefaultGridType = false;
            
            if (FTUEManager.Instance.isFTUEPlayed("ftueGamesCompleted"))
            {
                // Gb5 is handed out once, to the first qualifying game after "ftueGamesCompleted"
                // has been played. Later qualifying games get a random grid.
                if (!FTUEManager.Instance.isFTUEPlayed("mpGameGrid5"))
                {
                    gridType = GameboardGridType.Gb5;
                    // Marking "mpGameGrid5" here is what stops the next call from returning Gb5
                    // again.
                    FTUEManager.Instance.SetFTUEPlayed("mpGameGrid5");
                }
                else
                {
                    shouldHaveDefaultGridType = true;
                }
            }
            else
            {
                shouldHaveDefaultGridType = true;
            }
            
            // Covers players who have not finished "ftueGamesCompleted" and players who have
            // already received their one Gb5 game.
            if (shouldHaveDefaultGridType)
            {
                int randomIntegerInRange = PSUtil.GetRandomIntInRange(4, 7);
                
                gridType = (GameboardGridType)randomIntegerInRange;
            }
        }
        else
        {
            // Real opponents outside the experiment (variant 0, not a bot) always get the default
            // grid.
            gridType = GameboardGridType.GbDefault;
        }
        
        return gridType;
    }

    /// <summary>
    /// Searches the YOUR_MOVE list first and then the THIER_MOVE list, and returns the first game
    /// whose GameId matches exactly. It returns null when neither list has the id, when a list
    /// entry is null, or when the data manager instance is missing.
    /// </summary>
    public static MultiPlayerGame GetGameWithGameId(string gameId)
    {
        MultiPlayerGame multiPlayerGame = null;
        if (MultiplayerGameDataManager.instance != null)
        {
            if (MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE] != null)
            {
                List<MultiPlayerGame> yourMoveList = MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE];
                foreach (MultiPlayerGame multiPlayerGameY in yourMoveList)
                {
                    if (multiPlayerGameY.GameId == gameId)
                    {
                        multiPlayerGame = multiPlayerGameY;
                        return multiPlayerGame;
                    }
                }
            }

            // This list is reached only when no match was found in the your-move list, so a game
            // present in both lists is returned from the your-move list.
            if (MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.THIER_MOVE] != null)
            {
                List<MultiPlayerGame> theirMoveList = MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.THIER_MOVE];
                foreach (MultiPlayerGame multiPlayerGameT in theirMoveList)
                {
                    if (multiPlayerGameT.GameId == gameId)
                    {
                        multiPlayerGame = multiPlayerGameT;
                        return multiPlayerGame;
                    }
                }
            }
        }
        else
        {
            // The null instance is logged, and the method still falls through to return null.
            PSGameUtil.LoggerError("MultiplayerGame", "GetGameWithGameId", "Mpgame data manager instance was null");
        }

        // Reached only when no matching game was found or the manager was missing, so the value is
        // null here.
        return multiPlayerGame;
    }

    public void SetPsuedoDecline(bool hasDeclined)
    {
        this.isPseudoDecline = hasDeclined;
    }

    /// <summary>
    /// Looks up the state object for the current player's GameStatus in stateManager.AllStates. If
    /// that state is not a CompletedState, it marks the game completed through it, optionally
    /// raises the completion event, selects this game and saves and syncs it.
    /// </summary>
    public void SetCurrentGameAsCompleted(bool isCurrentlySelectedGame = false)
    {
        GenericGameState gameState = this.stateManager.AllStates[this.CurrentPlayer.GameStatus];
        CompletedState completedState = gameState as CompletedState;
        // A game already in CompletedState is left alone, so repeated calls do not raise the event
        // twice or save twice.
        if (completedState == null)
        {
            // The won flag is read before MarkGameAsCompleted runs, so it reflects the status the
            // game had before it was marked.
            bool isGameWon = this.CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameWonState;
            gameState.MarkGameAsCompleted(this);
            
            // When the caller passes true, the completion event is not raised, but the game is
            // still selected and saved.
            if (!isCurrentlySelectedGame)
            {
                GameEvents.RaiseOnMultiPlayerGameCompleted(this, isGameWon);
            }
            // The game becomes the currently selected game before it is saved and synced.
            StateMachineManager.Instance.CurrentlySelectedGame = this;
            this.SaveAndSyncGame();
        }
    }

    /// <summary>
    /// Records the current player's accept flag, sends an ACCEPTGAME move for the player with an
    /// empty string, selects this game and saves and syncs it.
    /// </summary>
    public void SetCurrentGameAsAccepted(bool acceptGame = true)
    {
        this.CurrentPlayer.AcceptedGame = acceptGame;
        // Accepting clears any pseudo-decline. Passing false leaves the pseudo-decline flag as it
        // was instead of setting it.
        if (acceptGame)
        {
            this.SetPsuedoDecline(false);
        }
        // The accept move is synced even when acceptGame is false.
        this.SyncLastPlayedMove(PlayerType.PLAYER,MoveType.ACCEPTGAME,"");
        StateMachineManager.Instance.CurrentlySelectedGame = this;
        this.SaveAndSyncGame();
    }

    /// <summary>
    /// The timeout in minutes is multiplied by 60, so lastPlayed and the current timestamp are
    /// treated as seconds. With lastPlayed 1,000,000, a timeout of 2,880 minutes (172,800 s) and
    /// now at 1,140,000, the remaining time is 32,800 s. That is below 43,200 s (12 h), so the
    /// method returns true. A game already past expiry has negative remaining time and also returns
    /// true.
    /// </summary>
    public bool IsGameExpiring()
    {
        long expiryTimeTimestamp = this.lastPlayed + RuntimeWrapper.BotTimeOutInMinutes * 60;
        long remainingTime = expiryTimeTimestamp - PSUtil.GetCurrentTimestamp();
        if (remainingTime < 12 * 3600)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A player has bingo only with exactly five moves, where every move's row key is 0 or more and
    /// every word's length equals GetSlotsForRow for its row. With five moves where one word is one
    /// letter short of its row's slots, the method returns false.
    /// </summary>
    public bool isBingoGame(MultiPlayerGame.PlayerMetaData player)
    {
        if (player.playerMoves.Count == 5)
        {
            bool isBingoValid = true;

            foreach (KeyValuePair<int, string> movedWord in player.playerMoves)
            {
                // Any negative row key among the moves makes the method return false at once,
                // without checking the remaining moves.
                if (movedWord.Key > -1)
                {
                    // The first length mismatch stops the loop, and the method returns false.
                    if (movedWord.Value.Length != GetSlotsForRow(movedWord.Key))
                    {
                        isBingoValid = false;
                        break;
                    }
                }
                else
                {
                    return false;
                }
            }

            return isBingoValid;
        }

        return false;
    }

    /// <summary>
    /// Returns false when no manager or current game exists. Otherwise it checks bingo for the
    /// local player of the game being played.
    /// </summary>
    public static bool IsCurrentGameBingoGameForPlayer()
    {
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null)
        {
            return false;
        }

        MultiPlayerGame game = StateMachineManager.Instance.CurrentlyPlayedGame;

        return game.isBingoGame(game.CurrentPlayer);
    }

    /// <summary>
    /// Same as the player check, but it tests the opponent's moves.
    /// </summary>
    public static bool IsCurrentGameBingoGameForOpponent()
    {
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null)
        {
            return false;
        }

        MultiPlayerGame game = StateMachineManager.Instance.CurrentlyPlayedGame;

        return game.isBingoGame(game.OpponentPlayer);
    }

    /// <summary>
    /// Returns true only when the opponent has bingo and the local player's last move was in round
    /// MAX_NO_OF_ROUNDS.
    /// </summary>
    public static bool CheckAndShowOpponentBingoAnim()
    {
        if(StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null)
        {
            return false;
        }

        MultiPlayerGame game = StateMachineManager.Instance.CurrentlyPlayedGame;

        // The round check uses the local player's last move, not the opponent's.
        return IsCurrentGameBingoGameForOpponent() && game.CurrentPlayer.LastPlayedMove.PlayerRoundNo == MAX_NO_OF_ROUNDS;
    }

    /// <summary>
    /// Allows the thinking animation for any game that is not an instant bot game, as long as
    /// neither player's last move was a resignation.
    /// </summary>
    public static bool CanShowThinkingAnimation()
    {
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null)
        {
            return false;
        }

        MultiPlayerGame mpGame = StateMachineManager.Instance.CurrentlyPlayedGame;

        return mpGame.GetBotGameType != BotGameType.BOT_INSTANT && !mpGame._currentPlayer.LastPlayedMove.ResignGame && 
               !mpGame._opponentPlayer.LastPlayedMove.ResignGame;
    }

    /// <summary>
    /// Returns true only for a match-of-the-day game whose reward has not been granted, where the
    /// local player has made exactly one move and the game was created by the local user's SyncId.
    /// </summary>
    public static bool ShouldShowMOTDRewardGrantPopupForCurrentGame()
    {
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null)
        {
            return false;
        }
        
        MultiPlayerGame mpGame = StateMachineManager.Instance.CurrentlyPlayedGame;

        return mpGame.IsMultiPlayerGameMatchOfTheDay() && !mpGame.IsMotdRewardGranted
               && mpGame.CurrentPlayer.playerMoves.Keys.Count == 1 && mpGame.CreatedBy == UserWrapper.Instance.SyncId;
    }
    
    /// <summary>
    /// Returns true only in round 0, when the game id contains "nogid" or the local player has not
    /// yet viewed the start screen.
    /// </summary>
    public static bool CanShowGameStartScreen()
    {
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null)
        {
            return false;
        }

        MultiPlayerGame mpGame = StateMachineManager.Instance.CurrentlyPlayedGame;

        return (mpGame.RoundNo == 0 && mpGame.GameId.Contains("nogid")) || (mpGame.RoundNo == 0 && !mpGame.CurrentPlayer.IsGameStartScreenViewed);
    }

    /// <summary>
    /// Orders games by lastPlayed, oldest first. If either argument is null it returns -1, which
    /// puts the first argument first.
    /// </summary>
    public static int CompareToIncreasing(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        if (obj1 == null || obj2 == null)
        {
            return -1;
        }
        long lastPlayed1 = obj1.lastPlayed;
        long lastPlayed2 = obj2.lastPlayed;
        return lastPlayed1.CompareTo(lastPlayed2);
    }

    /// <summary>
    /// Reverses the sign of CompareToIncreasing, so games are newest first. When either argument is
    /// null the result is 1.
    /// </summary>
    public static int CompareToDecreasing(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        return -1 * CompareToIncreasing(obj1, obj2);
    }
    
    /// <summary>
    /// Maps a game to a YourMoveGamePriority bucket. The first-time-experience flag is checked
    /// first, then whether the game was accepted, then real versus bot, then online status or
    /// instant type, and last the relation to the opponent. FTUE games whose opponent ref id
    /// matches none of the three bot ids stay NONE.
    /// </summary>
    private static MultiplayerGameDataManager.YourMoveGamePriority CalculateYourMoveGamePriorityForUi(MultiPlayerGame game)
    {
        MultiplayerGameDataManager.YourMoveGamePriority priority = MultiplayerGameDataManager.YourMoveGamePriority.NONE;
        
        // The opponent profile falls back to a new ProfileData built from the game's own opponent
        // data, so IsOnline() is always called on a non-null object.
        var opProfileData = ProfileManager.profileManager.GetProfile(game.GetOpponentRefId());
        if (opProfileData == null)
        {
            opProfileData = new ProfileData(game.GetOpponentRefId(), game.GetOpponentFbId(), game.GetOpponentName(), 3);
        }
        // The streak and friend lookups run for every game, including FTUE games whose priority
        // ignores them.
        bool isStreakAvailableForOpponent = VersusStatsDataManager.instance.IsStreakAvailableForOpponent(game.GetOpponentRefId());
        bool isFbFriend = FriendsDataManager.FriendsDataManagerInstance.IsRefidInPsFriendsList(game.GetOpponentRefId());
        
        if (game.IsFTUEGame)
        {
            string opponentRefId = game.GetOpponentRefId();
            
            // The opponent ref id is compared to these exact strings. An FTUE game with any other
            // opponent id keeps priority NONE.
            if (opponentRefId.Equals("%BOT%^1"))
            {
                priority = MultiplayerGameDataManager.YourMoveGamePriority.FTUE_GAME_1;
            }
            else if (opponentRefId.Equals("%BOT%^2"))
            {
                priority = MultiplayerGameDataManager.YourMoveGamePriority.FTUE_GAME_2;
            }
            else if (opponentRefId.Equals("%BOT%^3"))
            {
                priority = MultiplayerGameDataManager.YourMoveGamePriority.FTUE_GAME_3;
            }
        }
        else if (game.CurrentPlayer.AcceptedGame)
        {
            // For accepted games, real opponents are split by online status and bot opponents by
            // instant or non-instant bot type.
            if (!game.Bot)
            {
                if (opProfileData.IsOnline())
                {
                    // A dynamic-link game takes priority over friend and streak status. This check
                    // exists only for accepted games.
                    if (game._isDynamicLinkGame)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_ONLINE_DYNAMICLINK_GAME;
                    } else if (isFbFriend)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_ONLINE_FB_FRIEND;
                    }
                    else if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_ONLINE_STREAK_FRIEND;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_ONLINE_FRESH_MATCH;
                    }
                }
                else
                {
                    if (game._isDynamicLinkGame)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_OFFLINE_DYNAMICLINK_GAME;
                    } else if (isFbFriend)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_OFFLINE_FB_FRIEND;
                    }
                    else if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_OFFLINE_STREAK_FRIEND;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_REAL_OFFLINE_FRESH_MATCH;
                    }
                }
            }
            else
            {
                // Bot games are ranked by bot type and streak only. The bot profile's online
                // status is not used here.
                if (game.GetBotGameType == BotGameType.BOT_INSTANT)
                {
                    if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_INSTANT_BOT_STREAK;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_INSTANT_BOT_FRESH;
                    }
                }
                else
                {
                    if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_BOT_STREAK;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.ACCEPTED_BOT_FRESH;
                    }
                }
            }
        }
        else
        {
            // Unaccepted games use the same split as accepted ones, but without a dynamic-link
            // bucket. An unaccepted dynamic-link game is ranked by friend, streak or fresh status.
            if (!game.Bot)
            {
                if (opProfileData.IsOnline())
                {
                    // Friend status wins over streak status when both are true.
                    if (isFbFriend)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_REAL_ONLINE_FB_FRIEND;
                    }
                    else if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_REAL_ONLINE_STREAK_FRIEND;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_REAL_ONLINE_FRESH_MATCH;
                    }
                }
                else
                {
                    if (isFbFriend)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_REAL_OFFLINE_FB_FRIEND;
                    }
                    else if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_REAL_OFFLINE_STREAK_FRIEND;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_REAL_OFFLINE_FRESH_MATCH;
                    }
                }
            }
            else
            {
                if(game.GetBotGameType == BotGameType.BOT_INSTANT)
                {
                    if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_INSTANT_BOT_STREAK;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_INSTANT_BOT_FRESH;
                    }

                }
                else
                {
                    if (isStreakAvailableForOpponent)
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_BOT_STREAK;
                    }
                    else
                    {
                        priority = MultiplayerGameDataManager.YourMoveGamePriority.UNACCEPTED_BOT_FRESH;
                    }
                }
            }
        }

        return priority;
    }

    /// <summary>
    /// Returns "solo_series" for solo bot games and "motd" for match-of-the-day games. Other games
    /// get a label that combines bot type or a real opponent with an online flag.
    /// </summary>
    public string GetGameTypeForTracking()
    {
        string gameTypeForTracking = string.Empty;
        if (this.GetGameType == GameType.SOLO_BOT)
        {
            gameTypeForTracking = "solo_series";
        }
        else if (this.GetGameType == GameType.MATCH_OF_THE_DAY)
        {
            gameTypeForTracking = "motd";
        }
        
        // The profile is only looked up when the game type did not already decide the label.
        if (string.IsNullOrEmpty(gameTypeForTracking))
        {
            ProfileData profileData = ProfileManager.profileManager.GetProfile(this.GetOpponentRefId());
            if (profileData == null)
            {
                profileData = new ProfileData(this.GetOpponentRefId(), this.GetOpponentFbId(), this.GetOpponentName(), 3);
            }
            // Bot games use the profile's IsBotOnline flag. For example, an instant bot whose flag
            // is false gives "inst_off".
            if (this.Bot == true)
            {
                if (this.GetBotGameType == BotGameType.BOT_INSTANT)
                {
                    gameTypeForTracking = profileData.IsBotOnline ? "inst_on" : "inst_off";
                }
                else
                {
                    gameTypeForTracking = profileData.IsBotOnline ? "mpbot_on" : "mpbot_off";
                }
            }
            else
            {
                // Real opponents use IsOnline(), giving "real_on" or "real_off".
                gameTypeForTracking = profileData.IsOnline() ? "real_on" : "real_off";
            }
        }

        return gameTypeForTracking;
    }

    /// <summary>
    /// Sorts the your-move list by priority bucket first, using the enum's ordering. Games in the
    /// same bucket are ordered oldest lastPlayed first. Each comparison recomputes both priorities,
    /// including the profile, streak and friend lookups.
    /// </summary>
    public static int CompareForYourMoveSectionUi(MultiPlayerGame obj1, MultiPlayerGame obj2)
    {
        MultiplayerGameDataManager.YourMoveGamePriority priority1 = CalculateYourMoveGamePriorityForUi(obj1);
        MultiplayerGameDataManager.YourMoveGamePriority priority2 = CalculateYourMoveGamePriorityForUi(obj2);

        // Equal priorities fall back to the lastPlayed ordering, so the sort does not depend on
        // list order within a bucket.
        if (priority1.CompareTo(priority2) == 0)
        {
            return CompareToIncreasing(obj1, obj2);
        }

        return priority1.CompareTo(priority2);
    }

    /// <summary>
    /// Only args[0] is read. No arguments, or a null first argument, gives MovePanelType.None, and
    /// so does a first argument that is neither a MultiPlayerGame nor a Motd.
    /// </summary>
    public static MovePanelType GetMovePanelTypeFromMpGame(params object[] args)
    {
        MovePanelType movePanelType = MovePanelType.None;

        if (args.Length == 0 || args[0] == null)
        {
            return movePanelType;
        }

        if (args[0] is MultiPlayerGame)
        {
            MultiPlayerGame mpGame = (MultiPlayerGame)args[0];

            // In a finished game, CompletedState maps to the completed panel and a won or lost
            // state maps to the result panel. Any other status leaves None.
            if (mpGame.GameOver)
            {
                if (mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.CompletedState)
                {
                    movePanelType = MovePanelType.CompletedPanel;
                }
                else if (mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameLostState ||
                         mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameWonState)
                {
                    movePanelType = MovePanelType.ResultPanel;
                }
            }
            else if (mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState)
            {
                // A player's turn shows the accept/decline panel only when the local player did
                // not create the game (or plays as opponent) and has not yet accepted.
                if (mpGame.IsPlayerAnOpponent() && !mpGame.CurrentPlayer.AcceptedGame)
                {
                    movePanelType = MovePanelType.AcceptDeclinePanel;
                }
                else
                {
                    movePanelType = MovePanelType.YourMovePanel;
                }
            }
            else if (mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.BotTurnState ||
                     mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.WaitForTurnState)
            {
                movePanelType = MovePanelType.TheirMovePanel;
            }
        }
        else if (args[0] is Motd)
        {
            // Any Motd argument maps to the MOTD panel, whatever its contents.
            movePanelType = MovePanelType.MotdPanel;
        }

        return movePanelType;
    }

    #region Game Tracking functions

    /// <summary>
    /// Builds the game-start Tracking record and keeps it in gameStartTracking for
    /// FireGameStartTracking to send later. Nothing is sent here, and the record's P field is left
    /// for the game id to be filled in when it fires.
    /// </summary>
    public void StoreGameStartTracking(params object[] trackArgs)
    {
        //K : game, C = start , O : Position, F: Braincells, G : Friend Type, S : Opponent Id
        string Position = string.Empty;
        string BrainCells = string.Empty;
        string friendType = string.Empty;
        string opponentId = string.Empty;
        
        // With four or fewer arguments, the first three are read as position, brain cells and
        // friend type, so at least three must be given. With more than four, all three stay empty.
        if (trackArgs.Length <= 4)
        {
            Position = trackArgs[0] as string;
            BrainCells = trackArgs[1] as string;
            friendType = trackArgs[2] as string;
        }
        // The opponent id is taken from the arguments only when exactly four are given. An empty
        // or null value falls back to the tracking opponent id.
        if (trackArgs.Length == 4)
        {
            opponentId = trackArgs[3] as string;
        }
        ProfileData profileData = ProfileManager.profileManager.GetProfile(this.GetOpponentRefId());
        // The profile lookup above still uses GetOpponentRefId, even when opponentId came from the
        // arguments.
        if (string.IsNullOrEmpty(opponentId))
        {
            opponentId = this.GetOpponentRefIdForTracking();
        }
       
        if (string.IsNullOrEmpty(friendType))
        {
            friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(opponentId);
        }
        // A "multi_bot" friend type is split by bot game type, so instant bot games are recorded
        // as "instant_bot".
        if (friendType.Equals("multi_bot"))
        {
            friendType = _botGameType == BotGameType.BOT_INSTANT ? "instant_bot" : "multi_bot";
        }
        // A missing profile counts as offline ("0").
        string onlineStatus = profileData!=null && profileData.IsOnline() ? "1" : "0";
        Tracking newGameStartTracking = new Tracking();
        newGameStartTracking.K = "game";
        newGameStartTracking.C = "start";
        newGameStartTracking.O = Position;
        newGameStartTracking.F = BrainCells;
        newGameStartTracking.G = friendType;
        newGameStartTracking.S = opponentId;
        newGameStartTracking.Co = onlineStatus;//online Status
        
        // Replaces any earlier stored start record. Only the latest one is sent.
        this.gameStartTracking = newGameStartTracking;
    }

    /// <summary>
    /// Copies seven arguments in order into K, P, C, O, F, G and S, and stores the result for
    /// FireGamePlayTracking. Co is left unset. Each argument must be a string or null, since the
    /// explicit cast throws for other types.
    /// </summary>
    public void StoreGamePlayTracking(params object[] trackArgs)
    {
        Tracking t = new Tracking();
        t.K = (string)trackArgs[0];
        t.P = (string)trackArgs[1];
        t.C = (string)trackArgs[2];
        t.O = (string)trackArgs[3];
        t.F = (string)trackArgs[4];
        t.G = (string)trackArgs[5];
        t.S = (string)trackArgs[6];
        this.gamePlayTracking = t;
    }

    /// <summary>
    /// Same seven-argument layout as the play record, stored for FireGameScoreTracking.
    /// </summary>
    public void StoreGameScoreTracking(params object[] trackArgs)
    {
        Tracking t = new Tracking();
        t.K = (string)trackArgs[0];
        t.P = (string)trackArgs[1];
        t.C = (string)trackArgs[2];
        t.O = (string)trackArgs[3];
        t.F = (string)trackArgs[4];
        t.G = (string)trackArgs[5];
        t.S = (string)trackArgs[6];
        this.gameScoreTracking = t;
    }

    /// <summary>
    /// Same seven-argument layout, stored for FireGameMoveTracking.
    /// </summary>
    public void StoreGameMoveTracking(params object[] trackArgs)
    {
        Tracking t = new Tracking();
        t.K = (string)trackArgs[0];
        t.P = (string)trackArgs[1];
        t.C = (string)trackArgs[2];
        t.O = (string)trackArgs[3];
        t.F = (string)trackArgs[4];
        t.G = (string)trackArgs[5];
        t.S = (string)trackArgs[6];
        this.gameMoveTracking = t;
    }

    /// <summary>
    /// Sends a "start_temp" counter at once. Position, brain cells and friend type are read only
    /// when exactly three arguments are given. Otherwise they stay empty and the friend type is
    /// looked up.
    /// </summary>
    public virtual void FireTempGameStartTracking(params object[] trackArgs)
    {
        string position = "";
        string braincells = "";
        string friendType = "";

        if (trackArgs.Length == 3)
        {
            position = trackArgs[0] as string;
            braincells = trackArgs[1] as string;
            friendType = trackArgs[2] as string;
        }

        string playerID = "";
        ProfileData profileData = ProfileManager.profileManager.GetProfile(this.GetOpponentRefId());
        
        // The player id always comes from the tracking opponent id. Unlike StoreGameStartTracking,
        // no argument can override it.
        playerID        = this.GetOpponentRefIdForTracking();
        
        if (string.IsNullOrEmpty(friendType))
        {
            friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(playerID);
        }
        if (friendType.Equals("multi_bot"))
        {
            friendType = _botGameType == BotGameType.BOT_INSTANT ? "instant_bot" : "multi_bot";
        }
        string onlineStatus = profileData != null &&profileData.IsOnline() ? "1" : "0";
       
        // Counter fields in order: key, game id, "start_temp", position, brain cells, friend type,
        // opponent id and online flag.
        Track.TrackCounter("game", this.GetGameIdForTracking(), "start_temp", position, braincells, friendType, playerID, onlineStatus);
    }
    
    /// <summary>
    /// Sends the game-start counters. A bot game created by someone other than the local user is
    /// reported as a bot notification start. Otherwise the stored start record is used if present,
    /// or one is built on the spot, and rack assignment counters follow.
    /// </summary>
    public virtual void FireGameStartTracking()
    {
        // This branch sends only the notification start and bot level counters. The rack_assign
        // counters below are not sent for it.
        if (this.Bot && this.CreatedBy != UserWrapper.Instance.SyncId)
        {
            string opponentRefId = GetOpponentRefId();
            string friendTypeGreetings = "";
            if (this._botGameType == BotGameType.BOT_INSTANT)
            {
                friendTypeGreetings = "instant_bot";
            }
            else
            {
                friendTypeGreetings = "multi_bot";
            }

            string playerID = GetOpponentRefIdForTracking();
            // A bot-notification start is reported with "bot_notif" and "notif" in the position
            // and brain-cell slots.
            Track.TrackCounter("game", GetGameIdForTracking(), "start", "bot_notif", "notif", friendTypeGreetings, playerID);
            if (Game.GameInstance != null && this.Bot)
            {
                Track.TrackCounter("bot_level", this.GetGameIdForTracking(), "",
                    Game.GameInstance.PlayerLevel.ToString(), FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(opponentRefId), opponentRefId, opponentRefId);
            }
        }
        else
        {
            if (this.gameStartTracking != null)
            {
                // The game id is written into the stored record at send time. The record's own S
                // value is not sent; the current tracking opponent id is sent instead.
                gameStartTracking.P = this.GetGameIdForTracking();
                // gameStartTracking is not cleared after sending, so calling this again sends the
                // same start event again.
                Track.TrackCounter(gameStartTracking.K,gameStartTracking.P,gameStartTracking.C,gameStartTracking.O,gameStartTracking.F,gameStartTracking.G,
                    this.GetOpponentRefIdForTracking(),gameStartTracking.Co);

                if (Game.GameInstance != null && this.Bot)
                {
                    Track.TrackCounter("bot_level", this.GetGameIdForTracking(), "",
                        Game.GameInstance.PlayerLevel.ToString(), gameStartTracking.G, this.GetOpponentRefIdForTracking(),this._currentPlayer.PlayerId);
                }
            }
            else
            {
                // When no start record was stored, position and brain cells are sent empty, and
                // the friend type comes straight from the friends manager without the instant-bot
                // split.
                string opponentRefId = GetOpponentRefId();
                ProfileData profileData = ProfileManager.profileManager.GetProfile(opponentRefId);
                string friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(opponentRefId);
                string playerID = this.GetOpponentRefIdForTracking();
                string onlineStatus = profileData != null && profileData.IsOnline() ? "1" : "0";

                Track.TrackCounter("game", this.GetGameIdForTracking(), "start",
                    "", "", friendType, playerID, onlineStatus);
                if (Game.GameInstance != null && this.Bot)
                {
                    Track.TrackCounter("bot_level", this.GetGameIdForTracking(), "",
                        Game.GameInstance.PlayerLevel.ToString(), FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(opponentRefId),playerID, this._currentPlayer.PlayerId);
                }
            }

            // For bot games, the opponent's rack for the next round is tracked, using its last
            // round number plus one.
            if (this._botGameType != BotGameType.NONE)
            {
                string botGameType = "multi_bot";
                if (this._botGameType == BotGameType.BOT_INSTANT)
                {
                    botGameType = "instant_bot";
                }

                // For example, an opponent whose last move was round 2 reports rack_assign for
                // round 3 with its current rack.
                Track.TrackCounter("game", GetGameIdForTracking(), "rack_assign", (_opponentPlayer.LastPlayedMove.PlayerRoundNo +1).ToString(),
                    _opponentPlayer.Rack, "", botGameType);
            }
            // The local player's next-round rack is always tracked in this branch, with the
            // tracking opponent id in the last slot.
            Track.TrackCounter("game", GetGameIdForTracking(), "rack_assign", (_currentPlayer.LastPlayedMove.PlayerRoundNo +1).ToString(),
                _currentPlayer.Rack, "", GetOpponentRefIdForTracking());
        }
    }

    /// <summary>
    /// Sends the stored move record once and clears it, so later calls do nothing until
    /// StoreGameMoveTracking runs again.
    /// </summary>
    public void FireGameMoveTracking()
    {
        if (gameMoveTracking != null)
        {
            Track.TrackCounter(gameMoveTracking.K, gameMoveTracking.P, gameMoveTracking.C, gameMoveTracking.O, gameMoveTracking.F, gameMoveTracking.G, gameMoveTracking.S,gameMoveTracking.Co);
            this.gameMoveTracking = null;
        }
    }

    /// <summary>
    /// Sends the stored play record once and clears it. Without a stored record the call does
    /// nothing.
    /// </summary>
    public void FireGamePlayTracking()
    {

        if (gamePlayTracking != null)
        {
            Track.TrackCounter(gamePlayTracking.K, gamePlayTracking.P, gamePlayTracking.C, gamePlayTracking.O, gamePlayTracking.F, gamePlayTracking.G, gamePlayTracking.S,gamePlayTracking.Co);
            this.gamePlayTracking = null;
        }
    }

    /// <summary>
    /// Sends the stored score record once and clears it. Without a stored record the call does
    /// nothing.
    /// </summary>
    public void FireGameScoreTracking()
    {
        if (gameScoreTracking != null)
        {
            Track.TrackCounter(gameScoreTracking.K, gameScoreTracking.P, gameScoreTracking.C, gameScoreTracking.O, gameScoreTracking.F, gameScoreTracking.G, gameScoreTracking.S,gameScoreTracking.Co);
            this.gameScoreTracking = null;
        }
    }

    /// <summary>
    /// Works out a result and an end reason for the local player and sends the "end" counter, then
    /// sets GameOverTrackingSent. The won or lost GameStatus decides the result first. The
    /// completion status is used only when neither state matches.
    /// </summary>
    public virtual void FireGameOverTracking()
    {
        string endReason = "";
        string resultStatus = "";
        if (_currentPlayer.GameStatus == StateMachineManager.GameStates.GameWonState)
        {
            resultStatus = "won";
        }
        else if (_currentPlayer.GameStatus == StateMachineManager.GameStates.GameLostState)
        {
            resultStatus = "lost";
        }

        // For example, a player in CompletedState with completion WON_BY_TIMEOUT gets result "won"
        // from this fallback, and "forfeit" as the end reason below.
        if (String.IsNullOrEmpty(resultStatus))
        {
            if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_DECLINE ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT)
                {
                    resultStatus = "won";
                }
            else if (_currentPlayer.GameCompletionStatus == GameCompletionType.LOST ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_DECLINE ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
                {
                    resultStatus = "lost";
                }
        }

        // Decline completions have a result but match no end reason here, so they are sent with an
        // empty end reason.
        if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON ||
            _currentPlayer.GameCompletionStatus == GameCompletionType.LOST)
        {
            endReason = "finish";
        }
        else if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
            _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN)
        {
            endReason = "resign";
        }
        else if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT ||
            _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
        {
            endReason = "forfeit";
        }

        // The friend type is looked up by the raw opponent ref id, while the last slot uses the
        // tracking opponent id.
        Track.TrackCounter("game", this.GetGameIdForTracking(), "end", FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(this.GetOpponentRefId()),
           endReason, resultStatus, this.GetOpponentRefIdForTracking());
        // Setting this flag stops FireDirtyGameSyncTracking from sending the end event a second
        // time.
        GameOverTrackingSent = true;
    }

    /// <summary>
    /// Same result and end-reason rules as FireGameOverTracking, but it sends "end_temp" and sets
    /// GameOverTempTrackingSent instead.
    /// </summary>
    protected virtual void FireGameOverTempTracking()
    {
        string endReason = "";
        string resultStatus = "";

        // Without both players nothing is sent, and the temp-sent flag stays unset.
        if (this._currentPlayer == null || this._opponentPlayer == null)
        {
            return;
        }
        
        if (_currentPlayer.GameStatus == StateMachineManager.GameStates.GameWonState)
        {
            resultStatus = "won";
        }
        else if (_currentPlayer.GameStatus == StateMachineManager.GameStates.GameLostState)
        {
            resultStatus = "lost";
        }

        if (String.IsNullOrEmpty(resultStatus))
        {
            if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_DECLINE ||
                _currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT)
            {
                resultStatus = "won";
            }
            else if (_currentPlayer.GameCompletionStatus == GameCompletionType.LOST ||
                     _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN ||
                     _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_DECLINE ||
                     _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
            {
                resultStatus = "lost";
            }
        }

        if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON ||
            _currentPlayer.GameCompletionStatus == GameCompletionType.LOST)
        {
            endReason = "finish";
        }
        else if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_RESIGN ||
                 _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_RESIGN)
        {
            endReason = "resign";
        }
        else if (_currentPlayer.GameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT ||
                 _currentPlayer.GameCompletionStatus == GameCompletionType.LOSS_BY_TIMEOUT)
        {
            endReason = "forfeit";
        }

        // Decline completions again give an empty end reason here.
        Track.TrackCounter("game", this.GetGameIdForTracking(), "end_temp", FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(this.GetOpponentRefId()),
            endReason, resultStatus, this.GetOpponentRefIdForTracking());
        // Only the temp flag is set. GameOverTrackingSent is left as it was.
        GameOverTempTrackingSent = true;
    }

    /// <summary>
    /// Sends a counter for the result of syncing a dirty game, along with the game round and both
    /// players' last round numbers. If the game is over and the end event has not yet gone out, it
    /// sends that too.
    /// </summary>
    public void FireDirtyGameSyncTracking(bool syncSuccessful)
    {
        // Nothing is sent when there is no user instance, because the counter needs the local
        // SyncId.
        if (UserWrapper.Instance == null)
        {
            return;
        }

        // A successful sync uses "dirty_game_sync_success". A failed one uses "dirty_game".
        string trackingKey = syncSuccessful ? "dirty_game_sync_success" : "dirty_game";
        Track.TrackCounter("game", GetGameIdForTracking(), trackingKey, RoundNo.ToString(), _currentPlayer.LastPlayedMove.PlayerRoundNo.ToString(),
            _opponentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), UserWrapper.Instance.SyncId);

        // Catches a finished game whose end event was never sent, and sends it once through
        // FireGameOverTracking, which sets the sent flag.
        if (this.gameOver && !gameOverTrackingSent)
        {
            FireGameOverTracking();
        }
    }

    /// <summary>
    /// Returns the opponent's row and word that match the local player's progress. When the local
    /// player is not ahead, it returns the opponent word from the same round as the local player's
    /// last move. When the local player is ahead, it returns the opponent's last played row and
    /// word. If no row matches, the default pair (key 0, null word) is returned.
    /// </summary>
    public KeyValuePair<int, string> CalculateLastWordPlayed()
    {
        KeyValuePair<int, string> kvp = new KeyValuePair<int, string>();

        // For example, local round 3 and opponent round 4 look up the opponent row mapped to round
        // 3. Local round 4 and opponent round 3 take the else branch.
        if (this.CurrentPlayer.LastPlayedMove.PlayerRoundNo <= this.OpponentPlayer.LastPlayedMove.PlayerRoundNo)
        {
            int currentPlayerMoveRoundNo = this.CurrentPlayer.LastPlayedMove.PlayerRoundNo;
            int opponentPlayerRowNoForSameRoundNo = -1;

            // rowToRoundMapping is scanned for the first row whose round equals the local player's
            // last round, and that row is then used as a key into playerMoves.
            foreach (KeyValuePair<int,int> rowToRoundMap in this.OpponentPlayer.rowToRoundMapping)
            {
                if (rowToRoundMap.Value == currentPlayerMoveRoundNo)
                {
                    opponentPlayerRowNoForSameRoundNo = rowToRoundMap.Key;
                    break;
                }
            }

            // A row of -1 means no opponent row was played in that round, so the default pair is
            // kept.
            if (opponentPlayerRowNoForSameRoundNo >= 0)
            {
                string wordPlayed = this.OpponentPlayer.playerMoves[opponentPlayerRowNoForSameRoundNo];
                kvp = new KeyValuePair<int, string>(opponentPlayerRowNoForSameRoundNo, wordPlayed);
            }
        }
        else
        {
            // The local player is ahead, so the opponent's most recent move is the newest word to
            // show.
            kvp = new KeyValuePair<int, string>(this.OpponentPlayer.LastPlayedMove.LastRowPlayed,
                this.OpponentPlayer.LastPlayedMove.LastWordPlayed);
        }

        return kvp;
    }

    /// <summary>
    /// True when the game is flagged as played as opponent, or when it was created by anyone other
    /// than the local user's SyncId.
    /// </summary>
    public bool IsPlayerAnOpponent()
    {
        return IsPlayingAsOpponent || CreatedBy != UserWrapper.Instance.SyncId;
    }
    
    #endregion Game Tracking functions
    
}
