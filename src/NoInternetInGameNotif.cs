/*
 * Carries only the shared notification fields, set from the constructor arguments, and
 * CommonInGameNotifV2 reads no profile or game from it.
 */
using UnityEngine.Events;

public class NoInternetInGameNotif : BaseInGameNotif
{
    public NoInternetInGameNotif(InGameNotifType inGameNotifType, string notifText, UnityAction onNotifClick, bool isInGameNotifForCurrGame)
    {
        this.inGameNotifType = inGameNotifType;
        this.notifText = notifText;
        this.onNotifClick = onNotifClick;
        this.isInGameNotifForCurrGame = isInGameNotifForCurrGame;
    }
}
