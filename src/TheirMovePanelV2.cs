/*
 * Shows a game card for a game where it is the opponent's turn, and lets the player nudge that
 * opponent once. Every live panel subscribes to one static Action<string> in Awake and leaves it
 * in OnDestroy. A nudge for a game id is broadcast through it, and each panel greys its own button
 * only when that id matches its game. InitUI also greys the button when the game already records a
 * nudge, so a rebuilt card keeps that state.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Active-game card for a game waiting on the opponent, with a nudge button. A nudge sent from
/// anywhere for the same game greys the button out through RaiseOnNudgeButtonClicked.
/// </summary>
public class TheirMovePanelV2 : MovePanelV2
{
    private static readonly Color32 NUDGED_BUTTON_COLOR_TOP = new Color32(0xdf, 0xdf, 0xdf, 0xff);
    private static readonly Color32 NUDGED_BUTTON_COLOR_BOTTOM = new Color32(0xD4, 0xD4, 0xD4, 0xff);

    [SerializeField] private PSButton _nudgeButton;

    /// <summary>
    /// Static, so it is shared by all panels. Without the removal in OnDestroy, it would keep
    /// calling panels that have been destroyed.
    /// </summary>
    private static Action<string> onNudgeButtonClicked;

    public static void RaiseOnNudgeButtonClicked(string gameId)
    {
        onNudgeButtonClicked?.Invoke(gameId);
    }

    protected override void Awake()
    {
        base.Awake();
        onNudgeButtonClicked += OnNudgeButtonClicked;
    }

    protected override void InitUI()
    {
        base.InitUI();
        if (_mpGame.IsPlayerNudged)
        {
            DisableNudgeButton();
        }
    }

    public override void OnPanelButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "their_move", "", "", "", "", "");
        SendActiveGameCardClickActionsTracking("their_move", "click");
        base.OnPanelButtonClicked();
    }

    public void NudgeButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "nudge", "", "", "", "", "");

        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null);
            return;
        }

        // A nudge is sent only when the button is enabled and the game has no nudge recorded. The
        // flag is set before sending, so a second click takes the "recently nudged" branch.
        if (_nudgeButton != null && _nudgeButton.ButtonEnabled && !_mpGame.IsPlayerNudged)
        {
            _mpGame.IsPlayerNudged = true;
            Game.GameInstance.SendNudgeNotif(_mpGame.GameId, _oppProfileData.RefId);
            // This broadcast reaches every subscribed panel for this game, this one included, and
            // each greys its button through OnNudgeButtonClicked.
            RaiseOnNudgeButtonClicked(_mpGame.GameId);
        }
        else
        {
            StringBuilder nudgeNotifMsgSb = new StringBuilder("%NAME% was recently nudged, please try after some time");
            nudgeNotifMsgSb.Replace("%NAME%", Util.GetFirstName(_oppProfileData.Name));
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Nudge, nudgeNotifMsgSb.ToString(), null, _oppProfileData);
        }
    }

    private void OnNudgeButtonClicked(string gameId)
    {
        if (_mpGame != null && _mpGame.GameId == gameId)
        {
            DisableNudgeButton();
        }
    }

    private void DisableNudgeButton()
    {
        // Returns early when the button is already disabled, so repeated broadcasts and the InitUI
        // check set the colours only once.
        if (_nudgeButton == null || !_nudgeButton.ButtonEnabled)
        {
            return;
        }
        _nudgeButton.DisableButton();
        // The gradient component is optional. Without it, the button is disabled but keeps its
        // colours.
        WELREREN.WELRERENGradient gradient = _nudgeButton.GetComponent<WELREREN.WELRERENGradient>();
        if (gradient != null)
        {
            gradient.color1 = NUDGED_BUTTON_COLOR_TOP;
            gradient.color2 = NUDGED_BUTTON_COLOR_BOTTOM;
        }
    }

    protected override void OnDestroy()
    {
        onNudgeButtonClicked -= OnNudgeButtonClicked;
        base.OnDestroy();
    }
}
