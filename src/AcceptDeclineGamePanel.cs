/*
 * A move-list panel for a game request the player has received. The accept and decline buttons
 * appear only when the player is the opponent and it is their turn. A tap on the main panel takes
 * the same accept path as the accept button. Accepting marks the game accepted and raises events
 * that open it, remove this panel and report a your-move list update. Declining records a loss by
 * decline and ends the game.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WellaLor.EventManagement;
using WellaLor.Firebase;
using WellaLor.Firebase.GenericVariable;
using StateMachine;
using TMPro;

/// <summary>A your move panel.
/// </summary>
public class AcceptDeclineGamePanel : MovePanel
{
    #region Object References
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField] private GameObject acceptButton;
    [SerializeField] private GameObject declineButton;
    #endregion

    #region Setup Methods
    /// <summary>Called on main button click. Tracks the click and accepts the game.
    /// </summary>
    public override void OnPanelButtonClicked()
    {
        // The click is tracked before accepting, so it is logged even if the accept flow changes
        // the screen.
        SendYourMoveClickTracking("match_request");
        AcceptButtonClicked();
    }

    /// <summary>For your_move board. Shows the accept and decline buttons when allowed.
    /// </summary>
    public override void InitPanel()
    {
        bool canShowAcceptDecline = CanShowAcceptDeclineButton();

        // Both buttons share one flag, so they are always shown or hidden together.
        acceptButton.SetActive(canShowAcceptDecline);
        declineButton.SetActive(canShowAcceptDecline);
    }

    private bool CanShowAcceptDeclineButton()
    {
        bool canShowButton = false;
        // True only when both checks pass: the player is the opponent and the current player's
        // status is PlayerTurnState; any other case hides the buttons.
        if (_mpGame.IsPlayerAnOpponent())
        {
            if (_mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState)
            {
                canShowButton = true;
            }
        }
        return canShowButton;
    }
    #endregion

    #region Taps
    public void DeclineButtonClicked()
    {
        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "decline", "", "", "", 
                            _mpGame.GetOpponentRefIdForTracking(), "", "");
        // The panel-destroyed event is raised before the game state changes, so listeners see the
        // game as it was before the decline.
        GameEvents.RaiseOnGamePanelDestroyed(_mpGame.GameId);
        _mpGame.CurrentPlayer.GameCompletionStatus = MultiPlayerGame.GameCompletionType.LOSS_BY_DECLINE;
        _mpGame.GameOver = true;
        // After a decline the game is flagged neither accepted nor completed, even though GameOver
        // is set just above.
        _mpGame.SetCurrentGameAsAccepted(false);
        _mpGame.SetCurrentGameAsCompleted(false);
    }

    public void AcceptButtonClicked()
    {
        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "accept", "", "", "", _mpGame.GetOpponentRefIdForTracking(), "", "");
        _mpGame.SetCurrentGameAsAccepted(true);
        // Order: open the game, drop this panel, then report the your-move list update with the
        // same game object.
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
        GameEvents.RaiseOnGamePanelDestroyed(_mpGame.GameId);
        GameEvents.RaiseOnSuccessfullMpGameUpdate(MultiplayerGameDataManager.MpListType.YOUR_MOVE, _mpGame);
        
    }
    #endregion
}
