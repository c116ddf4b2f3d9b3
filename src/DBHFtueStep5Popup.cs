/*
 * Sends a tracking event for the DBH step FOUR view after showing; a tap skips the current
 * sequence's skippable actions.
 */
using WellaLor;

public class DBHFtueStep5Popup : PopupScreen
{
    public override void PostShow()
    {
        base.PostShow();
        Track.TrackCounter("ftue", "dbh_step_" + (int)DbhAdaptiveFTUE.DBHFtueSteps.FOUR, "view");
    }

    public void PopupTapped()
    {
        GameEvents.RaiseOnSkipSkippableActionsInCurrentSequence();
    }
}
