/*
 * Shows the header above the main screens. Init is called with the screen being shown and decides
 * whether the header stays visible. When it does, Init pushes that screen down under the header,
 * refreshes the profile image and coins, chooses settings or back, chooses friends or daily bonus,
 * and picks one of three sub-headers. Other code uses the static Raise methods to show the back
 * button, highlight the profile, show the profile prompt, or trigger a refresh after a profile
 * load. Handlers are attached in Awake and removed in OnDestroy. Highlighting works by adding a
 * Canvas with override sorting to the profile object.
 */
using System;

using WellaLor;
using UnityEngine;
using UnityEngine.UI;

using StateMachine;

/// <summary>
/// Header above the main screens showing profile, coins, settings or back, and friends or daily
/// bonus.
/// </summary>
public class TopProfileHeader : MonoBehaviour
{
	[Space, Header("GAMEOBJECT_REFERENCES"), SerializeField] private GameObject _userProfileParent;
	[SerializeField] private ProfileImage _profileImage;
	/// <summary>
	/// Exposed through the CoinsCounter property, which StoreScreen reads through the static
	/// instance to drive its coin panels.
	/// </summary>
	[SerializeField] private CoinsCounter coinsCounter;
	[SerializeField] private GameObject backButton;
    [SerializeField] private GameObject settingsButton;
    [SerializeField] private GameObject friendsAndDailyLoginButtonArea;
    [SerializeField] private GameObject _commonHeader;
	[SerializeField] private GameObject _friendsHeader;
	[SerializeField] private GameObject _soloSeriesHeader;
    [SerializeField] private GameObject friendsButton;
    [SerializeField] private GameObject dailyBonusButton;
    [SerializeField] private RectTransform profilePopupPromptRT;

	public static TopProfileHeader instance;

	public CoinsCounter CoinsCounter { get => coinsCounter; }    

    public Transform DailyBonusTransform { get => dailyBonusButton.transform; }

    /// <summary>
    /// Set only by Init and read by the button checks and click handlers; until the first Init it
    /// is null, so every type test on it is false.
    /// </summary>
    private BaseScreen currentScreen;

    #region GETTERS

    private GameObject _profilePopupTopProfileHeaderPrompt;
    private GameObject ProfilePopupTopProfileHeaderPromptPrefabGetter
    {
        get
        {
            if (_profilePopupTopProfileHeaderPrompt == null)
            {
                _profilePopupTopProfileHeaderPrompt = (GameObject)WordOnAssetLoader.LoadAsset(_profilePopupTopProfileHeaderPrompt, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "ProfilePopupTopProfileHeaderPrompt", "profile");
            }

            return _profilePopupTopProfileHeaderPrompt;
        }
    }

    #endregion

    /// <summary>
    /// InitUI is attached in Awake, so a profile load redraws the image, coins and buttons for
    /// whichever screen Init last set.
    /// </summary>
    public static Action onSuccessfulProfileLoaded;
	public static void RaiseOnSuccessfulProfileLoaded()
	{
		onSuccessfulProfileLoaded?.Invoke();
	}

	/// <summary>
	/// Private events with public Raise methods mean outside code can trigger these handlers but
	/// cannot attach its own.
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

	void Awake()
	{
		// The last header to wake becomes the static instance that other screens read.
		instance = this;
		onSuccessfulProfileLoaded += InitUI;
		OnShowBackButton += ShowBackButton;
		OnHighlightUserProfile += SetUserProfileHighlight;
		OnProfilePopupClosed += ShowProfilePopupPrompt;
	}

