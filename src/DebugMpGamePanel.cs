using System.Text;
using WELREREN;
using UnityEngine;

/// <summary>
/// Debug row of the magic popup describing one multiplayer game: its list, id, opponent, round and
/// scores.
/// </summary>
public class DebugMpGamePanel : MonoBehaviour
{
    [SerializeField] private WELRERENText _gameInfoText;

    public void Init(MultiPlayerGame mpGame, string listType)
    {
        if (_gameInfoText == null || mpGame == null)
        {
            return;
        }

        StringBuilder info = new StringBuilder();
        if (!string.IsNullOrEmpty(listType))
        {
            info.Append(listType).Append('\n');
        }
        info.Append("id: ").Append(mpGame.GameId).Append('\n');
        info.Append("opponent: ").Append(mpGame.GetOpponentName()).Append(" (").Append(mpGame.GetOpponentRefId()).Append(")\n");
        info.Append("round: ").Append(mpGame.RoundNo).Append('\n');
        info.Append("score: ").Append(mpGame.GetUserScore()).Append(" vs ").Append(mpGame.GetOpponentScore());
        _gameInfoText.text = info.ToString();
    }
}
