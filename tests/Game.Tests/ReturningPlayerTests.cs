using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[Collection(ReturningGame.Name)]
public class ReturningPlayerTests
{

    // The hunt's card on the game modes screen, from home: its play button.
    static void PlayHunt()
    {
        World.HomeModes().GameModesButtonClicked();
        Engine.Run(30);
        FirstScene.Current.GetComponentInChildren<GameModeCardDBH>(false).PlayButtonClicked();
        Assert.True(Engine.RunUntil(() => FirstScene.Current is DbhGameboardScreen, 600));
    }

    // A new player's first start reads its content before it has a sync id, so it asks for no hunt config; the next
    // start asks for it once its content is read, keeps the config the server serves (newer than the game's own,
    // version 0 with no racks) and takes the day's rack from it. The game asks for no config again while it keeps
    // racks: the player, past the hunt's tutorial (a word played, then the hint), comes back the next day and starts
    // that day's hunt on that day's rack of the kept config; the word of the day is that day's too.
    [Fact]
    public void NextStartTakesTheHuntsDayRackFromTheServedConfig()
    {
        Assert.True(Engine.RunUntil(() => FirstScene.Current is HomeScreenV2, 600));
        Engine.Run(30);
        var config = World.Field<DbhDataManager.DbhConfigData>(DbhDataManager.instance, "_dbhConfigData");
        string today = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).ToString("dd-MM-yyyy");
        Assert.True(config.version > 0);
        Assert.Equal(config.rackList[today], World.Field<string>(DbhDataManager.instance, "_rackToPlay"));

        PlayHunt();
        var game = DbhDataManager.instance.DbhSpGame;
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is DBHFtueStep1Popup, 300));
        DailyModesTests.TapLetters(game.HintDictionary[5][0]);
        GameObject.Find("row" + game.GridData.First(r => r.Value.Count == 5).Key + "score").GetComponent<DbhScoreSlot>().PlayWord();
        Assert.True(Engine.RunUntil(() => DbhTileRack.instance.GetActiveTileRackSlots().Count == 0 && PSScreenManager.GetTopMostBaseScreen() is DBHFtueStep3Popup, 300));
        Object.FindObjectOfType<DbhHintButton>().HintButtonCLicked();
        Assert.True(Engine.RunUntil(() => FTUEManager.Instance.isFTUEPlayed(DbhDataManager.FTUE_DAILY_BINGO_HUNT), 300));

        // The server names a hunt by the second of its own clock, which the device's offset does not move: the day's
        // hunt lasts longer than that second, so the next day's gets an id of its own.
        System.Threading.Thread.Sleep(1000);
        Engine.SendApplicationPause(true);
        PSUtil.TimeOffSet += PSConstants.SECONDS_IN_DAY;
        Engine.SendApplicationPause(false);
        Engine.Run(60);
        var day = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        PlayHunt();
        string id = DbhDataManager.instance.DbhSpGame.GameId;
        Assert.NotEqual(game.GameId, id);
        Assert.Equal(config.rackList[day.ToString("dd-MM-yyyy")], (string)GameServerHost.Server.DailyBingoHuntGames[id]["Rack"]);
        Assert.Equal(WotdDataManager.instance.GetWOTDStringForADate(day), WotdDataManager.instance.WOTD.Word, ignoreCase: true);
        // Today again, and home, for the other test of this process.
        PSUtil.TimeOffSet -= PSConstants.SECONDS_IN_DAY;
        World.HomeModes();
    }

    // The next start's server holds what the first start's server was sent: the player opens the first start's game
    // against the tutorial's bot and resigns it; the server keeps the game over, and its answer is taken by the game.
    [Fact]
    public void FirstStartsGameResignedOnTheNextStartIsAnswered()
    {
        Assert.True(Engine.RunUntil(() => FirstScene.Current is HomeScreenV2, 600));
        Engine.Run(30);
        var game = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList().Single(g => g.GameId.Contains("%BOT%^1_"));
        GameEvents.RaiseOnMultiplayerGameClicked(game);
        Engine.Run(60);
        World.ResignOnBoard();
        Engine.Run(120);
        Assert.Equal("True", (string)GameServerHost.Server.Games[game.GameId]["go"]);
        Assert.False(game.IsSyncInProgress);
        // Home again for the other test of this process.
        World.HomeModes();
    }
}