	public void Init(params object[] args)
	{		
        // args[0] must be the screen being shown, and the cast fails for anything else.
        currentScreen = (BaseScreen)args[0];

        // Only these screens keep the header, and every other screen hides the header and its
        // parent background.
        bool keepVisible = args[0] is HomeScreen || args[0] is StoreScreen || args[0] is CreateScreen ||
                            args[0] is QuestCenterScreen || args[0] is FriendScreen || args[0] is SoloSeriesScreen;
        if (keepVisible)
        {
            // The screen is resized before the header is activated and drawn, so both update
            // together.
            AdjustScreenSize((BaseScreen)args[0]);
            gameObject.SetActive(true);
            InitUI();
            transform.parent.GetComponent<Image>().enabled = true;
            // Runs after InitUI and only on the visible branch, so a hidden header keeps its last
            // sub-header choice.
            ToggleHeader(currentScreen);
        }
        else
        {
            transform.parent.GetComponent<Image>().enabled = false;
            gameObject.SetActive(false);
        }
	}

	private void AdjustScreenSize(BaseScreen screen)
	{
		// Takes 191 units off the screen's top so the screen sits under the header.
		screen.GetComponent<RectTransform>().offsetMax = new Vector2(0, -191f);
		// Zeroing the bottom-left offset keeps the screen flush with its parent's bottom and left
		// edges, and only the top edge is inset.
		screen.GetComponent<RectTransform>().offsetMin = Constants.VECTOR3_ZERO;
	}

