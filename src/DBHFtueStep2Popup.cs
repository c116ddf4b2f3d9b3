/*
 * Sends a tracking event for the DBH step-two view after the popup shows.
 */
using WellaLor;

public class DBHFtueStep2Popup : PopupScreen
{
    public override void PostShow()
    {
        base.PostShow();
        Track.TrackCounter("ftue", "dbh_step_" + (int)DbhAdaptiveFTUE.DBHFtueSteps.TWO, "view");
    }
}
