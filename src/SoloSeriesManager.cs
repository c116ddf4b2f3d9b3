using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using static Constants;

/// <summary>
/// Runs the daily solo challenge: unlock by move count, one bot per weekday, a level count picked
/// from recent activity, and bot difficulty that follows wins and losses.
/// </summary>
public class SoloSeriesManager
{
    public static SoloSeriesManager instance { get; private set; }

    const string SOLO_SERIES = "solo_series";
    const string SOLO_SERIES_FIRST_TIME_FEATURE_UNLOCK_TS = "ssftfuts";
    const string SOLO_SERIES_CONSECUTIVE_GAME_LOSSES = "sscgl";
    const string SOLO_SERIES_YOUR_MOVE_PANEL_CREATED_TS = "ssympcts";
    const string SOLO_SERIES_SETUP_TS = "sssts";

    public const int MIN_BOT_DIFFICULTY_LEVEL = 1;
    const int MIN_GAME_LEVEL = 1;
    /// <summary>
    /// Not read by any code shown here.
    /// </summary>
    const int MIN_HOURS_TO_PLAY_SOLO_SERIES = 12;

    SoloSeriesData _soloSeriesData;
    int _consecutiveGameLosses = 0;
    long _soloSeriesFirstTimeFeatureUnlockTs = 0L;

    long _soloSeriesYourMovePanelCreatedTs = 0L;

    long _soloSeriesSetupForTheDayTs = 0L;

    #region variables

    readonly string[] _consecutiveLossesTextArray = { "Nice try! Give one more shot at beating {BOT_NAME}", "Try and fight harder! You can beat {BOT_NAME}", "You can win this! Try again and beat {BOT_NAME}", "Don't give up! You're too close to beating {BOT_NAME}", "Try again! You're so close to the mystery box" };
    readonly string[] _soloIntroTextArray = { "Beat {BOT_NAME} for {TOTAL_LEVELS} levels to claim the mystery box", "4 more levels to complete to win the mystery box", "3 levels left before you win the mystery box", "Only 2 levels to go. Your mystery box is waiting!", "Just 1 more level. You're so close to winning!" };
    readonly string _soloCompleteText = "Woohoo! You won the showdown like a champ";
    #endregion

    #region long_short_term_solo_series

    public System.Action OnSoloSeriesChallengeComplete;

    public static System.Action OnSoloSeriesSetupComplete;
    public static System.Action OnSoloSeriesLevelComplete;

    void RaiseOnSoloSeriesChallengeComplete()
    {
        OnSoloSeriesChallengeComplete?.Invoke();
    }

    void RaiseOnSoloSeriesSetupComplete()
    {
        OnSoloSeriesSetupComplete?.Invoke();
    }

    void RaiseOnSoloSeriesLevelComplete()
    {
        OnSoloSeriesLevelComplete?.Invoke();
    }
    #endregion

    /// <summary>
    /// Only the first instance subscribes to events; later constructions leave the existing
    /// singleton and its data untouched.
    /// </summary>
    public SoloSeriesManager()
    {
        if (instance == null)
        {
            instance = this;
            _soloSeriesData = new SoloSeriesData();
            SubscribeToEvents();
        }
    }

    /// <summary>
    /// The finalizer clears the singleton and unsubscribes, but static events still reference this
    /// object, so it is not collected while subscribed.
    /// </summary>
    ~SoloSeriesManager()
    {
        if (instance == this)
        {
            instance = null;
        }
        UnsubscribeToEvents();
        _soloSeriesData = null;
    }

    void SubscribeToEvents()
    {
        PSEngineEvents.onAllEntitiesReset += OnResetComplete;
        GameEvents.onMultiPlayerGameCompleted += OnMultiplayerGameCompleted;
        OnSoloSeriesChallengeComplete += SendSoloSeriesCompleteTracking;
        PSEngineEvents.RegisterForDayChange(OnDayChangeEvent);

        PSEngineEvents.onLoginFlowComplete += OnLoginFlowComplete;
        GameEvents.OnTurnPlayed += CheckForSoloSeriesUnlockAndBotSetup;
        PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;

        OnSoloSeriesSetupComplete += OnSoloSeriesSetupForTheDayComplete;
    }

    void UnsubscribeToEvents()
    {
        PSEngineEvents.onAllEntitiesReset -= OnResetComplete;
        GameEvents.onMultiPlayerGameCompleted -= OnMultiplayerGameCompleted;
        OnSoloSeriesChallengeComplete -= SendSoloSeriesCompleteTracking;
        PSEngineEvents.UnregisterFromDayChange(OnDayChangeEvent);

        PSEngineEvents.onLoginFlowComplete -= OnLoginFlowComplete;
        GameEvents.OnTurnPlayed -= CheckForSoloSeriesUnlockAndBotSetup;
        PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;

        OnSoloSeriesSetupComplete -= OnSoloSeriesSetupForTheDayComplete;
    }

