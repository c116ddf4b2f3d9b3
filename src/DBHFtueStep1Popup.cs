/*
 * Sends a tracking event for the DBH step-one view after the popup shows.
 */
using WellaLor;

public class DBHFtueStep1Popup : PopupScreen
{
    public override void PostShow()
    {
        base.PostShow();
        Track.TrackCounter("ftue", "dbh_step_" + (int)DbhAdaptiveFTUE.DBHFtueSteps.ONE, "view");
    }
}
