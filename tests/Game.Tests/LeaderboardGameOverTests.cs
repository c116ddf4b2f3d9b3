using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class LeaderboardGameOverTests
{
    // The older leaderboard, with the server stand-in's default experiments: unlocked by games won, it is joined by a
    // quick game from the home prompt and the three pages of its FTUE popup. A quick game played to its end shows the
    // bucket in the game over screen's older popup and goes on to its buttons; its home button brings the player home.
    [Fact]
    public void OlderLeaderboardsGameOverGoesOnToItsButtons()
    {
        World.LeaveTutorial();
        World.PastFtueGames();
        // Home first shows the new day's login reward; its claim brings home back, which goes on to the FTUE popup.
        LeaderboardRewardTests.JoinLeaderboard<LeaderBoardFTUEPopupV2>(ftue => ftue.NextButtonClicked(), () =>
        {
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is DailyLoginPopupV2, 600));
            ((DailyLoginPopupV2)PSScreenManager.GetTopMostBaseScreen()).ClaimButtonClicked();
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is HomeScreenV2, 600));
            UIController.instance.ShowHomeScreen();
        });
        Assert.False(LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled());

        LeaderboardRewardTests.GameOverGoesOnToItsButtons<GameOverLeaderboardPopup>(popup => popup.ContinueButtonClicked);
        World.Tap(((GameOverScreenV2)PSScreenManager.GetTopMostBaseScreen()).HomeButtonClicked);
        Assert.True(Engine.RunUntil(() => FirstScene.Current is HomeScreenV2, 300));
    }
}
