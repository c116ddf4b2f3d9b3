/*
 * Shows one row per local notification with its full type name. Its button asks the notification
 * to schedule a debug instance and, when that returns true, sends it through
 * LocalNotificationManager; either way it writes a line to the QA log.
 */
using Library.LocalNotifications;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugLocalNotifsUIRevampPanel : MonoBehaviour
{
    [SerializeField]
    private WELRERENText FieldName = null;
    [SerializeField]
    private Button action = null;

    private BaseLocalNotif _notif = null;

    public void Init(BaseLocalNotif notif)
    {
        _notif = notif;
        // ToString gives the namespace-qualified name, where the other notification panel uses the
        // bare Name.
        FieldName.text = notif.GetType().ToString();
        action.onClick.RemoveAllListeners();
        action.onClick.AddListener(OnConfirmClicked);
    }

    public void OnConfirmClicked()
    {
        // The result decides whether anything is sent; false only logs.
        var isSchduled = _notif.ScheduleDebugNotif();
        if (isSchduled)
        {
            PSGameUtil.LoggerUtil("QALogs", _notif.GetType().ToString() + " Scheduled!");
            // Extra data is written as single-line JSON using Newtonsoft's Formatting.None, and
            // the channel id is passed as a string.
            LocalNotificationManager.instance.SendNotification(_notif.GetTitleText(),
                                                               _notif.GetSubTitleText(),
                                                               _notif.GetDebugNotifScheduleTime(), -123,
                                                               _notif.GetExtraData().ToString(Newtonsoft.Json.Formatting.None),
                                                               0, _notif.GetDebugChannelID().ToString());
        }
        else
        {
            PSGameUtil.LoggerUtil("QALogs", _notif.GetType().ToString() + " cannot be scheduled due to certain set of condition not satisfied!");
        }
    }
}
