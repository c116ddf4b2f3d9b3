using System;
using System.IO;
using System.Linq;
using Google.Play.AppUpdate;
using UnityEngine;
using Xunit;

public class StartTests
{
    // A new user's first start, then the next start with the same data folder.
    static readonly Lazy<(string first, string second)> s_twoStarts = new Lazy<(string, string)>(() =>
    {
        var data = Path.Combine(Path.GetTempPath(), "wordgame-start-" + Guid.NewGuid().ToString("N"));
        var first = World.RunPlayer(data);
        return (first, World.RunPlayer(data));
    });

    // A new user goes from the splash to login and the tutorial game; the next start with the same data reads
    // every saved file back and lands home.
    [Fact]
    public void NewUserGetsLoginAndTutorialThenReturnsToHome()
    {
        var (first, second) = s_twoStarts.Value;
        Assert.Contains("screen shown: SplashScreen", first);
        Assert.Contains("screen shown: LoginScreen", first);
        Assert.Contains("screen shown: GameboardFtueScreenV2", first);
        Assert.Contains("\"c\":\"user\",\"a\":\"login2\"", first);

        Assert.Contains("Player: home screen shown", second);
        Assert.Contains("screen shown: HomeScreenV2", second);
        Assert.DoesNotContain("screen shown: LoginScreen", second);
        Assert.DoesNotContain("Issue in job read", second);
        // The returning user's start creates the tutorial's other FTUE games, on the second and third fixed boards.
        var started = second.Split('\n').Where(l => l.StartsWith("Sending request {\"a\":\"startV2\"") && l.Contains("ftueGame\\\":\\\"True"));
        Assert.Contains(started, l => l.Contains("%BOT%^2") && l.Contains("Gb2"));
        Assert.Contains(started, l => l.Contains("%BOT%^3") && l.Contains("Gb3"));
    }

    // The game the first start left (the one the tutorial's exit starts, against its bot %BOT%^1) is on the home
    // screen's list on the next start.
    [Fact]
    public void ReturningPlayersSavedGameIsListedOnTheNextStart()
    {
        var listed = s_twoStarts.Value.second.Split('\n').Single(l => l.StartsWith("Player: home lists games:"));
        Assert.Contains("%BOT%^1_", listed);
    }

    // An update downloaded in an earlier session: the game's start asks the store to install it (the install's
    // dialog is tracked), and the install succeeds (the game logs no install error once it has the answer).
    [Fact]
    public void DownloadedUpdateIsInstalledAtStart()
    {
        var (output, errors, console, consoleErrors) = (new StringWriter(), new StringWriter(), Console.Out, Console.Error);
        AppUpdateTestHooks.SetUpdateStatus(AppUpdateStatus.Downloaded);
        Console.SetOut(output);
        Console.SetError(errors);
        try
        {
            World.Start();
            Assert.True(World.Tracked(":native_immediate_update:view:"));
            Assert.True(Engine.RunUntil(() => output.ToString().Contains("app installation successfull"), 60));
            Assert.DoesNotContain("Error in installing update", errors.ToString());
        }
        finally
        {
            Console.SetOut(console);
            Console.SetError(consoleErrors);
            AppUpdateTestHooks.SetUpdateStatus(AppUpdateStatus.Unknown);
        }
    }
}
