/*
 * Shows a local notification's class name and time-box type, and mirrors a toggle onto the
 * notification's debug global-condition flag.
 */
using Library.LocalNotifications;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugLocalNotificationsPanel : MonoBehaviour
{
    [SerializeField]
    private WELRERENText _localNotifName = null;
    [SerializeField]
    private WELRERENText _notifTimeBoxType = null;
    [SerializeField]
    private Toggle _globalCondition = null;
    
    BaseLocalNotif _notif;

    public void Init(BaseLocalNotif notif)
    {
        _notif = notif;
        _localNotifName.text = notif.GetType().Name;
        _notifTimeBoxType.text = notif.NotifTimeBoxType.ToString();
        _globalCondition.isOn = notif.GlobalConditionForDebug;
    }

    public void OnToggleChanged()
    {
        // Needs Init to have run first, because until then _notif is null. Writes straight onto
        // the object passed to Init.
        _notif.GlobalConditionForDebug = _globalCondition.isOn;
    }
}
