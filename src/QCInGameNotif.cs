/*
 * Adds a quest type string to the shared notification fields, and CommonInGameNotifV2 clears its
 * profile and game when given this type.
 */
using UnityEngine.Events;

public class QCInGameNotif : BaseInGameNotif
{
    public string questType;

    public QCInGameNotif(InGameNotifType inGameNotifType, string notifText, UnityAction onNotifClick, bool isInGameNotifForCurrGame, string questType)
    {
        this.inGameNotifType = inGameNotifType;
        this.notifText = notifText;
        this.onNotifClick = onNotifClick;
        this.isInGameNotifForCurrGame = isInGameNotifForCurrGame;
        this.questType = questType;
    }

}
