/*
 * Builds and tracks the list of game panels on the home screen. Each Create method first destroys
 * any panel already stored under the same id and shows this object if the container was empty. It
 * then instantiates a lazily loaded prefab under panelContainer, initialises it and records it in
 * a static id-to-panel map, which also refreshes the header text. The map is shared by every
 * instance and is read by the highlight, timer and lookup methods. Entries leave through
 * RemoveEntryFromIdPanelMap, either directly or through the panel-destroyed event subscribed in
 * Awake, and after the home list is repopulated the timers, panel numbers and chat icons are
 * refreshed through events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MovePanelContainer : MonoBehaviour
{
    [Space,Header("GAMEOBJECT REFERENCES"),SerializeField]
    private WELRERENText headerText;
    [SerializeField]
    private Transform panelContainer;

    /// <summary>
    /// Each prefab field starts null and is filled on first use by its getter below.
    /// </summary>
    [Space,Header("PREFAB REFERENCES")]
    private GameObject yourMovePanelPrefab = null;
    private GameObject theirMovePanelPrefab = null;
    private GameObject resultGamePanelPrefab = null;
    private GameObject completedGamePanelPrefab = null;
    private GameObject acceptDeclineGamePanelPrefab = null;
    private GameObject motdPanelPrefab = null;
    private GameObject soloSeriesPanelPrefab = null;

    /// <summary>
    /// Asset names passed to the loader by the matching prefab getters.
    /// </summary>
    private readonly string RESULT_GAME_PANEL = "ResultGamePanel";
    private readonly string MOTD_PANEL = "MotdPanel";
    private readonly string YOUR_MOVE_PANEL_EXP = "YourMovePanelExp";
    private readonly string SOLO_SERIES_PANEL = "SoloSeriesPanel";
    private readonly string ACCEPT_DECLINE_GAME_PANEL = "AcceptDeclinePanel";
    private readonly string YOUR_MOVE_PANEL = "YourMovePanel";
    private readonly string THEIR_MOVE_PANEL = "TheirMovePanel";
    private readonly string COMPLETED_GAME_PANEL = "CompletedGamePanel";
    
    /// <summary>
    /// Static, so the map outlives any single container and is shared by UpdateTimer and every
    /// instance. Keys are game ids, Motd SyncIds or the solo bot RefId. Values can be destroyed
    /// objects, which compare equal to null under Unity's rules, so readers check for null.
    /// </summary>
    private static Dictionary<string,GameObject> gameIdPanelMap = new Dictionary<string, GameObject>();

    public Transform PanelContainer => panelContainer;

    /// <summary>
    /// Loads the prefab from the home screen bundle on first read and caches it; the other getters
    /// follow the same pattern with their own names and bundles.
    /// </summary>
    private GameObject YourMovePanelPrefabGetter {
        get
        {
            if (yourMovePanelPrefab == null)
            {
                yourMovePanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(yourMovePanelPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, YOUR_MOVE_PANEL, Utility.HOME_SCREEN_BUNDLE, false);
            }

            return yourMovePanelPrefab;
        }
    }

    private GameObject TheirMovePanelPrefabGetter {
        get
        {
            if (theirMovePanelPrefab == null)
            {
                theirMovePanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(theirMovePanelPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, THEIR_MOVE_PANEL, Utility.HOME_SCREEN_BUNDLE, false);
            }

            return theirMovePanelPrefab;
        }
    }
    
    private GameObject ResultGamePanelPrefabGetter {
        get
        {
            if (resultGamePanelPrefab == null)
            {
                resultGamePanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(resultGamePanelPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, RESULT_GAME_PANEL, Utility.HOME_SCREEN_BUNDLE, false);
            }

            return resultGamePanelPrefab;
        }
    }
    
    private GameObject CompletedGamePanelPrefabGetter {
        get
        {
            if (completedGamePanelPrefab == null)
            {
                completedGamePanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(completedGamePanelPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, COMPLETED_GAME_PANEL, Utility.HOME_SCREEN_BUNDLE, false);
            }

            return completedGamePanelPrefab;
        }
    }

    private GameObject AcceptDeclineGamePanelPrefabGetter {
        get
        {
            if (acceptDeclineGamePanelPrefab == null)
            {
                acceptDeclineGamePanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(acceptDeclineGamePanelPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, ACCEPT_DECLINE_GAME_PANEL, Utility.HOME_SCREEN_BUNDLE, false);
            }

            return acceptDeclineGamePanelPrefab;
        }
    }
    
    private GameObject MotdPanelPrefabGetter
    {
        get
        {
            if (motdPanelPrefab == null)
            {
                motdPanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(motdPanelPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, MOTD_PANEL, Utility.HOME_SCREEN_BUNDLE, false);
            }

            return motdPanelPrefab;
        }
    }
    
    /// <summary>
    /// Reads from the solo series bundle rather than the home screen bundle.
    /// </summary>
    private GameObject SoloSeriesPanelPrefabGetter
    {
        get
        {
            if (soloSeriesPanelPrefab == null)
            {
                soloSeriesPanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(yourMovePanelPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, SOLO_SERIES_PANEL, Utility.SOLO_SERIES_BUNDLE , false);
            }

            return soloSeriesPanelPrefab;
        }
    }

    public static Dictionary<string, GameObject> GameIdPanelMap => gameIdPanelMap;

    /// <summary>
    /// These events are static, so the same handlers are removed in OnDestroy to keep them from
    /// firing on a destroyed container.
    /// </summary>
    private void Awake() {
        GameEvents.onGamePanelDestroyed += RemoveEntryFromIdPanelMap;
        HomeScreen.OnListRepopulationComplete += UpdateTimer;
        HomeScreen.OnListRepopulationComplete += SetPanelIndexNumber;
        HomeScreen.OnListRepopulationComplete += CheckAndShowChatIcon;
    }

    /// <summary>
    /// Chooses the panel from args[0]. A Motd gives the Motd panel keyed by its SyncId. A
    /// MultiPlayerGame takes its prefab from the MovePanelType in args[1] and is keyed by GameId. A
    /// null args[0] with SoloSeriesPanel in args[1] gives the solo series panel keyed by the solo
    /// bot's RefId.
    /// </summary>
    public void CreateYourMovePanel(params object[] args)
    {
        GameObject obj = null;
        if (args[Utility.PARAM_INDEX_ZERO] is Motd)
        {
            obj = MotdPanelPrefabGetter;
            Motd motd = (Motd)args[Utility.PARAM_INDEX_ZERO];
            // Destroying the old panel for this id first keeps one panel per id and lets
            // AddEntryInGameIdPanelMap, which skips existing keys, store the new one.
            RemoveEntryFromIdPanelMap(motd.SyncId);
            // The container is shown again when it holds no panels, before the first new one is
            // added.
            if (panelContainer.childCount == 0)
                this.gameObject.SetActive(true);
            
            GameObject motdObj = Instantiate(obj, panelContainer, false);
            MovePanel motdPanel = motdObj.GetComponent<MovePanel>();
            motdPanel.Init(motd);
            AddEntryInGameIdPanelMap(motd.SyncId,motdObj);
        }
        else if (args[Utility.PARAM_INDEX_ZERO] is MultiPlayerGame)
        {
            var mpGame = (MultiPlayerGame) args[Utility.PARAM_INDEX_ZERO];
            if (args[Utility.PARAM_INDEX_ONE] is MovePanelType)
            {
                MovePanelType movePanelType = (MovePanelType) args[Utility.PARAM_INDEX_ONE];
                switch (movePanelType)
                {
                    case MovePanelType.AcceptDeclinePanel:
                        obj = AcceptDeclineGamePanelPrefabGetter;
                        break;
                    case MovePanelType.YourMovePanel:
                        obj = YourMovePanelPrefabGetter;
                        break;
                    default:
                        // Only AcceptDeclinePanel and YourMovePanel are handled here; any other
                        // type is logged.
                        PSGameUtil.LoggerError(GetType().Name, "CreateYourMovePanel",
                            "Wrong move panel type passed : " + movePanelType);
                        break;
                }   
            }

            RemoveEntryFromIdPanelMap(mpGame.GameId);
            if (panelContainer.childCount == 0)
                this.gameObject.SetActive(true);

            GameObject mpObj = Instantiate(obj, panelContainer, false);
            MovePanel panel = mpObj.GetComponent<MovePanel>();
            panel.Init(mpGame);
            AddEntryInGameIdPanelMap(mpGame.GameId,mpObj);
        }
        else if(args[Utility.PARAM_INDEX_ZERO] == null && args[Utility.PARAM_INDEX_ONE] is MovePanelType)
        {
            MovePanelType movePanelType = (MovePanelType) args[Utility.PARAM_INDEX_ONE];
            if (movePanelType == MovePanelType.SoloSeriesPanel)
            {
                obj = SoloSeriesPanelPrefabGetter;
                ProfileData soloBotProfileData = SoloSeriesManager.instance.GetSoloBotProfile();
                RemoveEntryFromIdPanelMap(soloBotProfileData.RefId);
                
                if (panelContainer.childCount == 0)
                    this.gameObject.SetActive(true);
                
                GameObject soloSeriesObj = Instantiate(obj, panelContainer, false);
                MovePanel movePanel = soloSeriesObj.GetComponent<MovePanel>();
                movePanel.Init();
                AddEntryInGameIdPanelMap(soloBotProfileData.RefId,soloSeriesObj);
            }
        }
    }
  
    /// <summary>
    /// Follows the same sequence as the other Create methods, but Init also receives
    /// panelContainer.
    /// </summary>
    public void CreateTheirMovePanel(MultiPlayerGame mpGame)
    {
        RemoveEntryFromIdPanelMap(mpGame.GameId);
        if (panelContainer.childCount == 0)
            this.gameObject.SetActive(true);
        
        GameObject obj = Instantiate(TheirMovePanelPrefabGetter, panelContainer, false);
        MovePanel panel = obj.GetComponent<MovePanel>();
        panel.Init(mpGame, panelContainer);
        AddEntryInGameIdPanelMap(mpGame.GameId, obj);
    }

    public void CreateResultGamePanel(MultiPlayerGame mpGame)
    {
        RemoveEntryFromIdPanelMap(mpGame.GameId);
        if (panelContainer.childCount == 0)
            this.gameObject.SetActive(true);

        GameObject obj = Instantiate(ResultGamePanelPrefabGetter, panelContainer, false);
        MovePanel panel = obj.GetComponent<MovePanel>();
        panel.Init(mpGame, panelContainer);
        AddEntryInGameIdPanelMap(mpGame.GameId,obj);
    }


    public void CreateCompletedGamePanel(MultiPlayerGame mpGame)
    {
        RemoveEntryFromIdPanelMap(mpGame.GameId);
        if (panelContainer.childCount == 0)
            this.gameObject.SetActive(true);
        
        GameObject obj = Instantiate(CompletedGamePanelPrefabGetter, panelContainer, false);
        MovePanel panel = obj.GetComponent<MovePanel>();
        panel.Init(mpGame, panelContainer);
        AddEntryInGameIdPanelMap(mpGame.GameId,obj);
    }
    
    /// <summary>
    /// With showPanelOnly, every stored panel is hidden first so that only the chosen one comes
    /// back. The chosen panel gets its own Canvas with overrideSorting and sortingOrder 1, which
    /// draws it above its siblings. It also gets a GraphicRaycaster so it still takes clicks
    /// through that Canvas. It is turned off while the components are added and turned back on
    /// afterwards.
    /// </summary>
    public void HighlightGamePanel(string gameId, bool showPanelOnly)
    {
        if (showPanelOnly)
        {
            foreach (var kvp in gameIdPanelMap)
            {
                if (kvp.Value != null)
                    kvp.Value.gameObject.SetActive(false);
            }
        }

        if (gameIdPanelMap.ContainsKey(gameId))
        {
            GameObject newTranformObj = gameIdPanelMap[gameId];
            newTranformObj.gameObject.SetActive(false);
            Canvas testCanvas = newTranformObj.gameObject.AddComponent<Canvas>();
            newTranformObj.gameObject.AddComponent<GraphicRaycaster>();
            newTranformObj.gameObject.SetActive(true);
            testCanvas.overrideSorting = true;
            testCanvas.sortingOrder = 1;
        }
    }

    /// <summary>
    /// Reverses HighlightGamePanel. With showPanelOnly, every stored panel is shown again, and the
    /// chosen panel loses its GraphicRaycaster and Canvas. A panel without a Canvas was never
    /// highlighted, so it is left untouched.
    /// </summary>
    public void RemoveHighlightPanel(string gameId, bool showPanelOnly)
    {
        if (showPanelOnly)
        {
            foreach (var kvp in gameIdPanelMap)
            {
                if (kvp.Value != null)
                    kvp.Value.gameObject.SetActive(true);
            }
        }

        if (gameIdPanelMap.ContainsKey(gameId))
        {
            GameObject obj = gameIdPanelMap[gameId];
            if (obj.gameObject.GetComponent<Canvas>() == null)
            {
                return;
            }

            obj.gameObject.SetActive(false);
            // The raycaster is destroyed first because it requires a Canvas on the same object.
            Destroy(obj.gameObject.GetComponent<GraphicRaycaster>());
            Destroy(obj.gameObject.GetComponent<Canvas>());
            obj.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Existing keys are left alone, so a second add for the same id keeps the first panel and does
    /// not touch the header.
    /// </summary>
    private void AddEntryInGameIdPanelMap(string gameId, GameObject panel)
    {
        if (!gameIdPanelMap.ContainsKey(gameId))
        {
            gameIdPanelMap[gameId] = panel;
            var type = panel.GetComponent<MovePanel>().MovePanelType;
            InitHeaderText(type);
        }
    }
    
    /// <summary>
    /// Null or empty ids are ignored. A live panel is detached, destroyed, removed from the map and
    /// reported with its type through RaiseOnSuccessfullPanelRemoval. An entry whose object is
    /// already destroyed is simply removed.
    /// </summary>
    private void RemoveEntryFromIdPanelMap(string gameId)
    {
        if (string.IsNullOrEmpty(gameId))
            return;

        if (gameIdPanelMap.TryGetValue(gameId, out var panel) && panel != null)
        {
            var type = panel.GetComponent<MovePanel>().MovePanelType;
            // Destroy only takes effect at the end of the frame, so detaching first makes
            // panelContainer.childCount drop right away, which the results count in InitHeaderText
            // relies on.
            panel.transform.SetParent(null);
            Destroy(panel);
            gameIdPanelMap.Remove(gameId);
            HomeScreen.RaiseOnSuccessfullPanelRemoval(type);
        }
        else
            gameIdPanelMap.Remove(gameId);
    }

    /// <summary>
    /// Sets the header for the type of the panel just added. Only the results header shows a count,
    /// taken from the container's children: with three result panels under panelContainer it reads
    /// "Results (3):". Types not listed leave the header empty.
    /// </summary>
    public void InitHeaderText(MovePanelType type)
    {
        StringBuilder sb = new StringBuilder();
        switch (type)
        {
            case MovePanelType.YourMovePanel:
            case MovePanelType.AcceptDeclinePanel:
            case MovePanelType.MotdPanel:
            case MovePanelType.SoloSeriesPanel:
                sb.Append("Your Move");
                break;
            case MovePanelType.TheirMovePanel:
                sb.Append("Their Move");
                break;
            case MovePanelType.ResultPanel:
                sb.Append("Results" + " " + "(" + panelContainer.childCount + ")" + ":");
                break;
            case MovePanelType.CompletedPanel:
                sb.Append("Recent Results");
                break;
        }
        headerText.text = sb.ToString();
    }

    /// <summary>
    /// Uses the same header choices as InitHeaderText, but the count comes from the caller:
    /// TheirMovePanel with 4 gives "Their moves (4):". The completed header shows no count.
    /// </summary>
    public void SetHardCodedHeaderCount(MovePanelType type, int count)
    {
        StringBuilder sb = new StringBuilder();
        switch (type)
        {
            case MovePanelType.YourMovePanel:
            case MovePanelType.AcceptDeclinePanel:
            case MovePanelType.MotdPanel:
            case MovePanelType.SoloSeriesPanel:
                sb.Append("Your moves" + " " + "(" + count + ")" + ":");
                break;
            case MovePanelType.TheirMovePanel:
                sb.Append("Their moves" + " " + "(" + count + ")" + ":");
                break;
            case MovePanelType.ResultPanel:
                sb.Append("Results" + " " + "(" + count + ")" + ":");
                break;
            case MovePanelType.CompletedPanel:
                sb.Append("Top 10 results");
                break;
        }
        headerText.text = sb.ToString();
    }
    
    /// <summary>
    /// Static because it walks only the static map. Destroyed entries are skipped, and each panel
    /// carrying a YourMovePanel or SoloSeriesPanel component has its time refreshed.
    /// </summary>
    private static void UpdateTimer()
    {
        foreach (var kvp in gameIdPanelMap)
        {
            if (kvp.Value == null)
                continue;

            YourMovePanel panel = kvp.Value.GetComponent<YourMovePanel>();
            if (panel != null)
                panel.UpdateTime();

            SoloSeriesPanel soloSeriesPanel = kvp.Value.GetComponent<SoloSeriesPanel>();
            if (soloSeriesPanel != null)
                soloSeriesPanel.UpdateTime();
        }
    }

    /// <summary>
    /// Every child but the last gets its border line: with three children, indices 0 and 1 get true
    /// and index 2 gets false.
    /// </summary>
    public void ToggleBorderLine()
    {
        int childCount = panelContainer.childCount;
        for (int i =0;i<childCount;i++)
        {
            Transform child = panelContainer.transform.GetChild(i);
            MovePanel movePanel = child.GetComponent<MovePanel>();
            movePanel.ToggleBorderLine(i<childCount-1);
        }
    }

    /// <summary>
    /// Moves a panel reference to a new key without destroying or instantiating anything. The old
    /// key is dropped if present, and any object already under the new key is replaced in the map
    /// but not destroyed.
    /// </summary>
    public void ManuallyUpdateGameIdPanelMap(string toRemoveGameId,string toAddGameId, GameObject objToBeAdded)
    {
        if (gameIdPanelMap.ContainsKey(toRemoveGameId))
        {
            gameIdPanelMap.Remove(toRemoveGameId);
        }

        if (gameIdPanelMap.ContainsKey(toAddGameId))
        {
            gameIdPanelMap[toAddGameId] = objToBeAdded;
        }
        else
        {
            gameIdPanelMap.Add(toAddGameId, objToBeAdded);
        }
    }

    /// <summary>
    /// Returns the first entry, in dictionary enumeration order, whose key contains "%SOLOBOT%", or
    /// null when none does.
    /// </summary>
    public GameObject GetSoloSeriesPanel()
    {
        GameObject soloSeriesPanelObj = null;
        string soloRefId = "";
        foreach (var kvp in gameIdPanelMap)
        {
            soloRefId = kvp.Key;
            if (soloRefId.Contains("%SOLOBOT%"))
            {
                soloSeriesPanelObj = kvp.Value;
                break;
            }
        }

        return soloSeriesPanelObj;
    }
    
    /// <summary>
    /// Stores each child's sibling index as its panel number, starting at 0; children without a
    /// MovePanel are skipped.
    /// </summary>
    public void SetPanelIndexNumber()
    {
        int childCount = panelContainer.childCount;
        for (int i =0;i<childCount;i++)
        {
            Transform child = panelContainer.transform.GetChild(i);
            MovePanel movePanel = child.GetComponent<MovePanel>();

            if (movePanel != null)
            {
                movePanel.PanelNumber = i;
            }
        }
    }
    
    /// <summary>
    /// Asks each child panel to decide whether to show its chat icon.
    /// </summary>
    private void CheckAndShowChatIcon()
    {
        int childCount = panelContainer.childCount;
        for (int i =0;i<childCount;i++)
        {
            Transform child = panelContainer.transform.GetChild(i);
            MovePanel movePanel = child.GetComponent<MovePanel>();
            movePanel.CheckAndShowChatIcon();
        }
    }
    
    private void OnDestroy() {
        GameEvents.onGamePanelDestroyed -= RemoveEntryFromIdPanelMap;
        HomeScreen.OnListRepopulationComplete -= UpdateTimer;
        HomeScreen.OnListRepopulationComplete -= SetPanelIndexNumber;
        HomeScreen.OnListRepopulationComplete -= CheckAndShowChatIcon;
    }
}
