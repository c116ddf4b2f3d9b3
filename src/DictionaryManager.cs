using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DictionaryManager : BaseGameDataManager
{
    public static DictionaryManager instance { get; private set; }
    private const string STATUS = "s";
    private const string DATA = "d";
    private const string WORD_DATA = "wordData";
    private Dictionary<string, DictionaryWord> _cachedDictionary;
    private string _wordToFetch;
    public Action<DictionaryWord> OnSuccessfullWordFetched;
    private bool _isWordFetchInProgress;

    /// <summary>
    /// Needs explicit raise because of game dependency on this
    /// </summary>
    /// <param name="dictionaryWord"></param>
    private void RaiseOnSuccessfullWordFetched(DictionaryWord dictionaryWord)
    {
        // Listeners are cleared after one call, so each caller is notified once per fetch.
        if (OnSuccessfullWordFetched == null)
        {
            return;
        }
        OnSuccessfullWordFetched(dictionaryWord);
        OnSuccessfullWordFetched = null;
    }

    public DictionaryManager(long syncDuration = 0) : base(syncDuration) { }

    public override void Initialize()
    {
        instance = this;
        _cachedDictionary = new Dictionary<string, DictionaryWord>();
        _isWordFetchInProgress = false;
        base.Initialize();
    }

    /// <summary>
    /// Gets the dictionary word object from dictionary, or sync to fetch it from the online server
    /// </summary>
    /// <param name="wordToFetch"> Word of which the definition and word information is needed</param>
    /// <param name="success"> whether or not the word was successfully fetched</param>
    /// <returns></returns>
    public DictionaryWord GetWordFromDictionary(string wordToFetch, out bool success)
    {
        DictionaryWord cachedWord = null;
        // A cached hit returns at once without a server call.
        if (_cachedDictionary.ContainsKey(wordToFetch))
        {
            success = true;
            return _cachedDictionary[wordToFetch];
        }
        // Only one pending word is kept; a second call before the reply replaces it, and both
        // callers get that later word.
        _wordToFetch = wordToFetch;
        PSEngineEvents.RaiseSyncToServer(DictionaryManager.instance, true);
        success = false;
        return cachedWord;
    }

    public override JSONObject SaveContent(int index)
    {
        string jsonString = JsonConvert.SerializeObject(_cachedDictionary);
        return new JSONObject(jsonString);
    }

    public override void RestoreContent(JSONObject obj, int index)
    {
        string jsonString = obj.Print();
        if (string.IsNullOrEmpty(jsonString))
        {
            return;
        }
        _cachedDictionary = JsonConvert.DeserializeObject<Dictionary<string, DictionaryWord>>(jsonString);
    }

    public override void SyncToServer(string action, bool forceSync = false)
    {
        _isWordFetchInProgress = true;
        var webConnector = ConnectionWrapper.Conn;
        // The word goes into the path as is, with no URL encoding.
        StringBuilder sbDictionaryWordMiscLink = new StringBuilder("https://wordgames.example/misc_web_server/dictionary/");
        sbDictionaryWordMiscLink.Append(_wordToFetch);
        webConnector.DownloadSmallFile(sbDictionaryWordMiscLink.ToString(), HandleServerResponse);
    }

    public override void HandleServerResponse(string data)
    {
        _isWordFetchInProgress = false;
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        // Parse throws on a body that is not JSON, and the flag is already cleared above.
        var jRequestResult = JObject.Parse(data);
        bool success = jRequestResult.GetValue(STATUS).ToObject<bool>();
        // A failed status is only logged; parsing goes on with the data field, which still holds
        // the word for a word without definitions.
        if (!success)
        {
            PSGameUtil.LoggerError("DictionaryManager", "HandleServerResponse", "Issue with fetching dictionary word data from misc web server : " + data);
        }
        // Without a data field there is no word, so the pending listeners are cleared.
        if (jRequestResult.GetValue(DATA) == null)
        {
            OnSuccessfullWordFetched = null;
            return;
        }
        var jDictionaryResponseData = jRequestResult.GetValue(DATA).ToObject<JObject>();
        // wordData holds a JSON string that is parsed a second time into a DictionaryWord.
        var wordData = jDictionaryResponseData.GetValue(WORD_DATA).ToObject<string>();
        DictionaryWord dictionaryWord = JsonConvert.DeserializeObject<DictionaryWord>(wordData);
        // The key is the word from the server, which may differ in case from the requested word,
        // so later lookups can miss the cache.
        if (!_cachedDictionary.ContainsKey(dictionaryWord.Word))
        {
            _cachedDictionary.Add(dictionaryWord.Word, dictionaryWord);
        }
        RaiseOnSuccessfullWordFetched(dictionaryWord);
        PSGameUtil.RequestSaveContent(DictionaryManager.instance, true);
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string action)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, action);
    }
    /// <summary>
    /// get the list of all definitions available for the word. For word that are not in the cache ,sync to fetch description
    /// you can also send the function to be called when the word gets successfuly fetched 
    /// </summary>
    /// <param name="word"></param>
    /// <param name="onSuccessfulFetch"></param>
    /// <returns>Dictionary of definition and possibel usage</returns>
    public DictionaryWord GetWordInfo(string word, Action<DictionaryWord> onSuccessfulFetch)
    {
        // Subscribed before the lookup, so a cache miss gets the callback when the server reply
        // arrives.
        DictionaryManager.instance.OnSuccessfullWordFetched += onSuccessfulFetch;
        var fetchedDictionaryWord = GetWordFromDictionary(word, out bool success);
        if (success)
        {
            // A null callback returns the cached word with nothing to unsubscribe.
            if (onSuccessfulFetch == null)
            {
                return fetchedDictionaryWord;
            }
            onSuccessfulFetch(fetchedDictionaryWord);
            DictionaryManager.instance.OnSuccessfullWordFetched -= onSuccessfulFetch;
        }
        return fetchedDictionaryWord;
    }

    public void PreSave() { }

    public void PostLoad() { }

    public override JSONObject ResetContent()
    {
        return null;
    }

    public override void FetchProgress()
    {
        // The base handler gets an empty response, so no progress is fetched from the server.
        base.HandleServerResponse(string.Empty);
    }
}

public class DictionaryWord
{
    private string _wordData;
    private DictionaryWordDefinitions[] _examples;

    /// <summary>
    /// Short JSON keys match the server payload and the saved cache.
    /// </summary>
    [JsonProperty("wd")]
    public string Word
    {
        get => _wordData;
        set => _wordData = value;
    }
    [JsonProperty("dfn")]
    public DictionaryWordDefinitions[] Examples
    {
        get => _examples;
        set => _examples = value;
    }

    public DictionaryWord() { }
}

public class DictionaryWordDefinitions
{
    private string _defintion;
    private string _partOfSpeech;
    [JsonProperty("txt")]
    public string Defintion
    {
        get => _defintion;
        set => _defintion = value;
    }

    [JsonProperty("pos")]
    public string PartOfSpeech
    {
        get => _partOfSpeech;
        set => _partOfSpeech = value;
    }

    public DictionaryWordDefinitions() { }
}
