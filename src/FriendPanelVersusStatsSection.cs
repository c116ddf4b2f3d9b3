/*
 * Shows the player's and the opponent's win counts from a VersusStats value as text.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class FriendPanelVersusStatsSection : MonoBehaviour {
    
    [SerializeField] private WELRERENText _playerWins;
    [SerializeField] private WELRERENText _opponentWins;

    public void Setup(VersusStats versusStats) {
        _playerWins.text = versusStats.PlayerWins.ToString();
        _opponentWins.text = versusStats.OpponentWins.ToString();
    }
}
