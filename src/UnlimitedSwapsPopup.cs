/*
 * A popup announcing unlimited swaps for a limited time. PostShow writes the timer's minutes into
 * the label and starts a looping pulse on the claim button. It also grants the active
 * FreeSwapEvent's daily reward when allowed, raises the swap-button-shown event and logs a view.
 * Claiming stops the pulse, logs a click and calls CheckHide. The hardware back button is ignored.
 */
using UnityEngine;
using WellaLor;
using WELREREN;
using DG.Tweening;
using WellaLor.Firebase;
using StateMachine;
using System;

public class UnlimitedSwapsPopup : PopupScreen
{
    private const string SWAPS_LABEL_TEXT = "For {minutes} mins";
    private const float BUTTON_SCALE_TIME = 0.5f;
    private static readonly Vector3 BUTTON_SCALE = new Vector3(1.20f, 1.20f, 1f);
    #region - References -

    [SerializeField] private RectTransform claimButton;
    [SerializeField] private WELRERENText labelText;

    #endregion

    #region - Private Variables -

    private Tween buttonPulseTween;
    private FreeSwapEvent _freeSwapEvent;
    #endregion

    public static bool CheckPopupRequirements() => FreeSwapEvent.CanShowUnlimitedSwapPopup();

    public override void PostShow()
    {
        // The placeholder is replaced with the timer value. For example, a time of 30 gives "For
        // 30 mins".
        labelText.text = SWAPS_LABEL_TEXT.Replace("{minutes}", Runtime.UnlimitedSwapsTimer.time.ToString());
        PlayPulseAnimation();
        _freeSwapEvent = (FreeSwapEvent)EventsManager.Instance.GetActiveEvent("FreeSwapEvent");
        // The null check skips the grant when GetActiveEvent returns nothing, and the reward is
        // granted only if the event allows it for today.
        if (_freeSwapEvent != null && _freeSwapEvent.CanGrantRewardForToday())
        {
            _freeSwapEvent.GrantRewardForToday();
        }

        SwapButtonV2.RaiseOnSwapButtonShown(StateMachineManager.Instance.CurrentlyPlayedGame);
        Track.TrackCounter("dialog", StateMachineManager.Instance.CurrentlyPlayedGame.GameId,
            StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo.ToString(), "unlimited_swaps", "view", "", "", "", "");
    }

    private void PlayPulseAnimation()
    {
        // Loops -1 with Yoyo: the button grows to 1.2 scale over 0.5 s, shrinks back and repeats
        // until the tween is killed.
        buttonPulseTween = claimButton.DOScale(BUTTON_SCALE, BUTTON_SCALE_TIME).SetLoops(-1, LoopType.Yoyo);
    }

    public void ClaimButtonClicked()
    {
        if (buttonPulseTween != null)
        {
            // Kill(false) stops the pulse without jumping to its end, so the button keeps whatever
            // scale it had at that moment.
            buttonPulseTween.Kill(false);
        }
        Track.TrackCounter("dialog", StateMachineManager.Instance.CurrentlyPlayedGame.GameId,
            StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo.ToString(), "unlimited_swaps", "click", "", "", "", "");

        CheckHide();
    }

    /// <summary>
    /// This empty override keeps a hardware back press from closing the popup.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        //Do nothing
    }
}
