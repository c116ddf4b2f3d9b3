/*
 * Stub check that always reports false, plus an empty alternate callback.
 */
using UnityEngine;

public class ATTDummyPopup
{
    public static bool CheckPopupRequirements()
    {
        return false;
    }

    public static void TriggerAlternateCallback()
    {

    }
}
