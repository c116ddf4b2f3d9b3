using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[Collection(StartedGame.Name)]
public class TutorialTests
{
    static GameboardFtueScreenV2 Board => (GameboardFtueScreenV2)FirstScene.Current;

    // The tutorial's prompt with the given dialogue is up and the tiles answer taps again.
    static void Prompted(string dialogue) => Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is OnboardingFtueInstructionsPopup popup
        && popup.GetComponentsInChildren<FtueDialogue>().Last().name.StartsWith(dialogue) && FtueUiTile.AllowMovement, 900));

    // The player taps the letters in the tile area, one after another.
    static void Tap(string letters)
    {
        foreach (char c in letters)
        {
            Board.GetComponentsInChildren<FtueUiTile>().First(t => t.Ch == c.ToString() && t.TileRackSlot == null).OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Run(20);
        }
    }

    static string TilesOn(string row) => string.Concat(Board.GetComponentsInChildren<GridRow>(true).Single(r => r.name == row).GridBoardTile
        .Select(t => t.GetComponentsInChildren<TMP_Text>(true).First(x => x.name == "letterText").text));

    // A new player's guest name made of a swear word and another word is refused (the popup stays up, nobody is logged
    // in); the player goes on as "Guest"; the tutorial's start screen shows once, over the board before the first
    // prompt, and closes by itself; the player plays the tutorial as its prompts ask: WISE from the rack and its row's
    // score button (PlayWordTapped), THIN, the swap button that deals the K, THINK on its row, then a word of their own
    // on the last row. The bot answers each round, the coins intro grants the coins, and the outro's next game button
    // starts the first game against the tutorial's bot. A privacy law applies where the device is: the policy popup is
    // up over the first game, and the player closes the game with it unanswered. The next start's home asks through
    // its popup list, with the policy's text and its link, and the player (the Player's run) accepts, which records
    // the accepted version; a later start asks no more.
    [Fact]
    public void NewPlayerPlaysTheTutorialToTheFirstGame()
    {
        GameServerHost.Server.PrivacyLaw = "gdpr";
        Assert.True(Engine.RunUntil(() => { if (!(PSScreenManager.GetTopMostBaseScreen() is AnonymousLogin)) NewPlayer.Act(); return PSScreenManager.GetTopMostBaseScreen() is AnonymousLogin; }, 3000));
        var guest = (AnonymousLogin)PSScreenManager.GetTopMostBaseScreen();
        World.Field<WELREREN.WELRERENInputField>(guest, "inputField").text = "Damn Fool";
        guest.InputValueChanged();
        guest.Login();
        Engine.Run(30);
        Assert.False(UserWrapper.loginDone);
        Assert.Same(guest, PSScreenManager.GetTopMostBaseScreen());
        World.SignInToTutorial();
        int coins = Economy.Instance.TotalCoins;
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is FtueGameStartScreen, 300));
        var start = PSScreenManager.GetTopMostBaseScreen();
        Assert.True(Engine.RunUntil(() => !start, 300));
        Assert.Equal(0, OnboardingFtueManager.GetCurrentRoundNumber());
        Prompted("step1Screen2");
        Tap("WISE");
        Prompted("step1Screen5");
        Board.PlayWordTapped(1);
        Prompted("step2Screen7");
        Tap("THIN");
        Prompted("step2Screen8");
        Board.SwapButtonClicked();
        Prompted("step2Screen9");
        Tap("K");
        Prompted("step2Screen10");
        Board.PlayWordTapped(2);
        Assert.True(Engine.RunUntil(() => OnboardingFtueManager.GetCurrentRoundNumber() == 3 && PSScreenManager.GetTopMostBaseScreen() is GameboardFtueScreenV2, 1200));
        Tap("OWL");
        Board.PlayWordTapped(0);
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is FtueGameOverScreen, 900));

        Assert.Equal(new[] { "OWL", "WISE", "THINK" }, new[] { "UserRow0", "UserRow1", "UserRow2" }.Select(TilesOn));
        Assert.Equal(new[] { "LOT", "EASY", "GREAT" }, new[] { "OppRow0", "OppRow1", "OppRow2" }.Select(TilesOn));
        Assert.Equal(coins + Economy.INITIAL_COIN_GRANT, Economy.Instance.TotalCoins);

        ((FtueGameOverScreen)PSScreenManager.GetTopMostBaseScreen()).NextGameButtonClicked();
        Assert.True(Engine.RunUntil(() => FirstScene.Current is GameboardScreen, 300));
        Assert.True(FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING));
        Assert.True(World.FirstGameStarted());

        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is PrivacyPolicyPopupNew, 300));
        var policy = (PrivacyPolicyPopupNew)PSScreenManager.GetTopMostBaseScreen();
        policy.HardwareBackButtonPressed();
        Engine.Run(30);
        Assert.Same(policy, PSScreenManager.GetTopMostBaseScreen());
        Assert.True(World.Tracked(":ftue:step_1:screen_1:view:"));
        Assert.Single(GameServerHost.Server.Tracked, r => r.Contains(":ftue:step_1:screen_1:view:"));

        try
        {
            System.Environment.SetEnvironmentVariable("WORDGAME_PRIVACY_LAW", "gdpr");
            string next = World.RunPlayer(Application.persistentDataPath);
            Assert.Contains("reads: By clicking ACCEPT", next);
            Assert.Contains("Application.OpenURL: https://privacy-policy.example/privacy", next);
            Assert.Contains("taps accept privacy policy", next);
            Assert.Contains("\"ppav\":\"1\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "ccpa_v3.json")));
            Assert.DoesNotContain("taps accept privacy policy", World.RunPlayer(Application.persistentDataPath));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("WORDGAME_PRIVACY_LAW", null);
        }
    }
}
