using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
    // The Player as the README starts it, in its own process, on the given data folder.
    static (int code, string log) RunPlayer(string data)
    {
        var player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
        var run = Process.Start(new ProcessStartInfo("dotnet", $"\"{player}\" \"{data}\" 3000") { RedirectStandardOutput = true, RedirectStandardError = true });
        var log = run.StandardOutput.ReadToEndAsync();
        run.StandardError.ReadToEnd();
        run.WaitForExit();
        return (run.ExitCode, log.Result);
    }

    // A new user's first start, then the next start with the same data folder.
    static readonly Lazy<((int code, string log) first, (int code, string log) second)> s_twoStarts = new Lazy<((int, string), (int, string))>(() =>
    {
        var data = Path.Combine(Path.GetTempPath(), "wordgame-start-" + Guid.NewGuid().ToString("N"));
        var first = RunPlayer(data);
        return (first, RunPlayer(data));
    });

    // A new user goes from the splash to login and the tutorial game; the next start with the same data reads
    // every saved file back and lands home.
    [Fact]
    public void NewUserGetsLoginAndTutorialThenReturnsToHome()
    {
        var (first, second) = s_twoStarts.Value;
        Assert.Contains("screen shown: SplashScreen", first.log);
        Assert.Contains("screen shown: LoginScreen", first.log);
        Assert.Contains("screen shown: GameboardFtueScreenV2", first.log);
        Assert.Contains("\"c\":\"user\",\"a\":\"login2\"", first.log);

        Assert.Equal(0, second.code);
        Assert.Contains("screen shown: HomeScreenV2", second.log);
        Assert.DoesNotContain("screen shown: LoginScreen", second.log);
        Assert.DoesNotContain("Issue in job read", second.log);
        // The returning user's start creates the tutorial's other FTUE games, on the second and third fixed boards.
        var started = second.log.Split('\n').Where(l => l.StartsWith("Sending request {\"a\":\"startV2\"") && l.Contains("ftueGame\\\":\\\"True"));
        Assert.Contains(started, l => l.Contains("%BOT%^2") && l.Contains("Gb2"));
        Assert.Contains(started, l => l.Contains("%BOT%^3") && l.Contains("Gb3"));
    }

    // The game the first start left (the one the tutorial's exit starts, against its bot %BOT%^1) is on the home
    // screen's list on the next start.
    [Fact]
    public void ReturningPlayersSavedGameIsListedOnTheNextStart()
    {
        var listed = s_twoStarts.Value.second.log.Split('\n').Single(l => l.StartsWith("Player: home lists games:"));
        Assert.Contains("%BOT%^1_", listed);
    }
}
