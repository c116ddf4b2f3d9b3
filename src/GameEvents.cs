using System;
using Obsario.EventSystem;
using Obsario.Util;
using UnityEngine;
using UnityEngine.Events;
using PSSocialIntegration;
using StateMachine;

/// <summary>
/// Static hub of game-wide events; each Raise method does nothing when no one is subscribed.
/// </summary>
public class GameEvents
{

    /// <summary>
    /// On sequence complete
    /// </summary>
    public static Action<string> OnSequenceComplete;
    /// <summary>
    /// On skip skippable action in current sequence.
    /// </summary>
    /// 
    public static event Action OnSkipSkippableActionsInCurrentSequence;
    /// <summary>
    /// On turn played
    /// </summary>
    public static Action OnTurnPlayed;
    /// <summary>
    /// On nudge sent to an opponent
    /// </summary>
    public static Action OnNudgeButtonClicked;

    /// <summary>
    /// For notifying any active experiments have loaded on the client
    /// </summary>
    public static Action OnExperimentsLoaded;

    /// <summary>
    /// For notifying quests have loaded on the client
    /// </summary>
    public static Action OnQuestsLoaded;
    /// <summary>
    /// On move played
    /// </summary>
    public static OnMovePlayed onMovePlayed;
    /// <summary>
    /// On successfully screen changed
    /// </summary>
    public static OnSuccessfullyScreenChanged onSuccessfullyScreenChanged;
    /// <summary>
    /// On round changed
    /// </summary>
    public static OnRoundChanged onRoundChanged;
    /// <summary>
    /// On successful multi-player game update
    /// </summary>
    public static OnSuccessfullMpgameUpdate onSuccessfullMpgameUpdate;
    /// <summary>
    /// On multi player game list updated.
    /// </summary>
    public static Action<MultiplayerGameDataManager.MpListType, MultiPlayerGame> OnMpGameUpdated;

    /// <summary>
    /// On ingame game board destroyed.
    /// </summary>
    public static OnGamePanelDestroyed onGamePanelDestroyed;
    /// <summary>
    /// On best match list refresh.
    /// </summary>
    public static Action OnBestMatchListRefresh;
    /// <summary>
    /// On in game notif trigger.
    /// </summary>
    public static OnInGameNotifTrigger onInGameNotifTrigger;
    /// <summary>
    /// This event gets raised everytime a network change is detected.
    /// The value is based on the seconds that the internet was not reachable
    /// </summary>
    public static Action<string> OnNetworkChangeDetected;
    /// <summary>
    /// This event gets raised everytime the iap is successfully initialized
    /// </summary>
    public static Action onSuccessfullIapInitialized;
    /// <summary>
    /// On multi-player game clicked for playing moves in game
    /// </summary>
    public static Action<MultiPlayerGame> OnMultiplayerGameClicked;
    /// <summary>
    /// For enabling/disabling event system on inputs
    /// </summary>
    public static Action<bool> OnToggleEventSystem;
    /// <summary>
    /// On game action raised.
    /// </summary>
    public static Action<Constants.GameActionType> OnGameActionRaised;
    /// <summary>
    /// Used to respond about multiple login requests.
    /// </summary>
    /// 
    public delegate void MultipleLoginServerDataDelegate(MultipleLoginPopupServerData data, bool isEmpty);
    /// <summary>
    /// Uses its own delegate so the isEmpty flag travels with the popup data.
    /// </summary>
    public static MultipleLoginServerDataDelegate OnMultipleLoginPopupServerData;

    /// <summary>
    /// On multi-player game completed.
    /// </summary>
    public static OnMultiPlayerGameCompleted onMultiPlayerGameCompleted;
    /// <summary>
    /// The event for toggling inn game notifs.
    /// </summary>
    public static event Action<bool> OnToggleInGameNotifs;
    /// <summary>
    /// On show prioritised popup.
    /// </summary>
    public static event Action<Constants.ShowPrioritisedPopupScreen, bool> OnShowPrioritisedPopup;
    /// <summary>
    /// On leader board state changed.
    /// </summary>
    /// 
    public static event Action<LeaderBoardStateMachineManager.LeaderBoardStates, LeaderBoardStateMachineManager.LeaderBoardStates> OnLeaderboardStateChanged;
    /// <summary>
    /// On user online status changed 
    /// </summary>
    public static Action<string> OnOnlineStatusChanged;
    /// <summary>
    /// OnProfile data 
    /// </summary>
    /// 
    public static Action<ProfileData> OnProfileDataChanged;
    /// <summary>
    /// Event fired when multiplayer game is to played.
    /// </summary>
    public static Action<MultiPlayerGame> OnMultiplayerGameStarted;
    /// <summary>
    /// Event fired when self moves are generated.
    /// </summary>
    public static event Action<MultiPlayerGame> OnSelfMovesGenerated;

