using System;
using System.Collections.Generic;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;

/// <summary>
/// The first local-notification path (used while the NotificationsOpts experiment is not 2): bot
/// turn and game-over reminders sent straight to LocalNotificationManager, and the handling of a
/// tapped or delivered local notification, whose data is the notification's extra data.
/// </summary>
public class LocalNotifs
{
    public const string PLAYERPREF_MPBOT_START = "MPBOT_START";
    private const string BOT_GAME_START_NOTIF_TYPE = "MP_BOT_GAME_START";

    private static LocalNotifs _instance;
    private string _storedLocalNotifClickInfo;

    public static LocalNotifs Instance
    {
        get
        {
            if (_instance == null)
                _instance = new LocalNotifs();
            return _instance;
        }
    }

    /// <summary>
    /// True while a tap that arrived before the game finished loading waits to be handled.
    /// </summary>
    public bool IsLocalNotifClickToBeProcessed => !string.IsNullOrEmpty(_storedLocalNotifClickInfo);

    /// <summary>
    /// LocalNotificationManager always registers the numbered channels next to the default one.
    /// </summary>
    public bool IsNotifChannelingEnabled()
    {
        return true;
    }

    public void ScheduleBotTurnNotif(MultiPlayerGame game)
    {
        if (game == null)
            return;
        var notif = new BotTurnNotif(game, true);
        if (notif.CheckRequirements())
        {
            LocalNotificationsV2.Instance.ScheduleLocalNotif(notif, true);
        }
    }

    public void ScheduleGameOverNotif(MultiPlayerGame game, bool lastBotTurn = false)
    {
        if (game == null)
            return;
        var notif = new BotGameOverNotif(game, lastBotTurn);
        if (notif.CheckRequirements())
        {
            LocalNotificationsV2.Instance.ScheduleLocalNotif(notif, true);
        }
    }

    /// <summary>
    /// Cancels the turn reminder of this game, when one was given an id.
    /// </summary>
    public void CheckAndCancelBotTurnNotif(MultiPlayerGame game)
    {
        if (game == null || LocalNotificationManager.instance == null)
            return;
        int notifId = NotifIdGenerator.Instance.GetNotifIdIfExists(game.GameId, NotifIdGenerator.MpGameNotifType.Move);
        if (notifId != 0)
        {
            LocalNotificationManager.instance.CancelNotification(notifId);
        }
    }

    /// <summary>
    /// A local notification delivered while the game runs: it is tracked, nothing is opened.
    /// </summary>
    public void HandleLocalNotifFromNative(string data)
    {
        JObject notifData = ParseNotifData(data);
        if (notifData == null)
            return;
        Track.TrackCounter("local_notif", "received", GetNotifType(notifData));
    }

    /// <summary>
    /// A tap on a local notification: the notification class of its type handles it; with no such
    /// class the home screen is shown.
    /// </summary>
    public void HandleNotifClick(string data)
    {
        JObject notifData = ParseNotifData(data);
        if (notifData == null)
            return;
        string notifType = GetNotifType(notifData);
        Track.TrackCounter("local_notif", "click", notifType);

        BaseLocalNotif handler = FindNotifForType(notifType);
        if (handler != null)
        {
            handler.HandleNotifClick(notifData);
        }
        else if (UIController.instance != null)
        {
            UIController.instance.ShowHomeScreen();
        }
    }

    public void StoreLocalNotifClickInfo(string data)
    {
        _storedLocalNotifClickInfo = data;
    }

    public void ProcessStoredLocalNotifClickInfoAndShowScreen()
    {
        string data = _storedLocalNotifClickInfo;
        _storedLocalNotifClickInfo = null;
        if (string.IsNullOrEmpty(data))
        {
            if (UIController.instance != null)
                UIController.instance.ShowHomeScreen();
            return;
        }
        HandleNotifClick(data);
    }

    private static JObject ParseNotifData(string data)
    {
        if (string.IsNullOrEmpty(data))
            return null;
        try
        {
            return JObject.Parse(data);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("LocalNotifs", "ParseNotifData", "Bad local notification data: " + data, e);
            return null;
        }
    }

    private static string GetNotifType(JObject notifData)
    {
        JToken token = notifData[LocalNotificationsV2.KEY_NOTIF_TYPE];
        return token != null ? token.ToString() : LocalNotifType.NONE.ToString();
    }

    private static BaseLocalNotif FindNotifForType(string notifType)
    {
        if (notifType == BOT_GAME_START_NOTIF_TYPE)
            return new BotGameStartNotif();

        // The notification classes the scheduler knows, each once: the slot lists and the full
        // set the debug menu builds.
        var candidates = new List<BaseLocalNotif>();
        try
        {
            foreach (List<BaseLocalNotif> list in LocalNotificationsV2.Instance.GetNotifsListsForDebugMenu())
            {
                if (list != null)
                    candidates.AddRange(list);
            }
            candidates.AddRange(LocalNotificationsV2.Instance.GetNotifsListForCheckingUiForDebugMenu());
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("LocalNotifs", "FindNotifForType", "Could not list the notification classes", e);
        }

        foreach (BaseLocalNotif notif in candidates)
        {
            try
            {
                if (notif != null && notif.GetLocalNotifType().ToString() == notifType)
                    return notif;
            }
            catch (Exception)
            {
                // A notification that cannot name its type without its game data is skipped.
            }
        }
        return null;
    }
}
