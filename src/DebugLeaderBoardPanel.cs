/*
 * Shows one row for a leaderboard value. Read-only rows hide the input and button. Editable rows
 * parse the typed integer into the leaderboard score or the boosted-game count on the given
 * LeaderBoardDataManager, then save it and send a leaderboard sync.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugLeaderBoardPanel : MonoBehaviour
{
    [SerializeField]
    private WELRERENText FieldName = null;
    [SerializeField]
    private WELRERENText FieldValue = null;
    [SerializeField]
    private TMP_InputField SetValueTo = null;
    [SerializeField]
    private Button action = null;

    public void Init(LeaderBoardDataManager lbDataManager, string fieldName, string fieldValue, bool editable = false)
    {
        FieldName.text = fieldName;
        FieldValue.text = fieldValue;
        if (editable)
        {
            action.onClick.RemoveAllListeners();
            action.onClick.AddListener(() => { OnConfirmClicked(lbDataManager, FieldName.text, SetValueTo.text.ToLower()); });
        }
        else
        {
            // Hidden rather than just left unbound, so a read-only row offers nothing to click.
            SetValueTo.gameObject.SetActive(false);
            action.gameObject.SetActive(false);
        }
    }

    private void OnConfirmClicked(LeaderBoardDataManager leaderBoardDataManager, string field, string value)
    {
        if (string.IsNullOrEmpty(value))
            return;

        // Only "lbscore" and "bcount" change data; any other name falls through to the save and
        // sync with nothing changed. A non-numeric value throws from int.Parse before the save.
        switch (field)
        {
            case "lbscore":
                leaderBoardDataManager.LeaderboardScore = int.Parse(value);
                break;
            case "bcount":
                leaderBoardDataManager.BoosterInfo.BoostedGames = int.Parse(value);
                break;
        };
        PSGameUtil.RequestSaveContent(leaderBoardDataManager, false);
        // Tags the sync with the leaderboard action name, where the game rows pass "none".
        PSEngineEvents.RaiseSyncToServer(leaderBoardDataManager, true, Constants.ActionController.syncLeaderboardData.ToString());
    }
}
