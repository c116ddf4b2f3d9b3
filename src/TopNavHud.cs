/*
 * Controls the header bar shown above the main screens: the profile picture, the coin counter, a
 * settings-or-back button, an optional title and a themed background. Init is called with the
 * screen being shown. It either hides the bar, or it resizes that screen, shows the bar and sets
 * up each element from the screen's type. _currentScreen keeps that screen for later button
 * clicks. Other code reaches the live bar through static events fired by the Raise methods. The
 * instance subscribes in Awake and unsubscribes in OnDestroy, so raising an event with no bar
 * alive does nothing.
 */
using System;
using DG.Tweening;
using WELREREN;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class TopNavHud : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField]
    private GameObject _userProfileParent;

    [SerializeField]
    private ProfileImage _profileImage;

    [SerializeField]
    private CoinsCounter coinsCounter;

    [SerializeField]
    private GameObject backButton;

    [SerializeField]
    private GameObject settingsButton;

    [SerializeField]
    private RectTransform profilePopupPromptRT;

    [SerializeField]
    private RectTransform _profileImageRt;

    [SerializeField]
    private WELRERENText _screenTitle;

    [SerializeField]
    private WELRERENImage _topNavHudImage;

    /// <summary>
    /// The home screen shows the profile picture larger and slightly lower (y -43) than every other
    /// screen (y -37); ToggleHeader picks one scale and position pair.
    /// </summary>
    private static readonly Vector2 PROFILE_IMAGE_HOME_SCREEN_SCALE = new Vector2(0.78125f, 0.78125f);
    private static readonly Vector2 PROFILE_IMAGE_OTHER_SCREENS_SCALE = new Vector2(0.625f, 0.625f);

    private static readonly Vector2 PROFILE_IMAGE_HOME_SCREEN_POS = new Vector2(0, -43f);
    private static readonly Vector2 PROFILE_IMAGE_OTHER_SCREENS_POS = new Vector2(0, -37f);

    /// <summary>
    /// Fixed colour used instead of a palette entry on both friends screens.
    /// </summary>
    private static readonly Color32 FRIENDS_SCREEN_TOP_NAV_HUD_COLOR = new Color32(240, 240, 255, 255);
    private const string GAME_MODES_SCREEN_TITLE = "Game Modes";
    private const string DAILY_SHOWDOWN = "Daily Showdown";
    private const string FIND_FRIENDS = "Find Friends";
    /// <summary>
    /// Set by Init and read by every click handler to pick tracking labels and navigation.
    /// </summary>
    private WellaLor.BaseScreen _currentScreen;
    private GameObject _profilePopupTopProfileHeaderPrompt;
    /// <summary>
    /// Points at the most recently awakened bar; Awake assigns it and nothing here clears it.
    /// </summary>
    public static TopNavHud instance { get; private set; }

    public CoinsCounter CoinsCounter => coinsCounter;

    /// <summary>
    /// Private static events with public Raise methods: any code can fire them, but only this class
    /// subscribes.
    /// </summary>
    private static event Action OnShowBackButton;
    public static void RaiseOnShowBackButton()
    {
        OnShowBackButton?.Invoke();
    }

    private static event Action<bool> OnHighlightUserProfile;
    public static void RaiseOnHighlightUserProfile(bool highlight)
    {
        OnHighlightUserProfile?.Invoke(highlight);
    }

    private static event Action OnProfilePopupClosed;
    public static void RaiseOnProfilePopupClosed()
    {
        OnProfilePopupClosed?.Invoke();
    }

    /// <summary>
    /// Subscriptions made here stay in place while Init deactivates the bar, so events raised then
    /// still reach it.
    /// </summary>
    private void Awake()
    {
        instance = this;
        OnShowBackButton += ShowBackButton;
        OnHighlightUserProfile += SetUserProfileHighlight;
        OnProfilePopupClosed += ShowProfilePopupPrompt;
    }

    /// <summary>
    /// Only the ten screen types listed below get the bar. For any other screen, including null,
    /// both the bar and the parent's background Image are turned off.
    /// </summary>
    public void Init(BaseScreen currentScreen, params object[] args)
    {
        _currentScreen = currentScreen;

        var doesCurrentScreenWarrantDisplayingTopNavHud = _currentScreen is HomeScreenV2 or StoreScreenV2 or QuestCenterScreenV2 or FriendScreen or SoloSeriesScreen
            or GameModesScreen or LeaderboardScreenV2 or LeaderboardScreenV3 or SearchScreen or FriendsScreenV2;
        if (doesCurrentScreenWarrantDisplayingTopNavHud)
        {
            // The screen is resized first, then the bar is activated and its buttons, colour and
            // coins are set up, and ToggleHeader finally sets the profile picture size and the
            // title.
            AdjustScreenSize(_currentScreen);
            gameObject.SetActive(true);
            InitUI();
            transform.parent.GetComponent<Image>().enabled = true;
            ToggleHeader(currentScreen);
        }
        else
        {
            transform.parent.GetComponent<Image>().enabled = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stretches the screen across its parent, leaving 165 units free at the top and none at the
    /// bottom or sides.
    /// </summary>
    private void AdjustScreenSize(BaseScreen screen)
    {
        screen.GetComponent<RectTransform>().offsetMax = new Vector2(0, -165);
        screen.GetComponent<RectTransform>().offsetMin = Constants.VECTOR3_ZERO;
    }

    private void ToggleHeader(BaseScreen screen)
    {
        if (screen is HomeScreenV2)
        {
            // The 0.1-second scale tween runs in its own sequence while the position snaps at
            // once, so the picture jumps into place and then grows or shrinks.
            var tween = DOTween.Sequence();
            tween.Insert(0, _profileImageRt.DOScale(PROFILE_IMAGE_HOME_SCREEN_SCALE, 0.1f));
            _profileImageRt.anchoredPosition = PROFILE_IMAGE_HOME_SCREEN_POS;
        }
        else
        {
            var tween = DOTween.Sequence();
            tween.Insert(0, _profileImageRt.DOScale(PROFILE_IMAGE_OTHER_SCREENS_SCALE, 0.1f));
            _profileImageRt.anchoredPosition = PROFILE_IMAGE_OTHER_SCREENS_POS;
        }

        // Game Modes, Solo Series and Search swap the profile block for a fixed title. Every other
        // screen shows the profile block and clears and hides the title.
        if (screen is GameModesScreen)
        {
            _userProfileParent.SetActive(false);
            _screenTitle.text = GAME_MODES_SCREEN_TITLE;
            _screenTitle.gameObject.SetActive(true);
        }
        else if (screen is SoloSeriesScreen)
        {
            _userProfileParent.SetActive(false);
            _screenTitle.text = DAILY_SHOWDOWN;
            _screenTitle.gameObject.SetActive(true);
        }
        else if (screen is SearchScreen)
        {
            _userProfileParent.SetActive(false);
            _screenTitle.text = FIND_FRIENDS;
            _screenTitle.gameObject.SetActive(true);
        }
        else
        {
            _userProfileParent.SetActive(true);
            _screenTitle.text = string.Empty;
            _screenTitle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each time the bar is shown, this reloads the local user's profile into the picture and
    /// resets the coin counter. It then applies the per-screen button, colour and coin rules.
    /// </summary>
    private void InitUI()
    {
        _profileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false), false, false);
        coinsCounter.Init(-1, false);
        CheckAndShowSettingOrBackButton();
        CheckAndSetTopNavHudColor();
        CheckAndShowCoinsCounter();
    }

    /// <summary>
    /// Back and settings share one slot, and exactly one is active after this runs. Back shows on
    /// Solo Series, Game Modes and Search. It also shows on the store when that is reached from the
    /// gameboard or Solo Series, and on either leaderboard when reached from the gameboard. The
    /// store reached from any other screen shows settings.
    /// </summary>
    private void CheckAndShowSettingOrBackButton()
    {
        var backButtonEnabled =
            (_currentScreen is StoreScreenV2 && (ScreenManager.PreviousScreenType == typeof(GameboardScreen) || ScreenManager.PreviousScreenType == typeof(SoloSeriesScreen)))
            || _currentScreen is SoloSeriesScreen or GameModesScreen
            || ((_currentScreen is LeaderboardScreenV2 || _currentScreen is LeaderboardScreenV3) && ScreenManager.PreviousScreenType == typeof(GameboardScreen))
            || _currentScreen is SearchScreen;
        backButton.SetActive(backButtonEnabled);
        settingsButton.SetActive(!backButtonEnabled);
    }

    /// <summary>
    /// Only the search screen hides the coin counter.
    /// </summary>
    private void CheckAndShowCoinsCounter()
    {
        if (_currentScreen is SearchScreen)
        {
            coinsCounter.gameObject.SetActive(false);
        }
        else
        {
            coinsCounter.gameObject.SetActive(true);
        }
    }

    private void CheckAndSetTopNavHudColor()
    {
        // Theming is re-enabled on every call because the friends branch below turns it off. Each
        // other branch picks a palette entry and calls OnThemedSetup to apply it.
        _topNavHudImage.useTheme = true;
        if (_currentScreen is HomeScreenV2 or QuestCenterScreenV2 or GameModesScreen)
        {
            _topNavHudImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._10);
            _topNavHudImage.OnThemedSetup();
        }
        else if (_currentScreen is StoreScreenV2 || _currentScreen is ChatScreen)
        {
            _topNavHudImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._9);
            _topNavHudImage.OnThemedSetup();
        }
        else if (_currentScreen is LeaderboardScreenV2)
        {
            _topNavHudImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Secondary, WELRERENIndexInPalette._8);
            _topNavHudImage.OnThemedSetup();
        }
        else if (_currentScreen is LeaderboardScreenV3)
        {
            _topNavHudImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._25);
            _topNavHudImage.OnThemedSetup();
        }
        else if (_currentScreen is FriendScreen || _currentScreen is FriendsScreenV2)
        {
            // The only branch that bypasses the theme and sets the Image colour directly.
            _topNavHudImage.useTheme = false;
            _topNavHudImage.color = FRIENDS_SCREEN_TOP_NAV_HUD_COLOR;
        }
        else if (_currentScreen is SearchScreen)
        {
            _topNavHudImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Secondary, WELRERENIndexInPalette._6);
            _topNavHudImage.OnThemedSetup();
        }
        else
        {
            _topNavHudImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._10);
            _topNavHudImage.OnThemedSetup();
        }
    }

    /// <summary>
    /// Handler for OnShowBackButton. It forces the back button on whatever
    /// CheckAndShowSettingOrBackButton decided, until the next Init.
    /// </summary>
    private void ShowBackButton()
    {
        backButton.SetActive(true);
        settingsButton.SetActive(false);
    }

    private void SetUserProfileHighlight(bool highlight)
    {
        if (highlight)
        {
            HighlightUserProfile();
        }
        else
        {
            RemoveHighlightFromUserProfile();
        }
    }

    /// <summary>
    /// Gives the profile block its own Canvas, drawn by its own sort order (1) rather than its
    /// place in the parent hierarchy. A GraphicRaycaster is added so its buttons still receive
    /// clicks within that Canvas.
    /// </summary>
    private void HighlightUserProfile()
    {
        _userProfileParent.SetActive(false);
        // Leftovers from an earlier highlight are removed with DestroyImmediate, so the
        // AddComponent calls below never meet an existing component. The raycaster goes first
        // because it requires the Canvas.
        var existingRaycaster = _userProfileParent.GetComponent<GraphicRaycaster>();
        if (existingRaycaster != null) DestroyImmediate(existingRaycaster);
        var existingCanvas = _userProfileParent.GetComponent<Canvas>();
        if (existingCanvas != null) DestroyImmediate(existingCanvas);
        var canvas = _userProfileParent.AddComponent<Canvas>();
        _userProfileParent.AddComponent<GraphicRaycaster>();
        _userProfileParent.SetActive(true);

        canvas.overrideSorting = true;
        canvas.sortingOrder = 1;
    }

    /// <summary>
    /// Returns early when no highlight Canvas is present. The raycaster is destroyed before the
    /// Canvas it depends on. Destroy is deferred, so both components still exist until the end of
    /// the frame.
    /// </summary>
    private void RemoveHighlightFromUserProfile()
    {
        if (_userProfileParent.GetComponent<Canvas>() == null) return;

        _userProfileParent.SetActive(false);
        Destroy(_userProfileParent.GetComponent<GraphicRaycaster>());
        Destroy(_userProfileParent.GetComponent<Canvas>());

        _userProfileParent.SetActive(true);
    }

    /// <summary>
    /// Handler for OnProfilePopupClosed: opens the header prompt popup and passes
    /// profilePopupPromptRT to it.
    /// </summary>
    private void ShowProfilePopupPrompt()
    {
       PSScreenManager.ShowPopup<ProfilePopupTopProfileHeaderPrompt>(profilePopupPromptRT);
    }

    /// <summary>
    /// Tracks the click with a label for the current screen; the label is left empty for screens
    /// not listed below. It then opens SettingsScreen for the control arm of the popup experiment
    /// and SettingsPopup for any other arm.
    /// </summary>
    public void SettingsButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        var screen = "";
        if (_currentScreen is HomeScreenV2)
        {
            screen = "game";
        }
        else if (_currentScreen is LeaderboardScreenV2 or LeaderboardScreenV3)
        {
            screen = "leaderboard";
        }
        else if (_currentScreen is QuestCenterScreenV2)
        {
            screen = "quest_center";
        }
        else if (_currentScreen is FriendScreen or FriendsScreenV2)
        {
            screen = "friends";
        }
        else if (_currentScreen is StoreScreenV2)
        {
            screen = "store";
        }
        Track.TrackCounter("main", "footer", screen, "settings", "");
        
        if (Experiments.PopupUi == (int) Experiments.PopupUiTypes.Control)
        {
            PSScreenManager.ShowPopup<SettingsScreen>();
        } else 
        {
            PSScreenManager.ShowPopup<SettingsPopup>();
        }
    }

    /// <summary>
    /// Tracks the click, then navigates. Solo Series always returns to Game Modes; every other
    /// screen uses the screen manager's generic back action.
    /// </summary>
    public void BackButtonClicked()
    {
        var screen = "";
        if (_currentScreen is FriendScreen or FriendsScreenV2)
        {
            screen = "friends";
        }
        else if (_currentScreen is SoloSeriesScreen)
        {
            screen = "solo_series";
        }
        
        Track.TrackCounter("main", "footer", screen, "back", "");
        SoundController.instance.PlayTapSound();
        
        if (_currentScreen is SoloSeriesScreen)
        {
            PSScreenManager.ShowScreen<GameModesScreen>();
        }
        else 
        {
            PSScreenManager.BackActionOnFocus();
        }
    }

    /// <summary>
    /// Uses the same screen labels as SettingsButtonClicked, then always opens the profile screen.
    /// </summary>
    public void ProfilePictureClicked()
    {
        SoundController.instance.PlayTapSound();
        var screen = "";
        if (_currentScreen is HomeScreenV2)
        {
            screen = "game";
        }
        else if (_currentScreen is LeaderboardScreenV2 or LeaderboardScreenV3)
        {
            screen = "leaderboard";
        }
        else if (_currentScreen is QuestCenterScreenV2)
        {
            screen = "quest_center";
        }
        else if (_currentScreen is FriendScreen or FriendsScreenV2)
        {
            screen = "friends";
        }
        else if (_currentScreen is StoreScreenV2)
        {
            screen = "store";
        }
        Track.TrackCounter("main", "footer", screen, "profile", "");
        PSScreenManager.ShowScreen<ProfileScreen>();
    }

    /// <summary>
    /// Unsubscribes from the static events so a destroyed bar is no longer invoked.
    /// </summary>
    private void OnDestroy()
    {
        OnHighlightUserProfile -= SetUserProfileHighlight;
        OnShowBackButton -= ShowBackButton;
        OnProfilePopupClosed -= ShowProfilePopupPrompt;
    }
}
