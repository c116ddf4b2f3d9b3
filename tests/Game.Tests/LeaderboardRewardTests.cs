using System.Linq;
using UnityEngine;
using Xunit;
using LbStates = StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates;
using Rank = LeaderboardPlayerRankHelper.Rank;

[Collection(StartedGame.Name)]
public class LeaderboardRewardTests
{
    static string Text(object owner, string field) =>
        World.Field<TMPro.TMP_Text>(owner, field).text;

    // A week of the new leaderboard (lb_mech variant 2): the new player first sees it locked, with its top rewards;
    // then, unlocked by games won, plays a quick game from the home prompt, is allocated by the server and goes
    // through the three-page FTUE popup; three rivals (other users of the server) in the same bucket come in with the next
    // refresh, one of them ahead of the player. The player's own row sells a booster. A quick game played to its end
    // shows the bucket on its game over screen, then goes on to its buttons.
    // On the week's rewards day, home shows the results popup with the rank-2 reward paid; its claim closes it,
    // and nothing is paid again.
    [Fact]
    public void FinishedWeekPaysTheRankRewardOnceAndTheClaimClosesTheResults()
    {
        NewLeaderboardOn();

        // Before enough games, the footer's leaderboard is the new one, locked: the games still to play and the
        // top three tiers' rewards.
        Object.FindObjectOfType<BottomNavHud>(true).LeaderboardButtonClicked();
        Engine.Run(30);
        var locked = Assert.IsType<LeaderboardScreenV3>(FirstScene.Current).GetComponentInChildren<LeaderboardLockedAndFriendsSection>(false);
        Assert.Contains((RuntimeWrapper.LeaderboardUnlockGamesCount - Game.GameInstance.TotalGamesPlayed) + " games to compete in Ticket Mania", Text(locked, "_titleText"));
        var rewards = locked.GetComponentsInChildren<LeaderboardLockedRewardObj>();
        var top = RuntimeWrapper.LeaderboardRewardsTopTier;
        Assert.Equal(new[] { top.tier1, top.tier2, top.tier3 }.Select(c => c.ToString()), rewards.Select(r => Text(r, "_rewardText")));

        var data = LeaderBoardDataManager.Instance;
        JoinLeaderboard<LeaderBoardFTUEPopupV3>(ftue => ftue.NextButtonClicked());
        Assert.True(data.IsNewLeaderboardEnabled());
        Assert.True(data.IsFTUEPlayed);
        var lb = data.CurrentLeaderBoard;

        // The first refresh (on entering the active state) is answered; rivals join the bucket after it.
        Assert.True(Engine.RunUntil(() => data.LastPlayersListUpdate > 0, 300));
        int[] rivalScores = { 20, 40, 150 };
        string[] rivals = new string[rivalScores.Length];
        for (int i = 0; i < rivalScores.Length; i++)
        {
            rivals[i] = World.OtherUser("Rival " + (i + 1), "US");
            GameServerHost.Server.LeaderboardData[rivals[i]] = new Newtonsoft.Json.Linq.JObject { ["lbBucketId"] = data.LeaderboardCurrentBucketId, ["lbscore"] = rivalScores[i].ToString() };
        }
        data.LeaderboardScore = 100;
        PSUtil.TimeOffSet += 301;
        // The rivals are ranked once the game has their profiles from the server.
        Assert.True(Engine.RunUntil(() => data.LeaderBoardRealPlayers.Count == 3 && rivals.All(ProfileManager.profileManager.CheckIfProfileExists), 12000));
        Assert.Equal(150, data.LeaderBoardRealPlayers[rivals[2]]);
        Assert.Equal(2, data.GetPlayerPosInCurrentLeaderboard());

        // The booster on the player's own row: with too few coins none is bought and the store opens; with the
        // coins it costs its price. The footer's leaderboard tab is labelled as the new leaderboard.
        var hud = Object.FindObjectOfType<BottomNavHud>(true);
        hud.LeaderboardButtonClicked();
        Engine.Run(30);
        Assert.Equal("Ticket Mania", World.Field<WELREREN.WELRERENText>(World.Field<BottomNavHudButton>(hud, "_leaderboardButton"), "_iconText").text);
        var row = FirstScene.Current.GetComponentsInChildren<LeaderboardPanelV3>().First(p => World.Field<bool>(p, "_isSelfPanel"));
        int price = RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[1].price;
        Economy.Instance.SubtractCoins(Economy.Instance.TotalCoins - (price - 1), "test");
        row.BoosterButtonClicked();
        Engine.Run(5);
        Assert.False(data.IsBoosterActive());
        Assert.IsType<StoreScreenV2>(FirstScene.Current);
        Economy.Instance.AddCoins(1, "test");
        row.BoosterButtonClicked();
        Assert.Equal(0, Economy.Instance.TotalCoins);
        Assert.True(data.IsBoosterActive());

        // A quick game played to its end shows the bucket (the player and the rivals among its rows) on its game over
        // screen, then goes on to its buttons.
        var rows = GameOverGoesOnToItsButtons<GameOverLeaderboardPopupV2>(popup => popup.ContinueButtonClicked);
        Assert.Subset(rows.Select(r => r.CurrentPlayerModel.RefId).ToHashSet(), rivals.Append(UserWrapper.Instance.SyncId).ToHashSet());
        // The game's full rows (a word on every slot) add their tickets to the player's score, and the booster its gem.
        var game = World.Field<MultiPlayerGame>(PSScreenManager.GetTopMostBaseScreen(), "_mpGame");
        int tickets = game.CurrentPlayer.playerMoves.Where(m => m.Key >= 0 && m.Value.Length == game.GetSlotsForRow(m.Key))
            .Sum(m => RuntimeWrapper.NewLeaderboardTicket.ticketToRowMapping[m.Key]);
        Assert.Equal(100 + tickets + 1, data.LeaderboardScore);

        PSUtil.TimeOffSet += lb.GetLeaderboardActivePeriodEndTime() + 60 - PSUtil.GetCurrentTimestamp();
        Assert.True(Engine.RunUntil(() => lb.LeaderBoardStatus == LbStates.LeaderBoardRewardState, 4000));

        int before = Economy.Instance.TotalCoins;
        UIController.instance.ShowHomeScreen();
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is LeaderboardResultsPopupV3, 300));
        int paid = before + RuntimeWrapper.LeaderboardRewardsTopTier.tier2;
        Assert.Equal(paid, Economy.Instance.TotalCoins);
        ((LeaderboardResultsPopupV3)PSScreenManager.GetTopMostBaseScreen()).ClaimButtonClicked();
        Assert.True(Engine.RunUntil(() => !(PSScreenManager.GetTopMostBaseScreen() is LeaderboardResultsPopupV3), 300));
        Assert.Equal(paid, Economy.Instance.TotalCoins);

        Assert.NotEqual(LbStates.LeaderBoardRewardState, lb.LeaderBoardStatus);
        UIController.instance.ShowHomeScreen();
        Engine.Run(4000);
        Assert.False(PSScreenManager.GetTopMostBaseScreen() is LeaderboardResultsPopupV3);
        Assert.Equal(paid, Economy.Instance.TotalCoins);
    }

    // A config row with a column this build does not know (a newer server's) keeps the event's own id.
    [Fact]
    public void UnknownConfigColumnKeepsTheEventId()
    {
        var lb = new LeaderBoard(new[] { "7", "Weekly Leaderboard", "x" }, new[] { "eventId", "Name", "newColumn" });
        Assert.Equal(7, lb.GetLeaderBoardEventID());
    }

    // Past the tutorial and the FTUE games, the server's experiments turn the new leaderboard on (lb_mech variant 2).
    internal static void NewLeaderboardOn()
    {
        World.LeaveTutorial();
        World.PastFtueGames();
        GameServerHost.Server.ExperimentConfig = "lb_mech:1:0:1:1:{0,0,1}";
        ExperimentWrapper.Instance.SyncToServer("none", true);
        Assert.True(Engine.RunUntil(() => Experiments.NewLbMechanic == 2, 300));
    }

    // Next Monday 01:00 (the weeks run Monday 00:00 UTC to Monday, the last day for rewards), with the games won that
    // unlock the leaderboard: the home prompt's quick game, resigned, ends on the game over screen with the
    // leaderboard's FTUE due; home, after the caller's own steps there (atHome), shows the FTUE popup T, whose three
    // pages join it.
    internal static void JoinLeaderboard<T>(System.Action<T> next, System.Action atHome = null) where T : Component
    {
        long day = PSUtil.GetCurrentTimestamp() / PSConstants.SECONDS_IN_DAY;
        PSUtil.TimeOffSet += ((day + 3) / 7 * 7 + 4) * PSConstants.SECONDS_IN_DAY + PSConstants.SECONDS_IN_HOUR - PSUtil.GetCurrentTimestamp();
        var data = LeaderBoardDataManager.Instance;
        Game.GameInstance.TotalWins = RuntimeWrapper.LeaderboardUnlockGamesCount;
        LetterBag.tileDrawScriptableObject = null;
        UIController.instance.ShowHomeScreen();
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is QuickGameButtonFtuePopup, 300));
        ((QuickGameButtonFtuePopup)PSScreenManager.GetTopMostBaseScreen()).QuickGameButtonClicked();
        Engine.Run(60);
        // A game lasts longer than the second its id carries.
        System.Threading.Thread.Sleep(1000);
        World.ResignOnBoard();
        // The resigned game's over screen comes once the server has answered.
        Assert.True(Engine.RunUntil(() => data.CurrentLeaderBoard?.LeaderBoardStatus == LbStates.LeaderBoardFTUEState
            && PSScreenManager.GetTopMostBaseScreen() is GameOverScreenV2, 3000));

        UIController.instance.ShowHomeScreen();
        atHome?.Invoke();
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is T, 600));
        var ftue = (T)(object)PSScreenManager.GetTopMostBaseScreen();
        for (int page = 0; page < 3; page++)
            next(ftue);
        Engine.Run(30);
        Assert.Equal(LbStates.LeaderBoardActiveState, data.CurrentLeaderBoard.LeaderBoardStatus);
    }

    // A quick game played to its end: its game over screen's leaderboard popup (of type T) shows the bucket's rows,
    // each with its rank, and opens out (booster panel, Continue); its Continue brings the best word and the
    // play-again and home buttons. The other leaderboard popup stays off. It returns the rows the popup showed.
    internal static LeaderboardPlayerPanel[] GameOverGoesOnToItsButtons<T>(System.Func<T, System.Action> continueButton) where T : MonoBehaviour
    {
        var game = World.QuickGame();
        for (int i = 0; i < game.GridData.Count && !game.GameOver; i++)
        {
            string word = World.BestWord(game, i);
            if (word == null) World.ResignOnBoard(skip: true);
            else World.PlayOnBoard(word.ToUpper(), i);
            Engine.RunUntil(() => game.GameOver || game.OpponentPlayer.playerMoves.Count == i + 1 && game.IsMyTurn(), 2400);
        }
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameOverScreenV2, 2400));
        var over = (GameOverScreenV2)PSScreenManager.GetTopMostBaseScreen();
        var popup = over.GetComponentInChildren<T>(true);
        Assert.True(Engine.RunUntil(() => World.Field<GameObject>(popup, "_boosterPanel").activeInHierarchy, 1200));
        Assert.Single(new[] { "_gameOverLeaderboardPopup", "_gameOverLeaderboardPopupV2" }, f => World.Field<MonoBehaviour>(over, f).gameObject.activeSelf);
        var rows = popup.GetComponentsInChildren<LeaderboardPlayerPanel>();
        Assert.Equal(Enumerable.Range(1, rows.Length).Select(n => n.ToString()), rows.Select(r => Text(World.Field<LeaderboardPlayerRank>(r, "_playerRank"), "rankText")));
        World.Tap(continueButton(popup));
        Assert.True(Engine.RunUntil(() => World.Field<GameObject>(over, "_homeButton").activeInHierarchy, 600));
        Assert.True(World.Field<GameOverBestWordSection>(over, "_gameOverBestWordSection").gameObject.activeInHierarchy);
        Assert.Contains(new[] { "_nextGameButton", "_randomMatchButton" }, f => World.Field<GameObject>(over, f).activeInHierarchy);
        return rows;
    }

    // Rank -> reward: positions 1, 2, 3 take the top tiers; 4-5, 6-10, 11-15 and 16-20 share the bottom tiers;
    // past 20, or no position at all, pays nothing.
    [Fact]
    public void RankDecidesTheRewardTier()
    {
        var top = RuntimeWrapper.LeaderboardRewardsTopTier;
        var bottom = RuntimeWrapper.LeaderboardRewardsBottomTier;
        Assert.Equal(top.tier1, LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(1));
        Assert.Equal(top.tier3, LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(3));
        Assert.Equal(Rank.TIER_4, LeaderboardPlayerRankHelper.ConvertPlayerPosToRank(5));
        Assert.Equal(Rank.TIER_5, LeaderboardPlayerRankHelper.ConvertPlayerPosToRank(6));
        Assert.Equal(bottom.tier5, LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(10));
        Assert.Equal(bottom.tier6, LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(11));
        Assert.Equal(Rank.TIER_7, LeaderboardPlayerRankHelper.ConvertPlayerPosToRank(20));
        Assert.Equal(0, LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(21));
        Assert.Equal(0, LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(-1));
        Assert.True(top.tier1 > top.tier2 && top.tier2 > top.tier3 && top.tier3 > bottom.tier4);
    }
}
