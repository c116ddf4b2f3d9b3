using System;
using System.Linq;
using Library.LocalNotifications;
using Unity.Notifications.Android;
using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class NotificationTests
{
    // As ChatManager schedules a bot's chat message: handed to the device at once, on the chat channel.
    static ScheduledAndroidNotification ScheduleBotChat(int id, int minutesAhead)
    {
        LocalNotificationsV2.Instance.ScheduleLocalNotif(new BotChatNotif(id, minutesAhead, "Bot : Your move!", "bot-1", "Your move!", "Bot"), true);
        return AndroidNotificationCenter.GetNotifications().SingleOrDefault(n => n.Id == id);
    }

    [Fact]
    public void BotChatMessageIsScheduledMinutesAheadWithItsText()
    {
        var sent = ScheduleBotChat(-44, 40);

        Assert.NotNull(sent);
        Assert.Equal("WordBingoChannel1", sent.ChannelId);
        Assert.Equal("New Message!", sent.Notification.Title);
        Assert.Equal("Bot : Your move!", sent.Notification.Text);
        Assert.InRange((sent.Notification.FireTime - DateTime.Now).TotalMinutes, 39, 40.1);
    }

    // With the server's notif_opts on, leaving the app hands the batch the game computes (welcome bonus, your turn...)
    // to the device, each at its time ahead; coming back cancels them.
    [Fact]
    public void LeavingTheAppSchedulesTheDaysNotificationsAndComingBackCancelsThem()
    {
        Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return UserWrapper.loginDone && Experiments.NotificationsOpts == 2; }, 3000));
        // Away.
        Engine.SendApplicationPause(true);
        var scheduled = AndroidNotificationCenter.GetNotifications();
        Assert.NotEmpty(scheduled);
        Assert.All(scheduled, n => Assert.True(n.Notification.FireTime > DateTime.Now));
        Engine.SendApplicationPause(false);
        Assert.Empty(AndroidNotificationCenter.GetNotifications());
    }

    // A notification whose time is not ahead of now is dropped.
    [Fact]
    public void NotificationDueNowIsNotScheduled()
    {
        Assert.Null(ScheduleBotChat(-45, 0));
    }
}
