/*
 * Tracks, for each screen type, when it was last shown and how often in total and per day, in two
 * dictionaries of ScreenShownData, plus a per-session count held only in memory. The Set and
 * Increment methods always write the local map and write the persistent map only when asked.
 * Getters read without creating entries and return 0 for unknown screens. SaveContent,
 * SavePersistentContent and RestoreContent move the two maps in and out of a game-data JSON object
 * as escaped JSON strings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// When each screen was last shown and how often, keyed by the screen's type. Every entry is kept
/// in the local save; entries set with persistent = true are also kept in the persistent copy
/// that is saved to the server as well. Counts for the current session live only in memory, and
/// day counts start again on a new day.
/// </summary>
public class LastScreenShownTimes
{
    /// <summary>
    /// Field names under which the two maps are stored in the game data; if one changes, older
    /// saves lack that field and RestoreContent keeps the in-memory map instead.
    /// </summary>
    private const string LAST_SCREEN_SHOWN_TIMES = "lastScreenShownTimes";
    private const string PERSISTENT_LAST_SCREEN_SHOWN_TIMES = "persistentLastScreenShownTimes";
    /// <summary>
    /// Day strings in this format are compared for equality to detect a new day, so the format must
    /// stay the same across saves.
    /// </summary>
    private const string DAY_FORMAT = "yyyy-MM-dd";

    /// <summary>
    /// Json.NET reads and writes this through its public fields, so renaming a field drops that
    /// value from older saves.
    /// </summary>
    private class ScreenShownData
    {
        public long lastShownTimestamp;
        public long totalShownCount;
        public long shownCountInDay;
        /// <summary>
        /// The local day, in DAY_FORMAT, that shownCountInDay belongs to; null until the first
        /// daily increment.
        /// </summary>
        public string shownCountDay;
    }

    /// <summary>
    /// Created lazily on the first access of Instance.
    /// </summary>
    private static LastScreenShownTimes _instance;

    private Dictionary<string, ScreenShownData> _screenShownData = new Dictionary<string, ScreenShownData>();
    private Dictionary<string, ScreenShownData> _persistentScreenShownData = new Dictionary<string, ScreenShownData>();
    /// <summary>
    /// Never saved or restored, so it starts empty in each run, and ResetTotalShownCountForScreen
    /// leaves it alone.
    /// </summary>
    private Dictionary<string, long> _sessionShownCounts = new Dictionary<string, long>();

    public static LastScreenShownTimes Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LastScreenShownTimes();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Uses the type's full name as the key, so moving or renaming a screen class orphans its
    /// stored entries.
    /// </summary>
    private static string GetKey<T>()
    {
        return typeof(T).ToString();
    }

    /// <summary>
    /// Built from the game clock, which includes TimeOffSet, converted to local time, so changing
    /// the offset can start a new day.
    /// </summary>
    private static string GetToday()
    {
        return PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).ToString(DAY_FORMAT);
    }

    /// <summary>
    /// Unlike Get, this inserts an empty entry, so only write paths use it; readers use Get so that
    /// queries never add entries that would later be saved.
    /// </summary>
    private static ScreenShownData GetOrCreate(Dictionary<string, ScreenShownData> map, string key)
    {
        ScreenShownData data;
        if (!map.TryGetValue(key, out data))
        {
            data = new ScreenShownData();
            map[key] = data;
        }
        return data;
    }

    private static ScreenShownData Get(Dictionary<string, ScreenShownData> map, string key)
    {
        ScreenShownData data;
        map.TryGetValue(key, out data);
        return data;
    }

    /// <summary>
    /// With persistent false only the local copy changes, so GetLastScreenShownTimestamp and
    /// GetPersistentLastScreenShownTimestamp can then differ.
    /// </summary>
    public void SetLastScreenShownTimestamp<T>(long timestamp, bool persistent = true)
    {
        string key = GetKey<T>();
        GetOrCreate(_screenShownData, key).lastShownTimestamp = timestamp;
        if (persistent)
        {
            GetOrCreate(_persistentScreenShownData, key).lastShownTimestamp = timestamp;
        }
    }

    public long GetLastScreenShownTimestamp<T>()
    {
        ScreenShownData data = Get(_screenShownData, GetKey<T>());
        return data != null ? data.lastShownTimestamp : 0;
    }

    public long GetPersistentLastScreenShownTimestamp<T>()
    {
        ScreenShownData data = Get(_persistentScreenShownData, GetKey<T>());
        return data != null ? data.lastShownTimestamp : 0;
    }

    public void IncrementTotalShownCountForScreen<T>(bool persistent = true)
    {
        string key = GetKey<T>();
        GetOrCreate(_screenShownData, key).totalShownCount++;
        if (persistent)
        {
            GetOrCreate(_persistentScreenShownData, key).totalShownCount++;
        }

        // TryGetValue leaves sessionCount at 0 for a new key, so the first show stores 1. The
        // session count rises on every call whatever persistent is: three calls with persistent
        // true and one with false give a local total of 4, a persistent total of 3 and a session
        // count of 4.
        long sessionCount;
        _sessionShownCounts.TryGetValue(key, out sessionCount);
        _sessionShownCounts[key] = sessionCount + 1;
    }

    public long GetTotalShownCountForScreen<T>()
    {
        ScreenShownData data = Get(_screenShownData, GetKey<T>());
        return data != null ? data.totalShownCount : 0;
    }

    public long GetPersistentTotalShownCountForScreen<T>()
    {
        ScreenShownData data = Get(_persistentScreenShownData, GetKey<T>());
        return data != null ? data.totalShownCount : 0;
    }

    public long GetTotalShownCountForScreenInSession<T>()
    {
        long sessionCount;
        _sessionShownCounts.TryGetValue(GetKey<T>(), out sessionCount);
        return sessionCount;
    }

    /// <summary>
    /// The daily count lives only in the local map. When the stored day differs from today, the
    /// count restarts at 0 before the increment, so the first show on a new day yields 1.
    /// </summary>
    public void IncrementTotalShownCountForScreenInDay<T>()
    {
        ScreenShownData data = GetOrCreate(_screenShownData, GetKey<T>());
        string today = GetToday();
        if (data.shownCountDay != today)
        {
            data.shownCountDay = today;
            data.shownCountInDay = 0;
        }
        data.shownCountInDay++;
    }

    public long GetTotalShownCountForScreenInDay<T>()
    {
        ScreenShownData data = Get(_screenShownData, GetKey<T>());
        // Old days are not cleared here; an entry from an earlier day reads as 0 until the next
        // increment overwrites it.
        if (data == null || data.shownCountDay != GetToday())
        {
            return 0;
        }
        return data.shownCountInDay;
    }

    /// <summary>
    /// Starts the total count of the screen again, in the local and the persistent copy.
    /// </summary>
    public void ResetTotalShownCountForScreen<T>()
    {
        // Only totalShownCount is cleared; timestamps and daily and session counts stay as they
        // are, and no entry is created for a screen that has none.
        string key = GetKey<T>();
        ScreenShownData data = Get(_screenShownData, key);
        if (data != null)
        {
            data.totalShownCount = 0;
        }
        data = Get(_persistentScreenShownData, key);
        if (data != null)
        {
            data.totalShownCount = 0;
        }
    }

    public void SaveContent(JSONObject gameData)
    {
        AddMap(gameData, LAST_SCREEN_SHOWN_TIMES, _screenShownData);
    }

    public void SavePersistentContent(JSONObject gameData)
    {
        AddMap(gameData, PERSISTENT_LAST_SCREEN_SHOWN_TIMES, _persistentScreenShownData);
    }

    /// <summary>
    /// A copy that lacks a field leaves that map as it is.
    /// </summary>
    public void RestoreContent(JSONObject gameData)
    {
        // Each map is replaced whole, not merged, so entries added in memory before the restore
        // are lost when the saved data has the field.
        Dictionary<string, ScreenShownData> map = ReadMap(gameData, LAST_SCREEN_SHOWN_TIMES);
        if (map != null)
        {
            _screenShownData = map;
        }
        map = ReadMap(gameData, PERSISTENT_LAST_SCREEN_SHOWN_TIMES);
        if (map != null)
        {
            _persistentScreenShownData = map;
        }
    }

    private static void AddMap(JSONObject gameData, string field, Dictionary<string, ScreenShownData> map)
    {
        // Json.NET writes the map, which is then parsed into a JSONObject so that
        // StringifyInnerJson can escape its quotes and backslashes.
        string json = JsonConvert.SerializeObject(map);
        JSONObject mapObj = new JSONObject(json, -2, false, false);
        // Stored as a string field, as the other savers do; ReadMap reverses it.
        gameData.AddField(field, PSUtil.StringifyInnerJson(mapObj));
    }

    private static Dictionary<string, ScreenShownData> ReadMap(JSONObject gameData, string field)
    {
        if (!gameData.HasField(field))
        {
            return null;
        }
        // An absent or empty value makes this return null, so the caller keeps its current map.
        string serialized = gameData.GetField(field).str;
        if (string.IsNullOrEmpty(serialized))
        {
            return null;
        }
        try
        {
            // One level of escaping is removed before Json.NET parses the text; a parse failure is
            // logged and returns null, which also leaves the current map in place.
            return JsonConvert.DeserializeObject<Dictionary<string, ScreenShownData>>(PSUtil.DestringifyInnerJsonString(serialized));
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("LastScreenShownTimes", "RestoreContent", "Could not read " + field, e);
            return null;
        }
    }
}
