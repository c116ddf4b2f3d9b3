/*
 * Holds a nudge notification's shared fields plus a profile and multiplayer game, which
 * CommonInGameNotifV2 copies to show the picture and fill the tracked game id.
 */
using UnityEngine.Events;

public class NudgeInGameNotif : BaseInGameNotif
{
    public ProfileData pd;
    public MultiPlayerGame mpGame;

    public NudgeInGameNotif(InGameNotifType inGameNotifType, string notifText, UnityAction onNotifClick, bool isInGameNotifForCurrGame, ProfileData pd, MultiPlayerGame mpGame)
    {
        this.inGameNotifType = inGameNotifType;
        this.notifText = notifText;
        this.onNotifClick = onNotifClick;
        this.isInGameNotifForCurrGame = isInGameNotifForCurrGame;

        this.pd = pd;
        this.mpGame = mpGame;

    }
}
