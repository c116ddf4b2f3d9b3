/*
 * Keeps a seconds-based game clock, fires callbacks at chosen timestamps and every second, counts
 * down registered TextMeshPro labels, and detects calendar day changes. Until server time is
 * fetched (or mock time is on), the clock reads the device timestamp directly. After that, Update
 * advances _curTime by one per accumulated second of frame time. Each tick fires due timestamp
 * events first, then second listeners, then redraws labels. Pause and resume go through
 * OnApplicationPause, which saves or reloads time through PlayerPrefs, and Awake must run before
 * any registration because it creates the event and label dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;

public class TimeManager : MonoBehaviour
{
    private const string DAY_EXTENSION = "d";
    private const string HOUR_EXTENSION = "h";
    private const string MINUTE_EXTENSION = "m";
    private const string SECOND_EXTENSION = "s";
    /// <summary>
    /// Used only by HRSMNoSeparator: this plural form for more than one hour, HOUR_EXTENSION_LONG
    /// for exactly one.
    /// </summary>
    private const string HOURS_EXTENSION = "hrs";
    private const string HOUR_EXTENSION_LONG = "hr";

    /// <summary>
    /// Signature for listeners called once per clock tick, after that tick's timestamp events.
    /// </summary>
    public delegate void OnSecondComplete();

    /// <summary>
    /// Signature for callbacks keyed by a timestamp, fired by CheckAndFireTimeEvents once CurTime
    /// reaches it.
    /// </summary>
    public delegate void OnTimeComplete();

    public enum TimerFormat
    {
        HMS = 0,
        HMSNoExtensions,
        MS,
        MSNoExtensions,
        HM,
        HMNoExtensions,
        HMNoSeperator,
        MM,
        HRSMNoSeparator,
        DHMNoSeperator,
        HMSNoSeperator
    }

    /// <summary>
    /// Settings stored per registered label, fixed at registration; UpdateLabel rebuilds the text
    /// from them on every tick.
    /// </summary>
    private struct LabelUpdateProperties
    {
        public long EndTs {
            get;
            private set;
        }

        public string Prefix {
            get;
            private set;
        }

        public string Suffix {
            get;
            private set;
        }

        public TimerFormat TimerFormat {
            get;
            private set;
        }

        public bool PutSpaceBetweenSeparators {
            get;
            private set;
        }

        public LabelUpdateProperties(long endTs, string prefix, string suffix, TimerFormat timerFormat, bool putSpaceBetweenSeparators)
        {
            EndTs = endTs;
            Prefix = prefix;
            Suffix = suffix;
            TimerFormat = timerFormat;
            PutSpaceBetweenSeparators = putSpaceBetweenSeparators;
        }
    }

    /// <summary>
    /// Holds Time.realtimeSinceStartup at the last pause, so GetPausedTimeSpan can measure how long
    /// the app was away.
    /// </summary>
    private const string PLAYER_PREF_KEY_LAST_PAUSE_REALTIME_SINCE_STARTUP = "LAST_PAUSE_REALTIME_SINCE_STARTUP";
    private const string PLAYER_PREF_KEY_DEVICE_ELAPSED_TIME = "LAST_DEVICE_ELAPSED_TIME";

    public static Action OnServerTimeFetched;

    private const string PLAYERPREF_USE_MOCK = "use_mock_time";

    public static void RaiseOnServerTimeFetched()
    {
        OnServerTimeFetched?.Invoke();
    }

    public bool UseMockTime {
        // Persisted in PlayerPrefs, so the mock setting outlives a restart; a missing key reads as
        // 0, which means off.
        get => PlayerPrefs.GetInt(PLAYERPREF_USE_MOCK) != 0;
        private set => PlayerPrefs.SetInt(PLAYERPREF_USE_MOCK, value ? 1 : 0);
    }

    /// <summary>
    /// Reads return _curTime once server or mock time is in use and _curTime is set. Before that
    /// they return the device's local timestamp. The setter writes _curTime.
    /// </summary>
    private long CurTime {
        get
        {
            return (IsServerTimeFetched || UseMockTime) && _curTime != 0 ? _curTime : PSUtil.GetCurrentLocalTimestamp();
        }

        set
        {
            _curTime = value;
        }
    }

    public bool IsServerTimeFetched {
        get => _isServerTimeFetched;
        set => _isServerTimeFetched = value;
    }

    private void Awake()
    {
        // The last TimeManager to run Awake becomes the shared instance.
        Instance = this;
        _curMsTime = 0;
        _timeEventDictionary = new Dictionary<long, OnTimeComplete>();
        _repeatInvokes = new Dictionary<int, bool>();
        _labelsToUpdate = new Dictionary<TMP_Text, LabelUpdateProperties>();
        // Runs the resume path once at startup, loading the clock and clearing _pause so Update
        // starts ticking.
        OnApplicationPause(false);
        PSEngineEvents.onAllEntitiesReset += ResetContent;
    }

    private void ResetContent(params object[] args)
    {
        // Without the fetched flag, CurTime falls back to the device timestamp (unless mock time
        // is on) until UpdateServerTime runs again.
        IsServerTimeFetched = false;
    }

    private void OnDestroy()
    {
        PSEngineEvents.onAllEntitiesReset -= ResetContent;
        UnregisterForDayChangeEvent();
    }
    
    private void UnregisterForDayChangeEvent()
    {
        // Computes the same next-midnight key as RegisterForDayChangeEvent, but from
        // PSUtil.GetCurrentTimestamp; removal only works when both keys match.
        var ts = PSUtil.GetCurrentTimestamp();
        var currDT = PSUtil.ConvertTimestampToDateTime(ts);
        // Seconds left until midnight, for example 6 hours (21600 s) at 18:00.
        TimeSpan dayDiff = TimeSpan.FromHours(24) - currDT.TimeOfDay;
        double remSec = ts + dayDiff.TotalSeconds;
        UnregisterForTimeComplete(((long)remSec), CheckForDayChange);
    }

    private void UpdateAllLabels()
    {
        // Expired labels are collected and removed after the loop, because removing keys from
        // _labelsToUpdate while enumerating it throws.
        var labelsCopy = new List<TMP_Text>();

        foreach (var label in _labelsToUpdate.Keys)
        {
            var properties = _labelsToUpdate[label];

            var ts = CurTime;

            // Strictly less than, so a label whose end equals the current second still gets one
            // last redraw showing zero.
            if (properties.EndTs < ts)
            {
                labelsCopy.Add(label);
            }
            else
            {
                UpdateLabel(label, properties);
            }
        }

        foreach (var label in labelsCopy)
        {
            UnregisterUpdatedTextComponent(label);
        }
    }

    private void UpdateLabel(TMP_Text label, LabelUpdateProperties properties)
    {
        var builder = new StringBuilder();
        builder.Append(properties.Prefix);
        builder.Append(GetTimeRemainingFormatted(properties.TimerFormat, properties.EndTs, properties.PutSpaceBetweenSeparators));
        builder.Append(properties.Suffix);
        label.text = builder.ToString();
    }

    /// <summary>
    /// Ignores null labels and labels already registered, so the first registration's settings stay
    /// until the label is unregistered.
    /// </summary>
    public void RegisterTextComponentToBeUpdated(TMP_Text uiToUpdate, long endTs, TimerFormat format = TimerFormat.HMS, string prefix = "", string suffix = "", bool putSpacesBetweenSeparators = true, bool useServerTime = false)
    {
        if (uiToUpdate == null)
        {
            return;
        }

        if (_labelsToUpdate.ContainsKey(uiToUpdate))
        {
            return;
        }

        _labelsToUpdate[uiToUpdate] = new LabelUpdateProperties(endTs, prefix, suffix, format, putSpacesBetweenSeparators);
        // Draws the label at once rather than waiting up to a second for the next tick.
        UpdateLabel(uiToUpdate, _labelsToUpdate[uiToUpdate]);
    }

    public void UnregisterUpdatedTextComponent(TMP_Text uiToUnregister)
    {
        if (uiToUnregister == null)
        {
            return;
        }

        if (_labelsToUpdate.ContainsKey(uiToUnregister))
        {
            _labelsToUpdate.Remove(uiToUnregister);
        }
    }

    public string GetTimeRemainingFormatted(TimerFormat timerFormat, long endTs, bool putSpaceBetweenSeparators = true, bool useServerTime = false)
    {
        long ts = CurTime;

        // The difference is in CurTime's units, which GetTimeFormatted reads as seconds; a past
        // endTs gives a negative value.
        var msLeft = endTs - ts;

        return GetTimeFormatted(msLeft, timerFormat, putSpaceBetweenSeparators);
    }

    public static string GetTimeFormatted(float time, TimerFormat timerFormat, bool putSpaceBetweenSeparators = true)
    {
        // The float is truncated to whole seconds. All four values are totals before wrapping, for
        // example 3725 gives minutes 62, seconds 5, hours 1 and days 0, and each branch wraps only
        // what it shows.
        long minutes = (long)time / 60;
        long seconds = (long)time % 60;
        long hours = minutes / 60;
        long days = hours / 24;
        var builder = new StringBuilder();
        string timeText = "";
        // " : " by default, or ":" when spaces are off; the NoSeperator branches replace it with a
        // single space.
        string SEP = " : ";
        if (!putSpaceBetweenSeparators)
        {
            SEP = SEP.Trim();
        }

        if (timerFormat == TimerFormat.HMS)
        {
            minutes %= 60;
            builder.Append(hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(minutes);
            builder.Append("m");
            builder.Append(SEP);
            builder.Append(seconds);
            builder.Append("s");
        }
        else if (timerFormat == TimerFormat.HMSNoExtensions)
        {
            minutes %= 60;
            builder.Append(hours);
            builder.Append(SEP);
            builder.Append(minutes);
            builder.Append(SEP);
            builder.Append(seconds);
        }
        else if (timerFormat == TimerFormat.HM)
        {
            minutes %= 60;
            builder.Append(hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(minutes);
            builder.Append("m");
        }
        else if (timerFormat == TimerFormat.HMNoExtensions)
        {
            minutes %= 60;
            builder.Append(hours);
            builder.Append(SEP);
            builder.Append(minutes);
        }
        else if (timerFormat == TimerFormat.MS)
        {
            // MS and MSNoExtensions do not wrap minutes, so 3725 shows as 62m : 5s.
            builder.Append(minutes);
            builder.Append("m");
            builder.Append(SEP);
            builder.Append(seconds);
            builder.Append("s");
        }
        else if (timerFormat == TimerFormat.MSNoExtensions)
        {
            builder.Append(minutes);
            builder.Append(SEP);
            builder.Append(seconds);
        }
        else if (timerFormat == TimerFormat.MM)
        {
            // MM rounds up to whole minutes: 3725 (62 m 5 s) shows 63m, an exact 120 shows 2m, and
            // anything under a minute, including negatives, shows 1m.
            if (minutes <= 0)
            {
                builder.Append(1);
            }
            else
            {
                builder.Append(seconds > 0 ? minutes + 1 : minutes);
            }
            builder.Append("m");
        }
        else if (timerFormat == TimerFormat.HMNoSeperator)
        {
            minutes %= 60;
            SEP = " ";
            builder.Append(hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(minutes);
            builder.Append("m");
        }
        else if (timerFormat == TimerFormat.DHMNoSeperator)
        {
            // DHMNoSeperator wraps hours into days: 90061 gives 1501 minutes and 25 hours, shown
            // as 1d 1h 1m.
            hours %= 24;
            minutes %= 60;
            SEP = " ";
            builder.Append(days);
            builder.Append("d");
            builder.Append(SEP);
            builder.Append(hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(minutes);
            builder.Append("m");
        }
        else if (timerFormat == TimerFormat.HRSMNoSeparator)
        {
            minutes %= 60;
            SEP = " ";
            // Under an hour only minutes appear; 3725 shows 1hr 2m and 7300 shows 2hrs 1m.
            if (hours >= 1)
            {
                builder.Append(hours);
                builder.Append(hours > 1 ? HOURS_EXTENSION : HOUR_EXTENSION_LONG);
                builder.Append(SEP);
            }
            builder.Append(minutes);
            builder.Append("m");
        }
        else if (timerFormat == TimerFormat.HMSNoSeperator)
        {
            minutes %= 60;
            SEP = " ";
            builder.Append(hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(minutes);
            builder.Append("m");
            // Minutes and seconds are joined with no separator, so 3725 gives 1h 2m5s.
            builder.Append(seconds);
            builder.Append("s");
        }

        // Formats with no branch here return an empty string.
        timeText = builder.ToString();
        return timeText;
    }

    /// <summary>
    /// Reads the TimeSpan's Hours, Minutes and Seconds components, which wrap at a day, so 1 day 2
    /// hours 5 minutes in HM shows 2h : 5m. MM, DHMNoSeperator and HMSNoSeperator have no branch
    /// here and return an empty string.
    /// </summary>
    public static string GetTimeFormatted(TimeSpan time, TimerFormat timerFormat, bool putSpaceBetweenSeparators = true, bool forceShowHrs = false)
    {
        StringBuilder builder = new StringBuilder();
        string timeText = "";
        string SEP = " : ";
        if (!putSpaceBetweenSeparators)
        {
            SEP = SEP.Trim();
        }
        if (timerFormat == TimerFormat.HMS)
        {
            builder.Append(time.Hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(time.Minutes);
            builder.Append("m");
            builder.Append(SEP);
            builder.Append(time.Seconds);
            builder.Append("s");
        }
        else if (timerFormat == TimerFormat.HMSNoExtensions)
        {
            builder.Append(time.Hours);
            builder.Append(SEP);
            builder.Append(time.Minutes);
            builder.Append(SEP);
            builder.Append(time.Seconds);
        }
        else if (timerFormat == TimerFormat.HM)
        {
            builder.Append(time.Hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(time.Minutes);
            builder.Append("m");
        }
        else if (timerFormat == TimerFormat.HMNoExtensions)
        {
            builder.Append(time.Hours);
            builder.Append(SEP);
            builder.Append(time.Minutes);
        }
        else if (timerFormat == TimerFormat.MS)
        {
            builder.Append(time.Minutes);
            builder.Append("m");
            builder.Append(SEP);
            builder.Append(time.Seconds);
            builder.Append("s");
        }
        else if (timerFormat == TimerFormat.MSNoExtensions)
        {
            builder.Append(time.Minutes);
            builder.Append(SEP);
            builder.Append(time.Seconds);
        }
        else if (timerFormat == TimerFormat.HMNoSeperator)
        {
            SEP =" ";
            builder.Append(time.Hours);
            builder.Append("h");
            builder.Append(SEP);
            builder.Append(time.Minutes);
            builder.Append("m");
        }
        else if (timerFormat == TimerFormat.HRSMNoSeparator)
        {
            SEP = " ";

            // Under one hour only minutes are shown, unless forceShowHrs. Exactly one hour uses the
            // singular suffix, for example 1hr 5m versus 2hrs 5m.
            if (time.Hours >= 1 || forceShowHrs)
            {
                builder.Append(time.Hours);
                if (time.Hours > 1)
                {
                    builder.Append(HOURS_EXTENSION);
                }
                else
                {
                    builder.Append(HOUR_EXTENSION_LONG);
                }
                builder.Append(SEP);
            }
            builder.Append(time.Minutes);
            builder.Append("m");
        }

        timeText = builder.ToString();
        return timeText;
    }

    public long GetCurrentTime() {
        return CurTime;
    }

    #region Time keeping while playing

    /// <summary>
    /// Raw clock value in seconds. CurTime reads it only after server or mock time is active, and
    /// treats 0 as unset.
    /// </summary>
    long _curTime;
    /// <summary>
    /// Fraction of a second accumulated from Time.deltaTime, in seconds despite the name.
    /// </summary>
    double _curMsTime;
    /// <summary>
    /// CurTime captured at the most recent resume.
    /// </summary>
    long _sessionStartTime;
    /// <summary>
    /// True while the application is paused; Update does nothing then.
    /// </summary>
    bool _pause = false;
    bool _isServerTimeFetched = false;
    private Dictionary<long, OnTimeComplete> _timeCompleteEventsDict;
    private Dictionary<long, OnTimeComplete> _serverTimeCompleteEventsDict;
    private Dictionary<TMP_Text, LabelUpdateProperties> _labelsToUpdate;
    private OnSecondComplete _onSecondComplete;

    // Update is called once per frame
    void Update()
    {
        if (_pause)
            return;

        // At most one tick per frame. After a 3.2 s frame the accumulator drops to 2.2, and the
        // missing seconds tick over the following frames. An accumulator of exactly 1 does not
        // tick yet.
        _curMsTime += Time.deltaTime;
        if (_curMsTime > 1) {
            _curMsTime--;

            // When the device clock is in use, CurTime already moves on its own, so only _curTime
            // is advanced by hand.
            if (IsServerTimeFetched || UseMockTime)
            {
                CurTime++;
            }

            TickComplete();
            UpdateAllLabels();
        }
    }

    void TickComplete() {
        CheckAndFireTimeEvents();
        RaiseSecondComplete();
    }

    private const string PLAYERPREF_CONS_LOGIN_DAYS = "cons_login_days";

    private void SaveTime() {
        // The local timestamp is stored as a string.
        PlayerPrefs.SetString(PLAYERPREF_LAST_PAUSE_LOCAL_TIME, PSUtil.GetCurrentLocalTimestamp().ToString());
        PlayerPrefs.SetFloat(PLAYER_PREF_KEY_LAST_PAUSE_REALTIME_SINCE_STARTUP, Time.realtimeSinceStartup);
        // Flushes PlayerPrefs so the values survive if the app is killed while paused.
        PlayerPrefs.Save();
    }

    private void OnApplicationPause(bool pause) {
        if (pause) {
            SaveTime();
            // Pause also asks the engine to force a save through the tracker instance.
            PSEngineEvents.RaiseForceSave(Track.instance, true);
        }
        else {
            LoadPersistedTime();
            // Taken after LoadPersistedTime so it reflects the clock as just restored.
            _sessionStartTime = CurTime;
        }
        _pause = pause;
    }

    void LoadPersistedTime()
    {
        if (!UseMockTime)
        {
            // Without mock time the clock restarts from the device timestamp, even if server time
            // was fetched earlier; a later UpdateServerTime replaces it.
            CurTime = PSUtil.GetCurrentLocalTimestamp();
        }
        else
        {
            // Mock time does not follow the device clock, so it is moved forward by the real time
            // spent paused.
            long pausedTimeInSec = GetPausedTimeSpan();
            if (pausedTimeInSec > 0)
            {
                CurTime += pausedTimeInSec;
            }
        }
    }

    long GetPausedTimeSpan()
    {
        float time = PlayerPrefs.GetFloat(PLAYER_PREF_KEY_LAST_PAUSE_REALTIME_SINCE_STARTUP);
        // For example, saved 100.0 and now 400.7 gives 300 seconds. After an app restart,
        // realtimeSinceStartup starts over, the difference can be negative, and the > 0 check in
        // LoadPersistedTime skips it.
        var sessionLength = Time.realtimeSinceStartup - time;
        return (long)sessionLength;
    }

    #endregion

    public void UpdateServerTime(long time)
    {
        // 0 is treated as no value and leaves everything unchanged.
        if (time == 0)
        {
            return;
        }

        // Marked fetched even under mock time, but the mock clock is kept instead of the server
        // value.
        IsServerTimeFetched = true;

        if (UseMockTime)
            return;

        UpdateTime(time, false);
    }

    public void UpdateTime(long time, bool useMock)
    {
        // Persists the mock flag and the new time together, so a later resume uses the matching
        // path in LoadPersistedTime.
        UseMockTime = useMock;
        CurTime = time;
        SaveTime();
    }

    #region Second Complete

    public void RegisterForSecondComplete(OnSecondComplete onSecondComplete) {
        // Delegates are combined, so adding the same handler twice makes it run twice per tick.
        _onSecondComplete += onSecondComplete;
    }

    public void UnregisterFromSecondComplete(OnSecondComplete onSecondComplete) {
        _onSecondComplete -= onSecondComplete;
    }

    void RaiseSecondComplete() {
        _onSecondComplete?.Invoke();
    }

    #endregion


    #region Time Complete

    //Dictionary for single time events, stores timestamp and delegate to be invoked on that timestamp
    Dictionary<long, OnTimeComplete> _timeEventDictionary;

    // Dictionary<identifier, shouldRepeat>
    Dictionary<int, bool> _repeatInvokes;

    // Dictionary<identifier, token of the current registration>
    Dictionary<int, object> _repeatInvokeTokens = new Dictionary<int, object>();

    /// <summary>
    /// Timestamps are in CurTime's seconds. A time equal to CurTime is accepted and fires on the
    /// next tick; earlier times are logged and dropped.
    /// </summary>
    public void RegisterForTimeComplete(long time, TimeManager.OnTimeComplete onTimeComplete) {

        if (time < CurTime) {
            PSGameUtil.LoggerError("TimeManager", "RegisterForTimeComplete", "Registering for an old time, rejected");
            return;
        }

        //Store a unique time event. If an event with same time-stamp is registered, just add it to the existing event, do not create a new one
        if (!_timeEventDictionary.ContainsKey(time))
        {
            _timeEventDictionary.Add(time, onTimeComplete);
        }
        else
        {
            var existingTimeEvent = _timeEventDictionary[time];

            //If existing time event doesn't have any event associated with it, just add the new method
            if (existingTimeEvent == null)
            {
                existingTimeEvent = onTimeComplete;
            }
            else
            {
                existingTimeEvent += onTimeComplete;
            }

            _timeEventDictionary[time] = existingTimeEvent;
        }
    }

    public void UnregisterForTimeComplete(long time, TimeManager.OnTimeComplete onTimeComplete) {
        if (!_timeEventDictionary.ContainsKey(time))
            return;

        // Removing the handler leaves the key in place, possibly holding null;
        // CheckAndFireTimeEvents skips the null and then removes the key.
        OnTimeComplete timeEvent = _timeEventDictionary[time];
        timeEvent -= onTimeComplete;

        _timeEventDictionary[time] = timeEvent;
    }

    /// <summary>
    /// The due keys are copied with ToList before any callback runs, because callbacks such as
    /// repeat invokes add new entries to _timeEventDictionary during the loop.
    /// </summary>
    void CheckAndFireTimeEvents() {
        // Every timestamp at or before the current second fires, in order, so a second the clock
        // skips over still fires.
        var dueTimes = _timeEventDictionary.Keys.Where(t => t <= CurTime).OrderBy(t => t).ToList();
        foreach (var dueTime in dueTimes)
        {
            var timeEvent = _timeEventDictionary[dueTime];
            if (timeEvent != null)
                timeEvent();

            // Each timestamp fires once; a callback that wants to run again must register a new
            // time.
            _timeEventDictionary.Remove(dueTime);
        }
    }

    /// <summary>
    /// Will keep invoking the function after duration from the register time (not from complete of previous event) until unregistered or the game gets killed
    /// </summary>
    /// <param name="duration">in seconds</param>
    /// <param name="onTimeComplete"></param>
    /// <returns> Returns identifier for this repeat invoke to use for UnregisterForRepeatInvoke </returns>
    public int RegisterForRepeatInvoke(long duration, TimeManager.OnTimeComplete onTimeComplete)
    {
        // The id depends only on the delegate's hash and the duration, so registering the same
        // delegate with the same duration again produces the same id and is rejected below.
        int identifier = onTimeComplete.GetHashCode() ^ duration.GetHashCode(); ;
        if (duration <= 0)
        {
            PSGameUtil.LoggerError("TimeManager", "RegisterForRepeatInvoke", "Registering with an invalid duration");
            // The id is still returned, but nothing is registered under it, so unregistering it
            // logs an error.
            return identifier;
        }

        if (!_repeatInvokes.ContainsKey(identifier))
        {
            _repeatInvokes.Add(identifier, true);
            // A fresh token per registration lets a pending callback from an earlier, unregistered
            // chain tell that it is stale.
            _repeatInvokeTokens[identifier] = new object();
            RegisterRepeatInvokeInternal(identifier, duration, onTimeComplete);
        }
        else
        {
            PSGameUtil.LoggerError("TimeManager", "RegisterForRepeatInvoke", "Repeat Invokes already registered with identifier=" + identifier);
        }

        return identifier;
    }

    void RegisterRepeatInvokeInternal(int identifier, long duration, TimeManager.OnTimeComplete onTimeComplete)
    {
        // The token is captured now, and the closure below runs only if the same token is still
        // current when it fires.
        _repeatInvokeTokens.TryGetValue(identifier, out var token);
        RegisterForTimeComplete(
            CurTime + duration,
            () => {
                // For example, if an id is unregistered and registered again before the old
                // callback fires, the old callback sees a new token and stops, so only one chain
                // keeps running.
                if (_repeatInvokes.ContainsKey(identifier) && _repeatInvokes[identifier]
                    && _repeatInvokeTokens.TryGetValue(identifier, out var current) && current == token)
                {
                    onTimeComplete?.Invoke();
                    // The next run is scheduled from CurTime when this callback runs, duration
                    // seconds later.
                    RegisterRepeatInvokeInternal(identifier, duration, onTimeComplete);
                }
            }
        );
    }

    public void UnregisterForRepeatInvoke(int identifier)
    {
        if (_repeatInvokes.ContainsKey(identifier))
        {
            // Any pending time event for this id stays queued, but it does nothing when it fires
            // because the id and token are gone.
            _repeatInvokes.Remove(identifier);
            _repeatInvokeTokens.Remove(identifier);
        }
        else
        {
            PSGameUtil.LoggerError("TimeManager", "UnregisterForRepeatInvoke", "Trying to unregister for an unknown identifier=" + identifier);
        }
    }

    #endregion

    #region DayChange
    private const string PLAYERPREF_LAST_SYNC_DAY = "LAST_SYNC_DAY";
    private const string PLAYERPREF_LAST_PAUSE_TIME = "last_pause_time";
    private const string PLAYERPREF_LAST_PAUSE_LOCAL_TIME = "last_pause_local_time";

    /// <summary>
    /// Set when a day change is found and left set until ResetDayChange runs.
    /// </summary>
    bool _dayChangeFlag = false;
    public bool DayChangeFlag
    {
        get
        {
            return _dayChangeFlag;
        }
    }

    int _daysLapsed = 0;
    public int DaysLapsed
    {
        get
        {
            return _daysLapsed;
        }
    }

    /// <summary>
    /// Without internet, no check runs, and the last-login time is not updated.
    /// </summary>
    public void CheckForDayChange()
    {
        if (PSInternetStatus.instance != null && !PSInternetStatus.instance.CheckForInternet())
        {
            return;
        }

        var ts = PSUtil.GetCurrentTimestamp();

        // Once LAST_SYNC_DAY exists, days are compared by day of year on CurTime; equal days leave
        // the flag and count as they were.
        if (PlayerPrefs.HasKey(PLAYERPREF_LAST_SYNC_DAY))
        {
            var lastDay = PlayerPrefs.GetInt(PLAYERPREF_LAST_SYNC_DAY, 0);
            var newDay = PSUtil.ConvertTimestampToDateTime(CurTime).DayOfYear;
            if (lastDay != newDay)
            {
                _dayChangeFlag = true;
                if (lastDay < newDay)
                {
                    _daysLapsed = newDay - lastDay;
                }
                else
                {
                    // Across a year boundary the previous year's length is added, taken as 366
                    // when that year number divides by 4. For example, lastDay 364 and newDay 3
                    // give 3 - 364 + 365 = 4 in a 365-day year.
                    int year = DateTime.Now.Year - 1;
                    if (year % 4 == 0)
                    {
                        _daysLapsed = newDay - lastDay + 366;
                    }
                    else
                    {
                        _daysLapsed = newDay - lastDay + 365;
                    }

                }

                PlayerPrefs.SetInt(PLAYERPREF_LAST_SYNC_DAY, newDay);
                var consLoginDays = PlayerPrefs.GetInt(PLAYERPREF_CONS_LOGIN_DAYS, 0);
                // The streak grows by one after exactly one day, or when no day or streak was
                // stored yet; any longer gap restarts it at 1.
                if (_daysLapsed == 1 || lastDay == 0 || consLoginDays == 0)
                {
                    consLoginDays++;
                }
                else
                {
                    consLoginDays = 1;
                }

                PlayerPrefs.SetInt(PLAYERPREF_CONS_LOGIN_DAYS, consLoginDays);
                PlayerPrefs.Save();
            }

        }
        else 
        {
            // First-time path: compares calendar dates of the stored last login and now. This
            // branch does not write LAST_SYNC_DAY.
            var lastLogin = PSUtil.ConvertTimestampToDateTime(EngagementMetrics.Instance.GetLastLoginTimeStamp()).Date;
            var currLogin = PSUtil.ConvertTimestampToDateTime(ts).Date;

            if (currLogin > lastLogin)
            {
                _dayChangeFlag = true;
                _daysLapsed = (currLogin - lastLogin).Days;
            }
            else {
                ResetDayChange();
            }
        }

        // Runs on every online check, so the next first-time comparison starts from now.
        EngagementMetrics.Instance.UpdateLastLoginTimeStamp(ts);

        if (_dayChangeFlag) {
            PSEngineEvents.RaiseDayChange(_daysLapsed);
            Track.TrackCounter("debug", "day_change", "", "", "", PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).ToString(), "", "", "");
        }
    }

    void ResetDayChange()
    {
        _dayChangeFlag = false;
        _daysLapsed = 0;
    }

    public void RegisterForDayChangeEvent() {
        // Skipped while the clock reads 0.
        if (CurTime == 0) {
            return;
        }
        var ts = CurTime;
        var currDT = PSUtil.ConvertTimestampToDateTime(ts);
        // Seconds left until midnight of CurTime's date. At 22:30 this is 5400, and
        // CheckForDayChange is queued for that timestamp.
        TimeSpan dayDiff = TimeSpan.FromHours(24) - currDT.TimeOfDay;
        double remSec = ts + dayDiff.TotalSeconds;
        RegisterForTimeComplete(((long)remSec), CheckForDayChange);

    }

    void TrackDayChange()
    {
    }

    public bool HasDayChanged()
    {
        return _dayChangeFlag;
    }

    #endregion

    #region Singleton

    /// Provides a Singleton instance of this class.
    public static TimeManager Instance;

    #endregion

}
