using UnityEngine.Events;

/// <summary>
/// Data for one in-game notif: its type, text, click handler and whether it belongs to the top-most
/// game.
/// </summary>
public class BaseInGameNotif
{
    public InGameNotifType inGameNotifType;
    public string notifText;
    public UnityAction onNotifClick;

    //If this in game notif is for the game that is the top most
    public bool isInGameNotifForCurrGame;
}
