using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using StateMachine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Home-screen strip of ongoing online matches, ordered your move, then results, then their move.
/// Panels are cached per game id and reparented rather than recreated on every refresh.
/// </summary>
public class ActiveGamesSection : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake wins, and decline animations call RebuildLayout
    /// through it.
    /// </summary>
    public static ActiveGamesSection instance { get; private set; }
    private const string NO_ACTIVE_GAMES_TEXT = "Looks like you don’t have any active games!\nTry starting a quick game";
    private const int TOP_OFFSET_NORMAL = -200;
    private const int TOP_OFFSET_FOR_TALL_DEVICES = -264;
    private const float ASPECT_RATIO_16_9_DEVICES = 0.56f;
    private const float MIN_SCALE_FOR_ACTIVE_ELEMENTS = 1f;
    private const float MAX_SCALE_SCROLL_ELEMENTS = 1.5f;
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Transform _contentTransform;
    [SerializeField] private Transform _hiddenGameObjectCollection;
    [SerializeField] private WELREREN.WELRERENText _noActiveGamesText;
    [SerializeField] private ScrollRectEx _scrollRectEx;
    [SerializeField] private HorizontalLayoutGroup _horizontalLayoutGroup;

    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] private ZallaVan.GameObjectBundleReference _yourMovePanelPrefab;
    [SerializeField] private ZallaVan.GameObjectBundleReference _theirMovePanelPrefab;
    [SerializeField] private ZallaVan.GameObjectBundleReference _acceptDeclinePanelPrefab;
    [SerializeField] private ZallaVan.GameObjectBundleReference _resultPanelPrefab;
    
    /// <summary>
    /// Static but replaced with a new dictionary in every Awake, so panels from an earlier instance
    /// are dropped from the map.
    /// </summary>
    private static Dictionary<string, GameObject> _mpGameIdsToPanelMap;
    private int _activeGamesViewCount;
    private bool _resetScreen;
    private int _yourMoveGamesCount;
    private int _theirMoveGamesCount;
    private int _resultGamesCount;
   
    public static Action OnListRepopulationComplete;

    private static void RaiseOnListRepopulationComplete()
    {
        OnListRepopulationComplete?.Invoke();
    }   
    
    private void Awake()
    {
        instance = this;
        
        GameEvents.OnMpGameUpdated += CreateMpGamePanel;
        GameEvents.onGamePanelDestroyed += RemoveEntryFromIdPanelMap;
        // Order matters: this handler runs when the repopulation event is raised, after
        // FillContent has put the children in their final order.
        OnListRepopulationComplete += SetPanelIndexNumber;
        
        _mpGameIdsToPanelMap = new Dictionary<string, GameObject>();
    }

    private void OnRectTransformDimensionsChange()
    {
        SetScrollViewElementsCustomScale();
        var aspectRatio = PSUtil.GetAspectRatio();
        var topOffset = TOP_OFFSET_NORMAL;

        // Below 0.56 width/height (narrower than 16:9, e.g. 1080x2340 gives 0.46), the cards sit
        // higher by using the larger negative top padding.
        if (aspectRatio < ASPECT_RATIO_16_9_DEVICES)
        {
            topOffset = TOP_OFFSET_FOR_TALL_DEVICES;
        }

        _horizontalLayoutGroup.padding.top = topOffset;
    }
    
    private void SetScrollViewElementsCustomScale()
    {
        // The scale is clamped to 1..1.5, so a carousel scale of 1.8 becomes 1.5 and 0.9 becomes
        // 1. Depth stays at 1.
        var customScale = CarouselSectionScroll.ScaleToUse;
        
        if (customScale > MAX_SCALE_SCROLL_ELEMENTS)
        {
            customScale = MAX_SCALE_SCROLL_ELEMENTS;
        } else if (customScale < MIN_SCALE_FOR_ACTIVE_ELEMENTS)
        {
            customScale = MIN_SCALE_FOR_ACTIVE_ELEMENTS;
        }
        
        Vector3 setScale = new Vector3(customScale,customScale,1);
            
        // Only panels in the map are rescaled. A panel removed from the map keeps its old scale.
        foreach (KeyValuePair<string, GameObject> item in _mpGameIdsToPanelMap)
        {
            var activeGamePanel = item.Value;
            activeGamePanel.transform.localScale = setScale;
        }
    }

    public void Init()
    {
        // Every call resets the scroll to the far left. Panels are built only on the first view or
        // after _resetScreen; later calls just reorder the cached panels.
        _scrollRectEx.horizontalNormalizedPosition = 0;
        if (_activeGamesViewCount == 0 || _resetScreen)
        {
            MakePanels();
            _resetScreen = false;
        }
        
        RepopulateContent();
        _activeGamesViewCount++;
    }

    private void MakePanels()
    {
        // Build order does not set display order; FillContent sorts by list. RepopulateContent
        // runs here and again in Init, so a first view refills twice.
        MakeYourMovePanels();
        MakeResultPanels();
        MakeTheirMovePanels();
        RepopulateContent();
    }

    private void MakeYourMovePanels()
    {
        List<MultiPlayerGame> mpGameList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();

        int count = mpGameList.Count;
        for (int i = 0; i < count; ++i)
        {
            MultiPlayerGame mpGame = mpGameList[i];
            CreateYourMovePanel(mpGame);
        }
    }    
    
    private void MakeTheirMovePanels()
    {
        List<MultiPlayerGame> mpGameList = MultiplayerGameDataManager.instance.GetTheirMoveMpGameList();

        int count = mpGameList.Count;
        for (int i = 0; i < count; ++i)
        {
            MultiPlayerGame mpGame = mpGameList[i];
            CreateTheirMovePanel(mpGame);
        }
    }
    
    private void MakeResultPanels()
    {
        List<MultiPlayerGame> mpGameList = MultiplayerGameDataManager.instance.GetResultMpGameList();

        int count = mpGameList.Count;
        for (int i = 0; i < count; ++i)
        {
            MultiPlayerGame mpGame = mpGameList[i];
            CreateResultPanel(mpGame);
        }
    }

    private void CreateMpGamePanel(MultiplayerGameDataManager.MpListType mpListType, MultiPlayerGame mpGame)
    {
        // Newly sent requests never get a card here, and a null game is ignored.
        if (mpListType == MultiplayerGameDataManager.MpListType.NEWLY_SEND_MATCH_REQUEST)
        {
            return;
        }
        if (mpGame == null)
        {
            return;
        }
        
        // Any other list type creates nothing but still triggers a refill.
        switch (mpListType)
        {
            case MultiplayerGameDataManager.MpListType.YOUR_MOVE:
                CreateYourMovePanel(mpGame);
                break;
            case MultiplayerGameDataManager.MpListType.THIER_MOVE:
                CreateTheirMovePanel(mpGame);
                break;
            case MultiplayerGameDataManager.MpListType.COMPLETED_GAMES:
            case MultiplayerGameDataManager.MpListType.WON_GAMES:
            case MultiplayerGameDataManager.MpListType.LOST_GAMES:
                CreateResultPanel(mpGame);
                break;
        }

        RepopulateContent();
    }
    
    private void CreateYourMovePanel(MultiPlayerGame mpGame)
    {
        //Remove object if already existed
        RemoveEntryFromIdPanelMap(mpGame.GameId);

        if (!CheckIfMpGameCanBeShownInList(mpGame))
        {
            return;
        }

        // A game on its turn that is not yet accepted by an opponent player gets the
        // accept/decline prefab; all others get the your-move prefab.
        ActiveGamesPanelType activeGamesPanelType =  GetMovePanelTypeFromMpGame(mpGame); 
        
        ZallaVan.GameObjectBundleReference prefab;
        prefab = activeGamesPanelType == ActiveGamesPanelType.AcceptDecline ? _acceptDeclinePanelPrefab : _yourMovePanelPrefab;

        GameObject addedPanel = Instantiate(prefab.GetAsset(),_contentTransform);
        if (activeGamesPanelType == ActiveGamesPanelType.AcceptDecline)
        {
            AcceptDeclinePanelV2 acceptDeclinePanelV2 = addedPanel.GetComponent<AcceptDeclinePanelV2>();
            acceptDeclinePanelV2.Init(activeGamesPanelType,mpGame);
        }
        else
        {
            YourMovePanelV2 yourMovePanelV2 = addedPanel.GetComponent<YourMovePanelV2>();
            yourMovePanelV2.Init(activeGamesPanelType,mpGame);
        }
        
        AddEntryInGameIdPanelMap(mpGame.GameId,addedPanel);
    }
    
    private void CreateTheirMovePanel(MultiPlayerGame mpGame)
    {
        //Remove object if already existed
        RemoveEntryFromIdPanelMap(mpGame.GameId);

        // Their-move and result panels skip the visibility check that your-move panels go through.
        GameObject theirMovePanel = Instantiate(_theirMovePanelPrefab.GetAsset(),_contentTransform);
        TheirMovePanelV2 theirMovePanelV2 = theirMovePanel.GetComponent<TheirMovePanelV2>();
        theirMovePanelV2.Init(ActiveGamesPanelType.TheirMove,mpGame);
        AddEntryInGameIdPanelMap(mpGame.GameId,theirMovePanel);
    }

    private void CreateResultPanel(MultiPlayerGame mpGame)
    {
        //Remove object if already existed
        RemoveEntryFromIdPanelMap(mpGame.GameId);
        
        GameObject addedPanel = Instantiate(_resultPanelPrefab.GetAsset(),_contentTransform);
        ResultPanelV2 resultPanelV2 = addedPanel.GetComponent<ResultPanelV2>();
        resultPanelV2.Init(ActiveGamesPanelType.Result,mpGame);
        // Stamps the first time a result card is built, which starts the "until midnight" window
        // in CanShowResultGame.
        CheckAndSetResultScreenViewTs(mpGame);
        AddEntryInGameIdPanelMap(mpGame.GameId,addedPanel);
    }

    private bool CheckIfMpGameCanBeShownInList(MultiPlayerGame mpGame)
    {
        // An accepted match-of-the-day game played as owner stays hidden until its reward is
        // granted.
        if (!mpGame.IsPlayingAsOpponent && mpGame.IsAcceptedGame())
        {
            if (mpGame.GetGameType == MultiPlayerGame.GameType.MATCH_OF_THE_DAY ||
                mpGame.GetGameType == MultiPlayerGame.GameType.BOT_MATCH_OF_THE_DAY)
            {
                //Hack to handle MOTD timeout scenarios
                if (!mpGame.IsMotdRewardGranted)
                {
                    return false;
                }
            } 
        }
        
        return true;
    }

    private bool CanShowResultGame(MultiPlayerGame mpGame)
    {
        //Move the match to "PAST GAMES" section only when the user sees the result once
        if (mpGame.CurrentPlayer.PlayerResultScreenView > 0)
        {
            return false;
        }

        //Once the match is in Home screen Active Game Section, it'll be here till midnight.
        //Once the date changes then the needful handling can happen wherever needed.
        if (mpGame.CurrentPlayer.PlayerResultPanelHomeScreenViewTs > 0)
        {
            var timestamp = mpGame.CurrentPlayer.PlayerResultPanelHomeScreenViewTs;
            var timestampDt = PSUtil.ConvertTimestampToDateTime(timestamp);
            var currTimestampDt = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
            
            //Logic from other games: Transition Matches to match section if its not in match section and it is past midnight 
            if (currTimestampDt.Date > timestampDt.Date ||
                currTimestampDt.DayOfYear > timestampDt.DayOfYear)
            {
                return false;
            }
        }

        return true;
    }

    private void CheckAndSetResultScreenViewTs(MultiPlayerGame mpGame)
    {
        // Zero means not yet stamped; an existing stamp is never overwritten, so the midnight
        // cutoff stays tied to the first view.
        if (mpGame.CurrentPlayer.PlayerResultPanelHomeScreenViewTs == 0)
        {
            mpGame.CurrentPlayer.PlayerResultPanelHomeScreenViewTs = PSUtil.GetCurrentTimestamp();
            
            //Force save here to update the timestamp
            PSGameUtil.RequestSaveContent(MultiplayerGameDataManager.instance, false);
        }
    }

    /// <summary>
    /// Priority: game over gives Result, then turn state. Any other status gives None, which builds
    /// a your-move card.
    /// </summary>
    public static ActiveGamesPanelType GetMovePanelTypeFromMpGame(MultiPlayerGame mpGame)
    {
        ActiveGamesPanelType activeGamesPanelType = ActiveGamesPanelType.None;
        
        if (mpGame == null)
        {
            return activeGamesPanelType;
        }

        if (mpGame.GameOver)
        {
            activeGamesPanelType = ActiveGamesPanelType.Result;
        }
        else if (mpGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.PlayerTurnState)
        {
            //If user is True user then it is Your move state
            if (mpGame.IsPlayerAnOpponent() && !mpGame.CurrentPlayer.AcceptedGame)
            {
                activeGamesPanelType = ActiveGamesPanelType.AcceptDecline;
            }
            else
            {
                activeGamesPanelType = ActiveGamesPanelType.YourMove;
            }

        }
        else if (mpGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.BotTurnState ||
            mpGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.WaitForTurnState)
        {
            activeGamesPanelType = ActiveGamesPanelType.TheirMove;
        }

        return activeGamesPanelType;
    }

    private void AddEntryInGameIdPanelMap(string gameId, GameObject panel)
    {
        // Duplicates are ignored, so callers must remove the old id first or the new panel is left
        // outside the map.
        if (!_mpGameIdsToPanelMap.ContainsKey(gameId))
        {
            _mpGameIdsToPanelMap[gameId] = panel;
        }
    }

    private void RemoveEntryFromIdPanelMap(string gameId)
    {
        if (string.IsNullOrEmpty(gameId))
        {
            return;
        }

        // Detaching before Destroy takes the panel out of the layout at once, since Destroy only
        // takes effect at the end of the frame. The id is removed even if its panel was already
        // destroyed.
        if (_mpGameIdsToPanelMap.TryGetValue(gameId, out GameObject panelToUpdate) && panelToUpdate != null)
        {
            panelToUpdate.transform.SetParent(null);
            Destroy(panelToUpdate);
        }
        
        _mpGameIdsToPanelMap.Remove(gameId);
    }
   
    private void RepopulateContent()
    {
        //Check for HomeScreenV2 type because the screen state is tween. So, use the tweened type 
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(HomeScreenV2)))
        {
            EmptyContent();
            FillContent();
            RaiseOnListRepopulationComplete();
            CheckAndShowNoActiveGamesText();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_contentTransform.GetComponent<RectTransform>());
        }
    }
    
    //Removes in-active panels but keeps it in map
    //We can keep panels in map for all the mp games instead of destroying and creating it every time
    private void EmptyContent()
    {
        int childCount = _contentTransform.childCount;

        // Moves children last to first, because reparenting shifts the indices of the ones after
        // it.
        while (childCount > 0)
        {
            GameObject child = _contentTransform.transform.GetChild(childCount - 1).gameObject;
            
            if (child != null)
            {
                child.SetActive(false);
                child.transform.SetParent(_hiddenGameObjectCollection,false);
                childCount -= 1;
            }
        }
    }
    
    //Adds panel from map and filters the panels as per the ordered list
    private void FillContent()
    {
        //YOUR MOVE GAMES ADDED
        _yourMoveGamesCount = 0;
        
        var yourMpGames = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        int yourMoveCount = yourMpGames.Count;
        for (int i = 0; i < yourMoveCount; ++i)
        {
            MultiPlayerGame mpGame = yourMpGames[i];
            // Games without a cached panel are skipped, so the counts only include cards actually
            // shown.
            if (_mpGameIdsToPanelMap.TryGetValue(mpGame.GameId, out GameObject panel) && panel != null)
            {
                panel.transform.SetParent(_contentTransform);
                panel.transform.SetAsLastSibling();
                panel.SetActive(true);
                _yourMoveGamesCount++;
            }
        }

        _resultGamesCount = 0;
        
        var resultMpGames = MultiplayerGameDataManager.instance.GetResultMpGameList();
        int resultCount = resultMpGames.Count;
        for (int i = 0; i < resultCount; ++i)
        {
            MultiPlayerGame mpGame = resultMpGames[i];
            if (_mpGameIdsToPanelMap.TryGetValue(mpGame.GameId, out GameObject panel) && panel != null)
            {    
                if (CanShowResultGame(mpGame))
                {
                    panel.transform.SetParent(_contentTransform);
                    panel.transform.SetAsLastSibling();
                    panel.SetActive(true);
                    _resultGamesCount++;
                }
                else
                {
                    //remove the entry from this list so that it can't be moved to past games section
                    RemoveEntryFromIdPanelMap(mpGame.GameId);
                }
            }
        }
        
        // THEIR MOVE GAMES FILLED
        _theirMoveGamesCount = 0;
        
        var theirMpGames = MultiplayerGameDataManager.instance.GetTheirMoveMpGameList();
        int theirMoveCount = theirMpGames.Count;
        for (int i = 0; i < theirMoveCount; ++i)
        {
            MultiPlayerGame mpGame = theirMpGames[i];
            if (_mpGameIdsToPanelMap.TryGetValue(mpGame.GameId, out GameObject panel) && panel != null)
            {
                panel.transform.SetParent(_contentTransform);
                panel.transform.SetAsLastSibling();
                panel.SetActive(true);
                _theirMoveGamesCount++;
            }
        }
    }

    private void CheckAndShowNoActiveGamesText()
    {
        // Uses the map size, not the number shown. A map with only filtered-out entries still
        // hides this text.
        if (_mpGameIdsToPanelMap == null || _mpGameIdsToPanelMap.Count == 0)
        {
            _noActiveGamesText.text = NO_ACTIVE_GAMES_TEXT;
            _noActiveGamesText.gameObject.SetActive(true);
        }
        else
        {
            _noActiveGamesText.text = "";
            _noActiveGamesText.gameObject.SetActive(false);
        }
    }

    public int GetYourMoveGamesCount()
    {
        return _yourMoveGamesCount;
    }

    public int GetTheirMoveGamesCount()
    {
        return _theirMoveGamesCount;
    }

    public int GetResultGamesCount()
    {
        return _resultGamesCount;
    }
    
    //For Analytics Only - To track the position of the game card in Active game section
    private void SetPanelIndexNumber()
    {
        var count = _contentTransform.childCount;
        for (int i = 0; i < count; ++i)
        {
            var panel = _contentTransform.transform.GetChild(i);
            // The index counts only content children, so it starts at 0. Tracking sends it as
            // index + 1.
            var movePanelV2 = panel.GetComponent<MovePanelV2>();
            if (movePanelV2 != null)
            {
                movePanelV2.PanelNumber = i;
            }
        }
    }

    public List<GameObject> GetMovePanelGameObjectList()
    {
        return _mpGameIdsToPanelMap.Values.ToList();
    }

    private void OnDestroy()
    {
        GameEvents.OnMpGameUpdated -= CreateMpGamePanel;
        GameEvents.onGamePanelDestroyed -= RemoveEntryFromIdPanelMap;
        OnListRepopulationComplete -= SetPanelIndexNumber;
    }
    
    /// <summary>
    /// Ideally any operation that changes the size of a children inside
    /// the list should call this to fix the layouting quickly and not
    /// have to wait for the next update cycle to happen
    /// </summary>
    public void RebuildLayout()
    {
        // Goes through the static instance, not this object.
        LayoutRebuilder.ForceRebuildLayoutImmediate(instance._contentTransform as RectTransform);
    }
}