	private void InitUI()
	{
		_profileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId));
		// The coin counter is re-initialised on every refresh, so both Init and a profile load
		// redraw it.
		coinsCounter.Init(-1, false);
        CheckAndShowSettingOrBackButton();
        CheckAndShowFriendsAndDailyLoginButton();
    }

	private void ShowBackButton()
	{
		// Forces back over settings whatever the screen is, but the next InitUI recalculates the
		// choice and can switch it back.
		backButton.SetActive(true);
        settingsButton.SetActive(false);
	}

    private void CheckAndShowSettingOrBackButton()
    {
        // Back replaces settings only on the store when it was opened from a game board or the
        // solo series.
        bool showBackButton = (currentScreen is StoreScreen) &&
                            (ScreenManager.PreviousScreenType == typeof(GameboardScreen) ||
                            ScreenManager.PreviousScreenType == typeof(SoloSeriesScreen));

        backButton.SetActive(showBackButton);
        settingsButton.SetActive(!showBackButton);
    }

    private void CheckAndShowFriendsAndDailyLoginButton()
    {
        // The friends or daily bonus choice below is still made while the area is hidden, so it is
        // already correct when the home screen shows the area.
        bool buttonAreaVisible = (currentScreen is HomeScreen);

        friendsAndDailyLoginButtonArea.SetActive(buttonAreaVisible);

        if (DailyBonusEvent.IsEventActive())
        {
            dailyBonusButton.SetActive(true);
            friendsButton.SetActive(false);
        }
        else
        {
            dailyBonusButton.SetActive(false);
            friendsButton.SetActive(true);
        }
    }

	public void OpenSettingsScreen()
	{
		SoundController.instance.PlayTapSound();

		Track.TrackCounter("main", "footer", "game", "settings");

        PSScreenManager.ShowPopup<SettingsScreen>();
	}
	
	public void ViewProfileScreen()
	{
		// The profile is not opened from the friends or solo series screens, which have their own
		// headers.
		if (currentScreen is FriendScreen || currentScreen is SoloSeriesScreen) { return; }

		SoundController.instance.PlayTapSound();

		Track.TrackCounter("main", "footer", "game", "profile");

		PSScreenManager.ShowScreen<ProfileScreen>();
	}
	
	public void BackButtonClicked()
	{
        string location = "";
        if (currentScreen is FriendScreen) { location = "friends"; }
        else if (currentScreen is SoloSeriesScreen) { location = "solo_series"; }

        // The location stays empty for screens other than friends and solo series, such as the
        // store.
        Track.TrackCounter("main", "footer", location, "back");

        SoundController.instance.PlayTapSound();

        // Solo series goes straight to the home screen, and every other screen uses the generic
        // back action.
        if (currentScreen is SoloSeriesScreen) { UIController.instance.ShowHomeScreen(); }
        else { PSScreenManager.BackActionOnFocus(); }
	}

	private void ShowProfilePopupPrompt()
	{
		// The prompt is opened against profilePopupPromptRT and is raised through
		// OnProfilePopupClosed, so it follows the closing of the profile popup.
		PSScreenManager.ShowPopup<ProfilePopupTopProfileHeaderPrompt>(profilePopupPromptRT);
	}

    public void FriendsAndDailyLoginBonusAreaClicked()
    {
        // Uses the same event check as CheckAndShowFriendsAndDailyLoginButton, so the tap matches
        // whichever button is visible.
        if (DailyBonusEvent.IsEventActive()) { DailyBonusButtonClicked(); }
        else { FriendsButtonClicked(); }
    }

    public void FriendsButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "friends");

        SoundController.instance.PlayTapSound();
        PSScreenManager.ShowScreen<FriendScreen>("main");
    }

    public void DailyBonusButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "daily_bonus");

        DailyBonusEvent dailyBonusEvent = (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");
        // The popup opens only once the active event has server data, and otherwise the tap does
        // nothing.
        if (dailyBonusEvent != null && dailyBonusEvent.EventServerData != null)
        {
            PSScreenManager.ShowPopup<DailyLoginPopup>();
        }
    }

	private void ToggleHeader(BaseScreen screen)
	{
		bool visibleFriendHeader = (screen is FriendScreen);
		bool visibleSoloSeriesHeader = (screen is SoloSeriesScreen);
		// The common header serves home, store, create and quest center, which are the kept
		// screens other than friends and solo series.
		bool visibleCommonHeader = (!visibleFriendHeader && !visibleSoloSeriesHeader);

		_commonHeader.SetActive(visibleCommonHeader);
		_friendsHeader.SetActive(visibleFriendHeader);
		_soloSeriesHeader.SetActive(visibleSoloSeriesHeader);
	}

	private void SetUserProfileHighlight(bool highlight)
	{
		if(highlight)
		{
			HighlightUserProfile();
		}
		else
		{
			RemoveHighlightFromUserProfile();
		}
	}

	private void HighlightUserProfile()
	{
		// The object is turned off while the Canvas and raycaster are added and on again
		// afterwards, then sorting order 1 draws it above sibling UI.
		_userProfileParent.SetActive(false);
		var existingRaycaster = _userProfileParent.GetComponent<GraphicRaycaster>();
		// The raycaster is removed before the Canvas it depends on. DestroyImmediate clears
		// leftovers from an earlier highlight at once, so AddComponent starts from none.
		if (existingRaycaster != null) DestroyImmediate(existingRaycaster);
		var existingCanvas = _userProfileParent.GetComponent<Canvas>();
		if (existingCanvas != null) DestroyImmediate(existingCanvas);
		Canvas canvas = _userProfileParent.AddComponent<Canvas>();
		_userProfileParent.AddComponent<GraphicRaycaster>();
		_userProfileParent.SetActive(true);
		canvas.overrideSorting = true;
		canvas.sortingOrder = 1;
	}

	private void RemoveHighlightFromUserProfile()
	{
		// Without a Canvas there is no highlight to remove, so a second removal does nothing.
		if(_userProfileParent.GetComponent<Canvas>() == null)
		{
			return;
		}

		_userProfileParent.SetActive(false);
		// Destroy takes effect at the end of the frame, so a highlight requested in the same frame
		// still finds these components and removes them with DestroyImmediate.
		Destroy(_userProfileParent.GetComponent<GraphicRaycaster>());
		Destroy(_userProfileParent.GetComponent<Canvas>());
		_userProfileParent.SetActive(true);
	}

	void OnDestroy()
	{
		// Detaches the four handlers added in Awake, so raised events no longer reach a destroyed
		// header.
		onSuccessfulProfileLoaded -= InitUI;
		OnHighlightUserProfile -= SetUserProfileHighlight;
		OnShowBackButton -= ShowBackButton;
		OnProfilePopupClosed -= ShowProfilePopupPrompt;
	}
}
