/*
 * Carries only the shared notification fields, set from the constructor arguments; it adds no
 * profile or game, and CommonInGameNotifV2 has no branch for it.
 */
using UnityEngine;
using UnityEngine.Events;

public class LbCompleteInGameNotif : BaseInGameNotif
{
    public LbCompleteInGameNotif(InGameNotifType inGameNotifType, string notifText, UnityAction onNotifClick, bool isInGameNotifForCurrGame)
    {
        this.inGameNotifType = inGameNotifType;
        this.notifText = notifText;
        this.onNotifClick = onNotifClick;
        this.isInGameNotifForCurrGame = isInGameNotifForCurrGame;
    }
}
