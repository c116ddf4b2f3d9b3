/*
 * Shows one editable row for a Game stat. Init displays the name and current value and binds the
 * button so that a confirm parses the typed text into the matching field of that Game, then saves
 * and syncs it. The row name picks the field; two names instead change the cash value through
 * Economy or shift the global time offset.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugGamePanel : MonoBehaviour
{
    [SerializeField]
    private WELRERENText FieldName = null;
    [SerializeField]
    private WELRERENText FieldValue = null;
    [SerializeField]
    private TMP_InputField SetValueTo = null;
    [SerializeField]
    private Button action = null;

    public Button Action { get => action; }
    public TMP_InputField InputField { get => SetValueTo; }

    public void Init(Game _game, string fieldName, string fieldValue)
    {
        FieldName.text = fieldName;
        FieldValue.text = fieldValue;
        action.onClick.RemoveAllListeners();
        // Clearing first leaves only this handler when a reused row is initialised again. The
        // field name is read from the label when clicked.
        action.onClick.AddListener(() => { OnConfirmClicked(_game, FieldName.text, SetValueTo.text.ToLower()); });
    }

    public void OnConfirmClicked(Game game, string fieldName, string value)
    {
        // Empty input does nothing, not even a save.
        if (string.IsNullOrEmpty(value))
            return;
        // Names match exactly and case-sensitively. An unknown name changes nothing, but the save
        // and sync below still run. A non-numeric value makes int.Parse throw, so the save and
        // sync are skipped.
        switch (fieldName)
        {
            case "hs":
                game.HighestScore = int.Parse(value);
                break;
            case "tl":
                game.TotalLosses = int.Parse(value);
                break;
            case "tw":
                game.TotalWins = int.Parse(value);
                break;
            case "ttc":
                game.TotalTurnCount = int.Parse(value);
                break;
            case "ttu":
                game.TotalTilesUsed = int.Parse(value);
                break;
            case "pl":
                game.PlayerLevel = int.Parse(value);
                break;
            case "aws":
                game.AvgWordScore = int.Parse(value);
                break;
            case "ags":
                game.AvgGameScore = int.Parse(value);
                break;
            case "bgames":
                game.BingoGames = int.Parse(value);
                break;
            case "tsu":
                game.TotalSwapsUsed = int.Parse(value);
                break;
            case "lrbv":
                game.LastRatedBuildVersion = int.Parse(value);
                break;
            case "csh":
                Economy.Instance.SetCashValueFromDebugMenu(int.Parse(value));
                break;
            case "ModifyTimeOffSetByMinutes":
                IncreaseTimeOffSetByMinutes(value);
                break;
        }
        // Runs for every name that gets past the switch, including the cash and time-offset cases.
        PSGameUtil.RequestSaveContent(game, true);
        PSEngineEvents.RaiseSyncToServer(game, true, "none");
    }

    private void IncreaseTimeOffSetByMinutes(string value)
    {
        // TryParse leaves 0 for non-numeric text, so nothing is added, and a negative number moves
        // the offset back. Example: "30" adds 30 * SECONDS_IN_A_MINUTE to PSUtil.TimeOffSet.
        int.TryParse(value, out int iValue);
        PSUtil.TimeOffSet += iValue*Constants.SECONDS_IN_A_MINUTE;
        // Emptying the box means a second click returns early instead of adding the offset again.
        SetValueTo.text = string.Empty;
    }
}
