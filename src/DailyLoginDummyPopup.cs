/*
 * Gates and opens the daily login popup. It is needed only while a daily login reward can be
 * claimed, and a DlrOpts experiment value of 1 selects DailyLoginPopupV2 instead of
 * DailyLoginPopup.
 */
using WELREREN;

public class DailyLoginDummyPopup
{
    public static bool CheckPopupRequirements()
    {
        return DailyBonusEvent.CanClaimDailyLoginReward();
    }

    public static void TriggerAlternateCallback()
    {
        if (Experiments.DlrOpts == 1)
        {
            PSScreenManager.ShowPopup<DailyLoginPopupV2>();
        }
        else
        {
            PSScreenManager.ShowPopup<DailyLoginPopup>();
        }
    }
}
