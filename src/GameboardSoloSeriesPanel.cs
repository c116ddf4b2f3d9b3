/*
 * Shows the bot of the day's profile picture and first name on a gameboard move panel. On click,
 * if no solo game is active, it opens the solo series screen. Otherwise it raises a click event
 * for the first solo multiplayer game. In both cases it then records a next-game tracking counter,
 * plus a more-games counter when that prompt is enabled.
 */
using System.Collections.Generic;
using WELREREN;
using UnityEngine;
using TMPro;

public class GameboardSoloSeriesPanel : MovePanel
{
    #region GAMEOBJECT_REFERENCES
    [Space]
    [Header("SOLO SERIES GAMEOBJECT REFERENCES")]
    [SerializeField]
    WELRERENText _nameText;
    #endregion

    #region MOVE PANEL IMPLEMENTATION

    public override void OnPanelButtonClicked()
    {
        string gameId = "";
        string activeSoloMpGameId = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        if (string.IsNullOrEmpty(activeSoloMpGameId))
        {
            //Open solo series screen
            SoloSeriesUIController.instance.ShowSoloSeriesScreen();
        }
        else
        {
            if (StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
            {
                var currentGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
                gameId = currentGame.GetGameIdForTracking();
            }

            // Only the first solo game in the list is opened. A null list, or a null first entry,
            // makes the click do nothing beyond tracking.
            List<MultiPlayerGame> soloMpGames = MultiplayerGameDataManager.instance.GetSoloMpGames();
            if(soloMpGames != null)
            {
                MultiPlayerGame game = soloMpGames[0];
                if (game != null)
                {
                    GameEvents.RaiseOnMultiplayerGameClicked(game);
                }
            }
           
        }

        // The game id falls back to the active solo game id when there is no current game to read
        // it from.
        if (string.IsNullOrEmpty(gameId))
        {
            gameId = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        }

        // The panel number is reported 1-based, so PanelNumber 0 is sent as "1".
        Track.TrackCounter("dialog", gameId, "", "next_game", "solo_series", (PanelNumber + 1).ToString(), "", "", "");

        if (GameboardMoreGamesPopup.IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "", "");
        }
    }

    public override void InitPanel()
    {
        // Both steps read the bot of the day separately and use the same profile, so the picture
        // and the name always match.
        SetupSoloBotProfileImage();
        InitSoloBotName();
    }

    #endregion

    #region CONFIGURE UI

    private void SetupSoloBotProfileImage()
    {
        var botOfTheDay = (int)SoloSeriesManager.instance.GetBotOfTheDay();
        ProfileData NetProfile = SoloSeriesManager.instance.GetSoloBotProfile(botOfTheDay);
        movePanelObjects.profileImage.Setup(NetProfile, false, false);
    }

    private void InitSoloBotName()
    {
        var botOfTheDay = (int)SoloSeriesManager.instance.GetBotOfTheDay();
        // The label shows only what Util.GetFirstName returns for the profile's full name.
        var soloBotName = Util.GetFirstName(SoloSeriesManager.instance.GetSoloBotProfile(botOfTheDay).Name);
        _nameText.text = soloBotName;
    }
    #endregion
}
