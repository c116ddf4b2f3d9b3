/*
 * Sends a tracking event for the DBH step-three view after the popup shows.
 */
using WellaLor;

public class DBHFtueStep3Popup : PopupScreen
{
    public override void PostShow()
    {
        base.PostShow();
        Track.TrackCounter("ftue", "dbh_step_" + (int)DbhAdaptiveFTUE.DBHFtueSteps.THREE, "view");
    }
}
