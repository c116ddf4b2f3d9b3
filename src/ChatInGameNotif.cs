/*
 * Holds a chat notification's shared fields plus the sender's profile and multiplayer game, which
 * CommonInGameNotifV2 copies to show the picture and track the game id.
 */
using UnityEngine.Events;

public class ChatInGameNotif : BaseInGameNotif
{
    public ProfileData pd;
    public MultiPlayerGame mpGame;

    public ChatInGameNotif(InGameNotifType inGameNotifType, string notifText, UnityAction onNotifClick, bool isInGameNotifForCurrGame, ProfileData pd, MultiPlayerGame mpGame)
    {
        this.inGameNotifType = inGameNotifType;
        this.notifText = notifText;
        this.onNotifClick = onNotifClick;
        this.isInGameNotifForCurrGame = isInGameNotifForCurrGame;

        this.pd = pd;
        this.mpGame = mpGame;

    }
}
