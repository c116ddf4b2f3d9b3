using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StateMachine;
using UnityEngine;
using Xunit;
using States = StateMachine.StateMachineManager.GameStates;

// Games against another user of the server: the test plays that user's client through the server stand-in
// (its requests, as the game's own client makes them; the server pushes the player what they ask it to).
[Collection(StartedGame.Name)]
public class RealOpponentTests
{
    static void SignedIn()
    {
        Engine.RunUntil(() => { NewPlayer.Act(); return FirstScene.Current is HomeScreenV2 || !string.IsNullOrEmpty(Game.GameInstance.RefId); }, 3000);
        if (!(FirstScene.Current is HomeScreenV2))
            UIController.instance.ShowHomeScreen();
        Engine.Run(5);
        Assert.False(string.IsNullOrEmpty(UserWrapper.Instance.SyncId));
    }

    // The other user's client sends a request to the server (plain form, as the dev server takes it); the reply.
    static JObject OpponentSends(string c, string a, JObject d) => World.OtherClientSends(c, a, d);

    // A second user of the server (their login and saved game). Their sync id.
    static string NewOpponent(string name) => World.OtherUser(name, "US");

    // The opponent accepts the player's challenge and plays a word on a row: its side of the game as the server
    // keeps it gets the move, and it sends the game as its update, asking for the move's push to the player.
    static void OpponentPlays(string gameId, string word, int row, int score)
    {
        var game = (JObject)GameServerHost.Server.Games[gameId].DeepClone();
        var opm = JObject.Parse((string)game["opm"]);
        int round = (int)opm["prn"] + 1;
        // The opponent moves after the last move (a second later at least, the timestamps' unit).
        long now = System.Math.Max(GameServer.Now(), (long)game["lp"] + 1);
        opm["acceptedGame"] = "True";
        opm["prn"] = round.ToString();
        opm["lwp"] = word;
        opm["lwrp"] = row.ToString();
        opm["lpmt"] = ((int)MultiPlayerGame.MoveType.PLAY).ToString();
        opm["plm"] = Append((string)opm["plm"], row + "[:]" + word);
        opm["ps"] = Append((string)opm["ps"], row + "[:]" + score);
        opm["rrm"] = Append((string)opm["rrm"], row + "[:]" + round);
        opm["gs"] = States.WaitForTurnState.ToString();
        opm["lpts"] = now.ToString();
        game["opm"] = opm.ToString(Formatting.None);
        game["lp"] = now.ToString();
        game["lpb"] = (string)game["oid"];
        OpponentSends("mpGame", "updateGameV2", new JObject { ["MpGameObj"] = game.ToString(Formatting.None), ["sendPushNotif"] = "True",
            ["syncId"] = game["oid"] });
    }

    static string Append(string list, string entry) => string.IsNullOrEmpty(list) ? entry : list + "[*]" + entry;

    // Home's friends tab (the add-friends experiment's screen).
    static FriendsScreenV2 FriendsTab()
    {
        UIController.instance.ShowHomeScreen();
        Engine.Run(10);
        Object.FindObjectsOfType<BottomNavHud>().Single(b => b.gameObject.activeInHierarchy).FriendsButtonClicked();
        Engine.Run(10);
        return Assert.IsType<FriendsScreenV2>(FirstScene.Current);
    }

    // The player adds the user as a friend; the friends tab asks the server for their profile, and shows their card
    // when the player opens it again: its challenge button starts the new game, on its board.
    static MultiPlayerGame Challenge(string friend)
    {
        if (Experiments.Friends != 1)
        {
            GameServerHost.Server.ExperimentConfig += "add_friends:1:0:1:1:{0,1};";
            ExperimentWrapper.Instance.SyncToServer("none", true);
            Assert.True(Engine.RunUntil(() => Experiments.Friends == 1, 300));
        }
        FriendsDataManager.FriendsDataManagerInstance.AddFriend(friend);
        FriendsTab();
        var card = FriendsTab().GetComponentsInChildren<FriendPanelV2>().Single(p =>
            World.Field<FriendDataModel>(p, "_friendDataModel").SyncId == friend);
        card.ChallengeButtonClicked();
        Engine.Run(60);
        var game = StateMachineManager.Instance.CurrentlyPlayedGame;
        Assert.Equal(friend, game.OpponentPlayer.PlayerId);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        return game;
    }

