/*
 * Runs the panel for a game that is waiting on the opponent, mainly clicks and nudging. A click
 * passes the inherited game to GameEvents and then fires the static OnTheirMovePanelClicked. The
 * nudge button either greys itself, marks the game as nudged and sends a nudge, or explains that
 * the opponent was recently nudged. A GameEvents handler, subscribed in Awake and removed in
 * OnDestroy, greys the button on any panel whose game is already marked as nudged.
 */
using System;
using System.Text;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TheirMovePanel : MovePanel 
{
    [Space]
    [Header("GAMOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText timerText;
    [SerializeField]
    private PSButton nudgeButton;
    [SerializeField]
    private GameObject motdTag;

    public static Action OnTheirMovePanelClicked;
    private WELRERENGradient _nudgeButtonWELRERENGradient;

    public static void RaiseOnTheirMovePanelClicked()
    {
        OnTheirMovePanelClicked?.Invoke();
    }

    protected override void Awake()
    {
        base.Awake();
        // GameEvents.OnNudgeButtonClicked is static, so the unsubscribe in OnDestroy is what
        // removes a destroyed panel from it.
        GameEvents.OnNudgeButtonClicked += OnNudgeButtonClicked;
        _nudgeButtonWELRERENGradient = nudgeButton.GetComponent<WELRERENGradient>();
    }

    public override void OnPanelButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("main", "footer", "game", "their_move", "", "", "", "", "");
        
        GameEvents.OnMultiplayerGameClicked(_mpGame);
        RaiseOnTheirMovePanelClicked();
    }

    public override void InitPanel()
    {
    }

    public void NudgeButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "nudge", "", "", "", "", "");
        
        if(!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null);  
        }

        // The offline notice above does not end the method, so this check still runs. An enabled
        // button sends the nudge; a disabled one shows the recently nudged message with the
        // opponent's first name.
        if(nudgeButton.ButtonEnabled)
        {
            // disable button
            nudgeButton.DisableButton();
            _nudgeButtonWELRERENGradient.color1 = new Color32(0xdf, 0xdf, 0xdf, 0xff);
            _nudgeButtonWELRERENGradient.color2 = new Color32(0xD4, 0xD4, 0xD4, 0xff);
            _mpGame.IsPlayerNudged = true;

            // Send Nudge Notif to opponent
            Game.GameInstance.SendNudgeNotif(_mpGame.GameId, _oppProfileData.RefId);
        }
        else
        {
            StringBuilder nudgeNotifMsgSb = new StringBuilder("%NAME% was recently nudged, please try after some time");
            nudgeNotifMsgSb.Replace("%NAME%", Util.GetFirstName(_oppProfileData.Name));
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Nudge, nudgeNotifMsgSb.ToString(), null, _oppProfileData);
        }
    }

    private void OnNudgeButtonClicked()
    {
        // Acts only when the game is already marked as nudged and the button is still enabled, so
        // repeated events do nothing.
        if(_mpGame.IsPlayerNudged && nudgeButton.ButtonEnabled)
        {
            // disable button
            nudgeButton.DisableButton();
            _nudgeButtonWELRERENGradient.color1 = new Color32(0xdf, 0xdf, 0xdf, 0xff);
            _nudgeButtonWELRERENGradient.color2 = new Color32(0xD4, 0xD4, 0xD4, 0xff);
        }
    }

    private void OnDestroy()
    {
        GameEvents.OnNudgeButtonClicked -= OnNudgeButtonClicked;
    }
}
