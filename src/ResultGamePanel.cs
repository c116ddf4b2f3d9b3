/*
 * Shows a finished game's result with the user's profile image, a won/lost tag and a background
 * colour chosen by the current player's state, and offers a rematch. InitPanel computes the
 * completion type before the tag logic reads it. Clicking the panel raises the multiplayer-game
 * clicked event. The rematch button creates a new game against the same opponent and then marks
 * the shown game as completed.
 */
using StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class ResultGamePanel : MovePanel
{
    [Space,Header("GAMEOBJECT_REFERENCES"),SerializeField]
    private ProfileImage userProfileImage;
    [SerializeField] private GameObject wonLostTag;
    [SerializeField] private Image panelColor;

    /// <summary>
    /// The panel background uses winColor when the current player won and lossColor otherwise.
    /// </summary>
    private readonly Color32 winColor = new Color32(255, 255, 255, 255);
    private readonly Color32 lossColor = new Color32(253, 230, 239, 255);
    
    private MultiPlayerGame.GameCompletionType _gameCompletionType;

    public override void OnPanelButtonClicked()
    {
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
        Track.TrackCounter(Utility.RCS_MAIN, Utility.RCS_FOOTER, Utility.RCS_GAME, Utility.RCS_RESULT, "", "", "","", "");
        // PanelNumber is the 0-based sibling index set by the container, so the first panel is
        // tracked as position 1.
        Track.TrackCounter(Utility.RCS_RESULTS, _mpGame.GetGameIdForTracking(), Utility.RCS_CLICK,
            (PanelNumber + 1).ToString(), "", "", "", "", "");
    }

    public override void InitPanel()
    {
        _gameCompletionType = _mpGame.DetermineGameCompletionType();
        
        userProfileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId), false, false);
        CheckAndSetWinnerTag();
        CheckAndSetPanelColor();
    }
    
    public void RematchButtonClicked()
    {
        // Stops before any tracking or game creation when there is no connection.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet,"You are offline. Please check your internet.");
            return;
        }
        
        Track.TrackCounter(Utility.RCS_RESULTS, _mpGame.GetGameIdForTracking(), Utility.RCS_REMATCH,
            (PanelNumber + 1).ToString(), "", "", "", "", "");
        
        //start new game , mark results as complete
        string source = "rematch";
        string pageId = Utility.RCS_MAIN;
        string typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_mpGame.GetOpponentRefId());
        var gameType = _oppProfileData.IsBot ? MultiPlayerGame.GameType.BOT_REMATCH : MultiPlayerGame.GameType.REMATCH;

        MultiPlayerGame.GameboardGridType gameboardGridType = MultiPlayerGame.GameboardGridType.GbDefault;

        var botGameType = MultiPlayerGame.BotGameType.NONE;
        // The board variation applies only when the experiment value is non-zero and this was an
        // FTUE game. In that case, one of three bot RefIds picks the matching grid and an instant
        // bot game. Any other opponent keeps the default grid and no bot type.
        if (Experiments.GameboardVariation != 0 && _mpGame.IsFTUEGame)
        {
            var refIdOpp = _oppProfileData.RefId;
            switch (refIdOpp)
            {
                case "%BOT%^1":
                    gameboardGridType = MultiPlayerGame.GameboardGridType.Gb1;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^2":
                    gameboardGridType = MultiPlayerGame.GameboardGridType.Gb2;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^3":
                    gameboardGridType = MultiPlayerGame.GameboardGridType.Gb3;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
            }
        }
        
        MultiPlayerGame.CreateNewGame(_oppProfileData, gameType, botGameType, true,
            MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, gameboardGridType, false, false,
            source, pageId, typeOfFriend);
        // Marks the shown game as completed once the rematch has been requested.
        _mpGame.SetCurrentGameAsCompleted(false);
    }

    private void CheckAndSetWinnerTag()
    {
        // A won game puts the tag on the user's profile image; any other state moves it onto the
        // base panel's profileImage.
        if (_mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameWonState)
            wonLostTag.transform.SetParent(userProfileImage.transform);
        else
            wonLostTag.transform.SetParent(movePanelObjects.profileImage.transform);
		
        // Zeroing the anchored position places the tag at its new parent's anchor.
        wonLostTag.transform.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
		
        wonLostTag.SetActive(CanShowWinnerTag);
    }

    private void CheckAndSetPanelColor()
    {
        panelColor.color = _mpGame.CurrentPlayer.GameStatus != StateMachineManager.GameStates.GameWonState ? lossColor : winColor;
    }

    /// <summary>
    /// Only WON and LOST show the tag; every other completion type hides it.
    /// </summary>
    private bool CanShowWinnerTag => _gameCompletionType == MultiPlayerGame.GameCompletionType.WON 
                                     || _gameCompletionType == MultiPlayerGame.GameCompletionType.LOST;
}
