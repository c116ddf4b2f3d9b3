/*
 * Fills the leaderboard scroll view with one pooled panel per row for the general or friends tab,
 * then scrolls to the logged-in player's row. Init runs when the leaderboard screen initialises or
 * a tab changes. It re-fits the view around the optional booster panel, rebuilds the rows from
 * cached sorted lists, shows the no-friends view when needed and asks the play-more prompt to
 * reposition. Drag start and end on the view are re-raised as static events for the prompt. Panels
 * are not destroyed here; unused ones wait under hiddenLBPanelContainer and are reused in order.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class LeaderboardScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    #region SCROLL CONTENT MANAGMENT

    /// <summary>
    /// Cap passed when the sorted friends list is requested.
    /// </summary>
    public const int MAX_NO_OF_FRIENDS_TO_SHOW = 39;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] GameObject leaderboardPlayerPanelPrefab;

    [SerializeField] RectTransform leaderboardPlayerPanelsParent;

    [SerializeField] GameObject noFriendsObj;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] RectTransform scrollViewContainerLarge;
    [SerializeField] GameObject facebookButton;

    [SerializeField] Transform hiddenLBPanelContainer;

    /// <summary>
    /// Guards the one-time caching of the two RectTransforms on the first Init.
    /// </summary>
    bool _hasInitializedOnce = false;
    RectTransform _myRt;
    RectTransform _noFriendsObjRt;

    /// <summary>
    /// Every panel created so far, shown or hidden; GetPlayerPanel takes from the front and
    /// RefreshData appends, so the list rotates.
    /// </summary>
    List<GameObject> _playerPanels = new List<GameObject>();
    /// <summary>
    /// Sorted id and score pairs for the general tab; fetched when empty and reused while
    /// non-empty.
    /// </summary>
    List<KeyValuePair<string, int>> _realPlayersList = new List<KeyValuePair<string, int>>();
    List<KeyValuePair<string, int>> _allfriendsList = new List<KeyValuePair<string, int>>();

    /// <summary>
    /// Zero-based row of the logged-in player in a built list, used to compute the scroll snap; -1
    /// until that row is found.
    /// </summary>
    int _scrollSnapIndex = -1;
    /// <summary>
    /// Read only from args[1]. Tab changes pass only a tab state, so the value from the last screen
    /// initialisation is kept.
    /// </summary>
    bool _comingFromGameboard;

    #endregion

    #region EVENT SYSTEM

    public static event Action OnScrollViewBeginDrag;
    void RaiseOnScrollViewBeginDrag()
    {
        OnScrollViewBeginDrag?.Invoke();
    }


    public static event Action OnScrollViewEndDrag;
    void RaiseOnScrollViewEndDrag()
    {
        OnScrollViewEndDrag?.Invoke();
    }

    #endregion

    #region UNITY METHODS

    private void Awake()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized += Init;
        LeaderboardTab.OnTabChanged += InitOnTabClick;
        LeaderboardBoosterButton.OnClicked += BoosterStatusChanged; ;
    }


    void Init(params object[] args)
    {
        // Init can arrive through the static events while this object is inactive, so it
        // reactivates itself first.
        this.gameObject.SetActive(true);
        if (!_hasInitializedOnce)
        {
            _myRt = GetComponent<RectTransform>();
            _noFriendsObjRt = noFriendsObj.GetComponent<RectTransform>();
            _hasInitializedOnce = true;
        }

        // Screen initialisation passes the tab state and, second, this flag; for example,
        // arguments of a tab state and true mark the screen as opened from the gameboard.
        if (args.Length >= 2 && args[1] is bool)
        {
            _comingFromGameboard = (bool)args[1];
        }

        SetScrollViewParent();

        // The first TAB_STATE argument decides the tab. Without one, no rows are rebuilt, but the
        // layout fit and the prompt update still run.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is LeaderboardTab.TAB_STATE)
            {
                LeaderboardTab.TAB_STATE state = (LeaderboardTab.TAB_STATE)args[i];
                RefreshData(state);
                CheckAndShowNoFriendsObj(state);
                break;
            }
        }
        // Requested after the rows are rebuilt, so the prompt lines up with the target's current
        // position.
        LeaderboardScreenPlayMorePrompt.RaiseUpdatePlayMorePromptPos();
    }

    /// <summary>
    /// For the friends tab, the extra tracked field is the cached friends count, for example "12";
    /// for the general tab it is empty.
    /// </summary>
    void InitOnTabClick(params object[] args)
    {
        Init(args);
        string fpTrack = "";
        if(LeaderboardTab.CurrentTabState == LeaderboardTab.TAB_STATE.FRIENDS)
        {
            fpTrack = (_allfriendsList != null ? _allfriendsList.Count : 0).ToString();
        }
        Track.TrackCounter("main", "footer",
                           "leaderboard",
                           LeaderboardTab.CurrentTabState.ToString().ToLower(),
                           "",
                           fpTrack);
    }

    /// <summary>
    /// Both the list and the no-friends view are parented to scrollViewContainerLarge and stretched
    /// to fill it. With the booster panel, the container's bottom edge rises by 500, or by 280 when
    /// coming from the gameboard.
    /// </summary>
    void SetScrollViewParent()
    {
        bool isBoosterPanel = LeaderboardBoosterPanel.CanShowBoosterPanel;
        _myRt.SetParent(scrollViewContainerLarge);
        _noFriendsObjRt.SetParent(scrollViewContainerLarge);
        if (isBoosterPanel)
        {
            //make the gap more
            var yPad = 500;
            if (_comingFromGameboard)
            {
                yPad = 280;
            }
            scrollViewContainerLarge.offsetMin = new Vector2(0, yPad);
        }
        else
        {
            scrollViewContainerLarge.offsetMin = Vector2.zero;
        }
        _myRt.offsetMax = Vector2.zero;
        _myRt.offsetMin = Vector2.zero;
        _noFriendsObjRt.offsetMax = Vector2.zero;
        _noFriendsObjRt.offsetMin = Vector2.zero;

        var fbButtonRt = facebookButton.GetComponent<RectTransform>();
        // The Facebook button sits 840 below its anchor by default. With the booster panel it
        // moves to half the no-friends height plus 250; a height of 1000 gives -750.
        var fbButtonY = 840f;
        if (isBoosterPanel)
        {
            fbButtonY = _noFriendsObjRt.rect.height / 2 + 250;
        }
        fbButtonRt.anchoredPosition = new Vector2(0, -fbButtonY);
    }

    /// <summary>
    /// A booster change only re-fits the layout; the rows are left as they are.
    /// </summary>
    void BoosterStatusChanged(bool boosterPurchased)
    {
        SetScrollViewParent();
    }

    void RefreshData(LeaderboardTab.TAB_STATE state)
    {

        int loggedInPlayerRank = -1;
        int totalPlayersOnLeaderboard = LeaderBoardDataManager.Instance.CurrentLeaderBoard != null ? LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardTotalPlayers() : 0;

        bool _hasNoFriends = !(Util.IsFbLoggedIn() && FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count > 0);
        bool _isLeaderboardLocked = !LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked();

        // Every refresh starts at the top of the list, and the snap below may move it.
        scrollRect.verticalNormalizedPosition = 1f;
        scrollRect.enabled = true;

        for(int i = 0; i < _playerPanels.Count; i++)
        {
            _playerPanels[i].gameObject.SetActive(false);
            // Moving hidden panels out of the content parent keeps its childCount equal to the
            // rows built below, which the snap fraction relies on.
            _playerPanels[i].transform.SetParent(hiddenLBPanelContainer, false);
        }

        List<KeyValuePair<string, int>> limitedLeaderboardList = null;
        if (state == LeaderboardTab.TAB_STATE.GENERAL)
        {


            // A non-empty cached list is never refetched here, while an empty result is fetched
            // again on the next refresh.
            if (_realPlayersList.Count == 0)
            {
                _realPlayersList = new List<KeyValuePair<string, int>>(LeaderBoardDataManager.Instance.GetSortedLeaderboardList());
            }

            limitedLeaderboardList =  PSUtil.GetRange(_realPlayersList, totalPlayersOnLeaderboard);

        }
        else if (state == LeaderboardTab.TAB_STATE.FRIENDS)
        {
            if (_allfriendsList.Count == 0)
            {
                _allfriendsList = new List<KeyValuePair<string, int>>(LeaderBoardDataManager.Instance.GetSortedLeaderboardFriendsList(MAX_NO_OF_FRIENDS_TO_SHOW, !_hasNoFriends));
            }
            limitedLeaderboardList  = PSUtil.GetRange(_allfriendsList, totalPlayersOnLeaderboard);

        }
        else
        {
            return;
        }

        // An empty list hides the prompt on every instance through the static event.
        if (limitedLeaderboardList.Count == 0)
        {
            LeaderboardScreenPlayMorePrompt.RaiseSetPlayMorePromptState(false, null);
        }


        int noOfPlayerPanels = 0;
        int noOfBots = 0;
        foreach (KeyValuePair<string, int> playerKeyValPair in limitedLeaderboardList)
        {
            // While the leaderboard is locked, only the logged-in player's row is built, so a
            // 20-entry list yields one panel ranked 1.
            if (_isLeaderboardLocked && playerKeyValPair.Key != UserWrapper.Instance.SyncId)
            {
                continue;
            }

            //track bot count

            if (Util.IsBotRefid(playerKeyValPair.Key))
                noOfBots++;


            // The rank counts only built rows, starting at 1.
            noOfPlayerPanels++;

            // While the index is below the pool size, the front pooled panel is reused and
            // re-appended. With 3 pooled panels, rows 0 to 2 reuse them in order and row 3 gets a
            // new instance.
            var playerPanelInstance = GetPlayerPanel(noOfPlayerPanels - 1);
            if (playerPanelInstance == null)
            {
                playerPanelInstance = Instantiate(leaderboardPlayerPanelPrefab);
            }
            _playerPanels.Add(playerPanelInstance);
            playerPanelInstance.transform.SetParent(leaderboardPlayerPanelsParent, false);
            playerPanelInstance.transform.localScale = Constants.VECTOR3_ONE;
            playerPanelInstance.SetActive(true);
            playerPanelInstance.GetComponent<LeaderboardPlayerPanel>().Init(playerKeyValPair.Key ,
                playerKeyValPair.Value, noOfPlayerPanels, 
                state == LeaderboardTab.TAB_STATE.GENERAL, false);

            // The zero-based snap index is the 1-based rank minus one, so a rank of 4 snaps to row
            // 3.
            if (playerKeyValPair.Key == UserWrapper.Instance.SyncId)
            {
                //logged in player's rank.
                loggedInPlayerRank = noOfPlayerPanels;
                _scrollSnapIndex = noOfPlayerPanels - 1;
                // Init calls CheckAndShowNoFriendsObj afterwards, which sets this view again from
                // the tab and the friends state.
                noFriendsObj.SetActive(false);
            }
        }

        var newTab = "view";
        if (LeaderBoardDataManager.Instance == null || !LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked())
            newTab = "lbna";

        // Tracks real players as panels minus bots, for example "7" and "3" for 10 panels with 3
        // bots, and a rank of "-1" when the player has no row.
        Track.TrackCounter("leaderboard",
                           "",
                           newTab,
                           state.ToString().ToLower(),
                           (noOfPlayerPanels - noOfBots).ToString(),
                           noOfBots.ToString(),
                           loggedInPlayerRank.ToString()
                          );


        if (state == LeaderboardTab.TAB_STATE.FRIENDS && _hasNoFriends)
        {
            CheckAndShowNoFriendsObj(state);
        }

        // Rebuilt before the snap so the content height matches the new rows when the normalized
        // position is applied.
        LayoutRebuilder.ForceRebuildLayoutImmediate(leaderboardPlayerPanelsParent);

        if (_scrollSnapIndex != -1)
        {
            // Maps the row index to a normalized scroll position, where 1 is the top. Row 5 of 11
            // gives 5/10 = 0.5. A single child stays at the top.
            float snapPosition = leaderboardPlayerPanelsParent.childCount > 1 ? (float)_scrollSnapIndex / (leaderboardPlayerPanelsParent.childCount - 1) : 0f;

            scrollRect.verticalNormalizedPosition = (1f - snapPosition);

        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(leaderboardPlayerPanelsParent);
    }


    /// <summary>
    /// Ignores which index is asked for and only compares it with the pool size, always handing
    /// back the front panel.
    /// </summary>
    GameObject GetPlayerPanel(int index)
    {
        int length = _playerPanels.Count;
        if (index < length)
        {
            var panel = _playerPanels[0];
            _playerPanels.RemoveAt(0);
            return panel;
        }
        else
        {
            return Instantiate(leaderboardPlayerPanelPrefab);
        }
    }


    /// <summary>
    /// Only the friends tab can show the no-friends view: it appears unless the player is logged in
    /// to Facebook with at least one friend. Scrolling is disabled while it shows. The Facebook
    /// button is shown only when the player is not logged in, and it is left untouched when the
    /// view is hidden.
    /// </summary>
    void CheckAndShowNoFriendsObj(LeaderboardTab.TAB_STATE newTabState)
    {
        bool noFriends = false;
        bool _isFbLoggedIn = Util.IsFbLoggedIn();


        if (newTabState == LeaderboardTab.TAB_STATE.FRIENDS)
        {
            noFriends = true;
            if (_isFbLoggedIn)
            {
                if (FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count > 0)
                    noFriends = false;
            }
        }

        noFriendsObj.SetActive(noFriends);
        scrollRect.enabled = !noFriends;
        if(noFriends)
        {
            facebookButton.SetActive(!_isFbLoggedIn);
        }

    }

    public void ConnectFaceBookClicked()
    {
        SoundController.instance.PlayTapSound();
        FacebookWrappper.Login();
        Track.TrackCounter("main",
                           "footer", "leaderboard",
                           "fb_connect");
    }

    void OnDestroy()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized -= Init;
        LeaderboardTab.OnTabChanged -= InitOnTabClick;
        LeaderboardBoosterButton.OnClicked -= BoosterStatusChanged; ;
    }

    /// <summary>
    /// Drag start and end are forwarded as static events to every subscriber, such as the play-more
    /// prompt.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        RaiseOnScrollViewBeginDrag();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        RaiseOnScrollViewEndDrag();
    }

    #endregion

}
