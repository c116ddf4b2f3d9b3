/*
 * Supplies the word of the day from a date-keyed word list that is downloaded from a remote
 * config, saved locally and restored. A config with a higher version replaces the stored list, is
 * saved, and triggers SetTodaysWOTD. That method looks up today's word, asks DictionaryManager for
 * its details, resets the letter progress when the word changes, and raises OnWOTDFetched.
 * Initialize must be called to set the instance, subscribe to the entity-read, sync and resume
 * events, and request the first forced sync.
 */
using Newtonsoft.Json;
using ObsaRio;
using System;
using System.Collections.Generic;

public class WotdDataManager : BaseGameDataManager
{
    public static event Action OnWOTDFetched;
    [JsonProperty("wotdData")]
    private WOTDData _wotdData;

    [Serializable]
    public struct WOTDData
    {
        public int _version;
        /// <summary>
        /// Keys are dd-MM-yyyy dates with any leading zero of the day dropped. The JSON uses the
        /// field names _version and _wordList.
        /// </summary>
        public Dictionary<string, string> _wordList;
    }

    private static void RaiseOnWOTDFetched()
    {
        OnWOTDFetched?.Invoke();
    }

    public static WotdDataManager instance { get; private set; }
    public WotdDataManager(long syncDuration = 0) : base(syncDuration)
    {

    }

    ~WotdDataManager()
    {
        PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;
        PSEngineEvents.OnSyncToServer -= RequestServerSync;
        PSAppLifecycleEvents.OnApplicationResumed -= SetTodaysWOTD;

    }

    public override void Initialize()
    {
        instance = this;

        PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        PSAppLifecycleEvents.OnApplicationResumed += SetTodaysWOTD;

        PSEngineEvents.RaiseSyncToServer(this, true, "none");

        base.Initialize();
    }

    private void OnAllEntitiesRead(params object[] args)
    {
        SetTodaysWOTD();
    }

    public DictionaryWord WOTD { get; private set; }

    /// <summary>
    /// Today's word-of-the-day progress; a new word starts it afresh, with every letter unused.
    /// </summary>
    public WotdData WotdData { get; private set; } = new WotdData();

    /// <summary>
    /// Unlocked when forced or once today's word has been resolved.
    /// </summary>
    public bool IsWotdFeatureUnlocked(bool forceUnlock) => forceUnlock || WOTD != null;

    /// <summary>
    /// Time left until the word changes, at the next midnight of the app's current time.
    /// </summary>
    public TimeSpan GetWotdRemainingTime()
    {
        DateTime now = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        // Measured to the next midnight of the converted current time: at 18:30 it returns 5 hours
        // 30 minutes.
        return now.Date.AddDays(1) - now;
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string action)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, action);
    }

    public void SetTodaysWOTD()
    {
        if (_wotdData._wordList == null)
            return;

        DateTime currentTimeDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        string dateKey = currentTimeDate.ToString("dd-MM-yyyy");
        // Only the day's leading zero is removed and the month keeps its zero, so day 05 of month
        // 03 gives a key beginning 5-03-.
        if (dateKey[0] == '0')
            dateKey = dateKey.Substring(1);

        if (_wotdData._wordList != null && _wotdData._wordList.ContainsKey(dateKey))
        {
            string word = _wotdData._wordList[dateKey];
            DictionaryManager.instance.GetWordInfo(word, (dictWord) =>
            {
                WOTD = dictWord;
                // WotdData is reset only when a different word arrives, so repeated calls on the
                // same day keep the letter status. The event is raised even when no word came
                // back.
                if (dictWord != null && WotdData.Wotd?.Word != dictWord.Word)
                {
                    WotdData = new WotdData { Wotd = dictWord };
                    // Adds one Unused entry per character of the word, in order.
                    foreach (char letter in dictWord.Word ?? string.Empty)
                        WotdData.LetterToTileStatusMap.Add(new KeyValuePair<string, WotdTileStatus>(letter.ToString(), WotdTileStatus.Unused));
                }
                
                RaiseOnWOTDFetched();                
            });

        }
        else
        {
            PSGameUtil.LoggerError(nameof(WotdDataManager), nameof(SetTodaysWOTD), "WOTD data is null or wotd list does not contain current word!");

        }
    }

    public string GetWOTDStringForADate(DateTime dateTime)
    {
        string returnStr = string.Empty;
        if (_wotdData._wordList != null && _wotdData._wordList.Count >0)
        {
            string dateKey = dateTime.ToString("dd-MM-yyyy");
            if (dateKey[0] == '0')
                dateKey = dateKey.Substring(1);
            if (_wotdData._wordList.ContainsKey(dateKey))
            {
                returnStr = _wotdData._wordList[dateKey];
            }
        }
        return returnStr;


    }

    public override JSONObject SaveContent(int index)
    {
        if (_wotdData._wordList != null)
        {
            // Serializes the struct with Newtonsoft, so the saved JSON has the same shape that
            // RestoreContent and HandleServerResponse deserialize.
            string serializedObj = JsonConvert.SerializeObject(_wotdData);
            return new JSONObject(serializedObj);
        }
        else
            return new JSONObject();
    }

    public override void RestoreContent(JSONObject obj, int index)
    {
        string jsonString = obj.Print();
        if (!string.IsNullOrEmpty(jsonString))
        {
            _wotdData = JsonConvert.DeserializeObject<WOTDData>(jsonString);
        }
        // Runs even when nothing was restored; SetTodaysWOTD returns early while the word list is
        // null.
        SetTodaysWOTD();
    }

    public override void SyncToServer(string action, bool forceSync = false)
    {
        if (forceSync)
        {
            ConnectionWrapper conn = ConnectionWrapper.Conn;
            conn.DownloadSmallFile("https://config.example/misc_web_server/wordon/configs/staging/wotdConfig.json", HandleServerResponse);
        }
        // Completion is reported straight away, before the download callback has run.
        PSJobManager.OnManagerSyncComplete.Invoke(this);
    }

    public override void HandleServerResponse(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            
            WOTDData newWotdData = JsonConvert.DeserializeObject<WOTDData>(data);
            // Only a strictly higher version replaces the list, so with the default version 0 a
            // config at version 0 is ignored.
            if (newWotdData._version > _wotdData._version)
            {
                _wotdData = newWotdData;
                PSGameUtil.RequestSaveContent(this);
                SetTodaysWOTD();
            }
        }
    }

    public override void FetchProgress()
    {
        base.HandleServerResponse("");
    }

    public void PreSave() { }

    public void PostLoad() { }

    private void RequestServerSync(PSGameManager.IGameDataManager manager, bool forceSync = false, string actionController = "none")
    {
        // Acts only on unforced sync requests that name this manager.
        if (manager == this && !forceSync)
        {
            PSGameUtil.RequestedSyncToServer(this);
        }
    }
}
