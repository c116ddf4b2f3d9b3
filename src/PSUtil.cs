using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Common helpers of the game: files under the data path, timestamps (seconds since 1970, read
/// through TimeOffSet), environment checks, string/collection conversions and the JSON-in-string
/// helpers. Util derives from it and replaces some of them with the game's own versions.
/// </summary>
public class PSUtil
{
    /// <summary>
    /// Platform codes, the same numbers as PSConstants.CLIENT_*.
    /// </summary>
    public static class GenericGamePlatform
    {
        public const int PSPlatformAndroid = PSConstants.CLIENT_ANDROID;
        public const int PSPlatformIOS = PSConstants.CLIENT_IOS;
    }

    public static System.Random randomObj = new System.Random();

    /// <summary>
    /// Seconds added to the game's clock (the debug panel moves time with it).
    /// </summary>
    public static long TimeOffSet = 0L;

#if UNITY_IOS
    public static int Platform = PSConstants.CLIENT_IOS;
#else
    public static int Platform = PSConstants.CLIENT_ANDROID;
#endif

    private const string PLAYERPREF_INTERNAL_PATH = PSConstants.PLAYERPREF_INTERNAL_PATH;
    private const string DEFAULT_KEY_VALUE_SEPARATOR = "[:]";
    private const string DEFAULT_ENTRY_SEPARATOR = "[*]";
    private const string DEFAULT_LIST_SEPARATOR = "[*]";

    #region Environment and platform

    public static bool IsStagingOrDevEnvironment()
    {
        return PSConstants.ENV == PSConstants.STAGING || PSConstants.ENV == PSConstants.DEV;
    }

    public static bool IsDevEnvironment()
    {
        return PSConstants.ENV == PSConstants.DEV;
    }

    public static int GetPlatform()
    {
        return Platform;
    }

    public static int GetTrackingClient()
    {
        return Platform;
    }

    /// <summary>
    /// Android API level read from the OS description ("... API-33 ..."); 0 when it has none.
    /// </summary>
    public static int GetAndroidSDKVersion()
    {
        string os = SystemInfo.operatingSystem ?? "";
        int index = os.IndexOf("API-", StringComparison.Ordinal);
        if (index < 0)
            return 0;
        int start = index + 4;
        int end = start;
        while (end < os.Length && char.IsDigit(os[end]))
            end++;
        int.TryParse(os.Substring(start, end - start), out int sdk);
        return sdk;
    }

    /// <summary>
    /// The OS version number from the OS description ("Android OS 13 / API-33" gives "13").
    /// </summary>
    public static string GetAndroidOSVersion()
    {
        string os = SystemInfo.operatingSystem ?? "";
        string[] parts = os.Split(' ');
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].Length > 0 && char.IsDigit(parts[i][0]))
                return parts[i];
        }
        return "";
    }

    public static float GetAspectRatio()
    {
        float width = Screen.width;
        float height = Screen.height;
        if (width <= 0 || height <= 0)
            return 0f;
        return Mathf.Min(width, height) / Mathf.Max(width, height);
    }

    public static string GetCountry()
    {
        string country = "";
        try
        {
            country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
        catch (Exception)
        {
            country = "";
        }
        if (string.IsNullOrEmpty(country) || country == "IV")
            country = "US";
        return country.ToUpperInvariant();
    }

    public static string getCountry()
    {
        return GetCountry();
    }

    public static string GetDemoCountry()
    {
        return Util.GetDemoCountry();
    }

    public static string GetDeviceId()
    {
        return Util.GetDeviceId();
    }

    public static int GetVersionCode()
    {
        return Util.GetVersionCode();
    }

    /// <summary>
    /// No advertising id service runs here, so the id is empty and tracking counts as limited.
    /// </summary>
    public static string GetAdvertiserId()
    {
        return "";
    }

    public static string getAdvertiserId()
    {
        return GetAdvertiserId();
    }

    public static string getAdvertiserOrAdjustId()
    {
        return GetAdvertiserId();
    }

    public static string getXpromoId()
    {
        return GetAdvertiserId();
    }

    public static bool IsLimitTracking()
    {
        return string.IsNullOrEmpty(GetAdvertiserId());
    }

    public static bool isAppTrackingTransparencyEligible()
    {
        return Platform == PSConstants.CLIENT_IOS;
    }

    public static string GetInternetSource()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return "wifi";
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return "mobile";
            default:
                return "none";
        }
    }

    #endregion

    #region Time

    public static long GetCurrentLocalTimestamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static long GetCurrentLocalTimestampInMs()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// The game's clock: device time plus TimeOffSet.
    /// </summary>
    public static long GetCurrentTimestamp()
    {
        return GetCurrentLocalTimestamp() + TimeOffSet;
    }

    public static long GetCurrentServerTimestamp()
    {
        return GetCurrentTimestamp();
    }

    /// <summary>
    /// The timestamp as local date and time.
    /// </summary>
    public static DateTime ConvertTimestampToDateTime(long timestamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
    }

    /// <summary>
    /// A local (or unspecified) or UTC date and time as a timestamp in seconds.
    /// </summary>
    public static long ConvertToTimestamp(DateTime dateTime)
    {
        if (dateTime.Kind == DateTimeKind.Utc)
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        return new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Local)).ToUnixTimeSeconds();
    }

    public static string ConvertTimestampToDateString(long timestamp)
    {
        return ConvertTimestampToDateTime(timestamp).ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The next local midnight as a timestamp.
    /// </summary>
    public static long GetEODTimestamp()
    {
        DateTime now = ConvertTimestampToDateTime(GetCurrentTimestamp());
        return ConvertToTimestamp(now.Date.AddDays(1));
    }

    public static TimeSpan SubtractTimestamps(long laterTimestamp, long earlierTimestamp)
    {
        return TimeSpan.FromSeconds(laterTimestamp - earlierTimestamp);
    }

    /// <summary>
    /// Days between two timestamps in either order: local calendar days when calendarDays is
    /// set, else whole 24-hour spans.
    /// </summary>
    public static long GetDaysDiffBetweenTimestamps(long firstTimestamp, long secondTimestamp, bool calendarDays = true)
    {
        if (calendarDays)
        {
            DateTime first = ConvertTimestampToDateTime(firstTimestamp).Date;
            DateTime second = ConvertTimestampToDateTime(secondTimestamp).Date;
            return (long)Math.Abs((first - second).TotalDays);
        }
        return Math.Abs(firstTimestamp - secondTimestamp) / PSConstants.SECONDS_IN_DAY;
    }

    /// <summary>
    /// True when at least interval seconds have passed since lastTimestamp on the game's clock
    /// (on the device clock when useGameClock is false).
    /// </summary>
    public static bool PassesBasicSyncChecks(long lastTimestamp, long interval = PSConstants.SECONDS_IN_DAY, bool useGameClock = true)
    {
        long now = useGameClock ? GetCurrentTimestamp() : GetCurrentLocalTimestamp();
        return now - lastTimestamp >= interval;
    }

    public static bool passesBasicSyncChecks(long lastTimestamp, long interval = PSConstants.SECONDS_IN_DAY, bool useGameClock = true)
    {
        return PassesBasicSyncChecks(lastTimestamp, interval, useGameClock);
    }

    #endregion

    #region Random

    /// <summary>
    /// A number from min up to, not including, max.
    /// </summary>
    public static int GetRandomIntInRange(int min, int max)
    {
        if (max <= min)
            return min;
        return randomObj.Next(min, max);
    }

    public static double GetRandomDouble()
    {
        return randomObj.NextDouble();
    }

    public static void Shuffle<T>(IList<T> list)
    {
        if (list == null)
            return;
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = randomObj.Next(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    public static string ShuffleString(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        char[] chars = text.ToCharArray();
        Shuffle(chars);
        return new string(chars);
    }

    public static List<T> GetRange<T>(List<T> list, int count)
    {
        if (list == null)
            return new List<T>();
        return list.GetRange(0, Mathf.Clamp(count, 0, list.Count));
    }

    /// <summary>
    /// Point at t (0..1) on the quadratic Bezier curve through p0, p1, p2.
    /// </summary>
    public static Vector2 Bezier(float t, Vector2 p0, Vector2 p1, Vector2 p2)
    {
        float u = 1f - t;
        return u * u * p0 + 2f * u * t * p1 + t * t * p2;
    }

    #endregion

    #region Files

    private static string GetDataFolder()
    {
        if (PlayerPrefs.HasKey(PLAYERPREF_INTERNAL_PATH))
            return PlayerPrefs.GetString(PLAYERPREF_INTERNAL_PATH);
        return Application.persistentDataPath;
    }

    public static string LoadTextFromFile(string filename, bool appendPath = true)
    {
        return Util.LoadTextFromFile(filename, appendPath);
    }

    /// <summary>
    /// Reads the file as LoadTextFromFile does; as a file read on the device, the text is ready
    /// on a later frame, where the awaiting code goes on.
    /// </summary>
    public static async Task<string> LoadTextFromFileAsync(string filename, bool appendPath = true)
    {
        await Task.Yield();
        return LoadTextFromFile(filename, appendPath);
    }

    public static void WriteTextToFile(string filename, string dataString)
    {
        Util.WriteTextToFile(filename, dataString);
    }

    public static string GetInternalFilePathForStorage(string fileName)
    {
        return Util.GetInternalFilePathForStorage(fileName);
    }

    /// <summary>
    /// The JSON saved in the file, or null when the file is missing or empty.
    /// </summary>
    public static object LoadFromFile(string filename)
    {
        string text = LoadTextFromFile(filename);
        if (string.IsNullOrEmpty(text))
            return null;
        return new JSONObject(text);
    }

    public static Texture2D LoadImageFromFile(string filename, bool appendPath = true)
    {
        string path = appendPath || Path.GetFileName(filename) == filename ? Path.Combine(GetDataFolder(), filename) : filename;
        if (!File.Exists(path) && appendPath)
            path = Path.Combine(Application.persistentDataPath, filename);
        if (!File.Exists(path))
            return null;
        byte[] bytes = File.ReadAllBytes(path);
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(bytes))
            return null;
        return texture;
    }

    #endregion

    #region Hashing

    public static string HashHMACHex(string message, long time)
    {
        return Util.HashHMACHex(message, time);
    }

    #endregion

    #region JSON inside JSON strings

    /// <summary>
    /// A JSON object's text made fit to sit inside a JSON string field: backslashes and quotes
    /// are escaped. DestringifyInnerJsonString undoes it.
    /// </summary>
    public static string StringifyInnerJson(JSONObject obj)
    {
        if (obj == null)
            return "";
        return EscapeJsonText(obj.Print());
    }

    /// <summary>
    /// As StringifyInnerJson, for an object whose fields may already hold stringified JSON
    /// (those get one more level of escaping).
    /// </summary>
    public static string StringifyInnerJsons(JSONObject obj)
    {
        return StringifyInnerJson(obj);
    }

    /// <summary>
    /// Removes one level of escaping (\" to ", \\ to \).
    /// </summary>
    public static string DestringifyInnerJsonString(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\' && i + 1 < text.Length && (text[i + 1] == '"' || text[i + 1] == '\\'))
            {
                sb.Append(text[i + 1]);
                i++;
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    public static string DestringifyInnerJsons(string text)
    {
        return DestringifyInnerJsonString(text);
    }

    private static string EscapeJsonText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    public static bool IsJsonObjectNull(JSONObject obj)
    {
        return obj == null || obj.IsNull || obj.type == JSONObject.Type.NULL;
    }

    #endregion

    #region Conversions

    public static string ConvertStringListToString(List<string> list, string separator = DEFAULT_LIST_SEPARATOR)
    {
        if (list == null)
            return "";
        return string.Join(separator, list);
    }

    public static string ConvertIntListToString(List<int> list, string separator = ",")
    {
        if (list == null)
            return "";
        return string.Join(separator, list);
    }

    public static string ConvertStringHashsetToString(HashSet<string> set, string separator = DEFAULT_LIST_SEPARATOR)
    {
        if (set == null)
            return "";
        return string.Join(separator, set);
    }

    public static List<string> ConvertStringToStringList(string text, string separator = DEFAULT_LIST_SEPARATOR)
    {
        List<string> list = new List<string>();
        if (string.IsNullOrEmpty(text))
            return list;
        list.AddRange(text.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries));
        return list;
    }

    public static HashSet<string> ConvertStringToStringHashset(string text, string separator = DEFAULT_LIST_SEPARATOR)
    {
        return new HashSet<string>(ConvertStringToStringList(text, separator));
    }

    public static List<int> ConvertStringToIntList(string text, string separator = ",")
    {
        List<int> list = new List<int>();
        foreach (string item in ConvertStringToStringList(text, separator))
        {
            if (int.TryParse(item.Trim(), out int value))
                list.Add(value);
        }
        return list;
    }

    public static string ConvertAnyDictToString<TKey, TValue>(IDictionary<TKey, TValue> dict, string keyValueSeparator = DEFAULT_KEY_VALUE_SEPARATOR, string entrySeparator = DEFAULT_ENTRY_SEPARATOR)
    {
        if (dict == null)
            return "";
        StringBuilder sb = new StringBuilder();
        bool first = true;
        foreach (KeyValuePair<TKey, TValue> pair in dict)
        {
            if (!first)
                sb.Append(entrySeparator);
            sb.Append(pair.Key);
            sb.Append(keyValueSeparator);
            sb.Append(pair.Value);
            first = false;
        }
        return sb.ToString();
    }

    private static Dictionary<TKey, TValue> ConvertStringToDictionary<TKey, TValue>(string text, string keyValueSeparator, string entrySeparator, Func<string, TKey> parseKey, Func<string, TValue> parseValue)
    {
        Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
        if (string.IsNullOrEmpty(text))
            return dict;
        foreach (string entry in text.Split(new string[] { entrySeparator }, StringSplitOptions.RemoveEmptyEntries))
        {
            int index = entry.IndexOf(keyValueSeparator, StringComparison.Ordinal);
            if (index < 0)
                continue;
            try
            {
                TKey key = parseKey(entry.Substring(0, index));
                TValue value = parseValue(entry.Substring(index + keyValueSeparator.Length));
                dict[key] = value;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
        }
        return dict;
    }

    public static Dictionary<string, string> ConvertStringToStringDictionary(string text, string keyValueSeparator = DEFAULT_KEY_VALUE_SEPARATOR, string entrySeparator = DEFAULT_ENTRY_SEPARATOR)
    {
        return ConvertStringToDictionary(text, keyValueSeparator, entrySeparator, k => k, v => v);
    }

    public static Dictionary<string, int> ConvertStringToIntValDictionary(string text, string keyValueSeparator = DEFAULT_KEY_VALUE_SEPARATOR, string entrySeparator = DEFAULT_ENTRY_SEPARATOR)
    {
        return ConvertStringToDictionary(text, keyValueSeparator, entrySeparator, k => k, v => int.Parse(v, CultureInfo.InvariantCulture));
    }

    public static Dictionary<string, long> ConvertStringToLongValDictionary(string text, string keyValueSeparator = DEFAULT_KEY_VALUE_SEPARATOR, string entrySeparator = DEFAULT_ENTRY_SEPARATOR)
    {
        return ConvertStringToDictionary(text, keyValueSeparator, entrySeparator, k => k, v => long.Parse(v, CultureInfo.InvariantCulture));
    }

    public static Dictionary<int, int> ConvertStringToIntIntDictionary(string text, string keyValueSeparator = DEFAULT_KEY_VALUE_SEPARATOR, string entrySeparator = DEFAULT_ENTRY_SEPARATOR)
    {
        return ConvertStringToDictionary(text, keyValueSeparator, entrySeparator, k => int.Parse(k, CultureInfo.InvariantCulture), v => int.Parse(v, CultureInfo.InvariantCulture));
    }

    public static Dictionary<int, string> ConvertStringToIntStringDictionary(string text, string keyValueSeparator = DEFAULT_KEY_VALUE_SEPARATOR, string entrySeparator = DEFAULT_ENTRY_SEPARATOR)
    {
        return ConvertStringToDictionary(text, keyValueSeparator, entrySeparator, k => int.Parse(k, CultureInfo.InvariantCulture), v => v);
    }

    #endregion
}
