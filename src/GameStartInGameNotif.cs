/*
 * Holds a game-start notification's shared fields plus the opponent profile and multiplayer game,
 * which CommonInGameNotifV2 copies for the picture and the tracked game id.
 */
using UnityEngine.Events;

public class GameStartInGameNotif : BaseInGameNotif
{
    public ProfileData pd;
    public MultiPlayerGame mpGame;

    public GameStartInGameNotif(InGameNotifType inGameNotifType, string notifText, UnityAction onNotifClick, bool isInGameNotifForCurrGame, ProfileData pd, MultiPlayerGame mpGame) 
    {
        this.inGameNotifType = inGameNotifType;
        this.notifText = notifText;
        this.onNotifClick = onNotifClick;
        this.isInGameNotifForCurrGame = isInGameNotifForCurrGame;

        this.pd = pd;
        this.mpGame = mpGame;

    }
}