    #region serialization_methods

    public void SaveContent(JSONObject jsonObject, bool storeLocally = false)
    {
        string soloSeriesStr = JsonConvert.SerializeObject(_soloSeriesData);
        // Nothing is written while the mode is locked, so a locked user's save carries no solo
        // series fields.
        if (string.IsNullOrEmpty(soloSeriesStr) || !IsSoloSeriesUnlocked())
        {
            return;
        }

        JSONObject soloSeriesJo = new JSONObject(soloSeriesStr.ToString());
        string deStringify = PSUtil.StringifyInnerJson(soloSeriesJo);
        jsonObject.AddField(SOLO_SERIES, deStringify);
        
        jsonObject.AddField(SOLO_SERIES_FIRST_TIME_FEATURE_UNLOCK_TS, _soloSeriesFirstTimeFeatureUnlockTs.ToString());
        jsonObject.AddField(SOLO_SERIES_SETUP_TS, _soloSeriesSetupForTheDayTs.ToString());
        // Loss streak and panel timestamp are device-only and are never sent in the server copy.
        if (storeLocally)
        {
            jsonObject.AddField(SOLO_SERIES_CONSECUTIVE_GAME_LOSSES, _consecutiveGameLosses.ToString());
            jsonObject.AddField(SOLO_SERIES_YOUR_MOVE_PANEL_CREATED_TS, _soloSeriesYourMovePanelCreatedTs.ToString());
        }
    }

    public void RestoreContent(JSONObject obj, bool localCopy = true)
    {
        // Without the main blob, none of the timestamps are restored either, even if present.
        if (!obj.HasField(SOLO_SERIES))
        {
            return;
        }

        string soloSeriesStr = obj.GetField(SOLO_SERIES).str;
        if (!string.IsNullOrEmpty(soloSeriesStr))
        {
            string deStringifiedInnerJsonStr = PSUtil.DestringifyInnerJsonString(soloSeriesStr);
            _soloSeriesData = JsonConvert.DeserializeObject<SoloSeriesData>(deStringifiedInnerJsonStr);
        }

        if (obj.HasField(SOLO_SERIES_SETUP_TS))
        {
            // A value that fails to parse sets the field to 0, which later code treats as "never
            // set".
            long.TryParse(obj.GetField(SOLO_SERIES_SETUP_TS).str, out _soloSeriesSetupForTheDayTs);            
        }

        if (obj.HasField(SOLO_SERIES_FIRST_TIME_FEATURE_UNLOCK_TS))
        {
            long.TryParse(obj.GetField(SOLO_SERIES_FIRST_TIME_FEATURE_UNLOCK_TS).str, out _soloSeriesFirstTimeFeatureUnlockTs);
        }

        if (obj.HasField(SOLO_SERIES_CONSECUTIVE_GAME_LOSSES))
        {
            int.TryParse(obj.GetField(SOLO_SERIES_CONSECUTIVE_GAME_LOSSES).str, out _consecutiveGameLosses);
        }

        if (obj.HasField(SOLO_SERIES_YOUR_MOVE_PANEL_CREATED_TS))
        {
            long.TryParse(obj.GetField(SOLO_SERIES_YOUR_MOVE_PANEL_CREATED_TS).str, out _soloSeriesYourMovePanelCreatedTs);
        }

        if (!localCopy)
        {
            // Server restores only: a stale day's data is reset before the active game is looked
            // up, and that order matters (see below).
            CheckAndResetUserSoloSeriesData();

            //Scenario: If user is updating the app the same day, solo mp game would be created & saved successfully, but due to app update we miss fetching it.
            //So, when user comes back to app, checks for active game Id, flow goes : HandleServerResponse -> CheckAndResetUserSoloSeriesData ->
            //When resetting data, there is no active game so new gameId is created and saved.
            //Hence below method would never get actual game. Move this after reset method has been called.
            CheckAndFetchActiveSoloMpGame();
        }
    }
    #endregion

    void OnResetComplete(params object[] args)
    {
        ResetData();
    }

    void ResetData()
    {
        _soloSeriesData = new SoloSeriesData();
        if (MultiplayerGameDataManager.instance != null)
        {
            MultiplayerGameDataManager.instance.ResetSoloSeriesData();
        }
    }

    void OnLoginFlowComplete(params object[] args)
    {
        SetupSoloSeriesForDay();
    }

