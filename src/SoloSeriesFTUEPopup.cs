/*
 * Shows a one-time intro popup for the solo series that closes itself four seconds after showing.
 * Initialize records the show time and increments the show count. PostShow marks the intro as
 * played, logs a view and passes the static popup object to subscribers of
 * OnSoloSeriesFtuePopupShown. It then schedules ExitPopup on a timer; the back button also goes
 * through ExitPopup, which hides the popup.
 */
using System;
using WellaLor;
using SoloBot;
using UnityEngine;

public class SoloSeriesFTUEPopup : PopupScreen
{
    private const float TIME_TO_HIDE_POPUP = 4f;
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject _soloBotStaticPopup;

    private bool showTopContent = false;

    /// <summary>
    /// Subscribers receive _soloBotStaticPopup when the popup shows; with no subscribers the raise
    /// does nothing.
    /// </summary>
    public static Action<GameObject> OnSoloSeriesFtuePopupShown;

    private static void RaiseOnSoloSeriesFtuePopupShown(GameObject popup)
    {
        OnSoloSeriesFtuePopupShown?.Invoke(popup);
    }

    public static bool CheckPopupRequirements()
    {
        return SoloSeriesManager.instance != null && SoloSeriesManager.instance.CanShowFtue();
    }

    /// <summary>
    /// Returns a one-element array carrying false, in the slot Initialize reads as showTopContent.
    /// </summary>
    public static object[] GetInitParameters()
    {
        bool showTopContent = false;
        

        object[] parameters = { showTopContent };
        return parameters;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        
        // An empty parameter array leaves showTopContent false; a first element that is not a bool
        // makes the cast throw.
        if (parameters.Length > 0)
        {
            showTopContent = (bool)parameters[0];
        }
        
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<SoloSeriesFTUEPopup>(PSUtil.GetCurrentTimestamp());
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<SoloSeriesFTUEPopup>();
        
        if (SoloSeriesManager.instance != null)
        {
            var refId = SoloSeriesManager.instance.GetSoloBotProfile(-1).RefId;
        }
        
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Solo_series_intro");

        Track.TrackCounter(
            "dialog",
            "",
            "",
            "solo_series_ftue",
            "view");
        
        RaiseOnSoloSeriesFtuePopupShown(_soloBotStaticPopup);
        
        // Schedules ExitPopup to run TIME_TO_HIDE_POPUP (4) seconds after the popup shows.
        Invoke(nameof(ExitPopup),TIME_TO_HIDE_POPUP);
    }

    public void ExitPopup()
    {
        if (SoloSeriesManager.instance != null)
        {
            string refId = SoloSeriesManager.instance.GetSoloBotProfile(-1).RefId;
        }

        CheckHide();
    }
    
    /// <summary>
    /// The back button closes through ExitPopup, the same path as the timer.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        ExitPopup();
    }
}
