/*
 * A debug-menu row that shows one multiplayer game's ids, type and status, with a button that
 * makes the game the currently played one.
 */
using WELREREN;
using StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class MpGamePanel : MonoBehaviour
{
    [SerializeField] private WELRERENText gameId , gameType , gameStatus , playerId , opponentId;
    [SerializeField] private Button action;
    public void Init(MultiPlayerGame mp , string type)
    {
        // Init only logs and returns if the game or either player is missing.
        if (mp == null || mp.CurrentPlayer == null || mp.OpponentPlayer == null)
        {
            PSGameUtil.LoggerError("MpGamePanel", "Init", "Error in initialization");
            return;
        }
        gameId.text = mp.GameId;
        gameType.text = type;
        gameStatus.text = mp.CurrentPlayer.GameStatus.ToString();
        playerId.text = mp.CurrentPlayer.PlayerId;
        opponentId.text = mp.OpponentPlayer.PlayerId;
        
        // Clearing listeners first keeps a reused panel from stacking handlers from earlier Init
        // calls.
        action.onClick.RemoveAllListeners();
        action.onClick.AddListener(()=> {
            var openGamesList = MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.OPEN_GAMES];
            foreach (MultiPlayerGame openGame in openGamesList)
            {
                // The game opens only if its id is still in the open-games list at click time; the
                // captured mp is what gets assigned.
                if (openGame.GameId == mp.GameId)
                {
                    MainDebugMenu.DestroyDebugMenu();
                    StateMachineManager.Instance.CurrentlyPlayedGame = mp;
                }
            }
        });
    }
}
