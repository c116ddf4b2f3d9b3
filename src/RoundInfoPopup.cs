/*
 * Shows the current round number out of five for a multiplayer game. Initialize stores the game
 * from the first parameter, and PostShow fills the labels from it. Tapping raises the skip event,
 * and AutoHidePopup closes the popup through the back-button path.
 */
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class RoundInfoPopup : PopupScreen {

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText currentRoundNoText;

    [SerializeField]
    WELRERENText totalNoOfRoundsText;

    private float TIME_TO_AUTO_HIDE_POPUP = 2.0f;
    MultiPlayerGame mpGame;


    /// <summary>
    /// Initialize the popup.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
	{
        if(parameters[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame)parameters[0];
        }
        
		return (base.Initialize(parameters));
	}

	public override void PostShow()
    {
        base.PostShow();
        InitUI();
    }

    private void InitUI()
    {
        // RoundNo is zero-based, so RoundNo 0 is shown as "1" against the fixed total of 5.
        currentRoundNoText.text = (mpGame.RoundNo + 1).ToString();
        totalNoOfRoundsText.text = 5.ToString();
    }

    public void AutoHidePopup()
    {
        HardwareBackButtonPressed();
    }

    public void PopupTapped()
    {
        GameEvents.RaiseOnSkipSkippableActionsInCurrentSequence();
    }

    public override void HardwareBackButtonPressed()
    {
        base.HardwareBackButtonPressed();
    }
}
