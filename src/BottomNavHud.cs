/*
 * Runs the bottom navigation bar: on each screen change it decides whether the bar is visible,
 * which of its five tab buttons is selected, and which buttons carry a jewel notification badge.
 * Init is called with the screen being shown. Static Raise methods let other code reach every live
 * instance through private static events, and outside events (leaderboard state, store offers,
 * quest counts, friend additions, screen openings) are subscribed in Awake and removed in
 * OnDestroy. Highlighting the bar gives it its own Canvas with a raised sorting order, and a
 * quest-tab highlight asked for while the bar is inactive is queued and replayed on OnEnable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using StateMachine;
using TortaZaTools;
using common_infra.Unity.Sytezo.DataModels;

public class BottomNavHud : MonoBehaviour
{
    #region GameObject Refrences

    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField] private BottomNavHudButton _storeButton;
    [SerializeField] private BottomNavHudButton _questsButton;
    [SerializeField] private BottomNavHudButton _homeButton;
    [SerializeField] private BottomNavHudButton _leaderboardButton;
    [SerializeField] private BottomNavHudButton _friendsButton;
  
    #endregion
  
    /// <summary>
    /// Screen passed to the latest Init; tab selection and the store dot suppression both read it.
    /// </summary>
    private WellaLor.BaseScreen _currentScreen;

    /// <summary>
    /// Set the first time Init decides to show the bar; InitAllButtons only flips it.
    /// </summary>
    private bool bottomNavBarInitialisedOnce = false;
    public static bool forceHideBottomNavBar;
    /// <summary>
    /// Static, so a Raise call reaches whichever instances subscribed in Awake without needing a
    /// reference to them.
    /// </summary>
    private static event Action<bool> OnHighlightBottomNavBar;

    /// <summary>
    /// Holds quest-tab highlights requested while the bar was inactive; it is kept until OnDisable
    /// clears it, so the queued highlights run on the next enable.
    /// </summary>
    private static Action OnDelayedHighlight;

    public static void RaiseOnHighlightBottomNavBar(bool highlight)
    {
        OnHighlightBottomNavBar?.Invoke(highlight);
    }

    private static event Action<BottomNavHudButtonType,bool> OnResetBottomNavBarButton;

    /// <summary>
    /// With resetAll false only the named button is reset; with true all five are reset whatever
    /// buttonType is.
    /// </summary>
    public static void RaiseOnResetBottomNavBarButton(BottomNavHudButtonType buttonType, bool resetAll = false)
    {
        OnResetBottomNavBarButton?.Invoke(buttonType, resetAll);
    }

    private static event Action<bool> OnToggleHighlightQuestButton;

    public static void RaiseOnToggleHighlightQuestButton(bool toggle)
    {
        OnToggleHighlightQuestButton?.Invoke(toggle);
    }

    /// <summary>
    /// Subscriptions stay until OnDestroy, so handlers still run while the bar is disabled; that is
    /// why the quest handlers check whether the object is active.
    /// </summary>
    void Awake()
    {
        GameEvents.OnLeaderboardStateChanged += AssignActionsToPerformOnLeaderboardButton;
        IAPManager.OnShowStoreScreenJewelNotifV2 += AssignActionsToPerformOnStoreButton;
        OnResetBottomNavBarButton += OnResetButton;
        OnHighlightBottomNavBar += SetBottomNavBarHighlight;
        OnToggleHighlightQuestButton += ToggleHighlightQuestButton;
        QuestEvents.OnQuestCountUpdated += AssignActionsToPerformOnQuestsButton;
        FriendsDataManager.OnFriendAdded += OnFriendAdded;
        PSScreenManager.OnScreenManagerScreenOpened += OnScreenManagerScreenOpened;
    }
    
    void OnEnable()
    {
        // Replays any quest-tab highlight queued by ToggleHighlightQuestButton while the bar was
        // inactive.
        OnDelayedHighlight?.Invoke();    
    }

    public void Init(WellaLor.BaseScreen currentScreen, params object[] args)
    {
        _currentScreen = currentScreen;
        // Only these seven screen types can show the bar; any other screen hides it.
        var shouldShowBottomNavBar = (_currentScreen is HomeScreenV2 || _currentScreen is StoreScreenV2 ||
                                      _currentScreen is QuestCenterScreenV2 || _currentScreen is LeaderboardScreenV2 ||
                                      _currentScreen is LeaderboardScreenV3 || _currentScreen is FriendScreen || _currentScreen is FriendsScreenV2);
        
        // Hide bottom nav bar if player is coming from gameboard screen and going to the store or leaderboard screen
        if (currentScreen is StoreScreenV2 || currentScreen is LeaderboardScreenV2 || currentScreen is LeaderboardScreenV3)
        {
            // Example: going from GameboardScreen to StoreScreenV2 hides the bar even though the
            // store is in the list above.
            if (ScreenManager.PreviousScreenType == typeof(GameboardScreen) ||
                ScreenManager.PreviousScreenType == typeof(SoloSeriesScreen))
            {
                shouldShowBottomNavBar = false;
            }
        }

        if (shouldShowBottomNavBar && !bottomNavBarInitialisedOnce)
        {
            InitAllButtons();
        }
        
        if (shouldShowBottomNavBar)
        {
            gameObject.SetActive(true);
            // All tabs are cleared before one is selected so the previous screen's tab does not
            // stay selected.
            SetAllButtonsToEnableState();
            ToggleButtonBasedOnScreen();
            CheckAndShowJewelNotifOnFriendsButton();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    
    private void InitAllButtons()
    {
        if(!bottomNavBarInitialisedOnce)
        {  
            bottomNavBarInitialisedOnce = true;            
        } 
    }

    private void SetAllButtonsToEnableState()
    {
        _storeButton.SetUnselectedState();
        _questsButton.SetUnselectedState();
        _homeButton.SetUnselectedState();
        _leaderboardButton.SetUnselectedState();
        _friendsButton.SetUnselectedState();
    }

    private void ToggleButtonBasedOnScreen()
    {
        // Friends is checked first and the chain stops at the first match, so at most one button
        // is selected per Init.
        if(_currentScreen is FriendScreen ||  _currentScreen is FriendsScreenV2)
        {
            _friendsButton.SetSelectedState();
        }
        else if (_currentScreen is HomeScreenV2) 
        {
            _homeButton.SetSelectedState();
        } 
        else if(_currentScreen is StoreScreenV2) 
        {
            _storeButton.SetSelectedState();
        } 
        else if(_currentScreen is QuestCenterScreenV2) 
        {
            _questsButton.SetSelectedState();
        }
        else if(_currentScreen is LeaderboardScreenV2 || _currentScreen is LeaderboardScreenV3) 
        {
            _leaderboardButton.SetSelectedState();
        }
    }
        
    public void StoreButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        UIController.instance.ShowStoreScreen(false, "footer");
    }
    
    public void QuestButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        QuestCenterController.instance.ShowQuestCenterScreen();
    }
    
    public void HomeButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        PSScreenManager.ShowScreen<HomeScreenV2>();
    }
    
    public void LeaderboardButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        UIController.instance.ShowLeaderboardScreen("footer");
    }
    
    public void FriendsButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        FriendsUIController.instance.ShowFriendsScreen();
    }

    #region IAP

    //Leaderboard

    private void AssignActionsToPerformOnLeaderboardButton(LeaderBoardStateMachineManager.LeaderBoardStates previousState, LeaderBoardStateMachineManager.LeaderBoardStates currentState)
    {
        // The "Live" badge appears only on a transition into the active state; any other change,
        // including active to active, hides it.
        if (previousState != LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState && currentState == LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState)
        {
            _leaderboardButton.ShowJewelNotif(JewelNotifType.Text, "Live");
        }
        else
        {
            _leaderboardButton.HideJewelNotif();
        }
    }

    //Store
    
    private void AssignActionsToPerformOnStoreButton(JewelNotifType jewelNotifType, bool showNotif)
    {

        if (showNotif)
        {
            // While the store itself is open a dot is not shown, but a Text badge still is.
            if(_currentScreen is StoreScreenV2 && jewelNotifType == JewelNotifType.Dot) return;
            // When LastScreenShownTimes.Instance is null the timestamp check is skipped and the
            // dot is shown.
            if (jewelNotifType == JewelNotifType.Dot && LastScreenShownTimes.Instance != null)
            {
                 // The dot shows only when PassesBasicSyncChecks passes on the store's last-shown
                 // timestamp with one day.
                 if (!PSUtil.PassesBasicSyncChecks(
                         LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<StoreScreenV2>(),
                         Constants.twentyFourHoursInSeconds))
                     return;
            } 

            // Only the Text type carries a label; Dot and any other type get an empty string.
            var jewelNotifText = "";
            if (jewelNotifType == JewelNotifType.Text)
            {
                jewelNotifText = "Deal";
            }
            
            _storeButton.ShowJewelNotif(jewelNotifType, jewelNotifText);
        }
        else
        {
            _storeButton.HideJewelNotif();
        }
    }
    
    /// <summary>
    /// Example: (Home, false) resets only the home button, while any type with resetAll true resets
    /// all five; each button is null-checked before use.
    /// </summary>
    private void OnResetButton(BottomNavHudButtonType buttonType,bool resetAll = false )
    {
        if (buttonType == BottomNavHudButtonType.Friends || resetAll)
        {
            if (_friendsButton != null)
            {
                _friendsButton.ResetButton();
            }
        }

        if (buttonType == BottomNavHudButtonType.Home || resetAll)
        {
            if (_homeButton != null)
            {
                _homeButton.ResetButton();
            }
        }

        if (buttonType == BottomNavHudButtonType.Leaderboard || resetAll)
        {
            if (_leaderboardButton != null)
            {
                _leaderboardButton.ResetButton();
            }
        }

        if (buttonType == BottomNavHudButtonType.Quests || resetAll)
        {
            if (_questsButton != null)
            {
                _questsButton.ResetButton();
            }
        }

        if (buttonType == BottomNavHudButtonType.Store || resetAll)
        {
            if (_storeButton != null)
            {
                _storeButton.ResetButton();
            }
        }
    }
    
    private void SetBottomNavBarHighlight(bool highlight)
    {
        if (highlight)
        {
            HighlightBottomBar();
        }
        else
        {
            RemoveHighlightFromBottomBar();
        }
    }

    private void HighlightBottomBar()
    {
        gameObject.SetActive(false); // to trigger OnEnable of GameObject
        
        // The raycaster is removed before the canvas because GraphicRaycaster requires a Canvas;
        // DestroyImmediate is used so both are gone before AddComponent runs in the same call,
        // since Unity allows only one Canvas per GameObject.
        var existingRaycaster = gameObject.GetComponent<GraphicRaycaster>();
        if (existingRaycaster != null) DestroyImmediate(existingRaycaster);
        var existingCanvas = gameObject.GetComponent<Canvas>();
        if (existingCanvas != null) DestroyImmediate(existingCanvas);
        
        var canvas = gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();

        gameObject.SetActive(true);
        
        // With overrideSorting the bar ignores its parent canvas order and draws at sortingOrder
        // 1, above canvases at order 0 or below.
        canvas.overrideSorting = true;
        canvas.sortingOrder = 1;
    }

    private void RemoveHighlightFromBottomBar()
    {
        // No own Canvas means the bar is not highlighted, so there is nothing to remove.
        if (gameObject.GetComponent<Canvas>() == null)
        {
            return;
        }
        
        gameObject.SetActive(false); // to trigger OnEnable of GameObject
        
        // Destroy is deferred to the end of the frame; the raycaster is passed first because it
        // depends on the canvas.
        Destroy(gameObject.GetComponent<GraphicRaycaster>());
        Destroy(gameObject.GetComponent<Canvas>());
        
        gameObject.SetActive(true);
    }

    private void ToggleHighlightQuestButton(bool toggle)
    {
        if (toggle)
        {
            // Both flags are required: the object must be enabled itself and every parent must be
            // active too.
            if (gameObject.activeSelf && gameObject.activeInHierarchy)
            {
                _questsButton.HighlightTab();
            }
            else
            {
                // Each request while inactive adds another lambda, and all of them run together on
                // the next OnEnable.
                OnDelayedHighlight += () => _questsButton.HighlightTab();
            }
        }
        else
        {
            _questsButton.RemoveHighlightFromTab();
        }
    }

    //Quests
    
    private void AssignActionsToPerformOnQuestsButton(QuestStatusCountsData questCountsData)
    {
        // A positive completed count shows the badge now if the bar is active, otherwise it is
        // deferred to the button's OnIncomingAlert; a count of zero clears the button.
        if (questCountsData.completed > 0)
        {
            if (gameObject.activeSelf)
            {
                DoTaskOnQuestCompletion();
            }
            else
            {
                // The null check attaches the callback only once, however many updates arrive
                // while the bar is hidden.
                if (_questsButton.OnIncomingAlert == null)
                {
                    _questsButton.OnIncomingAlert += DoTaskOnQuestCompletion;
                }
            }
            
        }
        else
        {
            _questsButton.ResetButton();
        }
    }

    private void DoTaskOnQuestCompletion()
    {
        //Don't show jewel notif when a force upgrade popup is on screen.
        if (PSScreenManager.GetTopMostBaseScreen() is ForceUpgradePopup)
        {
            return;
        }

        // The badge uses the controller's count rather than questCountsData: 12 completed shows
        // "9+", 3 shows "3".
        var jewelNotifText = QuestCenterController.instance.CompletedQuestCount > 9
            ? "9+"
            : QuestCenterController.instance.CompletedQuestCount.ToString();
        
        _questsButton.ShowJewelNotif(JewelNotifType.Number, jewelNotifText);
        // Detaching here makes a deferred alert fire once; if the force-upgrade popup returns
        // early, the callback stays attached.
        _questsButton.OnIncomingAlert -= DoTaskOnQuestCompletion;
    }
    
    public Vector3 getQuestButtonTransform(){
        return  _questsButton.transform.position;
    }

    public Transform GetFriendsButtonTransform() => _friendsButton.transform;

    //Friends
    
    private void OnFriendAdded(AddedFriendSource addedFriendSource)
    {
        // Only friends added from the game-over screen raise the dot; other sources leave the
        // button unchanged.
        if (addedFriendSource == AddedFriendSource.GameOverScreen)
        {
            _friendsButton.ShowJewelNotif(JewelNotifType.Dot, "");
        }
    }
    
    private void OnScreenManagerScreenOpened(WellaLor.BaseScreen basescreen, object[] args)
    {
        if (basescreen is FriendsScreenV2)
        {
            // Opening FriendsScreenV2 clears the dot; FriendScreen does not.
            _friendsButton.HideJewelNotif();
        }
    }
    
    private void CheckAndShowJewelNotifOnFriendsButton()
    {
        // When Experiments.Friends is 0 no friends badge is shown.
        if (Experiments.Friends == 0) return;
            
        var lastJewelNotifShownTimeForNewFriendRequests = FriendsDataManager.FriendsDataManagerInstance.LastJewelNotifShownTime;
        // A stored time of 0 skips the badge; otherwise the dot shows when PassesBasicSyncChecks
        // fails for that time with a 24-hour window.
        if (lastJewelNotifShownTimeForNewFriendRequests > 0 &&
            !PSUtil.PassesBasicSyncChecks(lastJewelNotifShownTimeForNewFriendRequests, Constants.twentyFourHoursInSeconds))
        {
            _friendsButton.ShowJewelNotif(JewelNotifType.Dot, "");
        }
    }

    #endregion

    private void OnDisable()
    {
        // Queued highlights are dropped on disable, so each enable replays only what was queued
        // since the last disable.
        OnDelayedHighlight = null;
    }

    void OnDestroy()
    {
        // Mirrors every subscription made in Awake, so the static events and outside managers stop
        // calling into this destroyed instance.
        GameEvents.OnLeaderboardStateChanged -= AssignActionsToPerformOnLeaderboardButton;
        IAPManager.OnShowStoreScreenJewelNotifV2 -= AssignActionsToPerformOnStoreButton;
        OnResetBottomNavBarButton -= OnResetButton;
        OnHighlightBottomNavBar -= SetBottomNavBarHighlight;
        OnToggleHighlightQuestButton -= ToggleHighlightQuestButton;
        QuestEvents.OnQuestCountUpdated -= AssignActionsToPerformOnQuestsButton;
        FriendsDataManager.OnFriendAdded -= OnFriendAdded;
        PSScreenManager.OnScreenManagerScreenOpened -= OnScreenManagerScreenOpened;
    }
}
