/*
 * Shows a popup saying that either the player or the opponent skipped a turn. Initialize reads who
 * skipped from the first parameter, PostShow then builds the rich-text label, and AutoHidePopup
 * closes the popup through the back-button path.
 */
using System.Text;
using TMPro;
using UnityEngine;
using WellaLor;
using WELREREN;

public class SkipTurnPopup : PopupScreen
{

    [Space]
    [Header ("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText skipText;
    private bool isOpponent;


    public override BaseScreen Initialize(params object[] parameters)
    {
        // A non-bool first parameter leaves isOpponent unchanged, which is false on a fresh
        // instance.
        if (parameters[0] is bool)
        {
            isOpponent = (bool)parameters[0];
        }
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        InitUI();
    }

    private void InitUI()
    {
        skipText.text = GetSkipTurnText();
    }

    /// <summary>
    /// Builds TextMeshPro rich text: a large "THEY" or "YOU" line above a smaller "SKIPPED" line.
    /// </summary>
    private string GetSkipTurnText()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<size=75>");
        if (isOpponent)
        {
            sb.Append("THEY");
        }
        else
        {
            sb.Append("YOU");
        }
        sb.Append("</size>");
        sb.Append("\n");
        sb.Append("<size=55>");
        sb.Append("SKIPPED");
        sb.Append("</size>");
        return sb.ToString();
    }

    public void AutoHidePopup()
    {
        // Closing goes through the back-button handler, so a timed hide and a manual back press
        // behave the same way.
        HardwareBackButtonPressed();
    }
    public override void HardwareBackButtonPressed()
    {
        base.HardwareBackButtonPressed();
    }
}
