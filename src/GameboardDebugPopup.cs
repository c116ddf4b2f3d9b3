/*
 * Debug popup that, when opened with a MultiPlayerGame as its first parameter, fills a text with
 * that game's debug info and otherwise shows nothing. The close button goes through CheckHide, and
 * just before hiding the popup turns the board's activity tracker off.
 */
using WellaLor;
using WELREREN;
using UnityEngine;

/// <summary>
/// Debug popup on the game board showing the running game's debug info.
/// </summary>
public class GameboardDebugPopup : PopupScreen
{
    [SerializeField] private WELRERENText _debugInfoText;

    private MultiPlayerGame _mpGame;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // A missing first parameter, or one that is not a MultiPlayerGame, gives null and so an
        // empty text.
        _mpGame = parameters.Length > 0 ? parameters[0] as MultiPlayerGame : null;
        if (_debugInfoText != null)
        {
            _debugInfoText.text = _mpGame != null ? DebugMultiPlayerGameInfo.PrintCurrentDebugInfo(_mpGame) : string.Empty;
        }
        return base.Initialize(parameters);
    }

    public void CloseButtonClicked()
    {
        CheckHide();
    }

    public override void DoBeforeHide()
    {
        BaseGameboardScreen.ToggleActivityTracker(false);
        base.DoBeforeHide();
    }
}