    /// <summary>
    /// Quest center Ready to complete quest
    /// </summary>
    public static Action OnQuestCenterReady;

    public delegate void OnGamePanelDestroyed(string gameId);
    /// <summary>
    /// Defaults match RaiseOnInGameNotifTrigger, so callers may pass only the type.
    /// </summary>
    public delegate void OnInGameNotifTrigger(InGameNotifType inGameNotifType, string notifText = "", UnityAction onIngameNotifClicked = null, ProfileData pd = null, bool isInGameNotifForCurrGame = false);
    /// <summary>
    /// These delegates take loose object arrays, so sender and handler must agree on argument order
    /// and types with no compiler check.
    /// </summary>
    public delegate void OnMovePlayed(params object[] args);
    public delegate void OnMultiPlayerGameCompleted(params object[] args);
    public delegate void OnRoundChanged(params object[] args);
    public delegate void OnSuccessfullMpgameUpdate(params object[] args);
    public delegate void OnSuccessfullyScreenChanged(params object[] args);

    #region REGION: LAUNCHERS
    /// <summary>
    /// Invokes the on sequence complete event.
    /// </summary>
    public static void RaiseOnSequenceComplete(string action)
    {
        if (OnSequenceComplete != null)
        {
            OnSequenceComplete(action);
        }
    }
    /// <summary>
    /// Raises the on skip skippable actions in current sequence event.
    /// </summary>
    public static void RaiseOnSkipSkippableActionsInCurrentSequence()
    {
        if (OnSkipSkippableActionsInCurrentSequence != null)
        {
            OnSkipSkippableActionsInCurrentSequence();
        }
    }
    /// <summary>
    /// Raises the on turn played event.
    /// </summary>
    public static void RaiseOnTurnPlayed()
    {
        if (OnTurnPlayed != null)
        {
            OnTurnPlayed();
        }
    }
    /// <summary>
    /// Used for notifying subscribers when experiments have been successfully fetched from the server
    /// </summary>
    public static void RaiseOnExperimentsLoaded()
    {
        OnExperimentsLoaded?.Invoke();
    }

    /// <summary>
    /// Used for notifying subscribers when quests have been successfully fetched from the server
    /// </summary>
    public static void RaiseOnQuestsLoaded()
    {
        OnQuestsLoaded?.Invoke();
    }
    /// <summary>
    /// Raises the on move played event.
    /// </summary>
    public static void RaiseOnMovePlayed(params object[] args)
    {
        if (onMovePlayed != null)
        {
            onMovePlayed(args);
        }
    }
    /// <summary>
    /// Raises the on successfully screen changed event.
    /// </summary>
    public static void RaiseOnSuccessfullyScreenChanged(params object[] args)
    {
        if (onSuccessfullyScreenChanged != null)
        {
            onSuccessfullyScreenChanged(args);
        }
    }
    /// <summary>
    /// Raises the on round changed event.
    /// </summary>
    public static void RaiseOnRoundChanged(params object[] args)
    {
        if (onRoundChanged != null)
        {
            onRoundChanged(args);
        }
    }
    /// <summary>
    /// This event is raised whenever self moves are generated. This will be used for invitation flow.
    /// </summary>
    public static void RaiseOnSelfMovesGenerated(MultiPlayerGame mpGame)
    {
        if (OnSelfMovesGenerated != null)
        {
            OnSelfMovesGenerated(mpGame);
        }
    }
    /// <summary>
    /// Raises the on successful multi-player game update.
    /// </summary>
    public static void RaiseOnSuccessfullMpGameUpdate(params object[] args)
    {
        if (onSuccessfullMpgameUpdate != null)
        {
            onSuccessfullMpgameUpdate(args);
        }
    }
    public static void RaiseOnMpGameUpdated(MultiplayerGameDataManager.MpListType mpListType, MultiPlayerGame mpGame)
    {
        if (OnMpGameUpdated != null)
        {
            OnMpGameUpdated(mpListType, mpGame);
        }
    }
    /// <summary>
    /// Raises the on ingame game board destroyed.
    /// </summary>
    public static void RaiseOnGamePanelDestroyed(string gameId)
    {
        if (onGamePanelDestroyed != null)
        {
            onGamePanelDestroyed(gameId);
        }
    }