    #region solo_setup_games_with_todays_solo_bot
    void SetupSoloSeriesForDay()
    {
        // Setup runs at most once per day; IsSoloSeriesForTheDaySet is cleared only by ResetData.
        if (!IsSoloSeriesUnlocked() || _soloSeriesData.IsSoloSeriesForTheDaySet)
        {
            //Solo series mode is either yet to be unlocked or user has already played solo series game and setup is done.
            PSGameUtil.LoggerError("SoloSeriesManager", "SetupSoloSeriesForDay", "Either unlocked or already setup is done.." + IsSoloSeriesUnlocked().ToString() + " " + _soloSeriesData.IsSoloSeriesForTheDaySet.ToString());
            return;
        }

        SetBotOfTheDay();

        if (GetBotOfTheDay() == SoloSeriesBot.None)
        {
            //Wrong timestamp issue : There is a rare chance that bot is not setup because this is possible if device time is mismatching with actual server time
            //(greater time than server time), then during this bot of the day is not assigned properly because selection is done based on timestamp check.
            PSGameUtil.LoggerError("SoloSeriesManager", "SetupSoloSeriesForDay", "Bot of the day is not setup as User device time is wrong.." + PSUtil.GetCurrentTimestamp().ToString() + " " + DateTime.Now.ToString());
            return;
        }
        
        // Order matters: the level count must exist before SetActiveGameLevel compares against it.
        SetNoOfGamesToPlay();
        SetActiveGameLevel();
        CheckAndFetchActiveSoloMpGame();
        // The setup-complete handler stamps the setup time and sets the once-per-day flag.
        RaiseOnSoloSeriesSetupComplete();

        PSEngineEvents.RaiseSyncToServer(Game.GameInstance);
        PSGameUtil.RequestSaveContent(Game.GameInstance, true);
    }

    public void IncrementTotalSoloMpGamesCreated()
    {
        _soloSeriesData.TotalGamesCreated++;
    }

    void SetBotOfTheDay()
    {

        DateTime dateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        // DayOfWeek gives 0 for Sunday through 6 for Saturday; the bot whose enum value equals
        // that number is chosen, and if none matches BotOfTheDay stays as it was.
        int day = (int)dateTime.DayOfWeek;
        Array values = Enum.GetValues(typeof(SoloSeriesBot));

        for (int i = 0; i < values.Length; i++)
        {
            SoloSeriesBot soloSeriesBot = (SoloSeriesBot)values.GetValue(i);
            if ((int)soloSeriesBot == day)
            {
                _soloSeriesData.BotOfTheDay = soloSeriesBot;
                break;
            }
        }

        PSGameUtil.LoggerUtil("SoloSeriesManager", "Bot of the day is selected successfully : " + _soloSeriesData.BotOfTheDay.ToString());
    }

    void SetNoOfGamesToPlay()
    {
        try
        {
            // Buckets the last 7 days of turns: [min, median) is low, [median, max) medium, max or
            // more high. Example with min 10, median 50, max 100: 60 turns gives index 1.
            int totalMove = EngagementMetrics.Instance.GetTotalTurnsPlayedInLastNDays(7);
            int index = -1;
            if (totalMove >= RuntimeWrapper.SoloSeriesLevelByMovesBucketRuntime.minMoveCount && totalMove < RuntimeWrapper.SoloSeriesLevelByMovesBucketRuntime.medianMoveCount)
            {
                //Low Player
                index = 0;
            }
            else if (totalMove >= RuntimeWrapper.SoloSeriesLevelByMovesBucketRuntime.medianMoveCount && totalMove < RuntimeWrapper.SoloSeriesLevelByMovesBucketRuntime.maxMoveCount)
            {
                //Medium Player
                index = 1;
            }
            else if (totalMove >= RuntimeWrapper.SoloSeriesLevelByMovesBucketRuntime.maxMoveCount)
            {
                //high Player
                index = 2;
            }

            // Fewer turns than minMoveCount leave index at -1, and indexing with -1 throws, so the
            // catch leaves NoOfGamesToPlay unchanged. A list shorter than the index gives -1.
            _soloSeriesData.NoOfGamesToPlay = RuntimeWrapper.SoloSeriesLevelByMovesBucketRuntime.gameLevelsCount.Count > index ? RuntimeWrapper.SoloSeriesLevelByMovesBucketRuntime.gameLevelsCount[index] : -1;
        }
        catch (Exception exp)
        {
            PSGameUtil.LogException("SoloSeriesManager", "SetNoOfGamesToPlay",
              "Exception while setting no of games to play ", exp);
        }
    }

