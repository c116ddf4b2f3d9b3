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
        LeaderboardRewardTests.JoinLeaderboard<LeaderBoardFTUEPopupV2>(ftue => ftue.NextButtonClicked());
        Assert.False(LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled());

        LeaderboardRewardTests.GameOverGoesOnToItsButtons<GameOverLeaderboardPopup>(popup => popup.ContinueButtonClicked);
        World.Tap(((GameOverScreenV2)PSScreenManager.GetTopMostBaseScreen()).HomeButtonClicked);
        Assert.True(Engine.RunUntil(() => FirstScene.Current is HomeScreenV2, 300));
    }
}