    /// <summary>
    /// Raises the on best match list refresh event.
    /// </summary>
    public static void RaiseOnBestMatchListRefresh()
    {
    }
    /// <summary>
    /// Raises the on in game notif trigger.
    /// </summary>
    public static void RaiseOnInGameNotifTrigger(InGameNotifType inGameNotifType,
                                                string notifText = "",
                                                UnityAction onIngameNotifClicked = null,
                                                ProfileData pd = null,
                                                bool isInGameNotifForCurrGame = false)
    {
        if (onInGameNotifTrigger != null)
        {
            onInGameNotifTrigger(inGameNotifType, notifText, onIngameNotifClicked, pd, isInGameNotifForCurrGame);
        }
    }
    /// <summary>
    /// Raises the on network change detected.
    /// </summary>
    /// <param name="param"></param>
    public static void RaiseOnNetworkChangeDetected(string param)
    {
        if (OnNetworkChangeDetected != null)
        {
            OnNetworkChangeDetected(param);
        }
    }
    /// <summary>
    /// Raises the on successful iap initialized event.
    /// </summary>
    public static void RaiseOnSuccessfulIapInitialized()
    {
        if (onSuccessfullIapInitialized != null)
        {
            onSuccessfullIapInitialized();
        }
    }

    /// <summary>
    /// Raises the on multi-player game clicked either the turns count or list item clicked 
    /// </summary>
    /// <param name="mpGame">between the two players in the game</param>
    public static void RaiseOnMultiplayerGameClicked(MultiPlayerGame mpGame)
    {
        if (OnMultiplayerGameClicked != null)
        {
            OnMultiplayerGameClicked(mpGame);
        }
    }

    /// <summary>
    /// Raises the on toggle event system.
    /// </summary>
    public static void RaiseOnToggleEventSystem(bool enableEventSystem)
    {
        if (OnToggleEventSystem != null)
        {
            OnToggleEventSystem(enableEventSystem);
        }
    }

    /// <summary>
    /// Raises the on toggle in game notifs.
    /// </summary>
    /// <param name="enableInGameNotifs">If set to <c>true</c> enable in game notifs.</param>
    public static void RaiseOnToggleInGameNotifs(bool enableInGameNotifs)
    {
        if (OnToggleInGameNotifs != null)
        {
            OnToggleInGameNotifs(enableInGameNotifs);
        }
    }

    /// <summary>
    /// Raises the game action event
    /// </summary>
    /// <param name="param"></param>
    public static void RaiseGameActionComplete(Constants.GameActionType param)
    {
        if (OnGameActionRaised != null)
        {
            OnGameActionRaised(param);
        }
    }

    public static void RaiseMultipleLoginPopupServerData(MultipleLoginPopupServerData data, bool isEmpty)
    {
        OnMultipleLoginPopupServerData?.Invoke(data, isEmpty);
    }

    /// <summary>
    /// Raises the on multi-player game completed when a game completes
    /// </summary>
    public static void RaiseOnMultiPlayerGameCompleted(params object[] args)
    {
        if (onMultiPlayerGameCompleted != null)
        {
            onMultiPlayerGameCompleted(args);
        }
    }

    /// <summary>
    /// Raises the on show prioritised popup event.
    /// </summary>
    public static void RaiseOnShowPrioritisedPopup(Constants.ShowPrioritisedPopupScreen screen, bool isPlayerTurn)
    {
        if (OnShowPrioritisedPopup != null)
        {
            OnShowPrioritisedPopup(screen, isPlayerTurn);
        }
    }

    /// <summary>
    /// Raises the on leaderboard state changed event.
    /// </summary>
    public static void RaiseOnLeaderboardStateChanged(LeaderBoardStateMachineManager.LeaderBoardStates previousState, LeaderBoardStateMachineManager.LeaderBoardStates currentState)
    {
        if (OnLeaderboardStateChanged != null)
        {
            OnLeaderboardStateChanged(previousState, currentState);
        }
    }

    #endregion

    /// <summary>
    /// Rasies when user online status changed 
    /// </summary>
    /// <param name="refId"></param>
    public static void RaiseOnOnlineStatusChanged(string refId)
    {
        OnOnlineStatusChanged?.Invoke(refId);
    }
    /// <summary>
    ///  Rasies when user profile changed 
    /// </summary>
    /// <param name="profile"></param>
    public static void RaiseOnProfileDataChanged(ProfileData profile)
    {
        OnProfileDataChanged?.Invoke(profile);
    }
    /// <summary>
    /// Raises the on multiplayer game started event.
    /// </summary>
    public static void RaiseOnMultiplayerGameStarted(MultiPlayerGame mpGame)
    {
        OnMultiplayerGameStarted?.Invoke(mpGame);
    }

    /// <summary>
    /// Raises the on quest center ready event.
    /// </summary>
    public static void RaiseOnQuestCenterReady()
    {
        OnQuestCenterReady?.Invoke();
    }
}
