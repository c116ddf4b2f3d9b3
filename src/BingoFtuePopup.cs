/*
 * Shows the bingo onboarding popup over the gameboard. Once shown, it marks the prompt as played,
 * logs a view, and after the frame ends asks a static delegate for the board position so it can
 * place the spotlight there and the dialogue below it. Two runtime flags decide how it closes.
 * With the experiment on and the bingo prompt flag at 1, a next button is shown. With the flag at
 * 0, the popup dismisses itself after two seconds or on a background tap. Every way of closing
 * goes through DismissPopup, which stops the timer and raises the closed game action.
 */
using System.Collections;
using DG.Tweening;
using WellaLor;
using StateMachine;
using UnityEngine;

public class BingoFtuePopup : BaseFtuePopup
{
    #region Delegates
    public delegate Vector3 OnGameboardPositionRequested();
    public static OnGameboardPositionRequested onGameboardPositionRequested;
    private Vector3? RaiseOnGameboardPositionRequested()
    {
        return onGameboardPositionRequested?.Invoke();
    }
    #endregion

    #region Gameobject References
    [HeaderAttribute("GAMEOBJECT REFERENCES")]
    [Space]
    [SerializeField] private GameObject nextButtonObj;
    #endregion


    private const float DIALOGUE_Y_OFFSET = -658f;

    private MultiPlayerGame _mpGame;
    private Sequence _hideSeq;

    public override void PostShow()
    {
        base.PostShow();
        CheckAndShowNextButton();
        CheckAndHidePopup();
        StartCoroutine(PositionSpotlight());
        FTUEManager.Instance.SetFTUEPlayed("fgbbps");
        _mpGame = StateMachineManager.Instance.CurrentlyPlayedGame;
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "bingo_prompt", "view");
    }

    IEnumerator PositionSpotlight()
    {
        yield return new WaitForEndOfFrame();

        // A handler must be subscribed by this point, because the cast needs a value from the
        // delegate.
        Vector3 roundIndicatorPosition = (Vector3)RaiseOnGameboardPositionRequested();
        spotLightRect.position = roundIndicatorPosition;
        // Keeps the popup's x and puts it 658 units below the spotlight's anchored y, so a
        // spotlight at y -100 puts the dialogue at -758.
        Vector3 dialoguePosition = new Vector3(popupRect.anchoredPosition.x, spotLightRect.anchoredPosition.y + DIALOGUE_Y_OFFSET);
        popupRect.anchoredPosition = dialoguePosition;
    }

    private void CheckAndShowNextButton()
    {
        if (Experiments.OnboardingOptsV3 == 1 && RuntimeWrapper.FtueGamePrompt.BingoPrompt == 1)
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
        if (Experiments.OnboardingOptsV3 == 1 && RuntimeWrapper.FtueGamePrompt.BingoPrompt == 0)
        {
            Sequence hideSeq = _hideSeq = DOTween.Sequence();
            hideSeq.InsertCallback(2f, () =>
            {
                DismissPopup();
            });
        }
    }

    public override void DismissPopup()
    {
        // Stops a pending two-second auto-dismiss, so a manual close is not followed by a second
        // DismissPopup.
        _hideSeq?.Kill();
        CheckHide();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnBingoFtuePopupClosed);
    }

    public void NextButtonClicked()
    {
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "bingo_prompt", "next");
        DismissPopup();
    }

    public void PopupBgClicked()
    {
        if (Experiments.OnboardingOptsV3 == 1 && RuntimeWrapper.FtueGamePrompt.BingoPrompt == 0)
        {
            Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "bingo_prompt", "click");
            DismissPopup();
        }
    }

    public override void HardwareBackButtonPressed()
    {

    }
   
}
