/*
 * Checks whether the installed build is below the required minimum, and shows one of two upgrade
 * popups chosen by the PopupUi experiment value.
 */
using WellaLor;
using UnityEngine;

public class ForceUpgradeDummyPopup {
    public static bool CheckPopupRequirements() {
        int currentBuildVersionNumber = Util.GetVersionCode();

        // True only when the minimum is strictly greater; an equal version code needs no upgrade.
        if (RuntimeWrapper.ForceUpgrade.minBuildVersion > currentBuildVersionNumber)
            return true;

        return false;
    }

    public static void TriggerAlternateCallback() {
        if(Experiments.PopupUi == 0){
            PSScreenManager.ShowPopup<ForceUpgradePopup> ();

        }else{
            PSScreenManager.ShowPopup<ForceUpgradePopupV2>();
        }
         
    }
}
