/*
 * Routes in-game notification requests from GameEvents to one of four panels and keeps at most one
 * notification visible at a time. A request is dropped while notifications are disabled (Internet
 * ones excepted) or while one is already in view. While storing is on, the first request is held
 * and replayed when storing is turned off. The in-view flag is set here when a panel starts and
 * cleared through the static onInGameNotifClosed event, which panels and the slider raise.
 */
using WellaLor;
using StateMachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InGameNotifController : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private InGameNotifPanel commonNotifPanel = null;
    [SerializeField] private InGameNotifPanel errorAndInternetNotifPanel = null;
    [SerializeField] private InGameNotifPanel questCenterNotifPanel = null;
    [SerializeField] private InGameNotifPanel leaderboardNotifPanel = null;
    [SerializeField] private RectTransform inGameNotifContainerRt = null;
    [SerializeField] private InGameNotifSliderController inGameNotifSliderController = default;
    /// <summary>
    /// True from a panel's start until a closed event arrives; requests in between are ignored.
    /// </summary>
    private bool isInGameNotifInView = false;
    private bool areInGameNotifsEnabled = true;
    private bool areInGameNotifsStored = false;
    /// <summary>
    /// Holds at most one request, captured as a closure together with all its arguments.
    /// </summary>
    private System.Action storedInGameNotif;

    public delegate void OnInGameNotifClosed(bool isNotifInView);

    /// <summary>
    /// Static, so panels and the slider can report a close without holding a reference; each
    /// controller subscribes in Awake and unsubscribes in OnDestroy.
    /// </summary>
    public static OnInGameNotifClosed onInGameNotifClosed;

    public static void RaiseOnInGameNotifClosed(bool isNotifInView)
    {
        onInGameNotifClosed?.Invoke(isNotifInView);
    }

    private static System.Action<bool> onStoreInGameNotifs;

    /// <summary>
    /// With true, a notification requested meanwhile is held instead of shown; with false, the
    /// first one held is shown.
    /// </summary>
    public static void RaiseOnStoreInGameNotifs(bool store)
    {
        onStoreInGameNotifs?.Invoke(store);
    }

    /// <summary>
    /// The held request is taken out before it is invoked, so the replayed call finds storing off
    /// and an empty slot and goes through normally. Turning storing on also discards any request
    /// already held.
    /// </summary>
    private void StoreInGameNotifs(bool store)
    {
        areInGameNotifsStored = store;
        System.Action held = storedInGameNotif;
        storedInGameNotif = null;
        if (!store)
        {
            held?.Invoke();
        }
    }

    private void Awake()
    {
        onStoreInGameNotifs += StoreInGameNotifs;
        GameEvents.onInGameNotifTrigger += TriggerIngameNotif;
        GameEvents.OnToggleInGameNotifs += ToggleInGameNotifs;
        onInGameNotifClosed += SetInGameNotifValue;
    }

    private void SetInGameNotifValue(bool isNoitfInView)
    {
        isInGameNotifInView = isNoitfInView;
    }
    
    private void TriggerIngameNotif(InGameNotifType inGameNotifType,  string notifText = "" ,UnityAction onIngameNotifClicked = null , ProfileData profileData = null, bool isInGameNotifForCurrGame = false)
    {
        // Internet notifications get through even when notifications are toggled off.
        if (!areInGameNotifsEnabled && inGameNotifType != InGameNotifType.Internet)
        {
            return;
        }
        
        if (areInGameNotifsStored)
        {
            // Later requests that arrive while one is held are dropped, so the earliest request
            // wins.
            if (storedInGameNotif == null)
                storedInGameNotif = () => TriggerIngameNotif(inGameNotifType, notifText, onIngameNotifClicked, profileData, isInGameNotifForCurrGame);
            return;
        }

        if (isInGameNotifInView)
        {
            return;
        }
        // Marked in view before a panel is chosen, and the swipe slider is recentred for the new
        // notification.
        isInGameNotifInView = true;
        inGameNotifSliderController.Init();

        InGameNotifPanel notifTypeToTrigger = null;
        // Nudge, chat and move share the common panel; internet and error share one panel whose
        // icon depends on the type.
        switch (inGameNotifType)
        {
            case InGameNotifType.Nudge:
            case InGameNotifType.Chat:
            case InGameNotifType.Move:
                notifTypeToTrigger = commonNotifPanel;
                break;
            case InGameNotifType.Internet:
            case InGameNotifType.Error:
                notifTypeToTrigger = errorAndInternetNotifPanel;
                break;
            case InGameNotifType.QCTaskComplete:
                notifTypeToTrigger = questCenterNotifPanel;
                break;
            case InGameNotifType.LeaderboardComplete:
                notifTypeToTrigger = leaderboardNotifPanel;
                break;
            default:
                PSGameUtil.LoggerError("InGameNotifController", "TriggerIngameNotif",
                    "Issue with ingame notif type passed");
                break;
        }

        if (notifTypeToTrigger != null)
        {
            notifTypeToTrigger.Init(inGameNotifType, notifText, inGameNotifContainerRt, onIngameNotifClicked, profileData, isInGameNotifForCurrGame);
        }
    }

    private void ToggleInGameNotifs(bool enableInGameNotifs)
    {
        areInGameNotifsEnabled = enableInGameNotifs;
    }

    private void OnDestroy()
    {
        onStoreInGameNotifs -= StoreInGameNotifs;
        GameEvents.onInGameNotifTrigger -= TriggerIngameNotif;
        GameEvents.OnToggleInGameNotifs -= ToggleInGameNotifs;
        onInGameNotifClosed -= SetInGameNotifValue;
    }
}
