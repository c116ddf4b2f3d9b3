/*
 * Shows the tile value multiplier for the current multiplayer round. Initialize stores the game
 * from the first parameter, and PostShow builds both labels from it, so Initialize must receive a
 * game before the popup is shown. The multiplier is the zero-based RoundNo plus one. Tapping the
 * popup raises the skip event for the current sequence.
 */
using System.Text;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;

public class MultiplierInfoPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText tileMultiplierText;

    [SerializeField]
    WELRERENText descriptionText;

    private MultiPlayerGame mpGame;

    /// <summary>
    ///     Initialize the popup.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Only a game passed as the first parameter sets mpGame, which InitUI then reads.
        if (parameters[0] is MultiPlayerGame)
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
        tileMultiplierText.text = GetTileMultiplierText();
        descriptionText.text = GetDescriptionText();
    }

    private string GetTileMultiplierText()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("x");
        stringBuilder.Append(" ");
        // With RoundNo 2, this builds "x 3".
        stringBuilder.Append(mpGame.RoundNo + 1);
        return stringBuilder.ToString();
    }

    private string GetDescriptionText()
    {
        StringBuilder stringBuilder = new StringBuilder();
        // Rich-text size tags draw the caption at size 45 and the multiplier at size 55, for
        // example "3x" when RoundNo is 2.
        stringBuilder.Append("<size=45>");
        stringBuilder.Append("Tile value increased");
        stringBuilder.Append("</size>");
        stringBuilder.Append(" ");
        stringBuilder.Append("</size>");
        stringBuilder.Append("<size=55>");
        stringBuilder.Append(mpGame.RoundNo + 1);
        stringBuilder.Append("x");
        stringBuilder.Append("</size>");
        return stringBuilder.ToString();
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
