/*
 * Shows the round indicator onboarding popup over the gameboard and follows the same flow as the
 * bingo popup, driven by the pvp prompt flag. While the onboarding experiment is on, a flag of 1
 * shows a next button, and a flag of 0 gives a two-second auto-dismiss and a background tap. After
 * the frame ends, it asks a static delegate for the round indicator position, puts the spotlight
 * there and places the dialogue 428 units below it. It also refreshes the gameboard's multiplayer
 * progress bar when its intro animation completes, subscribing in Awake and unsubscribing in
 * OnDestroy.
 */
using System.Collections;
using DG.Tweening;
using WellaLor;
using StateMachine;
using UnityEngine;

public class RoundIndicatorFtuePopup : BaseFtuePopup
{
    #region Delegates
    public delegate Vector3 OnRoundIndicatorPositionRequested();
    public static OnRoundIndicatorPositionRequested onRoundIndicatorPositionRequested;
    public Vector3? RaiseOnRoundIndicatorPositionRequested()
    {
        return onRoundIndicatorPositionRequested?.Invoke();
    }
    #endregion
    #region Gameobject References
    [HeaderAttribute("GAMEOBJECT REFERENCES")]
    [Space]
    [SerializeField] private GameObject nextButtonObj;
    #endregion

    private const float DIALOGUE_Y_OFFSET = -428f;

    private MultiPlayerGame _mpGame;
    private Sequence _hideSeq;
    private void Awake()
    {
        OnIntroAnimationComplete += UpdateMpGameProgressBar;
    }

    public override void PostShow()
    {
        base.PostShow();
        CheckAndShowNextButton();
        CheckAndHidePopup();
        StartCoroutine(PositionSpotlight());
        FTUEManager.Instance.SetFTUEPlayed("fgbrips");
        _mpGame = StateMachineManager.Instance.CurrentlyPlayedGame;
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "pvp_context_prompt", "view");
    }

    IEnumerator PositionSpotlight()
    {
        yield return new WaitForEndOfFrame();
        
        // A handler must be subscribed by now, because the cast needs a value from the delegate.
        Vector3 roundIndicatorPosition = (Vector3)RaiseOnRoundIndicatorPositionRequested();
        spotLightRect.position = roundIndicatorPosition;
        // With a spotlight at anchored y -100, the dialogue lands at -528 and keeps its own x.
        Vector3 dialoguePosition = new Vector3(popupRect.anchoredPosition.x, spotLightRect.anchoredPosition.y + DIALOGUE_Y_OFFSET);
        popupRect.anchoredPosition = dialoguePosition;
    }

    private void CheckAndShowNextButton()
    {
        if (Experiments.OnboardingOptsV3 == 1 && RuntimeWrapper.FtueGamePrompt.PvpPrompt == 1)
        {
            nextButtonObj.SetActive(true);
        }
        else
        {
            nextButtonObj.SetActive(false); 
        }
    }

    private void CheckAndHidePopup()
    {
        if (Experiments.OnboardingOptsV3 == 1 && RuntimeWrapper.FtueGamePrompt.PvpPrompt == 0)
        {
            Sequence hideSeq = DOTween.Sequence();
            _hideSeq = hideSeq;
            hideSeq.InsertCallback(2f, () =>
            {
                DismissPopup();
            });
        }
    }

    public override void DismissPopup()
    {
        _hideSeq?.Kill();
        // Clearing the field keeps OnDestroy from killing the same sequence again.
        _hideSeq = null;
        CheckHide();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnRoundIndicatorFtuePopupClosed);
    }

    public void NextButtonClicked()
    {
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "pvp_context_prompt", "next");
        DismissPopup();
    }

    public void PopupBgClicked()
    {
        if (Experiments.OnboardingOptsV3 == 1 && RuntimeWrapper.FtueGamePrompt.PvpPrompt == 0)
        {
            Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "pvp_context_prompt", "click");
            DismissPopup();
        }
    }

    private void UpdateMpGameProgressBar()
    {
        // The main board must be a GameboardScreen here, because the as-cast yields null for any
        // other type.
        GameboardScreen gb = StateMachineManager.Instance.MainGameBoard as GameboardScreen;
        gb.UpdateMpProgressBar(true);
    }

    /// <summary>
    /// Left empty, so the back button does nothing while this popup is up.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }


    private void OnDestroy()
    {
        OnIntroAnimationComplete -= UpdateMpGameProgressBar;
        // Stops a pending auto-dismiss, so it cannot fire after the popup is gone.
        _hideSeq?.Kill();
        _hideSeq = null;
    }
   
}
