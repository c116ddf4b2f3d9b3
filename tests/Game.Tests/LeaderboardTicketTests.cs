using System.Linq;
using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class LeaderboardTicketTests
{
    // The new leaderboard (lb_mech variant 2), joined: in a quick game, the row the player's word fills shows its ticket
    // as collected. The player skips the other rounds; the game's end first shows the ticket popup with the row's
    // tickets, then the game over screen.
    [Fact]
    public void FullRowsTicketIsCollectedAndThePopupCountsItBeforeTheGameOver()
    {
        LeaderboardRewardTests.NewLeaderboardOn();
        LeaderboardRewardTests.JoinLeaderboard<LeaderBoardFTUEPopupV3>(ftue => ftue.NextButtonClicked());

        var game = World.QuickGame();
        string word = World.NextWord(game, out int row);
        World.PlayOnBoard(word, row);
        Assert.True(Engine.RunUntil(() => game.OpponentPlayer.playerMoves.Count == 1 && game.IsMyTurn(), 2400));
        var ticket = FirstScene.Current.GetComponentsInChildren<GridRow>(true).Single(r => r.name == "UserRow" + row).GetComponentInChildren<GameboardTicket>(true);
        Assert.True(ticket.gameObject.activeInHierarchy);
        Assert.Equal(MpGameTicketStatus.Collected, ticket.TicketStatus);
        Assert.StartsWith("Ticket_collected", World.Field<WELREREN.WELRERENImage>(ticket, "_ticketImage").sprite.name);

        for (int i = 2; !game.GameOver; i++)
        {
            World.ResignOnBoard(skip: true);
            Engine.RunUntil(() => game.GameOver || game.OpponentPlayer.playerMoves.Count == i && game.IsMyTurn(), 2400);
        }
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is LeaderboardTicketGratificationPopup, 600));
        var count = World.Field<WELREREN.WELRERENText>(PSScreenManager.GetTopMostBaseScreen(), "_ticketCountText");
        Assert.True(Engine.RunUntil(() => count.gameObject.activeSelf, 300));
        Assert.Equal("+" + RuntimeWrapper.NewLeaderboardTicket.ticketToRowMapping[row], count.text);
        Assert.Null(Object.FindObjectOfType<GameOverScreenV2>());
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameOverScreenV2, 2400));
    }
}
