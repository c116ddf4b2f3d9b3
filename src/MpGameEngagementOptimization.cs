/*
 * Starts multiplayer games in the background, triggered by two events: a screen opening and a
 * round change. Only one instance stays subscribed, because the constructor removes the previous
 * instance's handlers through the static _current before adding its own. Both handlers wait until
 * all entities are synced. CheckAndRunEngagementOptimizations then compares session, daily and
 * move counts with runtime-configured limits, inspects the YOUR_MOVE list and picks a real or bot
 * game type for StartMpGame. StartMpGame chooses an opponent, creates the game and updates the
 * session counter and daily metrics that the next check reads.
 */
using WellaLor;
using StateMachine;
using System.Collections.Generic;

public class MpGameEngagementOptimization
{
    private const int   MAX_YOUR_MOVE_GAMES = 5;
    private const int   MAX_ROUND_NO        = 4;

    /// <summary>
    /// The session count lives only as long as this instance, while the two day counts are reloaded
    /// from EngagementMetrics on every check.
    /// </summary>
    private int         _gamesCreatedInSession          = 0;
    private int         _gamesCreatedInDay              = 0;
    private int         _realPlayerGamesCreatedInDay     = 0;

    private static MpGameEngagementOptimization _current = null;


    public MpGameEngagementOptimization()
    {
        if(_current != null)
        {
            PSScreenManager.OnScreenManagerScreenOpened -= _current.OnScreenChanged;
            GameEvents.onRoundChanged                   -= _current.OnRoundChanged;
        }
        _current = this;

        PSScreenManager.OnScreenManagerScreenOpened += OnScreenChanged;
        GameEvents.onRoundChanged                   += OnRoundChanged;
    }

    ~MpGameEngagementOptimization()
    {
        PSScreenManager.OnScreenManagerScreenOpened -= OnScreenChanged;
        GameEvents.onRoundChanged                   -= OnRoundChanged;
    }

    void OnRoundChanged(params object[] args)
    {
        // A round change only counts while a gameboard screen is on top.
        if(!(PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen) || !PSJobManager.AllEntitiesSynced)
            return;

        // args[0] must be the MultiPlayerGame whose round changed, or the cast throws.
        if(args.Length < 1)
            return;

        MultiPlayerGame         stateGame = (MultiPlayerGame)args[0];
        if(StateMachineManager.Instance == null || StateMachineManager.Instance.MainGameBoard == null)
            return;

        MultiPlayerGame        gameboardGame = StateMachineManager.Instance.MainGameBoard.AssociatedGame;

        // Only the game shown on the main board triggers a check, and only when it reaches round
        // MAX_ROUND_NO (4).
        if(gameboardGame.GameId.Equals(stateGame.GameId))
        {
            // game id is equal
            if(stateGame.RoundNo == MAX_ROUND_NO)
            {
                CheckAndRunEngagementOptimizations();
            }

        }
    }

    void OnScreenChanged(BaseScreen baseScreen, params object[] args)
    {
        // Opening the home screen is the other trigger, and it too waits for sync.
        if(!PSJobManager.AllEntitiesSynced)
            return;
        else if(baseScreen is HomeScreenV2)
        {
            CheckAndRunEngagementOptimizations();
        }
    }

