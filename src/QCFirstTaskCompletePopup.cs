/*
 * Shows a slide-up popup once the first quest-center task is complete. CheckPopupRequirements
 * gates it on the experiment values, the static showPopup flag and the quest center's own check.
 * PostShow clears the flag, highlights the quest button and records the FTUE step as played, and
 * DoBeforeHide removes the highlight.
 */
#pragma warning disable 649
using DG.Tweening;
using WellaLor;
using System;
using UnityEngine;
using UnityEngine.UI;

public class QCFirstTaskCompletePopup : PopupScreen
{
    #region public fields

    public static bool showPopup = false;

    #endregion public fields

    #region private fields

    #region For Animation
    [Space]
    [Header("FOR ANIMATION")]
    [SerializeField]
    private GameObject panel = null;
    [SerializeField]
    private Image backgroundImage = null;
    #endregion For Animation

    #endregion private fields


    #region public methods

    public static bool CheckPopupRequirements()
    {
        // Any non-zero PopupUi value rejects the popup before the flag is even examined.
        if (Experiments.PopupUi != 0)
            return false;
        // Experiment value 1 forces the flag on, leaving only the quest center's check to decide.
        if (Experiments.PopupInterruptionsExp==1) {
            showPopup = true;
        }
        return showPopup && 
            QuestCenterController.instance != null && 
            QuestCenterController.instance.CanShowQCFirstTaskCompletePopup();
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        return base.Initialize(parameters);
    }
    public override void IntroAnimation()
    {
        base.IntroAnimation();
        AnimationManager.instance.AnimateSlideupPopupNew(panel, backgroundImage);
    }
    public override void OutroAnimation(System.Action outroCallback)
    {
        Sequence closeAnim = AnimationManager.instance.CloseSlideupPopupNew(panel, backgroundImage);
        // The callback runs when the close sequence is killed, which under DOTween's default
        // auto-kill includes when it finishes.
        closeAnim.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    public override void PostShow()
    {
        base.PostShow();
        // Clearing the flag makes later checks fail unless the experiment forces it on again.
        showPopup = false;
        BottomNavHud.RaiseOnToggleHighlightQuestButton(true);
        FTUEManager.Instance.SetFTUEPlayed("QC_FIRST_TASK_COMPLETE");
        Track.TrackCounter("dialog", "", "", "qc_intro", "view", "", "", "", "");
    }

    public override void DoBeforeHide()
    {
        BottomNavHud.RaiseOnToggleHighlightQuestButton(false);
    }

    public override void HardwareBackButtonPressed()
    {
        Track.TrackCounter("dialog", "", "", "qc_intro", "close", "", "", "", "");
        base.HardwareBackButtonPressed();
    }
  
    #endregion public methods
}
