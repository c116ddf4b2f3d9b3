/*
 * Shows one of several FTUE instruction panels, chosen by a 1-based step number that is parsed
 * from the first show parameter. The panel fades in and out, except for the listed exception
 * steps. Steps 4 and 6 allow tile movement, and each step logs its own tracking counters. With
 * LoginFlowV2 set to 1, a skip button is raised on the step that the runtime skip setting maps to.
 * The fade tween's state is cleared through OnKill, so OnDestroy kills it only while it runs.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WellaLor;
using Variables;

public class FtueInstructionsPopup : PopupScreen
{
    /// <summary>
    /// Step 11 skips the outro fade in the same way as OUTRO_EXCEPTION_SCREEN.
    /// </summary>
    public const int CHALLENGE_COMPLETE_INDEX = 11;
    
    [SerializeField] private GameObject[] ftueScreens;

    private const int OUTRO_EXCEPTION_SCREEN = 3;
    private const int INTRO_EXCEPTION_SCREEN = 4;
    private const float OUTRO_DURATION = 0.5f;
    private const float INTRO_DURATION = 0.9f;

    private const float INTRO_DELAY_1 = 0.25f;
    private const float INTRO_DELAY_2 = 0.5f;
    
    /// <summary>
    /// This maps FTUESkipStruct.screenNo to the local step number; a runtime value of 2 shows the
    /// skip button on step 5, and unmapped values show none.
    /// </summary>
    private readonly Dictionary<int, int> _runtimeToScreenNumberMap = new Dictionary<int, int>
    {
        {1, 2},
        {2, 5},
        {3, 6}
    };
    
    private int screenNumber = 0;
    private bool fadeAnimationInProgress = false;
    private Tween fadeAnimation;

    public override BaseScreen Initialize(params object[] parameters)
    {
        var screenNoStr = (string)parameters[0];
        // A failed parse sets screenNumber to 0, which PostShow's range check treats as no panel.
        int.TryParse(screenNoStr, out screenNumber);
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        var canvasGroup = ftueScreens[screenNumber - 1].GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
        // Step 1 waits 0.5s before its 0.9s fade, while most other steps wait 0.25s; step 4
        // appears at full alpha at once.
        if (screenNumber == 1)
        {
            fadeAnimation = canvasGroup.DOFade(1, INTRO_DURATION).SetDelay(INTRO_DELAY_2)
                .OnKill(ResetFadeAnimation);
            fadeAnimationInProgress = true;
        }
        else if (screenNumber == INTRO_EXCEPTION_SCREEN)
        {
            canvasGroup.alpha = 1f;
        }
        else
        {
            fadeAnimation = canvasGroup.DOFade(1, INTRO_DURATION).SetDelay(INTRO_DELAY_1)
                .OnKill(ResetFadeAnimation);
            fadeAnimationInProgress = true;
        }
    }

    /// <summary>
    /// This runs from OnKill, which DOTween also fires when the tween completes, so the in-progress
    /// flag clears on completion as well as on an early kill.
    /// </summary>
    private void ResetFadeAnimation()
    {
        fadeAnimation = null;
        fadeAnimationInProgress = false;
    }

    public override void PostShow()
    {
        if (screenNumber > 0 && screenNumber <= ftueScreens.Length)
        {
            ftueScreens[screenNumber - 1].SetActive(true);
        }
        
        // Only steps 4 and 6 unlock tile movement and set the step label that FtueUiTile reports
        // when a tile is placed.
        if (screenNumber == 4)
        {
            FtueUiTile.AllowMovement = true;
            FtueUiTile.OnPlacedTrackP = "step_2";
        }
        else if (screenNumber == 6)
        {
            FtueUiTile.AllowMovement = true;
            FtueUiTile.OnPlacedTrackP = "step_3";
        }

        SendTracking();

        if (Experiments.LoginFlowV2 == 1)
        {
            CheckAndShowSkipButton();
        }
    }

    private void SendTracking()
    {
        // Step numbers outside 1–8 log nothing. Steps 3, 6 and 8 log two events each.
        switch (screenNumber)
        {
            case 1:
                Track.TrackCounter("ftue","step_1","welcome","","","","","","");
                break;
            case 2:
                Track.TrackCounter("ftue","step_1","view","","","","","","");
                break;
            case 3:
                Track.TrackCounter("ftue","step_1","word_formed","","","","","","");
                Track.TrackCounter("ftue","step_1","play","","","","","","");
                break;
            case 4:
                Track.TrackCounter("ftue","step_2","view","","","","","","");
                break;
            case 5:
                Track.TrackCounter("ftue","step_2","word_formed","","","","","","");
                break;
            case 6:
                Track.TrackCounter("ftue","step_2","swap","","","","","","");
                Track.TrackCounter("ftue","step_3","view","","","","","","");
                break;
            case 7:
                Track.TrackCounter("ftue","step_3","word_formed","","","","","","");
                break;
            case 8:
                Track.TrackCounter("ftue","step_3","play","","","","","","");
                Track.TrackCounter("ftue","","over","","","","","","");
                // Step 8 ends the tutorial and also fires the Adjust end-of-FTUE event.
                AdjustEventManager.FireAdjustEvent("ADJUST_FTUE_END_TOKEN", "ftue_end", null);
                break;
        }
    }

    private void CheckAndShowSkipButton()
    {
        var skipStructScreenNumber = RuntimeWrapper.FTUESkipStruct.screenNo;
        if (_runtimeToScreenNumberMap.ContainsKey(skipStructScreenNumber) 
            && _runtimeToScreenNumberMap[skipStructScreenNumber] == screenNumber)
        {
            GameboardFTUEScreen.RaiseOnShowSkipButton();
        }
    }

    public void ContinueButton()
    {
        SoundController.instance.PlayTapSound();
        // The popup is not closed here; it only reports a button press as a game action.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // Steps 3 and 11 call back at once with no fade.
        if (screenNumber != OUTRO_EXCEPTION_SCREEN && screenNumber!= CHALLENGE_COMPLETE_INDEX)
        {
            var canvasGroup = ftueScreens[screenNumber - 1].GetComponent<CanvasGroup>();
            // The callback runs when the fade completes or when it is killed early, so the caller
            // is always released.
            fadeAnimation = canvasGroup.DOFade(0, OUTRO_DURATION).OnKill(()=>
            {
                outroCallback?.Invoke();
                ResetFadeAnimation();
            });
        }
        else
        {
            outroCallback?.Invoke();
        }
        
        
    }

    private void OnDestroy()
    {
        if(fadeAnimationInProgress)
            fadeAnimation.Kill();
    }

    public override void HardwareBackButtonPressed()
    {
        
    }
}