    void CheckAndRunEngagementOptimizations()
    {
        if(MultiplayerGameDataManager.instance == null)
            return;

        _gamesCreatedInDay                  = EngagementMetrics.Instance.GetTotalEngagementOptGamesCreatedInLastNDays(1, true);
        _realPlayerGamesCreatedInDay        = EngagementMetrics.Instance.GetTotalEngagementOptRealGamesCreatedInLastNDays(1, true);

        // All limits come from the first runtime entry; for example, with session = 2 and two
        // games already created, nothing more starts from this instance.
        if(_gamesCreatedInSession >= RuntimeWrapper.YourMoveAutoStartGameOptimisationsRuntimes[0].session
        || _gamesCreatedInDay >= RuntimeWrapper.YourMoveAutoStartGameOptimisationsRuntimes[0].day)
        {
            return;
        }
        
        int     totalTurnsPlayedToday       = EngagementMetrics.Instance.GetTotalTurnsPlayedToday()         ;
        
        // A player with more moves today than the limit is skipped; a count exactly at the limit
        // still proceeds.
        if(totalTurnsPlayedToday > RuntimeWrapper.YourMoveAutoStartGameOptimisationsRuntimes[0].movesPlayed)
            return;
        
        List<MultiPlayerGame> yourMoveList = new List<MultiPlayerGame>();
        // The manager's list is copied into a new list; when the key is absent the count is zero.
        if(MultiplayerGameDataManager.instance.MpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.YOUR_MOVE))
        {
            yourMoveList = new List<MultiPlayerGame>(MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE]);
        }
        
        int             yourMoveListCount   = yourMoveList.Count;

        // More than MAX_YOUR_MOVE_GAMES (5) waiting games stops the check.
        if(yourMoveListCount > MAX_YOUR_MOVE_GAMES)
            return;

        bool            isRealPlayerGame    = false             ;
        MultiPlayerGame.GameType    gameType = MultiPlayerGame.GameType.REAL;
        // isRealPlayerGame becomes true as soon as any waiting game is against a non-bot opponent.
        for(int i = 0; i < yourMoveListCount; ++i)
        {
            MultiPlayerGame game = yourMoveList[i];
            if(!game.Bot)
            {
                isRealPlayerGame = true;
                break;
            }
        }

        // With zero or one waiting game a game is always started. It is REAL by default and
        // switches to BOT when a real opponent is already waiting or the daily real quota is used
        // up; for example, one bot game waiting with 0 of 2 real games today gives REAL.
        if(yourMoveListCount <= 1)
        {
            if(isRealPlayerGame
            || _realPlayerGamesCreatedInDay >= RuntimeWrapper.YourMoveAutoStartGameOptimisationsRuntimes[0].realGamesCount)
            {
                gameType = MultiPlayerGame.GameType.BOT;
            }

            StartMpGame(gameType);
        }
        else if(yourMoveListCount >= 2 && yourMoveListCount <= MAX_YOUR_MOVE_GAMES)
        {
            if(!isRealPlayerGame
            && _realPlayerGamesCreatedInDay < RuntimeWrapper.YourMoveAutoStartGameOptimisationsRuntimes[0].realGamesCount)
            {
                StartMpGame(MultiPlayerGame.GameType.REAL);
            }
        }
    }

    #region Start an MpGame
    /// <summary>
    /// A real opponent is sought first among online best-match players, then among offline ones. If
    /// neither list yields a profile the opponent is a random bot, but gameType stays REAL and
    /// botGameType stays NONE as passed to CreateNewGame.
    /// </summary>
    private void StartMpGame(MultiPlayerGame.GameType gameType)
    {
        ProfileData                         profileData = null;
        MultiPlayerGame.BotGameType         botGameType = MultiPlayerGame.BotGameType.NONE;
        List<ProfileData>                   playerList;

        int                                 playerCount;
        
        if(gameType == MultiPlayerGame.GameType.BOT)
        {
            botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
        }
        else
        {
            playerList = RandomPlayersDataManager.instance.GetRealOnlinePlayersFromBestMatchList();
            playerCount = playerList.Count;
            if(playerCount > 0)
            {
                profileData = GetProfileDataFromList(playerList);
            }
            
            if(profileData == null)
            {
                playerList = RandomPlayersDataManager.instance.GetRealOfflinePlayersFromBestMatchList();
                playerCount = playerList.Count;

                if(playerCount > 0)
                {
                    profileData = GetProfileDataFromList(playerList);
                }
            }
        }

        // if we get still null from the above flow or if we have explicitly asked to create a bot game, then play with a bot.
        if(profileData == null || gameType == MultiPlayerGame.GameType.BOT)
        {
            profileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
        }

        string              trackingContext         = "ym_auto"                                     ;
        string              trackingSubContext      = "auto_game_start"                             ;
        // The ref id tracked is the friend type of the chosen opponent's RefId.
        string              trackingRefId           = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(profileData.RefId)    ;
        MultiPlayerGame     mpGame                  = MultiPlayerGame.CreateNewGame(
                                    profileData
                                    ,gameType
                                    ,botGameType
                                    ,false
                                    ,MultiPlayerGame.GameCreationType.SELF_STARTED_AUTOMATIC_IN_BACKGROUND
                                    ,false
                                    ,false
                                    ,MultiPlayerGame.GameboardGridType.GbDefault
                                    ,false
                                    ,false
                                    ,trackingContext, trackingSubContext, trackingRefId
                                     );

        // A null game is logged and the counters are left unchanged, so a failed creation does not
        // use up the session or daily limits.
        if(mpGame == null)
        {
            PSGameUtil.LoggerError("MpGameEngagementOptimization", "StartMpGame", "MpGame was returned null " + profileData.RefId + ": " + gameType.ToString() + ": " + botGameType.ToString());
            return;
        }

        // Until the first home-screen FTUE has played, the new game's panel is hidden.
        if(!FTUEManager.Instance.isFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW"))
        {
            mpGame.ShowMPGamePanel = false;
        }


        // track
        _gamesCreatedInSession++;

        // Every created game counts toward the daily total, and real-player games also count
        // toward the real quota read by the next check.
        EngagementMetrics.Instance.OnEngagementOptimizationGameCreated();
        if(MultiplayerGameDataManager.IsRealPlayerGame(gameType))
            EngagementMetrics.Instance.OnEngagementOptRealGameCreated();

    }

    #endregion Start an MpGame


    /// <summary>
    /// Returns the first profile, in list order, that does not match the Motd sync id and has no
    /// game in the open or completed lists, or null otherwise. If GetMotd returns null, no profile
    /// qualifies, which sends StartMpGame on to the next list or to a bot.
    /// </summary>
    ProfileData GetProfileDataFromList(List<ProfileData> playerList)
    {
        ProfileData profileData = null;
        if(playerList == null || playerList.Count == 0)
        {
            return profileData;
        }

        Motd motd = MotdDataManager.instance.GetMotd();
        int profileCount = playerList.Count;

        for(int i = 0; i < profileCount; ++i)
        {
            ProfileData profile  = playerList[i];
            if(motd != null && !motd.SyncId.Equals(profile.RefId)
            && !MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.OPEN_GAMES, profile.RefId)
            && !MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.COMPLETED_GAMES, profile.RefId)
            )
            {
                profileData = profile;
                break;
            }
        }

        return profileData;
    }

}
