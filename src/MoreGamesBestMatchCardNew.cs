/*
 * Shows a best-match opponent card inside the more-games popup and starts a new real game against
 * that opponent when tapped. Start caches the game on the main board, and that cached game
 * supplies the tracking id. The click announces the panel tap, creates the game, then fires the
 * tracking counters.
 */
using System;
using StateMachine;
using UnityEngine;

public class MoreGamesBestMatchCardNew : BestMatchCard, IMoreGamesPopupPanel
{
    private MultiPlayerGame _mpGame;
    private MultiPlayerGame _currGame;
    public int panelIndex;

    private void Start()
    {
        // Runs once at startup, so clicks made later report the game that was on the main board
        // when the card started.
        _currGame = StateMachineManager.Instance.MainGameBoard.AssociatedGame;
    }

    public override void BestMatchCardClicked()
    {
		MoreGamesPopupNew.RaiseOnMoreGamesMovePanelClicked();
		String source = "best_match";
        String destination = "next_game";
        String typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);
        // The created game is kept so FireClickTracking and TypeOfOpponent can read its bot type
        // straight after.
        _mpGame = MultiPlayerGame.CreateNewGame(_oppProfileData, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, source, destination, typeOfFriend);
        FireClickTracking();
    }

    private void FireClickTracking()
    {
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.MainGameBoard == null)
        {
            return;
        }

        String gameId = _currGame.GetGameIdForTracking();
        String type = TypeOfOpponent();
        // Panel positions start at zero but are reported from one, so panel 0 is tracked as "1".
        Track.TrackCounter("dialog", gameId, "", "next_game", type, (panelIndex + 1).ToString(), "New", "", "");
        if (MoreGamesPopupNew.IsMoreGamesPromptEnabled)
        {
            if (_mpGame == null)
            {
                // Falls back to the game being played when no game was created.
                _mpGame = StateMachineManager.Instance.CurrentlyPlayedGame;
            }

            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "", "");
        }
    }

    /// <summary>
    /// Gives bm_inst for instant bot games, bm_real when there is no bot, and bm_mp_bot for any
    /// other bot type.
    /// </summary>
    private String TypeOfOpponent()
    {
        if (_mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
        {
            return "bm_inst";
        }

        return _mpGame.GetBotGameType == MultiPlayerGame.BotGameType.NONE ? "bm_real" : "bm_mp_bot";
    }

    public void SetPanelIndex(int index)
    {
        panelIndex = index;
    }
}
