/*
 * Backs a move panel that offers a new real game against a matched opponent and shows that
 * opponent's average game score. Start caches the game on the main board. A click creates the new
 * game from the panel's profile data, then logs tracking that reads both the cached game's ID and
 * the new game's bot type.
 */
using UnityEngine;
using WELREREN;
using System.Text;
using ObsaRioAPI.Admin;
using ObsaRio;

public class GameboardBestMatchPanel : MovePanel
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _averageGameScoreText;

    private MultiPlayerGame _currGame;

    // Use this for initialization
    void Start()
    {
        // Caches the board's game so that tracking reports the game the player came from, not the
        // one the click creates.
        _currGame = StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame;
    }

    public override void OnPanelButtonClicked()
    {
        GameboardMoreGamesPopup.RaiseOnMoreGamesMovePanelClicked();
        
        string botRank = "best_match";
        string childElement = "next_game";
        string friendship = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);

        _mpGame = MultiPlayerGame.CreateNewGame(_oppProfileData, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, botRank, childElement, friendship);
        // Must run after CreateNewGame, because TypeOfOpponent and the prompt counter read the
        // newly assigned _mpGame.
        FireClickTracking();
    }

    #region Tracking

    private void FireClickTracking()
    {
        if (StateMachine.StateMachineManager.Instance == null || StateMachine.StateMachineManager.Instance.MainGameBoard == null)
        {
            return;
        }

        string gameIdForTracking = _currGame.GetGameIdForTracking();
        string typeOfOpp = TypeOfOpponent();
        
        Track.TrackCounter("dialog", gameIdForTracking, "", "next_game", typeOfOpp, (PanelNumber + 1).ToString(), "New", "", "");

        if (GameboardMoreGamesPopup.IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "", "");
        }
    }
    
    /// <summary>
    /// Maps the new game's bot type to a tracking label: an instant bot gives "bm_inst", no bot
    /// gives "bm_real", and any other type gives "bm_mp_bot".
    /// </summary>
    private string TypeOfOpponent()
    {
        if (_mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT) return "bm_inst";
        else if (_mpGame.GetBotGameType == MultiPlayerGame.BotGameType.NONE) return "bm_real";
        else return "bm_mp_bot";
    }
    #endregion

    public override void InitPanel()
    {
        // For an average of 1450 this builds "Game Score: 1450".
        StringBuilder sb = new StringBuilder();
        sb.Append("Game Score:");
        sb.Append(" ");
        sb.Append(_oppProfileData.AvgGameScore);
        _averageGameScoreText.text = sb.ToString();
    }
}
