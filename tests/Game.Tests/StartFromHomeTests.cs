using System.Linq;
using System.Reflection;
using StateMachine;
using UnityEngine;
using Xunit;
using Lists = MultiplayerGameDataManager.MpListType;

[Collection(StartedGame.Name)]
public class StartFromHomeTests
{
    // The bot game the tutorial's exit starts, in either turn list.
    static MultiPlayerGame TutorialGame() => new[] { Lists.YOUR_MOVE, Lists.THIER_MOVE }
        .SelectMany(l => MultiplayerGameDataManager.instance.MpGameDictionary.TryGetValue(l, out var games) ? games : new System.Collections.Generic.List<MultiPlayerGame>())
        .FirstOrDefault(g => g.GetOpponentRefId() == "%BOT%^1");

    // The game played and the screen on top right after the tutorial's exit, the rack dealt and the word hint its board
    // then shows (and the rack's best word for the last row), and the hint it shows at round 2.
    static MultiPlayerGame s_tutorialGame, s_playedAfterTutorial;
    static object s_screenAfterTutorial;
    static string s_rackAfterTutorial, s_hintAfterTutorial, s_bestAfterTutorial, s_hintAtRound2;

    // The started game's new player goes on as a guest and leaves the tutorial as the Player does: the board has no skip
    // control, so its sequence is stopped and its exit sequence run.
    static MultiPlayerGame LeaveTutorial()
    {
        if (s_playedAfterTutorial == null)
        {
            Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return UserWrapper.loginDone && FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING) && TutorialGame() != null; }, 3000));
            Engine.Run(30);
            s_tutorialGame = TutorialGame();
            s_playedAfterTutorial = StateMachineManager.Instance.CurrentlyPlayedGame;
            s_screenAfterTutorial = FirstScene.Current;
            s_rackAfterTutorial = s_tutorialGame.CurrentPlayer.Rack;
            s_bestAfterTutorial = World.BestWord(s_tutorialGame, 4);
            s_hintAfterTutorial = IdleHint();
            // A word played, the bot answers and round 2's popup shows; once it closes, the board hints again.
            World.PlayOnBoard(World.NextWord(s_tutorialGame, out int row), row);
            Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is RoundMultiplierPopup, 1200);
            s_hintAtRound2 = IdleHint();
        }
        return s_tutorialGame;

        // Left idle with no tile placed, the board spells its hint word in ghost tiles.
        static string IdleHint()
        {
            Engine.RunUntil(() => FirstScene.Current.GetComponentInChildren<ContextualTileRack>(false) != null, 600);
            return string.Concat(FirstScene.Current.GetComponentsInChildren<ContextualRackSlot>().Select(s => World.Field<WELREREN.WELRERENText>(s, "letterText").text));
        }
    }

    // The tutorial's next game is the first of the tutorial's bot games (an FTUE game), on its fixed board: the five
    // rows of the first fixed grid (3, 4, 4, 5, 5 slots), plain squares; the board shows it. The first easy rack is
    // dealt, and left idle the board hints the best-scoring word it makes for a free row, and a word again at round 2.
    [Fact]
    public void TutorialsNextBotGameStartsOnItsFixedBoard()
    {
        var game = LeaveTutorial();
        Assert.True(game.IsFTUEGame);
        Assert.Equal(MultiPlayerGame.GameboardGridType.Gb1, game.GridType);
        Assert.Equal(new[] { 3, 4, 4, 5, 5 }, game.GridData.OrderBy(r => r.Key).Select(r => r.Value.Count));
        Assert.All(game.GridData.Values.SelectMany(r => r), m => Assert.Equal(ScoreMultiplier.NONE, m));
        Assert.Same(game, s_playedAfterTutorial);
        Assert.IsType<GameboardScreen>(s_screenAfterTutorial);
        Assert.Equal("ABANDON", s_rackAfterTutorial);
        Assert.True(WordListManager.CheckIfWordPlayable(s_hintAfterTutorial) && s_hintAfterTutorial.GroupBy(c => c).All(g => "ABANDON".Count(r => r == g.Key) >= g.Count()), s_hintAfterTutorial);
        Assert.Equal(game.CalculateRowScore(s_bestAfterTutorial, 4, MultiPlayerGame.PlayerType.PLAYER), game.CalculateRowScore(s_hintAfterTutorial, 4, MultiPlayerGame.PlayerType.PLAYER));
        Assert.True(WordListManager.CheckIfWordPlayable(s_hintAtRound2), s_hintAtRound2);
    }

    // Home shows its carousel; its quick game button starts a game against a bot picked at random: the versus
    // screen runs its strip of ten bots, lands on the opponent's name, and gives way to the board on the player's turn.
    [Fact]
    public void QuickGameFromHomeShowsTheVersusScreenAndReachesTheBoard()
    {
        var tutorial = LeaveTutorial();
        World.PastFtueGames();
        UIController.instance.ShowHomeScreen();
        Engine.Run(10);
        var home = Assert.IsType<HomeScreenV2>(FirstScene.Current);
        // Home's carousel shows a card for each of its cards (the invite card last).
        Assert.Equal(CarouselSectionScroll.CarouselCardModelsList.Count, home.GetComponentsInChildren<CarouselCard>().Length);
        Assert.Single(home.GetComponentsInChildren<InviteCarouselCard>());
        LetterBag.tileDrawScriptableObject = null;
        World.Field<GameModesSection>(home, "_gameModesSection").QuickGameButtonClicked();
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameStartScreen, 120));
        var versus = (GameStartScreen)PSScreenManager.GetTopMostBaseScreen();
        var game = StateMachineManager.Instance.CurrentlyPlayedGame;
        Assert.NotSame(tutorial, game);
        Assert.True(game.Bot && game.ShowRandomOpponentSelectAnimation);
        Assert.Equal(10, World.Field<WELREREN.WELRERENImage[]>(versus, "_randomGuestImages").Length);

        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameboardScreen, 600));
        var opponent = ProfileManager.profileManager.GetProfile(game.GetOpponentRefId(), false);
        Assert.Equal(Util.GetFirstName(opponent.Name), World.Field<WELREREN.WELRERENText>(versus, "_opponentNameText").text);
        Assert.True(game.CurrentPlayer.IsGameStartScreenViewed);
        Assert.Equal(StateMachineManager.GameStates.PlayerTurnState, game.CurrentPlayer.GameStatus);
    }

    // Tracking: the session's events go to the server in batches (every ten seconds); the server keeps each event it
    // is sent and acknowledges them all, so the game's queue of events to send empties.
    [Fact]
    public void SessionsTrackingEventsAllReachTheServer()
    {
        LeaveTutorial();
        var queue = typeof(Track).GetField("trackingData", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.True(Engine.RunUntil(() => ((System.Collections.IList)queue.GetValue(null)).Count == 0, 1200));
        Assert.Contains(GameServerHost.Server.Tracked, r => r.Contains(":home:splash_screen:view:"));
        Assert.Contains(GameServerHost.Server.Tracked, r => r.Contains(":session:app_launch:"));
    }

    // The home screen's popup list: a leaderboard reminder tapped asks for the leaderboard's intro, and home shows
    // it on the next visit (one popup of the list a visit: the player closes any shown before it, or claims the
    // day's login reward, and comes back).
    [Fact]
    public void APopupFromTheListShowsAtHome()
    {
        LeaveTutorial();
        LeaderboardIntroDummyPopup.ForceShowPopup = true;
        for (int visit = 0; visit < 3 && !(PSScreenManager.GetTopMostBaseScreen() is LeaderBoardIntroPopupV2); visit++)
        {
            if (PSScreenManager.GetTopMostBaseScreen() is DailyLoginPopupV2 daily)
                daily.ClaimButtonClicked();
            else
                (PSScreenManager.GetTopMostBaseScreen() as WellaLor.PopupScreen)?.CheckHide();
            Engine.RunUntil(() => !(PSScreenManager.GetTopMostBaseScreen() is WellaLor.PopupScreen), 600);
            PSScreenManager.ShowScreen<SearchScreen>();
            UIController.instance.ShowHomeScreen();
            Engine.Run(30);
        }
        Assert.IsType<LeaderBoardIntroPopupV2>(PSScreenManager.GetTopMostBaseScreen());
        Assert.IsType<HomeScreenV2>(FirstScene.Current);
        Assert.False(LeaderboardIntroDummyPopup.ForceShowPopup);
    }

    // Home's finished games are listed newest first; an older one filed again keeps the newer one listed beside it
    // (games still on a "nogid" id are filed without the update events, so no home panel is made for them).
    [Fact]
    public void CompletedGameFiledAgainKeepsTheNewerOneListed()
    {
        var lists = MultiplayerGameDataManager.instance;
        var older = new MultiPlayerGame { GameId = "nogid_done_1", LastPlayed = 100 };
        var newer = new MultiPlayerGame { GameId = "nogid_done_2", LastPlayed = 200 };
        try
        {
            lists.UpdateGamesList(older, Lists.COMPLETED_GAMES);
            lists.UpdateGamesList(newer, Lists.COMPLETED_GAMES);
            lists.UpdateGamesList(older, Lists.COMPLETED_GAMES);
            Assert.Single(lists.MpGameDictionary[Lists.COMPLETED_GAMES], g => g == newer);
            Assert.Single(lists.MpGameDictionary[Lists.COMPLETED_GAMES], g => g == older);
        }
        finally
        {
            lists.UpdateGamesList(older, Lists.COMPLETED_GAMES, true);
            lists.UpdateGamesList(newer, Lists.COMPLETED_GAMES, true);
        }
    }
}
