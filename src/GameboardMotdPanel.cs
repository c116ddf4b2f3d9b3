/*
 * A MOTD card for the more-games list. InitPanel fills the coin reward label. A click tracks the
 * card's position, closes the popup through its static event, starts a game against the MOTD
 * opponent and announces the MOTD panel's removal by its sync id.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class GameboardMotdPanel : MovePanel
{
    #region Private Variables

    [Space, Header("GAMEOBJECT REFERENCES")]

    [SerializeField] private WELREREN.WELRERENText coinsLabelText = null;

    #endregion Private Variables

    #region Public Functions

    public override void OnPanelButtonClicked()
    {
        // PanelNumber is the zero-based sibling index set by the popup, so the first card reports
        // "1".
        Track.TrackCounter("dialog", StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(), "", "next_game", "motd", (PanelNumber + 1).ToString());
        if (GameboardMoreGamesPopup.IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", "motd", "");
        }

        // The popup has this event wired to its back-button close, so the popup closes before the
        // game is created.
        GameboardMoreGamesPopup.RaiseOnMoreGamesMovePanelClicked();
        const string eventSource = "motd";
        const string expEvent = "next_game";
        string typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);

        // A bot opponent gets a BOT game and anyone else gets a REAL one.
        MultiPlayerGame.GameType mpGameType = _oppProfileData.IsBot ? MultiPlayerGame.GameType.BOT : MultiPlayerGame.GameType.REAL;

        MultiPlayerGame.CreateNewGame(_oppProfileData, mpGameType , MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, eventSource, expEvent, typeOfFriend);
        GameEvents.RaiseOnGamePanelDestroyed(_motd.SyncId);
    }

    /// <summary>
    /// Called externally via MovePanelController.cs once the MovedPanel object has been instantiated
    /// </summary>
    public override void InitPanel()
    {
        // The placeholder is swapped for the economy reward value, so a reward of 50 reads "Earn
        // 50 coins".
        StringBuilder builder = new StringBuilder("Earn %REWARD% coins");
        builder.Replace("%REWARD%", Economy.Instance.GetValueForNewEconomy(RuntimeWrapper.MotdRewardValue).ToString());

        coinsLabelText.text = builder.ToString();
    }

    #endregion Public Functions
}
