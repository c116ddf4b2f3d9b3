/*
 * Drives the game's screen manager through its static entry points, showing two screens and going
 * back, and after each step checks which screen has focus, whether the replaced screen was
 * destroyed, and the types recorded in the screen history.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs tests in one collection one at a time, so they share the manager's static instance
/// and history without overlapping.
/// </summary>
[Collection(StartedGame.Name)]
public class ScreenFlowTests
{
    // Showing a screen by type opens it on top of the history; a second one hides the first; back returns to it.
    [Fact]
    public void ShownScreensStackUpAndBackReturnsToThePreviousOne()
    {
        var questCenter = PSScreenManager.ShowScreen<QuestCenterScreen>();
        Assert.NotNull(questCenter);
        Assert.Same(questCenter, PSScreenManager._instance.Focus);
        Assert.True(questCenter.gameObject.activeInHierarchy);
        Assert.Equal(typeof(QuestCenterScreen), PSScreenManager.ScreenHistory.Last().ScreenType);

        var login = PSScreenManager.ShowScreen<LoginScreen>();
        Engine.Run(60);
        Assert.Same(login, PSScreenManager._instance.Focus);
        // Unity's overloaded == reports a destroyed object as null even though the reference is
        // still set, which Assert.Null would not detect.
        Assert.True(questCenter == null);
        // Only the last two entries are compared, because other tests using the same started game
        // may already have added earlier ones.
        Assert.Equal(new[] { typeof(QuestCenterScreen), typeof(LoginScreen) },
            PSScreenManager.ScreenHistory.Skip(PSScreenManager.ScreenHistory.Count - 2).Select(e => e.ScreenType));

        PSScreenManager._instance.GoBackOnStack(login);
        Engine.Run(60);
        // IsType is used instead of Same because the earlier instance was destroyed, so going back
        // focuses a new QuestCenterScreen.
        Assert.IsType<QuestCenterScreen>(PSScreenManager._instance.Focus);
        Assert.True(login == null);
        Assert.Equal(typeof(QuestCenterScreen), PSScreenManager.ScreenHistory.Last().ScreenType);
    }
}
