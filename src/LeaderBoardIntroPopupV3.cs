/*
 * Shows the leaderboard intro popup. On show it loads the art from an asset bundle, writes the
 * time left in the current leaderboard, stores the time the popup was shown and sends a view event
 * with the underlying screen. The Play Now button starts a quick game only when the home screen is
 * on top, then closes the popup in every case.
 */
using System;
using System.Collections;
using System.Text;
using ZallaVan;
using WellaLor;
using WELREREN;
using StateMachine;
using UnityEngine;
using UnityEngine.UI;
using static MultiPlayerGame;

public class LeaderBoardIntroPopupV3 : BaseDealsAndSalesPopup
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage _artImage;
    [SerializeField] private WELRERENText _timerText;
    [SerializeField] private RectTransform _endTimerObjRt;

    [Space]
    [Header("ASSET REFERENCES")]
    [SerializeField] private AssetBundleReference<Sprite> _introPopupArt;

    private string _track_s;
    private TweenedScreen _screen;

    public override void PostShow()
    {
        base.PostShow();

        SetupArtImage();

        SetupTimerText();
        // The rebuild waits for the end of the frame so the layout picks up the width of the new
        // timer text.
        StartCoroutine(ForceRebuildEndTimerObj());

        LeaderBoardDataManager.Instance.LastLeaderboardIntroPopupShownTime = PSUtil.GetCurrentTimestamp();

        _screen = PSScreenManager.GetTopMostTweenedScreen();
        _track_s = _screen is HomeScreenV2 ? "main" : "gameboard";
        trackO = "leaderboard_intro";
        Track.TrackCounter( TrackSubcategory.Dialog, "", "", "leaderboard_intro", TrackActions.View, "", _track_s);
    }


    private void SetupArtImage()
    {
        _artImage.sprite = _introPopupArt.GetAsset();
    }


    private void SetupTimerText()
    {
        _timerText.text = GetTimeForCurrentLeaderboardEnd();
    }

    private IEnumerator ForceRebuildEndTimerObj()
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_endTimerObjRt);

    }


    public void PlayNowButtonClicked()
    {
        Track.TrackCounter(TrackSubcategory.Dialog, "", "", "leaderboard_intro", TrackActions.PlayNow, "", _track_s);
        if (PSScreenManager.GetTopMostTweenedScreen() is HomeScreenV2) {
            StartQuickGame();
        }
        HardwareBackButtonPressed();
    }

    private void StartQuickGame()
    {
        string invitingSource = "random";
        string fromScreen = "main";
        string invitedGid = string.Empty;
        var mpDataManager = MultiplayerGameDataManager.instance;
        var yourMoveGames = mpDataManager.GetYourMoveMpGamesList();
        // Resumes the first your-move game if it is an FTUE game. Otherwise it creates an instant
        // bot game, and nothing starts when no bot is returned.
        if (yourMoveGames.Count > 0 && yourMoveGames[0].IsFTUEGame) {
            GameEvents.RaiseOnMultiplayerGameClicked(yourMoveGames[0]);
        } else {
            var quickBot = mpDataManager.GetRandomBotToPlay();
            if (quickBot != null) {
                var defaultBotType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                MultiPlayerGame.CreateNewGame(quickBot, MultiPlayerGame.GameType.BOT, defaultBotType, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, invitingSource, fromScreen, invitedGid);
            }
        }
    }

    /// <summary>
    /// Prints only days and hours, each followed by a space. For example, 93784 seconds is 1d 2h 3m
    /// 4s and yields "1d 2h ". Less than one hour, or a negative remainder, yields an empty string
    /// because no component is above zero. The cast to int drops fractional seconds.
    /// </summary>
    private string GetTimeForCurrentLeaderboardEnd() {
        double secondsLeft =  LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderboardActivePeriodEndTime() - PSUtil.GetCurrentTimestamp();
        int seconds = (int) secondsLeft;
        TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
        StringBuilder s = new StringBuilder();
        if(timeSpan.Days > 0)
        {
            s.Append(timeSpan.Days);
            s.Append("d");
            s.Append(" ");
        }
        if(timeSpan.Hours > 0)
        {
            s.Append(timeSpan.Hours);
            s.Append("h");
            s.Append(" ");
        }
        return s.ToString();
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter(TrackSubcategory.Dialog, "", "", "leaderboard_intro", TrackActions.Close, "", _track_s);
        HardwareBackButtonPressed();
    }
}
