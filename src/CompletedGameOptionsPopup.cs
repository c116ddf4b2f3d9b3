/*
 * A popup of options for a finished game: review, rematch or delete. Initialize takes the game
 * from its first parameter and logs a view. The intro and outro slide the panel and background
 * through AnimationManager. Rematch starts a new game against the same opponent, and delete
 * removes the game from the completed list and closes the popup. Every button handler reads the
 * game stored by Initialize.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.SceneManagement;
using WELREREN;
using DG.Tweening;
using TMPro;
using System;
using UnityEngine.UI;

public class CompletedGameOptionsPopup : PopupScreen
{
    private MultiPlayerGame mpGame;
    #region Other Variables
    [Space]
    [Header("FOR ANIMATION")]
    [SerializeField] private GameObject panel;
    [SerializeField] private Image backgroundImage;
    #endregion

    public override BaseScreen Initialize(params object[] parameters)
    {
        // mpGame is set only when the first parameter is a MultiPlayerGame; otherwise it keeps
        // whatever value it already had.
        if (parameters[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame)parameters[0];
        }
        Track.TrackCounter("dialog", "", "", "completed_options",
            "view", "", "", "", "");
        return base.Initialize(parameters);
    }
    public override void IntroAnimation()
    {
        base.IntroAnimation();
        AnimationManager.instance.AnimateSlideupPopupNew(panel, backgroundImage);

    }

    public override void OutroAnimation(Action outroCallback)
    {
        Sequence outroSequence = AnimationManager.instance.CloseSlideupPopupNew(panel, backgroundImage);
        // The caller's callback is tied to OnKill, so it runs when the closing sequence is killed.
        // With DOTween's default auto-kill, that also happens when the sequence finishes.
        outroSequence.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }
    /// <summary>Review button. Opens the completed game.
    /// </summary>
    public void ReviewButtonClicked()
    {
        GameEvents.RaiseOnMultiplayerGameClicked(mpGame);
        Track.TrackCounter("dialog", "", "", "completed_options", "review"
 , "", "", "", "");
    }

    public void RematchButtonClicked()
    {
        Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "rematch", "game_screen", "", "", mpGame.GetOpponentRefIdForTracking(), "", "");
        Track.TrackCounter("dialog", "", "", "completed_options", "rematch", "", "", "", "");
        string gameTypeAnalytics = "rematch";
        string pagename = "main";
        string opponentType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(mpGame.GetOpponentRefId());
        ProfileData oppProfileData = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId());
        // Bot opponents get BOT_REMATCH and everyone else gets REMATCH. The gameboard and bot type
        // below start as GbDefault and NONE.
        MultiPlayerGame.GameType gameType = oppProfileData.IsBot ? MultiPlayerGame.GameType.BOT_REMATCH : MultiPlayerGame.GameType.REMATCH;
        MultiPlayerGame.GameboardGridType desiredGameboard = MultiPlayerGame.GameboardGridType.GbDefault;
        MultiPlayerGame.BotGameType botGameType = MultiPlayerGame.BotGameType.NONE;
        // With a nonzero experiment value, the opponent's RefId picks the board. For example,
        // "%BOT%^2" gives Gb2 with BOT_INSTANT. Any other RefId keeps GbDefault and NONE, and a
        // value of 0 skips the switch entirely.
        if (Experiments.GameboardVariation != 0)
        {
            // This looks up the same opponent profile as oppProfileData above and reads its RefId.
            var mpGameRefId = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId()).RefId;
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
        // The new game is built from the opponent profile and the types chosen above, with
        // "rematch" and "main" as analytics labels and the friend type from FriendsDataManager.
        MultiPlayerGame.CreateNewGame(oppProfileData, gameType, botGameType, true,
            MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, desiredGameboard, false, false, gameTypeAnalytics, pagename, opponentType);
    }

    /// <summary>Delete button. It just deletes the game.
    /// </summary>
    public void DeleteButtonClicked()
    {
        MultiplayerGameDataManager.instance.RemoveGameFromCompletedList(mpGame);
        GameEvents.RaiseOnGamePanelDestroyed(mpGame.GameId);
        // Runs the back-button handler after removing the game and its panel, the same as a
        // hardware back press would.
        HardwareBackButtonPressed();
        Track.TrackCounter("dialog", "", "", "completed_options",
            "delete", "", "", "", "");
    }
}