    // A word of the list of the row's length that the rack can make, if it makes one.
    static string WordFrom(string rack, int length) => WordListManager.ScoreDictMap.Keys.FirstOrDefault(w => w.Length == length && WordListManager.CheckIfWordPlayable(w)
        && w.ToUpper().GroupBy(c => c).All(g => rack.Count(r => r == g.Key) >= g.Count()));

    // The player's first word: the rack's best for the first row it makes one for (a longer row when none fits row 0).
    static string PlayFirstWord(MultiPlayerGame game)
    {
        string word;
        int row = 0;
        while ((word = World.BestWord(game, row)) == null)
            row++;
        word = word.ToUpper();
        World.PlayOnBoard(word, row);
        Assert.True(Engine.RunUntil(() => game.CurrentPlayer.GameStatus == States.WaitForTurnState, 600));
        Engine.Run(60);
        return word;
    }

    static JObject Meta(JObject serverGame, string key) => JObject.Parse((string)serverGame[key]);

    // The text of the move, nudge or chat banner in view; null when none is.
    static string Banner() => Object.FindObjectOfType<CommonInGameNotif>()?.GetComponentInChildren<TMPro.TMP_Text>(true).text;

    // A friend challenged from their card: the game is on the board and on the server for both users; the friend's
    // reply reaches the player waiting at home (its card now one of the player's move), their next word a round ahead
    // and their nudge each show a banner (the server's pushes), and the game's card continues it.
    [Fact]
    public void ChallengedFriendsGameIsKeptForBothAndTheirMoveReachesThePlayer()
    {
        SignedIn();
        var friend = NewOpponent("Ann Lee");
        var game = Challenge(friend);
        string word = PlayFirstWord(game);

        // The server lists the game among the open games of both users, with the player's word in it.
        foreach (string user in new[] { UserWrapper.Instance.SyncId, friend })
        {
            var open = (string)OpponentSends("mpGame", "openGamesV2", new JObject { ["rid"] = user })["d"]["mpGames"];
            Assert.Single(JArray.Parse((string)JToken.Parse("\"" + open + "\"")), g => (string)g["id"] == game.GameId);
        }
        var stored = GameServerHost.Server.Games[game.GameId];
        Assert.Equal(word, (string)Meta(stored, "pm")["lwp"]);
        Assert.Equal("False", (string)Meta(stored, "opm")["acceptedGame"]);

        // The player waits at home (claiming the day's login reward, whose popup holds banners back); the opponent
        // accepts and plays.
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        if (PSScreenManager.GetTopMostBaseScreen() is DailyLoginPopupV2 login)
        {
            login.ClaimButtonClicked();
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is HomeScreenV2, 600));
        }
        // Their word fills the first row their rack fills.
        string reply, rack = (string)Meta(stored, "opm")["rack"];
        int row = 0;
        while ((reply = WordFrom(rack, game.GetSlotsForRow(row))) == null)
            row++;
        OpponentPlays(game.GameId, reply, row, 9);
        Engine.Run(60);
        Assert.Equal(reply, game.OpponentPlayer.LastPlayedMove.LastWordPlayed);
        Assert.True(game.OpponentPlayer.AcceptedGame);
        Assert.Equal("9", game.OpponentPlayer.playerScores[row]);
        var card = FirstScene.Current.GetComponentsInChildren<MovePanelV2>(true).Single(p => p.MpGame == game);
        Assert.IsType<YourMovePanelV2>(card);
        // Their next word (one of the list for the next row), a round ahead of the player's.
        OpponentPlays(game.GameId, WordListManager.ScoreDictMap.Keys.First(w => w.Length == game.GetSlotsForRow(row + 1) && WordListManager.CheckIfWordPlayable(w)), row + 1, 6);
        Engine.Run(10);
        Assert.Equal("Ann played their move.", Banner());
        // Then they nudge the player (their client's request, as SendNudgeNotif makes it): once the move's banner is
        // gone, the nudge's shows.
        Assert.True(Engine.RunUntil(() => Banner() == null, 600));
        OpponentSends("game", "nudge", new JObject { ["nudgeData"] = new JObject { ["gameId"] = game.GameId, ["senderRefId"] = friend, ["name"] = "Ann",
            ["receiverRefId"] = UserWrapper.Instance.SyncId, ["message"] = "Ann nudged you! Play your turn" }.ToString(Formatting.None) });
        Engine.Run(10);
        Assert.Equal("Ann nudged you! Play your turn", Banner());

        // The game's card on the home screen continues it on the board, the player's turn again.
        card.OnPanelButtonClicked();
        Engine.Run(60);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.Same(game, StateMachineManager.Instance.CurrentlyPlayedGame);
        Assert.Equal(States.PlayerTurnState, game.CurrentPlayer.GameStatus);
    }

    // A challenge from another user comes in as an accept/decline card on the home screen; declined, the game is
    // over, lost by decline, and the server has it over for the challenger too.
    [Fact]
    public void DeclinedChallengeEndsTheGame()
    {
        SignedIn();
        var challenger = NewOpponent("Bo Chen");
        string id = World.OtherUserChallenges(challenger, "Bo Chen");
        Assert.True(Engine.RunUntil(() => MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(id) != null, 600));
        var game = MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(id);
        Assert.False(game.CurrentPlayer.AcceptedGame);

        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        var card = Assert.Single(FirstScene.Current.GetComponentsInChildren<AcceptDeclinePanelV2>(), p => p.MpGame == game);
        card.DeclineButtonClicked();
        Engine.Run(60);

        Assert.True(game.GameOver);
        Assert.Equal(MultiPlayerGame.GameCompletionType.LOSS_BY_DECLINE, game.CurrentPlayer.GameCompletionStatus);
        var stored = GameServerHost.Server.Games[id];
        Assert.Equal("True", (string)stored["go"]);
        Assert.Equal("False", (string)Meta(stored, "opm")["acceptedGame"]);
    }

    // On the opponent's turn the board's nudge button sends one nudge for the opponent; a second tap sends none.
    [Fact]
    public void NudgeReachesTheServerForTheOpponent()
    {
        SignedIn();
        var friend = NewOpponent("Cy Diaz");
        var game = Challenge(friend);
        PlayFirstWord(game);

        var hud = FirstScene.Current.GetComponentsInChildren<GameboardBottomHud>(true).Single();
        hud.NudgeButtonClicked();
        hud.NudgeButtonClicked();
        Engine.Run(10);

        var nudge = Assert.Single(GameServerHost.Server.Nudges, n => ((string)n["nudgeData"]).Contains(friend));
        Assert.Contains(game.GameId, (string)nudge["nudgeData"]);
    }

    // The opponent's profile (their name, and the wins their saved game holds), as the game saves it, is read back
    // by the next start's read as it was, before any profile sync with the server.
    [Fact]
    public void OpponentsSavedProfileIsRestoredAtTheNextStart()
    {
        SignedIn();
        var friend = NewOpponent("Hal Ito");
        GameServerHost.Server.GameSaves[friend]["tw"] = "4";
        Challenge(friend);
        var profiles = ProfileManager.profileManager;
        var saved = profiles.SaveContent(0);
        profiles.profileMap.Remove(friend);

        profiles.RestoreContent(saved, 0);

        Assert.Equal("Hal Ito", profiles.profileMap[friend].Name);
        Assert.Equal(4, profiles.profileMap[friend].TotalWins);
    }

    // Waiting on the friend's turn, the board's next-game button opens the more-games popup; a best match tapped
    // there starts a game against that player on the board, which the server keeps. (The popup offers best matches
    // when no game waits on the player: they play out those home started for them first, resigning each, and come
    // back to the friend's game.)
    [Fact]
    public void BestMatchFromTheBoardStartsAGameAgainstThem()
    {
        SignedIn();
        var game = Challenge(NewOpponent("Ed Fox"));
        PlayFirstWord(game);
        World.ClaimDailyLogin();
        // The move against a player who is not instant shows the popup by itself; closed, the board's bottom bar
        // knows it gone.
        Assert.IsType<GameboardMoreGamesPopup>(PSScreenManager.GetTopMostBaseScreen()).CloseMoreGamesPopup(false);
        Engine.Run(30);
        Assert.False(GameBoardBottomHudV2.Instance.isMoreGamesPopupShown);
        ResignWaitingGamesAndGoBackTo(game);

        FirstScene.Current.GetComponentsInChildren<GameboardBottomHud>(true).Single().ExecuteMoreGamesButtonAction();
        Engine.Run(30);
        var popup = Assert.IsType<GameboardMoreGamesPopup>(PSScreenManager.GetTopMostBaseScreen());
        var match = popup.GetComponentsInChildren<GameboardBestMatchPanel>(true).First();
        match.OnPanelButtonClicked();
        Engine.Run(60);

        var next = StateMachineManager.Instance.CurrentlyPlayedGame;
        Assert.NotSame(game, next);
        Assert.Equal(match.OppProfileData.RefId, next.OpponentPlayer.PlayerId);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.True(GameServerHost.Server.Games.ContainsKey(next.GameId));
    }

    // Waiting on the board with the more-games popup up (the bottom bar of the server's mg_panel_opts_v1 experiment),
    // the opponent's moves pulse its next-game button; closed, the popup leaves the button its size again, however
    // many moves pulsed it.
    [Fact]
    public void MoreGamesButtonIsItsSizeAgainAfterMovesPulseIt() => World.InExperiment("mg_panel_opts_v1:1:0:1:1:{0,1};", () => Experiments.MoreGamesOpts == 1, () =>
    {
        SignedIn();
        var game = Challenge(NewOpponent("Ida Jun"));
        PlayFirstWord(game);
        World.ClaimDailyLogin();
        var popup = Assert.IsType<GameboardMoreGamesPopup>(PSScreenManager.GetTopMostBaseScreen());
        var button = World.Field<UnityEngine.UI.Button>(GameBoardBottomHudV2.Instance, "moreGamesButton").transform;
        var size = button.localScale;
        // Their word, then two more each a round ahead of the player's (the moves that show a banner, on this board a
        // pulse some seconds on), the last while the one before has the button grown.
        System.Action<int> plays = row => OpponentPlays(game.GameId, WordListManager.ScoreDictMap.Keys.First(w => w.Length == game.GetSlotsForRow(row) && WordListManager.CheckIfWordPlayable(w)), row, 5);
        plays(0);
        Engine.Run(30);
        plays(1);
        Assert.True(Engine.RunUntil(() => button.localScale.x > size.x * 1.05f, 600));
        plays(2);
        Engine.Run(300);
        popup.CloseMoreGamesPopup(false);
        Engine.Run(30);
        Assert.Equal(size, button.localScale);
    });

    // The board's next-game button, for players in the server's pop_up_ui experiment, opens the new more-games popup;
    // each of its cards opens its game on the board and closes the popup. With games on the player's move it lists
    // them (a challenge from another user with its accept card), the match of the day and the quick game; with none,
    // best matches.
    [Fact]
    public void NewMoreGamesPopupsCardsEachOpenTheirGameAndCloseThePopup()
    {
        SignedIn();
        string standIns = GameServerHost.Server.ExperimentConfig;
        GameServerHost.Server.ExperimentConfig = standIns + "pop_up_ui:1:9:1:1:{0,1};";
        ExperimentWrapper.Instance.SyncToServer("none", true);
        try
        {
            Assert.True(Engine.RunUntil(() => Experiments.PopupUi == 1, 300));
            string challenge = World.OtherUserChallenges(NewOpponent("Gil Hart"), "Gil Hart");
            Assert.True(Engine.RunUntil(() => MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(challenge) != null, 600));
            var game = Challenge(NewOpponent("Flo Gray"));
            PlayFirstWord(game);

            var yourMove = MoreGamesCard<MoreGamesYourMovePanelNew>(c => c.MpGame.GameId != challenge);
            OpensItsGame(yourMove.OnPanelButtonClicked, g => g == yourMove.MpGame);
            var accept = MoreGamesCard<MoreGamesAcceptDeclinePanelNew>(c => c.MpGame.GameId == challenge);
            OpensItsGame(accept.OnPanelButtonClicked, g => g.GameId == challenge && g.CurrentPlayer.AcceptedGame);
            // The match of the day's card, after those games, reports its place in the list with its tap.
            var motd = MotdDataManager.instance.GetMotd();
            var motdCard = MoreGamesCard<MoreGamesMotdPanelNew>(c => true);
            int place = motdCard.transform.GetSiblingIndex() + 1;
            OpensItsGame(motdCard.MotdCardClicked, g => g.OpponentPlayer.PlayerId == motd.SyncId);
            Assert.True(place > 1 && World.Tracked(":next_game:motd:" + place + ":"));
            var before = StateMachineManager.Instance.CurrentlyPlayedGame;
            OpensItsGame(MoreGamesCard<MoreGamesQuickGamePanel>(c => true).PanelTapped, g => g != before && g.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT);

            // With no game on the player's move (they resign those left), the popup offers best matches.
            ResignWaitingGamesAndGoBackTo(game);
            var match = MoreGamesCard<MoreGamesBestMatchCardNew>(c => true);
            var opponent = ((BestMatchCardDataStruct)match.CarouselCardDataModel.CarouselData).ProfileData;
            OpensItsGame(match.BestMatchCardClicked, g => g.OpponentPlayer.PlayerId == opponent.RefId);
        }
        finally
        {
            GameServerHost.Server.ExperimentConfig = standIns;
            ExperimentWrapper.Instance.SyncToServer("none", true);
            Engine.Run(30);
        }
    }

    // The board's next-game button (which does nothing while a sequence plays, such as a new game's round popup); the
    // popup's card of that kind that fits.
    static T MoreGamesCard<T>(System.Func<T, bool> fits) where T : Component
    {
        Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        FirstScene.Current.GetComponentsInChildren<GameboardBottomHud>(true).Single().MoreGamesButtonClicked();
        Engine.Run(30);
        return Assert.IsType<MoreGamesPopupNew>(PSScreenManager.GetTopMostBaseScreen()).GetComponentsInChildren<T>(true).First(fits);
    }

    // A card tapped: the popup closes and the board shows the card's game (whose round popup, if it shows one, comes
    // once its start screen is gone).
    static void OpensItsGame(System.Action tap, System.Func<MultiPlayerGame, bool> isItsGame)
    {
        tap();
        Engine.Run(60);
        Assert.Null(Object.FindObjectOfType<MoreGamesPopupNew>());
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        Assert.True(isItsGame(StateMachineManager.Instance.CurrentlyPlayedGame));
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is RoundMultiplierPopup || !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        Assert.False(PSScreenManager.IsScreenAlive(typeof(GameStartScreen)));
    }

    // After a game with another user ends (here by the player's resign), the game over screen's rematch starts a
    // new game against the same user, which the server keeps.
    [Fact]
    public void RematchFromGameOverStartsANewGameWithTheSameOpponent()
    {
        SignedIn();
        var friend = NewOpponent("Di Ewe");
        var game = Challenge(friend);
        PlayFirstWord(game);
        // A game lasts longer than the second its id carries.
        System.Threading.Thread.Sleep(1000);
        World.ResignOnBoard();
        Engine.Run(120);
        var over = Assert.IsType<GameOverScreenV2>(PSScreenManager.GetTopMostBaseScreen());
        // Its intro has played to the end (the choices shown, the back button working again).
        Assert.True(Engine.RunUntil(() => !World.Field<bool>(over, "_isGameOverAnimInProgress"), 900));

        over.RematchButtonClicked();
        Engine.Run(60);

        var rematch = StateMachineManager.Instance.CurrentlyPlayedGame;
        Assert.NotEqual(game.GameId, rematch.GameId);
        Assert.Equal(friend, rematch.OpponentPlayer.PlayerId);
        Assert.False(rematch.Bot);
        Assert.Contains(GameServerHost.Server.Games.Values, g => (string)g["oid"] == friend && (string)g["id"] == rematch.GameId);
    }

    // The player resigns each game on their move (a game lasts longer than the second its id carries), then goes
    // back to game's board.
    static void ResignWaitingGamesAndGoBackTo(MultiPlayerGame game)
    {
        foreach (var waiting in MultiplayerGameDataManager.instance.GetYourMoveMpGamesList().ToList())
        {
            GameEvents.RaiseOnMultiplayerGameClicked(waiting);
            Engine.Run(60);
            System.Threading.Thread.Sleep(1000);
            World.ResignOnBoard();
            Engine.Run(120);
        }
        GameEvents.RaiseOnMultiplayerGameClicked(game);
        Engine.Run(60);
    }
}
