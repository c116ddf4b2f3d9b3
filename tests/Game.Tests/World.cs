using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StateMachine;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The game keeps singletons in statics, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    // A fresh engine and an empty data folder, as on a new install.
    public static string Fresh()
    {
        Engine.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        return dir;
    }

    // The first scene started as the Player starts it, on a fresh data folder.
    public static void Start()
    {
        FirstScene.Start(Fresh());
    }

    // The Player as the README starts it, in a process of its own, on the given data folder; its log.
    public static string RunPlayer(string data)
    {
        var player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
        using var run = Process.Start(new ProcessStartInfo("dotnet", $"\"{player}\" \"{data}\" 3000") { RedirectStandardOutput = true, RedirectStandardError = true });
        var log = run.StandardOutput.ReadToEndAsync();
        run.StandardError.ReadToEnd();
        run.WaitForExit();
        return log.Result;
    }

    // The game against the tutorial's bot (%BOT%^1) that leaving the tutorial starts (in play, or since finished).
    public static bool FirstGameStarted() => MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.YOUR_MOVE, "%BOT%^1")
        || MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.THIER_MOVE, "%BOT%^1")
        || MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.OPEN_GAMES, "%BOT%^1")
        || MultiplayerGameDataManager.instance.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.COMPLETED_GAMES, "%BOT%^1");

    // The started game's new player goes on as a guest and leaves the tutorial board, which has no skip control, as the
    // Player's new player does: its sequence stopped, its exit sequence run (the shared game may have been taken there already).
    public static void LeaveTutorial()
    {
        Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return UserWrapper.loginDone && FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING) && FirstGameStarted(); }, 3000));
        Engine.Run(30);
    }

    // The started game's new player goes on as a guest, as the Player's new player does, up to the tutorial's board.
    public static void SignInToTutorial()
    {
        Assert.True(Engine.RunUntil(() => { if (!(PSScreenManager.GetTopMostBaseScreen() is GameboardFtueScreenV2)) NewPlayer.Act(); return FirstScene.Current is GameboardFtueScreenV2; }, 3000));
    }

    // The tutorial's bot games (FTUE games, %BOT%^1..3) wait first in the player's turn list, and home's quick game
    // button resumes them before it starts any other game: the player plays on into each and resigns it.
    public static void PastFtueGames()
    {
        System.Collections.Generic.List<MultiPlayerGame> yourMove;
        while ((yourMove = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList()).Count > 0 && yourMove[0].IsFTUEGame)
        {
            var game = yourMove[0];
            GameEvents.RaiseOnMultiplayerGameClicked(game);
            Engine.Run(60);
            // A game lasts longer than the second its id carries.
            System.Threading.Thread.Sleep(1000);
            // A game that timed out while the player was away (days on) opens no board: the game completes it as lost off
            // the board, but its load then saves the turn state back over it, so it stays listed; it is resigned unopened.
            if (FirstScene.Current is GameboardScreen)
                ResignOnBoard();
            else
                game.Resign();
            Engine.Run(120);
            Assert.True(game.GameOver);
        }
    }

    // A private field of a game object, as its prefab wired it.
    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);

    // The rack's best-scoring word that fits the row (its length or shorter), if it makes one.
    public static string BestWord(MultiPlayerGame game, int row) => WordListManager.ScoreDictMap.Keys
        .Where(w => w.Length <= game.GridData[row].Count && WordListManager.CheckIfWordPlayable(w)
            && w.ToUpper().GroupBy(c => c).All(g => game.CurrentPlayer.Rack.Count(r => r == g.Key) >= g.Count()))
        .OrderByDescending(w => game.CalculateRowScore(w, row, MultiPlayerGame.PlayerType.PLAYER)).FirstOrDefault();

    // The player in one more of the server's experiments for the body (the stand-in's own config back after it).
    public static void InExperiment(string config, System.Func<bool> on, System.Action body)
    {
        string standIns = GameServerHost.Server.ExperimentConfig;
        GameServerHost.Server.ExperimentConfig = standIns + config;
        ExperimentWrapper.Instance.SyncToServer("none", true);
        try
        {
            Assert.True(Engine.RunUntil(on, 300));
            body();
        }
        finally
        {
            GameServerHost.Server.ExperimentConfig = standIns;
            ExperimentWrapper.Instance.SyncToServer("none", true);
            Engine.Run(30);
        }
    }

    // The server has been sent a tracking event with these fields (the game sends its events in batches).
    public static bool Tracked(string fields) => Engine.RunUntil(() => GameServerHost.Server.Tracked.Exists(r => r.Contains(fields)), 600);

    // Another user's client sends a request to the server (plain form, as the dev server takes it); the reply.
    public static JObject OtherClientSends(string c, string a, JObject d)
    {
        var request = new JObject { ["c"] = c, ["a"] = a, ["d"] = d }.ToString(Formatting.None);
        var exchange = new WebExchange { method = "POST", url = "https://gameservice.example/rest", contentType = "application/x-www-form-urlencoded",
            body = Encoding.UTF8.GetBytes("data=" + System.Net.WebUtility.UrlEncode(request)) };
        Assert.True(GameServerHost.Server.Handle(exchange));
        var reply = JObject.Parse(Encoding.UTF8.GetString(exchange.responseBody));
        Assert.True((bool)reply["s"]);
        return reply;
    }

    // Another user of the server as their client makes them: a login (with the login's own fields, such as a Facebook
    // or Apple id), then their game's save (the player's own save under their ids, name, country and their device's
    // push token, and their coins where given). Their sync id.
    public static string OtherUser(string name, string country, JObject login = null, int? coins = null)
    {
        login = login ?? new JObject();
        login["name"] = name;
        string id = (string)OtherClientSends("user", "login2", login)["d"]["xid"];
        var save = (JObject)GameServerHost.Server.GameSaves[UserWrapper.Instance.SyncId].DeepClone();
        save["refId"] = save["syncId"] = id;
        save["nm"] = name;
        save["co"] = country;
        save["pushid"] = System.Guid.NewGuid().ToString("N");
        if (coins != null)
            save["csh"] = coins.ToString();
        OtherClientSends("game", "save", new JObject { ["syncId"] = id, ["gameData"] = save.ToString(Formatting.None) });
        return id;
    }

    // Another user's client has moved a game: it tells the player's realtime-database node, as UpdateOpponentData does.
    public static void NotifyPlayer(string gameId, long lastPlayed)
    {
        Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("mpGames/" + UserWrapper.Instance.SyncId + "/" + gameId)
            .SetRawJsonValueAsync(new JObject { ["gi"] = gameId, ["lp"] = lastPlayed, ["mpv"] = 3, ["st"] = new JObject { [".sv"] = "timestamp" } }.ToString());
    }

    // Another user (their sync id and name) challenges the player: their client starts a game it created (built here
    // by the game's own class, seen from the player's side) and tells the player. The game's id on the server.
    public static string OtherUserChallenges(string other, string name)
    {
        string me = UserWrapper.Instance.SyncId;
        long now = GameServer.Now();
        var game = new MultiPlayerGame { GameId = other + "_" + me + "_nogid_" + now, IsPlayingAsOpponent = true,
            LastPlayed = now, LastPlayedBy = other, CreatedBy = other };
        game.CurrentPlayer = new MultiPlayerGame.PlayerMetaData(me, Game.GameInstance.Name, "") { GameStatus = StateMachineManager.GameStates.PlayerTurnState };
        game.OpponentPlayer = new MultiPlayerGame.PlayerMetaData(other, name, "") { AcceptedGame = true, GameStatus = StateMachineManager.GameStates.PlayerTurnState };
        game.InitGridAndLetterBag(false);
        var reply = OtherClientSends("mpGame", "startV2", new JObject { ["MpGameObj"] = game.GetMultiPlayerGameObject().ToString() });
        string id = (string)JObject.Parse((string)JToken.Parse("\"" + (string)reply["d"]["mpGame"] + "\""))["id"];
        NotifyPlayer(id, now);
        return id;
    }

    // A new user of the server challenges the player, who accepts from the challenge's card at home: the game, on its
    // board.
    public static MultiPlayerGame AcceptedChallenge(string name)
    {
        string id = OtherUserChallenges(OtherUser(name, "US"), name);
        Assert.True(Engine.RunUntil(() => MultiplayerGameDataManager.instance.GetMpgameFromOpenGamesList(id) != null, 600));
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        FirstScene.Current.GetComponentsInChildren<AcceptDeclinePanelV2>().Single(p => p.MpGame.GameId == id).OnPanelButtonClicked();
        Engine.Run(60);
        Assert.IsType<GameboardScreen>(FirstScene.Current);
        return StateMachineManager.Instance.CurrentlyPlayedGame;
    }

    // A player's tap: it lands once input is on (the event system enabled); taps before that are lost.
    public static void Tap(Action handler)
    {
        Assert.True(Engine.RunUntil(() => !UIController.instance.IsEventSystemDisabled(), 600));
        handler();
    }

    // A word the player's rack makes for the first free row of the game's board that one fits (filling the row, or
    // one letter short of it); its row. While the rack makes none, the player swaps its letters (the bottom HUD's swap
    // button), as a player would.
    public static string NextWord(MultiPlayerGame game, out int row, bool fill = true)
    {
        string word = null;
        for (string rack = game.CurrentPlayer.Rack; ; rack = game.CurrentPlayer.Rack)
        {
            row = Enumerable.Range(0, game.GridData.Count).FirstOrDefault(r => !game.CurrentPlayer.playerMoves.ContainsKey(r)
                && (word = WordListManager.ScoreDictMap.Keys.FirstOrDefault(w => w.Length == game.GetSlotsForRow(r) - (fill ? 0 : 1) && WordListManager.CheckIfWordPlayable(w)
                    && w.ToUpper().GroupBy(c => c).All(g => rack.Count(x => x == g.Key) >= g.Count()))) != null, -1);
            if (row >= 0)
                return word.ToUpper();
            Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
            Tap(FirstScene.Current.GetComponentInChildren<GameboardBottomHud>(false).SwapButtonClicked);
            Assert.True(Engine.RunUntil(() => game.CurrentPlayer.Rack != rack, 600));
            Engine.Run(60);
        }
    }

    // On the board, the player taps the word's letters on the rack, then the row's score slot, each as soon as a tap lands.
    public static void PlayOnBoard(string word, int row)
    {
        var board = (GameboardScreen)FirstScene.Current;
        foreach (char c in word)
        {
            Tap(() => board.GetComponentsInChildren<UITile>().First(t => t.name.StartsWith("RackTile") && t.Ch == c.ToString() && t.TileRackSlot == null)
                .OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)));
            Engine.Run(10);
        }
        Tap(() => board.GetComponentsInChildren<GridRow>(true).Single(r => r.name == "UserRow" + row).ScoreSlot.PlayWord());
    }

    // The day's login reward on top once the turn's sequences are done (home's popup list shows it, and the board's
    // after the player's move while it is unclaimed): the player claims it as soon as a tap lands, and it closes.
    public static void ClaimDailyLogin()
    {
        Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        if (PSScreenManager.GetTopMostBaseScreen() is DailyLoginPopupV2 login)
        {
            Tap(() => login.ClaimButtonClicked());
            Assert.True(Engine.RunUntil(() => !PSScreenManager.IsScreenAlive(typeof(DailyLoginPopupV2)), 600));
        }
    }

    // On the board, the player taps its options button (the bottom HUD's, which does nothing while a sequence plays),
    // then the options sheet's resign button (or its skip turn button), on the sheet of either pop_up_ui variant.
    public static void ResignOnBoard(bool skip = false)
    {
        Assert.True(Engine.RunUntil(() => !ActionSequenceManager.Instance.IsAnySequenceInPlay(), 600));
        Tap(FirstScene.Current.GetComponentInChildren<GameboardBottomHud>(false).OptionsButtonClicked);
        Engine.Run(30);
        if (PSScreenManager.GetTopMostBaseScreen() is GameBoardOptionsPopupNew sheet)
            Tap(skip ? sheet.SkipTurnButtonClicked : sheet.ResignButtonClicked);
        else
        {
            var old = Assert.IsType<GameboardOptionsPopup>(PSScreenManager.GetTopMostBaseScreen());
            Tap(skip ? old.SkipTurnButtonClicked : old.ResignButtonClicked);
        }
    }

    // The player goes home, as a tap does once input is on and the game over's intro is done (its back button waits
    // for it); the game modes section home shows (its quick game and game modes buttons).
    public static GameModesSection HomeModes()
    {
        Assert.True(Engine.RunUntil(() => !(PSScreenManager.GetTopMostBaseScreen() is GameOverScreenV2 over) || !Field<bool>(over, "_isGameOverAnimInProgress"), 900));
        Tap(() => UIController.instance.ShowHomeScreen());
        Engine.Run(10);
        return Assert.IsType<HomeScreenV2>(FirstScene.Current).GetComponentInChildren<GameModesSection>(false);
    }

    // A quick game as the home screen's quick game button (GameModesSection) starts it.
    public static MultiPlayerGame QuickGame()
    {
        LeaveTutorial();
        PastFtueGames();
        // The letter bag draws from the started game's own tile data, not from one a rules test put in the static.
        LetterBag.tileDrawScriptableObject = null;
        var modes = HomeModes();
        // Unclaimed, the board would show it after the player's move.
        ClaimDailyLogin();
        modes.QuickGameButtonClicked();
        Engine.Run(60);
        return StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
    }
}

// The game keeps its managers in statics for the whole process (a second start finds the first one's
// jobs still subscribed), so these tests share one game, started as the Player starts it, and run together.
[CollectionDefinition(Name)]
public class StartedGame : ICollectionFixture<StartedGame>
{
    public const string Name = "Started game";

    public StartedGame()
    {
        World.Start();
        Assert.True(Engine.RunUntil(() => PSGameManager.gameManager.AllEntitiesRead, 600));
        Engine.Run(30);
    }
}

// A returning player's game: the Player's first start (a new player's, in a process of its own) leaves its data
// folder, and the game starts here again on it, as the app's next start.
[CollectionDefinition(Name)]
public class ReturningGame : ICollectionFixture<ReturningGame>
{
    public const string Name = "Returning game";

    public ReturningGame()
    {
        string data = World.Fresh();
        World.RunPlayer(data);
        FirstScene.Start(data);
        Assert.True(Engine.RunUntil(() => PSGameManager.gameManager.AllEntitiesRead, 600));
    }
}
