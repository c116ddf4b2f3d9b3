/// <summary>
/// Quest-complete panel whose close always waits 6 seconds, whatever delay is requested.
/// </summary>
public class QuestCenterInGameNotif : InGameNotifPanel
{
    private const float NOTIF_STAY_DURATION = 6f;

    public override void InitUI()
    {
    }

    protected override void CloseInGameNotif(float timeDuration = NOTIF_STAY_DURATION)
    {
        base.CloseInGameNotif(NOTIF_STAY_DURATION);
    }
}
