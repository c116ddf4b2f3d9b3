/*
 * Value pair of an interstitial ad turn limit and cool-down time, set together by the constructor.
 */
using UnityEngine;

public struct InterstitialAdsParameters
{
    public int TurnLimit;
    public int CoolDownTime;

    public InterstitialAdsParameters(int turnLimit, int coolDownTime)
    {
        TurnLimit = turnLimit;
        CoolDownTime = coolDownTime;
    }
}
