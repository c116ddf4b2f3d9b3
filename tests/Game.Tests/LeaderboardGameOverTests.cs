using UnityEngine;
using Xunit;
using LbStates = StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates;

[Collection(StartedGame.Name)]
public class LeaderboardGameOverTests
{
    // The older leaderboard, with the server stand-in's default experiments: unlocked by games won, it is joined by a
    // quick game from the home prompt and the three pages of its FTUE popup. A quick game played to its end shows the
    // bucket in the game over screen's older popup and goes on to its buttons; home goes home.
    [Fact]
    public void OlderLeaderboardsGameOverGoesOnToItsButtons()
    {
        World.LeaveTutorial();
        World.PastFtueGames();
        // The weeks run Monday 00:00 UTC to Monday, the last day for rewards: the week is played from next Monday 01:00.
        long day = PSUtil.GetCurrentTimestamp() / 86400;
        PSUtil.TimeOffSet += ((day + 3) / 7 * 7 + 4) * 86400 + 3600 - PSUtil.GetCurrentTimestamp();
        var data = LeaderBoardDataManager.Instance;
        Game.GameInstance.TotalWins = RuntimeWrapper.LeaderboardUnlockGamesCount;
        LetterBag.tileDrawScriptableObject = null;
        UIController.instance.ShowHomeScreen();
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is QuickGameButtonFtuePopup, 300));
        ((QuickGameButtonFtuePopup)PSScreenManager.GetTopMostBaseScreen()).QuickGameButtonClicked();
        Engine.Run(60);
        World.ResignOnBoard();
        Assert.True(Engine.RunUntil(() => data.CurrentLeaderBoard?.LeaderBoardStatus == LbStates.LeaderBoardFTUEState
            && PSScreenManager.GetTopMostBaseScreen() is GameOverScreenV2, 3000));
        Assert.False(data.IsNewLeaderboardEnabled());

        // Home shows the new day's login reward first; its claim, then home again, shows the leaderboard's FTUE.
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        if (PSScreenManager.GetTopMostBaseScreen() is DailyLoginPopupV2 login)
        {
            login.ClaimButtonClicked();
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is HomeScreenV2, 600));
            UIController.instance.ShowHomeScreen();
        }
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is LeaderBoardFTUEPopupV2, 600));
        var ftue = (LeaderBoardFTUEPopupV2)PSScreenManager.GetTopMostBaseScreen();
        for (int page = 0; page < 3; page++)
            ftue.NextButtonClicked();
        Engine.Run(30);
        Assert.Equal(LbStates.LeaderBoardActiveState, data.CurrentLeaderBoard.LeaderBoardStatus);

        LeaderboardRewardTests.GameOverGoesOnToItsButtons<GameOverLeaderboardPopup>(popup => popup.ContinueButtonClicked);
        World.Tap(((GameOverScreenV2)PSScreenManager.GetTopMostBaseScreen()).HomeButtonClicked);
        Assert.True(Engine.RunUntil(() => FirstScene.Current is HomeScreenV2, 300));
    }
}
