/*
 * On Awake it sets up logging, quality level and frame rate, preloads the atlas and common
 * bundles, and starts parsing the word dictionary on a worker thread. Each lazy property fetches
 * one scriptable object through the static LoadAsset. LoadAsset finds the bundle in the shared
 * map, loads it when the entry is absent or null, and stamps the bundle with the current
 * screen-change count. Each time a screen opens, CheckAndUnloadUnusedAssetBundles compares these
 * stamps and unloads stale bundles, except for a fixed permanent set. Sprites come from two static
 * atlases and can be memoized in one static cache keyed by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZallaVan;
using WellaLor;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Object = UnityEngine.Object;
/// <summary>
/// Loads content packs by name, keeps them in a map shared with ObsaRioAssetLoader, and frees packs
/// not used within the last few screen changes.
/// </summary>
public class WordOnAssetLoader : AssetLoader
{
    /// <summary>
    /// Assigned in Awake, so it stays null until this component has woken.
    /// </summary>
    public static WordOnAssetLoader instance;
    public const string CONTENT_BUNDLE = "content";
    [Space]
    [Header ("EDITOR ATLAS REFERENCES")]
    [SerializeField]
    private SpriteAtlas mainAtlas;
    [SerializeField] private SpriteAtlas _uiRevampAtlas;

    public const string SCREEN_BUNDLE = "screenbundle";
    public const string ATLAS_BUNDLE = "atlasbundle";
    public const string PREFAB_BUNDLE = "prefabbundle";
    public const string ART_BUNDLE = "artbundle";
    public const string ART_BUNDLE_V2 = "artbundlev2";
    public const string RATE_US_BUNDLE = "rateusbundle";
    public const string SOLO_SERIES_BUNDLE = "soloseriesbundle";
    public const string DLR_BUNDLE = "dlrbundle";
    public const string HOW_TO_PLAY_BUNDLE = "howtoplay";
    public const string HOMESCREEN_BUNDLE = "homescreenbundle";
    public const string CHAT_BUNDLE = "chat";
    public const string DICTIONARY_BUNDLE = "dictionary";
    public const string LOGIN_BUNDLE = "login";
    public const string BEST_MATCH_BUNDLE = "bestmatch";
    public const string DAILY_QUEST_BUNDLE = "dailyquest";
    public const string QUEST_CENTER_BUNDLE = "questcenter";
    public const string GAMEBOARD_BUNDLE = "gameboard";
    public const string GAMEBOARD_COMMON_BUNDLE = "gameboardcommon";
    public const string COMMON_BUNDLE = "common";
    public const string PROFILE_BUNDLE = "profile";
    public const string DAILY_BINGO_HUNT = "dailybingohunt";
    public const string HOME_SCREEN_V2_BUNDLE = "homescreenv2bundle";
    public const string ATLAS_BUNDLE_V2 = "atlasbundlev2";
    public const string LEADERBOARD_BUNDLE_V2 = "leaderboardv2";
    public const string QUEST_CENTER_BUNDLE_V2 = "questcenterv2";
    public const string LEADERBOARD_BUNDLE_V3 = "leaderboardv3";

    private const string DICTIONARY_OBJECT_NAME = "Dictionary";
    private const string TILE_DRAW_OBJECT_NAME = "TileDrawCombos";
    private const string BOT_STATS_OBJECT_NAME = "BotStatsScriptableObject";
    private const string MATCHMAKING_DATA_OBJECT_NAME = "MatchMakingDataScriptableObject";
    private const string LEADERBOARD_RANK_MAP_OBJECT_NAME = "LeaderboardRankToUIMapScriptableObject";
    private const string PREFIXES_OBJECT_NAME = "prefixes";
    private const string SOLO_BOT_STATS_OBJECT_NAME = "SoloBotStatsScriptableObject";
    private const string GUEST_NAME_OBJECT_NAME = "GuestNamesScriptableObject";
    private const string CLASSIFIED_DICT_OBJECT_NAME = "ClassifiedDictionaryScriptableObject";
    private const string CLASSIC_EVENT_SCRIPTABLE_OBJECT = "ClassicEventScriptableObject";
    private const string INVENTORY_SCRIPTABLE_OBJECT = "InventoryScriptableObject";
    private const string POPUP_LIST_SCRIPTABLE_OBJECT = "PopupListScriptableObject";
    private const string CHAT_EXPLICIT_WORD_OBJECT_NAME = "ChatExplicitWordList";
    private const string HIGH_RES_ATLAS = "AtlasHD";
    private const string LOW_RES_ATLAS = "AtlasSD";
    private const string LOW_LEVEL = "Very Low";
    private const string UI_REVAMP_ATLAS = "UIRevampAtlas";
    /// <summary>
    /// This field and those below each back a lazy property and stay null until first read; Unity's
    /// overloaded null check also makes a destroyed asset load again.
    /// </summary>
    private DictionaryScriptableObject dictionaryScriptableObject = null;

    private TileDrawScriptableObject tileDrawScriptableObject;

    private StringListScriptableObject prefixScriptableObject = null;

    private BotStats botStats = null;
    private RandomPlayersDataManager.MatchMakingData _matchMakingData = null;
    private LeaderboardRankToUIMapScriptableObject leaderboardRankToUIMapScriptableObject = null;

    private SoloBotStats _soloBotStats = null;
    private GuestNamesScriptableObject _guest = null;
    private ClassifiedDictionaryScriptableObject _classifiedDictionary = null;
    private ClassicEventScriptableObject _classicEventScriptableObject = null;
    private InventoryScriptableObject _inventoryScriptableObject = null;
    private PopupListScriptableObject _popupListScriptableObject = null;
    /// <summary>
    /// Maps bundle name to loaded bundle and lives on ObsaRioAssetLoader.Instance, so both loaders
    /// see the same entries; it is created on first access. A null value marks a bundle that was
    /// unloaded or failed to load, and every load path here treats it like a missing key.
    /// </summary>
    private static Dictionary<string, AssetBundle> _assetBundleMap => ObsaRioAssetLoader.Instance._assetBundles ?? (ObsaRioAssetLoader.Instance._assetBundles = new Dictionary<string, AssetBundle> ());

    /// <summary>
    /// Static so the static sprite helpers and the instance RequestAtlas share one atlas; whichever
    /// loads it first decides whether the SD or the HD variant is used.
    /// </summary>
    private static SpriteAtlas currentAtlas;
    public static SpriteAtlas CurrentAtlas
    {
        get => currentAtlas;
    }

    /// <summary>
    /// Awake reads this property early, through LoadWordDictionaryInBackground, so the asset is
    /// already cached before the first game asks for it.
    /// </summary>
    public DictionaryScriptableObject DictionaryScriptableObject
    {
        get
        {
            if (dictionaryScriptableObject == null)
            {
                dictionaryScriptableObject = (DictionaryScriptableObject) LoadAsset(dictionaryScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , DICTIONARY_OBJECT_NAME, CONTENT_BUNDLE);
            }
            return dictionaryScriptableObject;
        }
    }
    /// <summary>
    /// Its gameboard bundle is in the permanent set, so the unload sweep never drops the bundle
    /// behind this asset.
    /// </summary>
    public TileDrawScriptableObject TileDrawScriptableObject
    {
        get
        {
            if (tileDrawScriptableObject == null)
            {
                tileDrawScriptableObject = (TileDrawScriptableObject) LoadAsset(tileDrawScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , TILE_DRAW_OBJECT_NAME, GAMEBOARD_BUNDLE);
            }
            return tileDrawScriptableObject;
        }
    }
    public BotStats BotStatsScriptableObject
    {
        get
        {
            if (botStats == null)
            {
                botStats = (BotStats) LoadAsset(botStats,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , BOT_STATS_OBJECT_NAME, CONTENT_BUNDLE);
            }
            return botStats;
        }
    }

    public RandomPlayersDataManager.MatchMakingData MatchMakingScriptableObject
    {
        get
        {
            if (_matchMakingData == null)
            {
                _matchMakingData = (RandomPlayersDataManager.MatchMakingData)LoadAsset(_matchMakingData, PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, MATCHMAKING_DATA_OBJECT_NAME, CONTENT_BUNDLE);
            }
            return _matchMakingData;
        }
    }

    public LeaderboardRankToUIMapScriptableObject LeaderboardRankToUIMapScriptableObject
    {
        get
        {
            if (leaderboardRankToUIMapScriptableObject == null)
            {
                leaderboardRankToUIMapScriptableObject = (LeaderboardRankToUIMapScriptableObject) LoadAsset(leaderboardRankToUIMapScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , LEADERBOARD_RANK_MAP_OBJECT_NAME, LEADERBOARD_BUNDLE_V2);
            }
            return leaderboardRankToUIMapScriptableObject;
        }
    }

    public StringListScriptableObject PrefixScriptableObject
    {
        get
        {
            if (prefixScriptableObject == null)
            {
                prefixScriptableObject = (StringListScriptableObject) LoadAsset(prefixScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , PREFIXES_OBJECT_NAME);
            }
            return prefixScriptableObject;
        }
    }

    public SoloBotStats SoloBotStatsScriptableObject
    {
        get
        {
            if (_soloBotStats == null)
            {
                _soloBotStats = (SoloBotStats) LoadAsset(_soloBotStats,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , SOLO_BOT_STATS_OBJECT_NAME, SOLO_SERIES_BUNDLE);
            }
            return _soloBotStats;
        }
    }

    public GuestNamesScriptableObject GuestNamesScriptableObjectData
    {
        get
        {
            if (_guest == null)
            {
                _guest = (GuestNamesScriptableObject) LoadAsset(_guest,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , GUEST_NAME_OBJECT_NAME, LOGIN_BUNDLE);
            }
            return _guest;
        }
    }
    public ClassifiedDictionaryScriptableObject ClassifiedDictionaryScriptableObjectData
    {
        get
        {
            if ( _classifiedDictionary == null)
            {
                _classifiedDictionary = (ClassifiedDictionaryScriptableObject) LoadAsset(_classifiedDictionary,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , CLASSIFIED_DICT_OBJECT_NAME, CONTENT_BUNDLE);
            }
            return _classifiedDictionary;
        }
    }

    public ClassicEventScriptableObject ClassicEventScriptableObjectData
    {
        get
        {
            if ( _classicEventScriptableObject == null)
            {
                _classicEventScriptableObject = (ClassicEventScriptableObject) LoadAsset(_classicEventScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , CLASSIC_EVENT_SCRIPTABLE_OBJECT, CONTENT_BUNDLE);
            }
            return _classicEventScriptableObject;
        }
    }

    public InventoryScriptableObject InventoryScriptableObjectData
    {
        get
        {
            if ( _inventoryScriptableObject == null)
            {
                _inventoryScriptableObject = (InventoryScriptableObject) LoadAsset(_inventoryScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , INVENTORY_SCRIPTABLE_OBJECT, CONTENT_BUNDLE);
            }
            return _inventoryScriptableObject;
        }
    }
    
    public PopupListScriptableObject PopupListScriptableObjectData
    {
        get
        {
            if ( _popupListScriptableObject == null)
            {
                _popupListScriptableObject = (PopupListScriptableObject) LoadAsset(_popupListScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , POPUP_LIST_SCRIPTABLE_OBJECT, CONTENT_BUNDLE);
            }
            return _popupListScriptableObject;
        }
    }

    /// <summary>
    /// Sprites memoized by name alone and shared by LoadAsset and both atlas helpers, so a name
    /// cached from one atlas is returned even when the other atlas is asked. Nothing here removes
    /// entries, so cached sprites outlive bundle unloads.
    /// </summary>
    private static Dictionary<string, Sprite> _cachedSprites = new Dictionary<string, Sprite> ();

    /// <summary>
    /// The getter returns null both when the art bundle was never loaded and when UnloadAssetBundle
    /// nulled its entry. The setter writes the map directly and stamps no usage, so a bundle set
    /// here is not tracked for auto-unload until LoadAsset uses it.
    /// </summary>
    public static AssetBundle ArtAssetBundle
    {
        get
        {
            if (_assetBundleMap.ContainsKey (ART_BUNDLE) && _assetBundleMap[ART_BUNDLE] != null)
            {
                return _assetBundleMap[ART_BUNDLE];
            }
            return null;
        }

        set => _assetBundleMap[ART_BUNDLE] = value;
    }

    /// <summary>
    /// Maps bundle name to the PSScreenManager.ScreenChangedCount at its latest LoadAsset; only
    /// bundles listed here can be auto-unloaded.
    /// </summary>
    private static Dictionary<string, int> AssetBundlesInUse = new Dictionary<string, int> ();
    /// <summary>
    /// Grace period in screen changes: a bundle last used at count 10 is kept through count 15 and
    /// unloaded when the count reaches 16, because 10 &lt; 16 - 5.
    /// </summary>
    private static int UNLOAD_BUNDLES_AFTER_SCREEN_SWITCH = 5;

    /// <summary>
    /// The auto-unloader skips these even when stale; UnloadAssetBundle does not check this set.
    /// </summary>
    private static HashSet<string> PERMANANTLY_LOADED_ASSET_BUNDLES = new HashSet<string>
    {
        COMMON_BUNDLE,
        HOMESCREEN_BUNDLE,
        GAMEBOARD_BUNDLE,
        GAMEBOARD_COMMON_BUNDLE,
        ATLAS_BUNDLE,

        HOME_SCREEN_V2_BUNDLE,
        ATLAS_BUNDLE_V2
    };
    private ChatExplicitWordListScriptableObject _chatExplicitWordListScriptableObject;

    [Space]
    [Header ("DEBUG CONSOLE REFERENCE")]
    [SerializeField]
    private GameObject inGameDebugPrefab;
    [SerializeField] private GameObject QADashBoardPrefab;
    public ChatExplicitWordListScriptableObject ChatExplicitWordListScriptableObject
    {
        get
        {
            if (_chatExplicitWordListScriptableObject == null)
            {
                _chatExplicitWordListScriptableObject = (ChatExplicitWordListScriptableObject) LoadAsset(_chatExplicitWordListScriptableObject,PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT , CHAT_EXPLICIT_WORD_OBJECT_NAME, CHAT_BUNDLE);
            }
            return _chatExplicitWordListScriptableObject;
        }
    }

    private void Awake()
    {
        // Keeps the loader and its static caches alive across scene loads.
        DontDestroyOnLoad(this);
        SetupLogsForEnvironment();
        instance = this;
        AssetLoader.Init ();
        // Defaults to high-res; SetQualityLevel may switch both lowRes and the stored UI_QUALITY,
        // and the single Save below persists whichever value ends up set.
        lowRes = false;
        PlayerPrefs.SetString("UI_QUALITY", "HIGH_RES");
        // Caps the frame rate at the display's refresh rate.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;
        SetQualityLevel();
        PlayerPrefs.Save();
        // Both atlas bundles go into the map directly and get no in-use stamp; both are also in
        // the permanent set.
        _assetBundleMap[ATLAS_BUNDLE] = AssetLoader.LoadAssetBundle(ATLAS_BUNDLE);
        _assetBundleMap[ATLAS_BUNDLE_V2] = AssetLoader.LoadAssetBundle(ATLAS_BUNDLE_V2);
        // Caching the dictionary in the memory so that on new game there's no delay
        LoadWordDictionaryInBackground();

        // Unlike LoadAsset, this call stamps no usage, and common is permanent, so the unload
        // sweep never drops this bundle.
        CheckAndLoadAssetBundle(COMMON_BUNDLE);
        // A click on the debug menu opens the QA dashboard through CreateDebugDashboard.
        IngameDebugConsole.DebugLogManager.OnDebugMenuClicked += CreateDebugDashboard;
    }

    private void Start()
    {
        // Stores the internal path only once; an empty result leaves the key unset, so the lookup
        // runs again on the next start.
        if(!PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            string path = Util.GetInternalPath();
            if(!String.IsNullOrEmpty(path))
            {
                PlayerPrefs.SetString("INTERNAL_PATH", path);
                PlayerPrefs.Save();
            }
        }
    }

    public void SetupLogsForEnvironment()
    {
        // Staging and dev builds keep Unity logging on and spawn the in-game debug console prefab;
        // other environments get neither.
        if (PSUtil.IsStagingOrDevEnvironment())
        {
            Debug.unityLogger.logEnabled = true;
            Instantiate(inGameDebugPrefab);
        }
        else
        {
            //Disable Unity Logging for Other Environments
            Debug.unityLogger.logEnabled = false;
        }
    }

    public void CreateDebugDashboard()
    {
        // The popup is shown only once a ScreenManager exists, so clicks before screens are set up
        // do nothing.
        if(ScreenManager.Instance != null)
        {
            PSScreenManager.ShowPopup<QADashBoard>();
        }
    }

    /// <summary>
    /// Set by SetQualityLevel during Awake and read by RequestAtlas to choose between the SD and HD
    /// atlas.
    /// </summary>
    private bool lowRes;
    private void SetQualityLevel()
    {
        var width = Screen.currentResolution.width;
        var height = Screen.currentResolution.height;

        // Low quality applies only when both dimensions fit: 720x1280 qualifies, while 1080x1920
        // fails on height and stays high-res.
        if (width <= 1080 && height <= 1280)
        {
            PSGameUtil.LoggerUtil("WordOnAssetLoader","shifting to a lower quality");
            var names = QualitySettings.names;
            // Finds the tier by its display name in the project's quality list; passing false
            // defers expensive changes such as anti-aliasing.
            QualitySettings.SetQualityLevel(Array.IndexOf(names, LOW_LEVEL), false);
            // With vSync off, frame pacing follows the Application.targetFrameRate set in Awake.
            QualitySettings.vSyncCount = 0;
            PlayerPrefs.SetString("UI_QUALITY", "LOW_RES");
            lowRes = true;
        }
    }

    private void OnEnable()
    {
        // Paired with the removals in OnDisable. atlasRequested routes Unity's late-binding atlas
        // requests to RequestAtlas, and each screen opening triggers the unload sweep.
        UnityEngine.U2D.SpriteAtlasManager.atlasRequested += RequestAtlas;
        PSScreenManager.OnScreenManagerScreenOpened += CheckAndUnloadUnusedAssetBundles;
    }

    /// <summary>
    /// The tag is not used. The SD or HD atlas is chosen by lowRes once and then reused. The revamp
    /// atlas is fetched through LoadAsset on every call, which refreshes its bundle's usage stamp.
    /// Both atlases are passed to the callback in turn.
    /// </summary>
    private void RequestAtlas(string tag, System.Action<SpriteAtlas> callback)
    {
        if (currentAtlas == null)
        {
            if(lowRes) {
                PSGameUtil.LoggerUtil("WordOnAssetLoader","Loading low res atlas");
                currentAtlas = (SpriteAtlas) LoadAsset(currentAtlas,PSAssetLoader.AssetTypes.ASSET_TYPE_ATLAS, LOW_RES_ATLAS, ATLAS_BUNDLE);
            } else {
                PSGameUtil.LoggerUtil("WordOnAssetLoader","Loading high res atlas");
                currentAtlas = (SpriteAtlas) LoadAsset(currentAtlas,PSAssetLoader.AssetTypes.ASSET_TYPE_ATLAS, HIGH_RES_ATLAS, ATLAS_BUNDLE);
            }
        }
        _uiRevampSpriteAtlas = (SpriteAtlas)LoadAsset(_uiRevampSpriteAtlas, PSAssetLoader.AssetTypes.ASSET_TYPE_ATLAS, UI_REVAMP_ATLAS, ATLAS_BUNDLE_V2);
        callback.Invoke(currentAtlas);
        callback.Invoke(_uiRevampSpriteAtlas);
    }

    private void LoadWordDictionaryInBackground()
    {
        // The dictionary asset is read through its property here, on the calling thread, so only
        // WordListManager's parsing runs on the worker.
        BackgroundWorker br = new BackgroundWorker ();
        dictionaryScriptableObject = DictionaryScriptableObject;
        br.DoWork += LoadDictionary;
        br.RunWorkerCompleted += LoadDictionaryComplete;
        br.RunWorkerAsync ();

    }
    void LoadDictionary (object sender, DoWorkEventArgs e)
    {
        WordListManager.LoadWordDictionaryNew(dictionaryScriptableObject);

    }

    void LoadDictionaryComplete (object sender, RunWorkerCompletedEventArgs e)
    {

    }

    /// <summary>
    /// Looks up the bundle in the shared map, loads it if needed, and then returns the asset.
    /// Sprite requests are answered from the name cache first, and with alsoCacheIfSpriteAsset a
    /// newly loaded non-null sprite is added to it. Every call, cache hit or not, stamps the bundle
    /// with the current screen-change count.
    /// </summary>
    public static UnityEngine.Object LoadAsset(UnityEngine.Object obj, PSAssetLoader.AssetTypes assetType , string assetName , string assetBundleName = null , bool alsoCacheIfSpriteAsset = false)
    {
        AssetBundle assetBundle = null;
        // A null entry, left by UnloadAssetBundle or a failed load, triggers a reload; if the
        // result is still null it is stored and the load is tried again on the next call.
        if ( !_assetBundleMap.ContainsKey(assetBundleName) || _assetBundleMap[assetBundleName] == null)
        {
            assetBundle = AssetLoader.LoadAssetBundle (assetBundleName);
            if (_assetBundleMap.ContainsKey (assetBundleName))
            {
                _assetBundleMap[assetBundleName] = assetBundle;
            }
            else
            {
                _assetBundleMap.Add (assetBundleName, assetBundle);
            }
        } else
        {
            assetBundle = _assetBundleMap[assetBundleName];
        }

        UnityEngine.Object loadedObject = null;

        // The cache is checked only after the bundle is resolved, so even a cached sprite causes
        // its bundle to be loaded.
        if (assetType == PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE && _cachedSprites.ContainsKey (assetName))
        {
            loadedObject = _cachedSprites[assetName];
        } else
        {
            loadedObject = AssetLoader.LoadAssetInternal (obj, assetType, assetName, assetBundle);
        }

        if (assetType == PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE && alsoCacheIfSpriteAsset && !_cachedSprites.ContainsKey(assetName)){
            Sprite loadedSprite = (Sprite) loadedObject;
            if (loadedSprite != null){
                _cachedSprites.Add(assetName, loadedSprite);
            }
        }

        // Stamping after the load keeps bundles in active use out of the next unload sweep.
        UpdateAssetBundlesInUseDict(assetBundleName);
        return loadedObject;
    }

    /// <summary>
    /// If no atlas is loaded yet, this loads the HD atlas without checking lowRes; a sprite found
    /// in the name cache skips the atlas lookup.
    /// </summary>
    public static Sprite LoadSpriteAssetFromCurrentAtlas(string spriteName, bool cacheSprite = false)
    {
        if (currentAtlas == null)
        {
            currentAtlas = (SpriteAtlas) LoadAsset(currentAtlas,PSAssetLoader.AssetTypes.ASSET_TYPE_ATLAS, HIGH_RES_ATLAS, ATLAS_BUNDLE);
        }

        Sprite loadedSprite = null;
        if (_cachedSprites.ContainsKey(spriteName))
        {
            loadedSprite = _cachedSprites[spriteName];
        }
        else
        {
            loadedSprite = currentAtlas.GetSprite(spriteName);
        }

        // Only non-null sprites are cached and an existing entry is never replaced, so the first
        // sprite cached under a name wins.
        if (cacheSprite == true && loadedSprite != null)
        {
            if (!_cachedSprites.ContainsKey(spriteName))
                _cachedSprites.Add(spriteName, loadedSprite);
        }

        return loadedSprite;
    }

    /// <summary>
    /// Unload(true) also destroys objects already loaded from the bundle. The entry is set to null
    /// rather than removed, so the next LoadAsset for this name reloads the bundle.
    /// </summary>
    public static void UnloadAssetBundle(string assetBundleName)
    {
        if (_assetBundleMap.ContainsKey(assetBundleName) && _assetBundleMap[assetBundleName] != null)
        {
            _assetBundleMap[assetBundleName].Unload(true);
            _assetBundleMap[assetBundleName] = null;
        }
    }

    /// <summary>
    /// Loads and stores a bundle only if it is absent or null and stamps no usage, so a bundle
    /// loaded only this way is never swept by the unloader.
    /// </summary>
    public static void CheckAndLoadAssetBundle(string assetBundleName)
    {
        AssetBundle assetBundle = null;
        if (!_assetBundleMap.ContainsKey(assetBundleName) || _assetBundleMap[assetBundleName] == null)
        {
            assetBundle = AssetLoader.LoadAssetBundle(assetBundleName);
            if (_assetBundleMap.ContainsKey(assetBundleName))
            {
                _assetBundleMap[assetBundleName] = assetBundle;
            }
            else
            {
                _assetBundleMap.Add(assetBundleName, assetBundle);
            }
        }
    }

    /// <summary>
    /// Null or empty names are ignored; otherwise the stamp is overwritten with the current count.
    /// </summary>
    public static void UpdateAssetBundlesInUseDict(string assetBundleName)
    {
        if (string.IsNullOrEmpty(assetBundleName))
        {
            return;
        }
        if (AssetBundlesInUse.ContainsKey(assetBundleName))
        {
            AssetBundlesInUse[assetBundleName] = PSScreenManager.ScreenChangedCount;
        }
        else
        {
            AssetBundlesInUse.Add(assetBundleName, PSScreenManager.ScreenChangedCount);
        }
    }

    private static void CheckAndUnloadUnusedAssetBundles(BaseScreen baseScreen, params object[] args)
    {
        // Names are collected first because removing from AssetBundlesInUse while enumerating it
        // would throw.
        HashSet<string> bundlesToUnload = new HashSet<string>();
        foreach (var kvp in AssetBundlesInUse)
        {
            if (kvp.Value < (PSScreenManager.ScreenChangedCount - UNLOAD_BUNDLES_AFTER_SCREEN_SWITCH))
            {

                var bundleName = kvp.Key;
                if (string.IsNullOrEmpty(bundleName) || PERMANANTLY_LOADED_ASSET_BUNDLES.Contains(bundleName))
                {
                    continue;
                }
                bundlesToUnload.Add(bundleName);
            }
        }
        foreach (var bundle in bundlesToUnload)
        {
            // Both the stamp and the map entry are removed, so the bundle stays untracked until
            // LoadAsset uses it again.
            AssetBundlesInUse.Remove(bundle);
            if (_assetBundleMap.ContainsKey(bundle))
            {
                AssetBundle assetBundle = _assetBundleMap[bundle];
                if (assetBundle != null)
                {
                    // Unload(false) frees the bundle but keeps objects already loaded from it,
                    // such as cached sprites and the lazy properties' assets.
                    assetBundle.Unload(false);
                }
                _assetBundleMap.Remove (bundle);
            }
        }
    }

    /// <summary>
    /// Works like LoadSpriteAssetFromCurrentAtlas, but for the revamp atlas, and uses the same
    /// name-keyed cache.
    /// </summary>
    public static Sprite LoadSpriteAssetFromUIRevampAtlas(string spriteName, bool cacheSprite = false)
    {
        if (_uiRevampSpriteAtlas == null)
        {
            _uiRevampSpriteAtlas = (SpriteAtlas) LoadAsset(_uiRevampSpriteAtlas,PSAssetLoader.AssetTypes.ASSET_TYPE_ATLAS, UI_REVAMP_ATLAS, ATLAS_BUNDLE_V2);
        }

        Sprite loadedSprite = null;
        if (_cachedSprites.ContainsKey(spriteName))
        {
            loadedSprite = _cachedSprites[spriteName];
        }
        else
        {
            loadedSprite = _uiRevampSpriteAtlas.GetSprite(spriteName);
        }

        if (cacheSprite == true && loadedSprite != null)
        {
            if (!_cachedSprites.ContainsKey(spriteName))
                _cachedSprites.Add(spriteName, loadedSprite);
        }
        return loadedSprite;
    }
    /// <summary>
    /// Shared by RequestAtlas and LoadSpriteAssetFromUIRevampAtlas; whichever runs first loads it.
    /// </summary>
    private static SpriteAtlas _uiRevampSpriteAtlas;
    private void OnDisable()
    {
        UnityEngine.U2D.SpriteAtlasManager.atlasRequested -= RequestAtlas;
        PSScreenManager.OnScreenManagerScreenOpened -= CheckAndUnloadUnusedAssetBundles;
    }
}
