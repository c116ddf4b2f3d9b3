/*
 * Describes a chat notification from a bot opponent. Its id, delay, texts and opponent fields are
 * fixed at construction and read back by the BaseLocalNotif overrides. GetExtraData packs those
 * fields plus the bot's picture into JSON, and GetScheduleTime places the notification a set
 * number of minutes after now. ScheduleDebugNotif instead overwrites every field from the first
 * your-move game, so a debug notification needs no constructor data.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Text;

public class BotChatNotif : BaseLocalNotif
{
    private int _notifId;
    private int _minutestoAdd;
    private string _message;
    private string _oppSyncId;
    private string _chatMessage;
    private string _oppName;

    public BotChatNotif(int notifId, int minutesToAdd, string message, string oppSyncId, string chatMessage, string oppName)
    {
        _notifId = notifId;
        _minutestoAdd = minutesToAdd;
        _message = message;
        _oppSyncId = oppSyncId;
        _chatMessage = chatMessage;
        _oppName = oppName;
    }

    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    public override string GetTitleText()
    {
        string title = "New Message!";
        // When Experiments.NotificationsOptsV2 is 1, the title becomes the opponent name followed
        // by " sent you a message"; any other value keeps the fixed title.
        if (Experiments.NotificationsOptsV2 == 1)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_oppName);
            sb.Append(" sent you a message");
            title = sb.ToString();
        }
        return title;
    }

    public override string GetSubTitleText()
    {
        return _message;
    }

    public override int GetNotifId()
    {
        return _notifId;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.chat;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel1;
    }

    public override JObject GetExtraData()
    {
        JObject jsonData = new JObject();
        jsonData.Add("notifType", LocalNotifType.chat.ToString());
        jsonData.Add("oppSyncId", _oppSyncId);
        jsonData.Add("message", _message);
        jsonData.Add("notifId", _notifId);
        jsonData.Add("chatMessage", _chatMessage);
        Stat botImageStat = Stat.GetMultiBotInfo(_oppSyncId);
        // botPic stays an empty string when Stat.GetMultiBotInfo finds no entry for the opponent,
        // so the key is always present in the JSON.
        string botImage = String.Empty;
        if (botImageStat != null)
        {
            botImage = botImageStat.botImageBase64String;
        }
        jsonData.Add("botPic", botImage);
        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        // Starts from PSUtil's current timestamp rather than DateTime.Now; with _minutestoAdd of 5
        // the result is five minutes past that moment.
        DateTime scheduleTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        scheduleTime = scheduleTime.AddMinutes(_minutestoAdd);
        return scheduleTime;
    }

    public override void Initialize()
    {

    }

    public override bool ScheduleDebugNotif()
    {
        var gamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        // Returns false with no field touched when there is no your-move game to borrow opponent
        // data from.
        if (gamesList.Count == 0)
        {
            return false;
        }

        _notifId = (int)LocalNotifScheduler.LocalNotifIds.Chat;
        _minutestoAdd = 1;
        _message = "This is debug chat notification";
        _oppSyncId = gamesList[0].GetOpponentRefId();
        _chatMessage = "This is debug chat notification";
        _oppName = gamesList[0].GetOpponentName();
        return true;
    }
}
