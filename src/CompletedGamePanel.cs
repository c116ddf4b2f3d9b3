/*
 * A panel in the completed-games list. InitPanel works out the game's completion type once, shows
 * the local user's profile image and then places the win/loss tag. The tag goes on the user's
 * image for wins and on the opponent's image otherwise, and it is visible only for a plain WON or
 * LOST. Tapping the panel makes this game the currently played one and logs analytics. Rematch
 * creates a new game against the cached opponent profile, applying the gameboard variation only
 * for FTUE games.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>A game panel in completed list.
/// </summary>
public class CompletedGamePanel : MovePanel
{
    #region Object References
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField] private ProfileImage userProfileImage;
    [SerializeField] private GameObject wonLostTag;
    #endregion

    /// <summary>
    /// Set by InitPanel and read by CheckAndSetWinnerTag and CanShowWinnerTag, so InitPanel must
    /// compute it before placing the tag.
    /// </summary>
    private MultiPlayerGame.GameCompletionType _gameCompletionType;

    /// <summary>Called on main button click.
    /// </summary>
    public override void OnPanelButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The tap only records this game as the state machine's current game; no opening call is
        // made here.
        StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame = _mpGame;
        Track.TrackCounter("main", "footer", "game", "completed",
            "", "", "", "", "");
        // The panel position is logged 1-based: PanelNumber 0 is sent as "1".
        Track.TrackCounter("completed", _mpGame.GetGameIdForTracking(), "click", "" + (PanelNumber + 1), "", "", "", "", "");

    }

    /// <summary>For completed board. Sets up the profile image and the winner tag.
    /// </summary>
    public override void InitPanel()
    {

        _gameCompletionType = _mpGame.DetermineGameCompletionType();
        // The image shows the local user's profile, looked up by UserWrapper's SyncId, not the
        // opponent's.
        userProfileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId), false, false);
        CheckAndSetWinnerTag();
    }


    #region Taps
    /// <summary>Sequence of rematch steps.
    /// </summary>
    public void RematchButtonClicked()
    {
        Track.TrackCounter("completed", _mpGame.GetGameIdForTracking(), "rematch", "" + (PanelNumber + 1), "", "", "", "", "");
        string gameTypeAnalytics = "rematch";
        string pagename = "main";
        string opponentType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_mpGame.GetOpponentRefId());
        // Unlike the options popup, this reuses the opponent profile already held in
        // _oppProfileData rather than looking it up again.
        MultiPlayerGame.GameType gameType = _oppProfileData.IsBot ? MultiPlayerGame.GameType.BOT_REMATCH : MultiPlayerGame.GameType.REMATCH;
        MultiPlayerGame.GameboardGridType desiredGameboard = MultiPlayerGame.GameboardGridType.GbDefault;
        MultiPlayerGame.BotGameType botGameType = MultiPlayerGame.BotGameType.NONE;

        // If the condition fails, the rematch keeps GbDefault and BotGameType.NONE whatever the
        // opponent is.
        if (Experiments.GameboardVariation != 0 && _mpGame.IsFTUEGame) // Send gameboard variation in rematch only for FTUE games.
        {
            var mpGameRefId = _oppProfileData.RefId;
            switch (mpGameRefId)
            {
                case "%BOT%^1":
                    desiredGameboard = MultiPlayerGame.GameboardGridType.Gb1;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^2":
                    desiredGameboard = MultiPlayerGame.GameboardGridType.Gb2;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^3":
                    desiredGameboard = MultiPlayerGame.GameboardGridType.Gb3;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;

            }
        }
        MultiPlayerGame.CreateNewGame(_oppProfileData, gameType, botGameType, true,
        MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, desiredGameboard, false, false, gameTypeAnalytics, pagename, opponentType);
    }
    #endregion
    /// <summary>Set winner tag at players position.
    /// </summary>
    private void CheckAndSetWinnerTag()
    {
        // Decline and timeout results never show a tag, so the method returns before any
        // reparenting.
        if (_gameCompletionType == MultiPlayerGame.GameCompletionType.LOSS_BY_DECLINE
            || _gameCompletionType == MultiPlayerGame.GameCompletionType.WON_BY_DECLINE
            || _gameCompletionType == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT
            || _gameCompletionType == MultiPlayerGame.GameCompletionType.LOSS_BY_TIMEOUT)
        {
            wonLostTag.SetActive(false);
            return;
        }

        // WON and WON_BY_RESIGN attach the tag to the user's image. Any other type, such as LOST,
        // attaches it to the opponent's profile image in movePanelObjects.
        if (_gameCompletionType == MultiPlayerGame.GameCompletionType.WON
            || _gameCompletionType == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN)
            wonLostTag.transform.SetParent(userProfileImage.transform);
        else
            wonLostTag.transform.SetParent(movePanelObjects.profileImage.transform);

        // After reparenting, a zero anchored position sets the tag on the new parent's anchor
        // point.
        wonLostTag.transform.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
        // A WON_BY_RESIGN tag is reparented above but stays hidden, because only WON and LOST pass
        // CanShowWinnerTag.
        wonLostTag.SetActive(CanShowWinnerTag);
    }

    private bool CanShowWinnerTag => 
        _gameCompletionType == MultiPlayerGame.GameCompletionType.WON || 
        _gameCompletionType == MultiPlayerGame.GameCompletionType.LOST;

}
