/*
 * Turns Unity's pause callbacks into static paused, resumed, started and session-change events,
 * and records pause and resume timestamps in PlayerPrefs. Awake subscribes this instance's
 * handlers. Pausing stores a pause time and clears visibility, while start and resume store a
 * resume time and set visibility. On unpause, the time since the stored pause is compared with the
 * stored session length to decide whether a new session began.
 */
using UnityEngine;
using System;

public class PSAppLifecycleEvents : MonoBehaviour
{
    private const string SESSION_TIME_KEY = "SESSION_TIME";
    private const string APP_PAUSE_TIME = "APP_PAUSE";
    private const string APP_RESUME_TIME = "APP_RESUME";

    /// <summary>
    /// Set by the most recent Awake.
    /// </summary>
    public static PSAppLifecycleEvents instance { get; private set; }
    public static Action SessionChangeEvent;
    public static Action OnApplicationResumed;
    public static Action OnApplicationPaused;
    public static Action OnApplicationStarted;

    private bool appVisible;
    private long lastAppResumeTime;

    public static void RaiseOnSessionChangeEvent()
    {
        SessionChangeEvent?.Invoke();
    }

    public static void RaiseOnApplicationResumed()
    {
        OnApplicationResumed?.Invoke();
    }

    public static void RaiseOnApplicationPaused()
    {
        OnApplicationPaused?.Invoke();
    }

    public static void RaiseOnApplicationStarted()
    {
        OnApplicationStarted?.Invoke();
    }

    public bool AppVisible => appVisible;

    private void Awake()
    {
        instance = this;
        // The events are static, so these subscriptions are removed in OnDestroy to keep a
        // destroyed instance from being called.
        OnApplicationPaused += SetLastPauseTimeStamp;
        OnApplicationResumed += SetAppResumeTimeStamp;
        OnApplicationStarted += SetAppResumeTimeStamp;
        OnApplicationStarted += SetAppVisibleTrue;
        OnApplicationResumed += SetAppVisibleTrue;
        OnApplicationPaused += SetAppVisibleFalse;
    }

    private void OnDestroy()
    {
        OnApplicationPaused -= SetLastPauseTimeStamp;
        OnApplicationResumed -= SetAppResumeTimeStamp;
        OnApplicationStarted -= SetAppResumeTimeStamp;
        OnApplicationStarted -= SetAppVisibleTrue;
        OnApplicationResumed -= SetAppVisibleTrue;
        OnApplicationPaused -= SetAppVisibleFalse;
    }

    private void SetAppVisibleTrue()
    {
        appVisible = true;
        // A non-zero value is how OnApplicationPause tells a resume from the first start.
        lastAppResumeTime = PSUtil.GetCurrentTimestamp();
    }

    private void SetAppVisibleFalse()
    {
        appVisible = false;
    }

    /// <summary>
    /// The stored session length is compared in OnApplicationPause against the gap between local
    /// timestamps.
    /// </summary>
    public void SetSessionTime(int sessionTimeFromGame)
    {
        PlayerPrefs.SetInt(SESSION_TIME_KEY, sessionTimeFromGame);
        PlayerPrefs.Save();
    }

    private int GetSessionTime()
    {
        if (PlayerPrefs.HasKey(SESSION_TIME_KEY))
            return PlayerPrefs.GetInt(SESSION_TIME_KEY);

        return 0;
    }

    /// <summary>
    /// Returns 0 when no pause was stored or the stored text does not parse.
    /// </summary>
    public long GetLastPauseTimeStamp()
    {
        long lastPauseTime = 0;
        if (PlayerPrefs.HasKey(APP_PAUSE_TIME))
        {
            string lastPauseTimeString = PlayerPrefs.GetString(APP_PAUSE_TIME);
            long.TryParse(lastPauseTimeString, out lastPauseTime);
        }
        return lastPauseTime;
    }

    private void SetAppResumeTimeStamp()
    {
        PlayerPrefs.SetString(APP_RESUME_TIME, PSUtil.GetCurrentLocalTimestamp().ToString());
        PlayerPrefs.Save();
    }

    public long GetAppResumeTimeStamp()
    {
        long appResumeTime = 0;
        if (PlayerPrefs.HasKey(APP_RESUME_TIME))
        {
            string appResumeTimeString = PlayerPrefs.GetString(APP_RESUME_TIME);
            long.TryParse(appResumeTimeString, out appResumeTime);
        }
        return appResumeTime;
    }

    private void SetLastPauseTimeStamp()
    {
        PlayerPrefs.SetString(APP_PAUSE_TIME, PSUtil.GetCurrentLocalTimestamp().ToString());
        PlayerPrefs.Save();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            //app pause
            RaiseOnApplicationPaused();
        }
        else
        {
            // Example: with session length 300, a pause at 1000 and a resume at 1400, the gap is
            // 400 > 300, so a session change is raised. With no stored pause or length, both read
            // as 0, and any positive gap counts.
            if ((PSUtil.GetCurrentLocalTimestamp() - GetLastPauseTimeStamp() > GetSessionTime()))
            {
                RaiseOnSessionChangeEvent();
            }

            // The session check runs before the resume or start handlers, and the first unpause
            // this instance sees raises Started.
            if (lastAppResumeTime > 0)
            {
                RaiseOnApplicationResumed();
            }
            else
            {
                RaiseOnApplicationStarted();
            }
        }
    }
}