    /// <summary>
    /// On a win difficulty jumps to the active level; on a loss it drops by one only when the
    /// streak exactly equals the runtime threshold, above level 1. Example: threshold 3, level 4,
    /// difficulty 4, third loss in a row gives 3 and the streak goes back to 0.
    /// </summary>
    public void SetBotDifficultyLevel(bool gameWon = false)
    {
        int botDifficultyLevel = _soloSeriesData.BotDifficultyLevel;
        if (gameWon)
        {
            //Difficulty Level value will always be same as active game level.
            botDifficultyLevel = _soloSeriesData.ActiveGameLevel;
        }
        else
        {
            if (string.IsNullOrEmpty(_soloSeriesData.ActiveGameId))
            {
                _soloSeriesData.BotDifficultyLevel = botDifficultyLevel;
            }

            if (_consecutiveGameLosses > 0 && _soloSeriesData.ActiveGameLevel > 1 && RuntimeWrapper.SoloSeriesRuntime.difficultyChangeLoss > 0 && _consecutiveGameLosses == RuntimeWrapper.SoloSeriesRuntime.difficultyChangeLoss)
            {
                //Only after N consecutive losses, reduce the difficulty level.
                //No need to reduce bot difficulty when user is in game level one.
                botDifficultyLevel--;
                _consecutiveGameLosses = 0;
            }
        }

        // Clamped so difficulty never goes below MIN_BOT_DIFFICULTY_LEVEL.
        if (botDifficultyLevel <= 0)
        {
            botDifficultyLevel = MIN_BOT_DIFFICULTY_LEVEL; //Diff level is never to be less than 1.
        }
        _soloSeriesData.BotDifficultyLevel = botDifficultyLevel;

        PSGameUtil.RequestSaveContent(Game.GameInstance, true);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, true);
    }

    public int GetBotDifficultyLevel()
    {
        return _soloSeriesData.BotDifficultyLevel;
    }

    public void SetActiveGameId(SoloMultiPlayerGame soloMpGame = null)
    {
        _soloSeriesData.ActiveGameId = (soloMpGame == null) ? string.Empty : soloMpGame.GameId;
    }

    public void CheckAndSetActiveGameLevel(SoloMultiPlayerGame soloMpGame)
    {
        if (soloMpGame == null || string.IsNullOrEmpty(soloMpGame.GameId))
        {
            return;
        }

        SetActiveGameLevel();
    }

    void SetActiveGameLevel(bool gameWon = false)
    {
        try
        {
            // -1 marks a level that was never set; it becomes 1 and a win in the same call is not
            // counted.
            if (_soloSeriesData.ActiveGameLevel == -1)
            {
                //This is a scenario when user is trying to play solo series and gameLevel is not set because game is created but not fetched.
                _soloSeriesData.ActiveGameLevel = 1;
            }
            else if (gameWon)
            {
                _soloSeriesData.ActiveGameLevel++;
                RaiseOnSoloSeriesLevelComplete();
            }

            // Passing the last level marks completion and pins the level back to the last one.
            // Example: 5 levels, winning level 5 makes it 6, then 5 with AllGameLevelsComplete
            // set.
            if (_soloSeriesData.ActiveGameLevel > _soloSeriesData.NoOfGamesToPlay)
            {
                _soloSeriesData.AllGameLevelsComplete = true;

                _soloSeriesData.ActiveGameLevel = _soloSeriesData.NoOfGamesToPlay; //For ui purpose only
                RaiseOnSoloSeriesChallengeComplete();
            }
        }
        catch (Exception exp)
        {
            PSGameUtil.LogException("SoloSeriesManager", "SetActiveGameLevel", "Exception in setting active game level : ", exp);
        }
    }
    #endregion

    void OnMultiplayerGameCompleted(params object[] args)
    {
        MultiPlayerGame multiPlayerGame = null;
        bool gameWon = false;
        if (args.Length != 0 && args[0] is MultiPlayerGame)
        {
            multiPlayerGame = args[0] as MultiPlayerGame;
        }

        if (multiPlayerGame == null || multiPlayerGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT)
        {
            return;
        }

        // A game event without a win flag counts as a loss.
        if (multiPlayerGame.GameOver && args.Length > 1 && args[1] is bool)
        {
            gameWon = (bool)args[1];
        }

        //If not a winner, it means user lost, so update the consecutive game losses count.
        if (!gameWon)
        {
            _consecutiveGameLosses++;
            _soloSeriesData.ConsecutiveLossesForTheDay++;
        }
        else
        {
            //If win, reset the value to zero.
            _consecutiveGameLosses = 0;
            _soloSeriesData.ConsecutiveLossesForTheDay = 0;
        }

        // The level must advance before difficulty is set, because a win copies the new level into
        // difficulty.
        SetActiveGameLevel(gameWon);
        SetActiveGameId(null);
        SetBotDifficultyLevel(gameWon);
    }

    public bool CanCreateNewSoloSeriesGame()
    {
        bool canCreateNewGame = !IsSoloSeriesComplete() && string.IsNullOrEmpty(_soloSeriesData.ActiveGameId) && _soloSeriesData.ActiveGameLevel <= _soloSeriesData.NoOfGamesToPlay;
        return canCreateNewGame;
    }

    public bool IsSoloSeriesGameInProgress()
    {
        // Level above 1 counts as in progress even with no open game, because at least one level
        // was already won.
        return (!string.IsNullOrEmpty(_soloSeriesData.ActiveGameId) || _soloSeriesData.ActiveGameLevel > 1) 
            && _soloSeriesData.ActiveGameLevel <= _soloSeriesData.NoOfGamesToPlay;
    }

    public SoloSeriesBot GetBotOfTheDay()
    {
        return _soloSeriesData.BotOfTheDay;
    }

    public bool IsSoloSeriesUnlocked()
    {
        bool unlocked = false;
        // Locked until a user and game exist; this also keeps the unlock timestamp from being
        // stamped before login.
        if (UserWrapper.Instance == null || string.IsNullOrEmpty(UserWrapper.Instance.SyncId) || Game.GameInstance == null)
        {
            //Dont check the unlock condition till the user creation / login fresh completes.
            return unlocked;
        }

        int totalMoveCount = Game.GameInstance.TotalTurnCount;

        // Only the first unlock condition is read; an empty list keeps the mode locked.
        if (RuntimeWrapper.SoloUnlockCondition.Count > 0 && totalMoveCount >= RuntimeWrapper.SoloUnlockCondition[0].unlockMoves)
        {
            unlocked = true;
        }

        if (unlocked)
        {
            // Checking unlock also records the first unlock time, so this query has a side effect.
            CheckAndSetSoloSeriesUnlockTime();
        }

        return unlocked;
    }

    public bool IsTimeConditionSatisfiedForSoloUnlock()
    {
        TimeSpan remaingingTime = instance.GetRemainingTimeForSoloSeries();

        DateTime soloSeriesFeatutreUnlockDateTime = PSUtil.ConvertTimestampToDateTime(_soloSeriesFirstTimeFeatureUnlockTs);
        DateTime currentDateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

        // Passes when enough hours remain in the day, the unlock was on an earlier day of the
        // year, or the sync check passes. DayOfYear ignores the year, so a January day compared
        // with a December unlock reads as not later.
        return (remaingingTime.Hours >= RuntimeWrapper.SoloUnlockCondition[0].unlockHours ||
          (soloSeriesFeatutreUnlockDateTime.DayOfYear < currentDateTime.DayOfYear) || PSUtil.PassesBasicSyncChecks(_soloSeriesFirstTimeFeatureUnlockTs));
    }

    public bool IsSoloSeriesActive()
    {
        return IsSoloSeriesUnlocked() && (GetBotOfTheDay() != SoloSeriesBot.None);
    }

    public int GetRewardValue()
    {
        return RuntimeWrapper.SoloSeriesRuntime.completionRewardCoins;
    }

    public void GrantRewards()
    {
        Economy.instance.AddCoins(GetRewardValue(), "earn", SOLO_SERIES);
    }

    public int GetActiveGameLevel()
    {
        return _soloSeriesData.ActiveGameLevel;
    }

    public int GetNoOfGamesToPlay()
    {
        return _soloSeriesData.NoOfGamesToPlay;
    }

    public TimeSpan GetRemainingTimeForSoloSeries()
    {
        DateTime currentTimeStamp = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        // Time left until local midnight. Example: at 15:30, 24h - 15:30 is 8:30, whose Hours
        // value is 8.
        TimeSpan unlockTime = TimeSpan.FromHours(24) - currentTimeStamp.TimeOfDay;
        return unlockTime;
    }

    public bool CanShowFtue()
    {
        DateTime soloSeriesFeatutreUnlockDateTime = PSUtil.ConvertTimestampToDateTime(_soloSeriesFirstTimeFeatureUnlockTs);
        DateTime currentDateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

        return (IsSoloSeriesActive() && (GetRemainingTimeForSoloSeries().Hours >= RuntimeWrapper.SoloUnlockCondition[0].unlockHours ||
                soloSeriesFeatutreUnlockDateTime.DayOfYear < currentDateTime.DayOfYear || PSUtil.PassesBasicSyncChecks(_soloSeriesFirstTimeFeatureUnlockTs)) && FTUEManager.Instance != null && !FTUEManager.Instance.isFTUEPlayed(FTUEManager.FTUEArray.FTUE_Solo_series_intro.ToString()));
    }

    #region solo_bot_profile

    public ProfileData GetSoloBotProfile(int botOfTheDay = -1)
    {
        if (botOfTheDay == -1)
        {
            botOfTheDay = (int)_soloSeriesData.BotOfTheDay;
        }

        // Reached only if BotOfTheDay itself converts to -1; falls back to today's weekday number.
        if (botOfTheDay == -1)
        {
            //this should never happedn, in this case force recal bot of the day
            long timestamp = PSUtil.GetCurrentTimestamp();    
            botOfTheDay = (int)PSUtil.ConvertTimestampToDateTime(timestamp).DayOfWeek;
        }

        ProfileData profileData = new ProfileData("", "", "", 3); //Show a blank profile temporarily.
        if (botOfTheDay >= 0) //None, can never be a solo series bot, so ignore it.
        {
            SoloBotStats soloSeriesBotStats = WordOnAssetLoader.instance.SoloBotStatsScriptableObject;
            // The weekday number indexes the bot stats directly, so data needs one entry per
            // weekday in enum order.
            SoloStat soloBotStat = soloSeriesBotStats.data[botOfTheDay];

            profileData = ProfileManager.profileManager.GetProfile(soloBotStat.syncId);
            return profileData;
        }
        else
        {
            PSGameUtil.LoggerError("SoloSeriesManager", "GetSoloBotProfile", "Solo Bot of the day is not set.. " + PSUtil.GetCurrentTimestamp().ToString() + " : " + DateTime.Now.ToString());
        }

        return profileData;
    }
    #endregion

    public bool IsFirstGameOfTheDay()
    {
        // Both 0 and -1 count as "no games created yet".
        bool firstGameOfTheDay = _soloSeriesData.TotalGamesCreated == 0 || _soloSeriesData.TotalGamesCreated == -1;
        return firstGameOfTheDay;
    }

    public string GetActiveSoloMpGameId()
    {
        return _soloSeriesData.ActiveGameId;
    }

    public bool IsSoloSeriesComplete()
    {
        return _soloSeriesData.AllGameLevelsComplete;
    }

    #region cache_methods_to_conform_with_other_wotd_game_data_managers
    void CheckAndFetchActiveSoloMpGame()
    {
        if (MultiplayerGameDataManager.instance == null)
        {
            return;
        }

        bool activeGameIdMismatchingInCache = false;
        List<MultiPlayerGame> soloMpGames = MultiplayerGameDataManager.instance != null ? MultiplayerGameDataManager.instance.GetSoloMpGames() : null;

        if (!string.IsNullOrEmpty(_soloSeriesData.ActiveGameId) && soloMpGames != null && soloMpGames.Count > 0)
        {
            MultiPlayerGame mpGame = soloMpGames[0];
            // Only the first cached solo game is compared against the stored id.
            if (mpGame != null && !mpGame.GameId.Equals(_soloSeriesData.ActiveGameId))
            {
                activeGameIdMismatchingInCache = true;
            }
        }

        // A "nogid" or empty id never triggers a fetch, even when the cache holds a different
        // game.
        if (activeGameIdMismatchingInCache && (string.IsNullOrEmpty(_soloSeriesData.ActiveGameId) || _soloSeriesData.ActiveGameId.Contains("nogid")))
        {
            //rare case: Reset happened before game list is fetched.
            //soloSeriesData contains nogid as no games were available in UserSoloMpGameList.json, but memory contains a solo game.
            //meaning this nogid is not processed & saved.
            activeGameIdMismatchingInCache = false;
        }
        else
        {
            //get the date from gameId, compare it with the current date. if it passes the check, proceed to update it.
            string[] soloSeriesArr = _soloSeriesData.ActiveGameId.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
            if (soloSeriesArr.Length == 3)
            {
                long activeGameCreationTs;
                long.TryParse(soloSeriesArr[2], out activeGameCreationTs);

                DateTime activeGameCreationTime = PSUtil.ConvertTimestampToDateTime(activeGameCreationTs);

                long currentTimestamp = PSUtil.GetCurrentTimestamp();
                DateTime currentTime = PSUtil.ConvertTimestampToDateTime(currentTimestamp);

                // Fetch only for a game created today or within the last 86400 seconds (24 hours).
                if (activeGameCreationTime.DayOfYear == currentTime.DayOfYear || currentTimestamp - activeGameCreationTs < 86400L)
                {
                    activeGameIdMismatchingInCache = true;
                }
            }
        }
        
        if (activeGameIdMismatchingInCache && !string.IsNullOrEmpty(_soloSeriesData.ActiveGameId))
        {
            MultiplayerGameDataManager.FetchNewSoloMpGame(_soloSeriesData.ActiveGameId);
        }
    }
    #endregion

    void SendSoloSeriesCompleteTracking()
    {
        string timeStr = "";
        DateTime dateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

        var curTime = new StringBuilder("");
        curTime.Append(dateTime.Year.ToString("0000")).Append("-");
        curTime.Append(dateTime.Month.ToString("00")).Append("-");
        curTime.Append(dateTime.Day.ToString("00")).Append(" ");
        curTime.Append(dateTime.Hour.ToString("00")).Append(":");
        curTime.Append(dateTime.Minute.ToString("00")).Append(":");
        curTime.Append(dateTime.Second.ToString("00"));
        timeStr = curTime.ToString();

        Track.TrackCounter(SOLO_SERIES, "", "completed"
            , "", "", timeStr, "", "", "");
    }

    public int GetConsecutiveGameLosses()
    {
        return _consecutiveGameLosses;
    }

    public int GetConsecutiveLossesForTheDay()
    {
        return _soloSeriesData.ConsecutiveLossesForTheDay;
    }

    void OnDayChangeEvent(int dayChange)
    {
        ResetData();

        // Existing users set up right away; others wait for login or a later unlock check.
        if (UserWrapper.Instance.IsExistingUser())
        {
            SetupSoloSeriesForDay();
        }
    }

    void OnAllEntitiesRead(params object[] args)
    {
        CheckForSoloSeriesUnlockAndBotSetup();
    }

    void CheckForSoloSeriesUnlockAndBotSetup()
    {
        IsSoloSeriesUnlocked();
        CheckAndSetupSoloSeriesForTheDay();
    }

    void CheckAndSetSoloSeriesUnlockTime()
    {
        //When user is a new user, time condition should not be met, and when user crosses 8 moves (solo series unlock conditions),
        //UnlockTs should be set.
        if (_soloSeriesFirstTimeFeatureUnlockTs == 0)
        {
            _soloSeriesFirstTimeFeatureUnlockTs = PSUtil.GetCurrentTimestamp();
            PSGameUtil.RequestSaveContent(Game.GameInstance, true);
        }
    }

    //To be used when user the Solo Series Your Move Panel is shown after game is finished.
    //Only to be used when panel is shown, Should not be used to check afetr the mode has been unlocked
    public void SetSoloSeriesYourMovePanelCreationTs()
    {
        _soloSeriesYourMovePanelCreatedTs = PSUtil.GetCurrentTimestamp();
    }

    public long GetSoloSeriesYourMovePanelCreatedTs()
    {
        return _soloSeriesYourMovePanelCreatedTs;
    }

    void CheckAndSetupSoloSeriesForTheDay()
    {
        // Setup is attempted only while no bot is assigned, so this is cheap to call every turn.
        if (GetBotOfTheDay() == SoloSeriesBot.None)
        {
            SetupSoloSeriesForDay();
        }
    }

    //Scenario where user has left and mode has been setup.
    //After a new day, if user comes back, so long sync (fallback) will be initiated. at this point one folder contains day change milestone executed
    //and a new solo series data as default but other has old data
    //Once they are synced every thing is fine.
    //Now, scenario where user has closed the app after 5 minutes after long sync was initiated. then data will not be proper as both are out of sync.
    //When user comes back, second instance will be created, as day chnage milestone has been set, i need to check if solo series has all default data with
    //active game level = 1. Then see if current date time is different from solo series setup day, if yes, reset the data locally and check for new setup
    //Timestamps are being from server, so time diff between device and server will not cause an issue.
    void CheckAndResetUserSoloSeriesData()
    {
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        DateTime currentDateTime = PSUtil.ConvertTimestampToDateTime(currentTimestamp);
        DateTime setupDateTime = PSUtil.ConvertTimestampToDateTime(_soloSeriesSetupForTheDayTs);
        // A zero setup time means never set up, so nothing is reset. Otherwise a different day of
        // the year, or more than 24 hours elapsed, counts as a new day.
        if (_soloSeriesSetupForTheDayTs > 0 && (currentDateTime.DayOfYear != setupDateTime.DayOfYear || currentTimestamp - _soloSeriesSetupForTheDayTs > 86400L))
        {
            ResetData();
            CheckAndSetupSoloSeriesForTheDay();
        }
    }

    void OnSoloSeriesSetupForTheDayComplete()
    {
        // Both run before the flag is set, since each checks the flag to act only on the first
        // setup of the day.
        SetSoloSeriesSetupForTheDayTs();
        SendSoloSeriesAssignTracking();
        SetSoloSeriesSetupBoolean();
        PSGameUtil.RequestSaveContent(Game.GameInstance, true);
        PSGameUtil.RequestedSyncToServer(Game.GameInstance);
    }

    void SetSoloSeriesSetupBoolean()
    {
        _soloSeriesData.IsSoloSeriesForTheDaySet = true;
    }

    void SetSoloSeriesSetupForTheDayTs()
    {
        if (!_soloSeriesData.IsSoloSeriesForTheDaySet)
        {
            _soloSeriesSetupForTheDayTs = PSUtil.GetCurrentTimestamp();
        }
    }

    void SendSoloSeriesAssignTracking()
    {
        if (!_soloSeriesData.IsSoloSeriesForTheDaySet)
        {
            string timeStr = "";
            DateTime dateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

            var curTime = new StringBuilder("");
            curTime.Append(dateTime.Year.ToString("0000")).Append("-");
            curTime.Append(dateTime.Month.ToString("00")).Append("-");
            curTime.Append(dateTime.Day.ToString("00")).Append(" ");
            curTime.Append(dateTime.Hour.ToString("00")).Append(":");
            curTime.Append(dateTime.Minute.ToString("00")).Append(":");
            curTime.Append(dateTime.Second.ToString("00"));
            timeStr = curTime.ToString();


            Track.TrackCounter(SOLO_SERIES, "", "assign"
                , GetNoOfGamesToPlay().ToString(), "", timeStr, "", "", "");
        }
    }

    public int GetSoloBotTextIndex()
    {
        if (_soloSeriesData.SoloBotTextIndex == -1)
        {
            SoloStat soloBotStat = SoloStat.GetSoloBotInfo(GetSoloBotProfile(-1).RefId);
            int numberOfTestsItems = soloBotStat.soloBotTextArr.Length;
            // The chosen index is saved, so the bot's line stays the same for the rest of the day.
            _soloSeriesData.SoloBotTextIndex = PSUtil.GetRandomIntInRange(0, numberOfTestsItems);
            PSGameUtil.RequestSaveContent(Game.GameInstance, true);
        }
        return _soloSeriesData.SoloBotTextIndex;
    }

    public string GetSoloBotName()
    {
        int soloBotIndex = (int)instance.GetBotOfTheDay();
        ProfileData soloData = instance.GetSoloBotProfile(soloBotIndex);
        return soloData.Name;
    }

    public string GetSoloBotDescriptionTextForSoloOptsVariant()
    {
        if (instance.IsSoloSeriesComplete())
        {
            return _soloCompleteText;
        }

        int consecutiveLossesForTheDay = instance.GetConsecutiveLossesForTheDay();
        int noOfGamesToPlay = instance.GetNoOfGamesToPlay();
        int activeGameLevel = instance.GetActiveGameLevel();
        string textToShow = string.Empty;

        if (consecutiveLossesForTheDay == 0)
        {
            if (activeGameLevel == 1)
            {
                textToShow = _soloIntroTextArray[0];
            }
            else if (activeGameLevel == noOfGamesToPlay)
            {
                textToShow = _soloIntroTextArray[_soloIntroTextArray.Length - 1];
            }
            else
            {
                int gameLevelsNotWon = noOfGamesToPlay - activeGameLevel;
                // Counts from the end of the list by the levels left. Example: 5 levels at level 3
                // leaves 2, giving index 5-1-2 = 2, "3 levels left". Other level counts can index
                // outside this 5-entry list.
                textToShow = _soloIntroTextArray[_soloIntroTextArray.Length - 1 - gameLevelsNotWon];
            }
        }
        else
        {
            // The first loss maps to index 0. Before the last level the index cycles through all
            // but the final entry; the final entry is kept for the last level.
            consecutiveLossesForTheDay -= 1;
            if (activeGameLevel == noOfGamesToPlay)
            {
                //pick the last value at the last level.
                consecutiveLossesForTheDay = _consecutiveLossesTextArray.Length - 1;
            }
            else
            {
                consecutiveLossesForTheDay %= _consecutiveLossesTextArray.Length - 1;
            }
            textToShow = _consecutiveLossesTextArray[consecutiveLossesForTheDay];           
        }

        return textToShow.Replace("{BOT_NAME}", instance.GetSoloBotName()).Replace("{TOTAL_LEVELS}", noOfGamesToPlay.ToString());
    }

    //Since we seralzie & save all levels, if user reaches max we send active game level to server as N always.
    //So to send the proper data always on the server, we send 0 if game is complete, else send game level.
    //Dont change the server data, just change the data at client only for tracking.
    public int GetActiveGameLevelForTracking()
    {
        // A finished series reports 0 rather than the pinned final level.
        int activeGameLevel = 0;
        if (IsSoloSeriesComplete())
        {
            return activeGameLevel;
        }
        return GetActiveGameLevel();
    }

    public string GetSoloSeriesPlayButtonTypeForTracking(SoloSeriesPlayButtonType soloSeriesPlayButtonType)
    {
        string btnType = "";


        switch (soloSeriesPlayButtonType)
        {
            case SoloSeriesPlayButtonType.Free:
                btnType = "play_free";
                break;
            case SoloSeriesPlayButtonType.Paid:
                btnType = "play_coins";
                break;
            case SoloSeriesPlayButtonType.Play:
                btnType = "play";
                break;
            case SoloSeriesPlayButtonType.WatchToEarn:
                btnType = "play_w2e";
                break;
            default:
                break;
        }

        return btnType;
    }
}
