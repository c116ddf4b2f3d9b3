/*
 * Lets the player change their display name and profile picture and save them, paying a one-time
 * coin reward on the first save for players not logged in with Facebook or Apple. PostShow builds
 * the UI and starts with the save button disabled. Edits to the input field and picture choices,
 * which arrive through a static event, write the pending values _newProfileName and _newProfilePic
 * and switch _updateProfileButtonActive through the enable and disable helpers.
 * UpdateProfileButtonClicked applies the pending values to Game.GameInstance, saves and syncs
 * them, then either closes at once or plays a coin burst and closes after it. Awake subscribes to
 * two static events and OnDestroy removes the same handlers.
 */
using DG.Tweening;
using TMPro;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Com.LuvLetter;
using Com.TheFallenGames.OSA;

/// <summary>
/// Script for the edit profile popup gui version 2.
/// </summary>
public class EditProfilePopupV2 : PopupScreen
{
    #region Serializable Fields

    /// <summary>
    /// The <see cref="ProfilesScroll"/> reference.
    /// </summary>
    [SerializeField]
    private ProfilesScroll profilesScroll;
    [SerializeField]
    private WELRERENInputField inputField;
    [SerializeField]
    private RectTransform updateButton;
    [SerializeField]
    private WELRERENGradient ribbonGradient;
    [SerializeField]
    private WELRERENGradient updateProfileButtonGradient;
    [SerializeField]
    private UIGradientColor disabledRibbonGradient;
    [SerializeField]
    private UIGradientColor enabledRibbonGradient;
    [SerializeField]
    private UIGradientColor enabledUpdateButtonGradient;
    [SerializeField]
    private UIGradientColor disabledUpdateButtonGradient;
    [SerializeField]
    private WELRERENText feedbackTextForInput;
    [SerializeField]
    private GameAppleSignIn appleLoginButton;
    [SerializeField]
    private GameObject footer;
    [SerializeField]
    private WELRERENImage contentBgImage;
    [SerializeField]
    private GameObject updateButtonRibbon;
    [SerializeField]
    private RectTransform updateProfileText;
    [SerializeField]
    private CoinsCounter coinsCounter;
    [SerializeField]
    private CanvasGroup pencilIconCG;

    [SerializeField]
    private WELRERENImage background;

    [SerializeField]
    private RectTransform mainPanel;

    [SerializeField]
    private WELRERENText _fbRewardText, _updateProfileRibbonText;

    #endregion Serializable Fields

    #region Private Fields

    /// <summary>
    /// Only this flag decides whether a save happens; the gradient colours just mirror it. It is
    /// cleared after the reward is granted, so a second tap during the coin animation shows the
    /// toaster instead of granting again.
    /// </summary>
    private bool _updateProfileButtonActive = false;
    /// <summary>
    /// Sprite name picked through ChangeProfileButtonState; empty means no picture change is
    /// pending.
    /// </summary>
    private string _newProfilePic = string.Empty;
    /// <summary>
    /// Empty means no name change is pending; OnInputValueChanged sets it only when the text passes
    /// every check.
    /// </summary>
    private string _newProfileName = string.Empty;

    private Sprite _bgSprite;

    /// <summary>
    /// Counts OnBeginEdit calls so the first_click event is tracked only once per popup instance.
    /// </summary>
    private int _inputFieldTouchCount = 0;

    #endregion Private Fields

    #region Readonly And Static Fields

    public static readonly string UPLOAD_PROFILE_PIC_CARD_NAME = "Player";
    private readonly string INACTIVE_UPDATE_BUTTON_TOASTER_TEXT = "Please edit your name or profile pic to save!";
    private readonly string INVALID_TEXT = "Invalid word";
    private readonly string EXCEEDED_LIMIT_TEXT = "Exceeded Character limit";
    /// <summary>
    /// %COINS% is replaced by a coin count, so a count of 100 shows "FREE" and "100" on two lines.
    /// </summary>
    private readonly string FREE_TEXT = "FREE\n%COINS%";
    /// <summary>
    /// Used as both anchors and pivot to centre the update label once its ribbon is hidden.
    /// </summary>
    private readonly Vector2 UPDATE_PROFILE_BUTTON_POSITION = new Vector2(0.5f, 0.5f);

    private readonly Color32 INVALID_TEXT_COLOR = new Color32(142, 14, 14, 255);
    private readonly Color32 EXCEEDED_LIMIT_TEXT_COLOR = new Color32(255, 255, 255, 127);

    public static System.Action OnEditProfilePopupOpened;

    private static void RaiseOnPopupOpened()
    {
        OnEditProfilePopupOpened?.Invoke();
    }

    private const int UPDATE_PROFILE_COINS_NEW_ECONOMY = 100;
    /// <summary>
    /// The reward always resolves to the 100 coin constant.
    /// </summary>
    private static int UPDATE_PROFILE_COINS { get => UPDATE_PROFILE_COINS_NEW_ECONOMY; }

    private const float TIME_TO_CLOSE_POPUP = 0.8f;
    private const int MAX_PRIORITY_OF_POPUP = 0;

    #endregion Readonly And Static Fields

    #region Getters

    /// <summary>
    /// Loads the rounded background sprite on first use and caches it; it is only needed when the
    /// footer is hidden.
    /// </summary>
    private Sprite BgSprite
    {
        get
        {
            if (_bgSprite == null)
            {
                _bgSprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("roundedRectangleMoreCurve", true);
            }
            return _bgSprite;
        }
    }

    #endregion Getters

    #region Unity Engine Methods

    /// <summary>
    /// Awake method.
    /// </summary>
    private void Awake()
    {
        // Both events are static, so OnDestroy must remove these handlers or a destroyed popup
        // would still be called.
        EditProfileDummyPopup.OnChangeProfileButtonState += ChangeProfileButtonState;
        FacebookWrappper.OnFbLoginError += ShowLoginErrorToaster;
    }

    /// <summary>
    /// OnDestroy method.
    /// </summary>
    private void OnDestroy()
    {
        EditProfileDummyPopup.OnChangeProfileButtonState -= ChangeProfileButtonState;
        FacebookWrappper.OnFbLoginError -= ShowLoginErrorToaster;
    }
    #endregion Unity Engine Methods

    #region Public Methods

    /// <summary>
    /// Overridden Outro animation of my popup.
    /// </summary>
    /// <param name="outroCallback">Outro callback called when anim is complete.
    /// </param>
    public override void OutroAnimation(System.Action outroCallback)
    {
        // The callback is attached to OnKill, so it runs when the tween is killed rather than only
        // on completion.
        AnimationManager.instance.CloseSlideupPopupNew(mainPanel, background).OnKill(() => 
        {
            outroCallback?.Invoke(); 
        });
    }

    /// <summary>
    /// Overridden PostShow method.
    /// </summary>
    public override void PostShow()
    {
        // Setup runs first, then the button starts disabled because nothing is pending yet; the
        // coin burst step may schedule a close of the popup.
        SetProfilePicSectionUi();
        InitInputFieldUi();
        InitContentAndFooterSection();
        InitUpdateButtonUi();
        PerformDisableButtonAction();
        CheckAndPlayCoinBurstAnimation();
        SendPopupViewTracking();
        Invoke(nameof(PopupOpened), 0.7f);

        base.PostShow();
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Raises the OnEditProfilePopupOpened action.
    /// </summary>
    private void PopupOpened()
    {
        RaiseOnPopupOpened();
    }

    private void SetProfilePicSectionUi()
    {
        profilesScroll.SetProfilePicSectionUi();
    }

    /// <summary>
    /// Initializes input field ui.
    /// </summary>
    private void InitInputFieldUi()
    {
        inputField.PlaceHolderText = Game.GameInstance.Name;
        inputField.text = Game.GameInstance.Name;
    }

    /// <summary>
    /// Check and play coin burst animation.
    /// </summary>
    private void CheckAndPlayCoinBurstAnimation()
    {
        // Runs only while the static ShowPopup flag is set and the server login type is LOCAL;
        // resetting the flag stops the burst from repeating on the next open.
        if (EditProfileDummyPopup.ShowPopup && MultipleLoginsPopup.ServerLoginType == ServerLoginType.LOCAL)
        {
            EditProfileDummyPopup.ShowPopup = false;
            coinsCounter.gameObject.SetActive(true);
            // The counter starts at the total minus the Facebook reward so the burst counts up to
            // the current total; with 1500 coins and a reward of 200 it starts at 1300.
            coinsCounter.Init(Economy.instance.TotalCoins - Constants.FB_CONNECT_COINS_COUNT);
            CoinsCounter.RaiseCoinBurstAnimation(Constants.FB_CONNECT_COINS_COUNT, updateButton.position, coinsCounter, () =>
            {
                // Closes the popup one second after the burst finishes.
                Invoke(nameof(HardwareBackButtonPressed), 1f);
            }, true);
        }
    }

    /// <summary>
    /// OnBeginEdit event.
    /// </summary>
    public void OnBeginEdit()
    {
        if (_inputFieldTouchCount == 0)
        {
            Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "edit_name", "first_click", string.Empty, string.Empty, string.Empty);
        }
        _inputFieldTouchCount++;
        pencilIconCG.alpha = 0.5f;
        // Selection of the whole entered text is deferred by 0.1 s through Invoke instead of
        // running inside this handler.
        Invoke(nameof(UpdateSelection), 0.1f);
    }
    /// <summary>
    /// Update selection.
    /// </summary>
    private void UpdateSelection()
    {
        inputField.SelectCurrentEnteredText();
    }
    /// <summary>
    /// OnInputValueChanged event.
    /// </summary>
    public void OnInputValueChanged()
    {
        // The checks run in a set order: empty, unchanged, too long, valid, otherwise invalid.
        // Only the branches after the empty check touch _newProfileName.
        if (string.IsNullOrEmpty(inputField.text))
        {
            PerformDisableButtonAction();
            feedbackTextForInput.gameObject.SetActive(false);
        }
        else
        {
            // An unchanged name drops the pending name, but the button stays enabled if a new
            // picture is pending.
            if (inputField.text == Game.GameInstance.Name)
            {
                feedbackTextForInput.gameObject.SetActive(false);
                _newProfileName = string.Empty;
                if (string.IsNullOrEmpty(_newProfilePic))
                {
                    PerformDisableButtonAction();
                }
                else
                {
                    PerformEnableButtonAction();
                }
            }
            else if (inputField.text.Length > 16)
            {
                feedbackTextForInput.gameObject.SetActive(true);
                feedbackTextForInput.text = EXCEEDED_LIMIT_TEXT;
                feedbackTextForInput.color = EXCEEDED_LIMIT_TEXT_COLOR;
                PerformDisableButtonAction();
                _newProfileName = string.Empty;
                Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "edit_name", "char_limit", string.Empty, string.Empty, string.Empty);
            }
            else if (Util.isNameValid(inputField.text) && !string.IsNullOrWhiteSpace(inputField.text))
            {
                feedbackTextForInput.gameObject.SetActive(false);
                PerformEnableButtonAction();
                _newProfileName = inputField.text;
            }
            else
            {
                feedbackTextForInput.gameObject.SetActive(true);
                feedbackTextForInput.text = INVALID_TEXT;
                feedbackTextForInput.color = INVALID_TEXT_COLOR;
                PerformDisableButtonAction();
                _newProfileName = string.Empty;
                Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "edit_name", "invalid_word", string.Empty, string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// Performs enable button action.
    /// </summary>
    private void PerformEnableButtonAction()
    {
        // Only the enable path turns the gradient component on; the disable path swaps colours but
        // leaves it enabled.
        updateProfileButtonGradient.enabled = true;
        updateProfileButtonGradient.color1 = enabledUpdateButtonGradient.colorTop;
        updateProfileButtonGradient.color2 = enabledUpdateButtonGradient.colorBottom;
        ribbonGradient.color1 = enabledRibbonGradient.colorTop;
        ribbonGradient.color2 = enabledRibbonGradient.colorBottom;
        _updateProfileButtonActive = true;
    }

    /// <summary>
    /// Performs disable button action.
    /// </summary>
    private void PerformDisableButtonAction()
    {
        updateProfileButtonGradient.color1 = disabledUpdateButtonGradient.colorTop;
        updateProfileButtonGradient.color2 = disabledUpdateButtonGradient.colorBottom;
        ribbonGradient.color1 = disabledRibbonGradient.colorTop;
        ribbonGradient.color2 = disabledRibbonGradient.colorBottom;
        _updateProfileButtonActive = false;
    }

    /// <summary>
    /// Initializes content and footer section.
    /// </summary>
    private void InitContentAndFooterSection()
    {
        // Facebook and Apple users get no footer, and the content background switches to the
        // rounded sprite.
        _fbRewardText.text = FREE_TEXT.Replace("%COINS%", Constants.FB_CONNECT_COINS_COUNT.ToString());
        if (Util.IsFbLoggedIn() || UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE)
        {
            footer.SetActive(false);
            contentBgImage.sprite = BgSprite;
        }
    }

    /// <summary>
    /// Initializes update button ui.
    /// </summary>
    private void InitUpdateButtonUi()
    {
        _updateProfileRibbonText.text = FREE_TEXT.Replace("%COINS%", UPDATE_PROFILE_COINS.ToString());
        // This is the same condition the save path uses to skip the reward, so the ribbon hides
        // exactly when no coins will be granted and the label is recentred.
        if (FTUEManager.Instance.isFTUEPlayed("updateProfileCoinGrant") ||
            Util.IsFbLoggedIn() ||
            UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE)
        {
            updateButtonRibbon.SetActive(false);
            updateProfileText.anchorMin = UPDATE_PROFILE_BUTTON_POSITION;
            updateProfileText.anchorMax = UPDATE_PROFILE_BUTTON_POSITION;
            updateProfileText.pivot = UPDATE_PROFILE_BUTTON_POSITION;
            updateProfileText.anchoredPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Updates the profile button clicked.
    /// </summary>
    public void UpdateProfileButtonClicked()
    {
        // The invalid-word error is tracked before the active check, so it is logged even when the
        // button is inactive.
        if (feedbackTextForInput.gameObject.activeSelf)
        {
            if (feedbackTextForInput.text == INVALID_TEXT)
            {
                Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "save", "error", "invalid_word", string.Empty, string.Empty);
            }
        }
        if (_updateProfileButtonActive)
        {
            SoundController.instance.PlayTapSound();

            // Saving, syncing and tracking happen only if at least one pending name or picture was
            // written.
            bool isGameInstanceReady = false;

            if (!string.IsNullOrEmpty(_newProfileName))
            {
                isGameInstanceReady = true;
                Game.GameInstance.Name = _newProfileName;
            }

            if (!string.IsNullOrEmpty(_newProfilePic))
            {
                isGameInstanceReady = true;
                Game.GameInstance.ProfilePicTypeSet = Game.ProfilePicType.APP;
                Game.GameInstance.ProfilePicName = _newProfilePic;
                Game.GameInstance.ProfilePicChosenFromProfilePopup = _newProfilePic;
            }

            if (isGameInstanceReady)
            {
                // The profile fetched by SyncId is broadcast as changed, then the game instance is
                // saved locally and sent to the server.
                ProfileData profile = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false);
                GameEvents.RaiseOnProfileDataChanged(profile);
                PSGameUtil.RequestSaveContent(Game.GameInstance, false);
                PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
                Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "save", _newProfileName, _newProfilePic, string.Empty, string.Empty);
            }

            // This covers an uploaded photo when no app picture is pending: a CUSTOM type saves
            // the user image, and any other type that is not NONE uses the Facebook picture.
            // Either way the chosen card is recorded as "Player".
            if (string.IsNullOrEmpty(_newProfilePic) && ProfilesScroll.uploadedPhoto && ProfilesScroll.profilePicType != Game.ProfilePicType.NONE)
            {
                if (ProfilesScroll.profilePicType == Game.ProfilePicType.CUSTOM)
                {
                    ImageDownloader.instance.SaveUserProfileImageInSpriteMap(string.Empty);
                }
                else
                {
                    ImageDataSet.imageDataSet.ChooseFBProfilePicture();
                }

                Game.GameInstance.ProfilePicChosenFromProfilePopup = UPLOAD_PROFILE_PIC_CARD_NAME;
            }

            // Players who already got the reward or are logged in with Facebook or Apple close
            // right away; everyone else goes through the one-time grant.
            if (FTUEManager.Instance.isFTUEPlayed("updateProfileCoinGrant") ||
                Util.IsFbLoggedIn() ||
                UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE)
            {
                HardwareBackButtonPressed();
            }
            else
            {
                // The flag is cleared and the FTUE is marked before any coins are added, so
                // repeated taps cannot grant twice.
                _updateProfileButtonActive = false;
                FTUEManager.Instance.SetFTUEPlayed("updateProfileCoinGrant");
                coinsCounter.gameObject.SetActive(true);
                // The counter starts at the total before the grant. The tracked balance is
                // computed before AddCoins, so 1000 coins plus 100 logs 1100.
                coinsCounter.Init(Economy.Instance.TotalCoins);
                Track.TrackCounter("cash", "earn", "edit_profile", string.Empty,
                    (Economy.Instance.TotalCoins + UPDATE_PROFILE_COINS).ToString(),
                     UPDATE_PROFILE_COINS.ToString(), string.Empty, string.Empty, string.Empty);
                Economy.Instance.AddCoins(UPDATE_PROFILE_COINS);
                SoundController.instance.PlayDLRCoinGrantSound();
                CoinsCounter.RaiseCoinBurstAnimation(UPDATE_PROFILE_COINS, updateButton.gameObject.transform.position, coinsCounter, () =>
                {
                    // Waits 0.8 s after the burst before hiding the counter and closing.
                    Invoke(nameof(ClosePopupAfterCoinBurstAnimation), TIME_TO_CLOSE_POPUP);
                }, true);
            }
        }
        else
        {
            // The toaster always appears, but an error is tracked only for an empty or
            // whitespace-only name or an unchanged name.
            UIController.instance.ShowToaster(INACTIVE_UPDATE_BUTTON_TOASTER_TEXT, Toaster.Type.INFO);
            if (string.IsNullOrWhiteSpace(inputField.text))
            {
                Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "save", "error", "empty_name", string.Empty, string.Empty);
            }
            else if (inputField.text == Game.GameInstance.Name)
            {
                Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "save", "error", "not_updated", string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// Closes popup after coin burst animation.
    /// </summary>
    private void ClosePopupAfterCoinBurstAnimation()
    {
        coinsCounter.gameObject.SetActive(false);
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// Handles the Facebook button click.
    /// </summary>
    public void FacebookButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // When offline, only a notification is raised and no login is attempted.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else
        {
            Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "fb_login", string.Empty, string.Empty, string.Empty, string.Empty);
            // The static flag is set before Login is called.
            EditProfileDummyPopup.ComingFromProfilePopup = true;
            FacebookWrappper.Login();
        }
    }

    /// <summary>
    /// Starts the Apple login.
    /// </summary>
    public void AppleLogin()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "apple_login", string.Empty, string.Empty, string.Empty, string.Empty);
        // The loading screen is shown before the Apple login starts.
        UIController.RaiseOnToggleLoadingScreen(true, "Loading");
        appleLoginButton.DoAppleLogin();
    }

    /// <summary>
    /// Changes the profile button state.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    /// <param name="sprite">Sprite.</param>
    private void ChangeProfileButtonState(bool enable, string sprite)
    {
        // Called through EditProfileDummyPopup's event. Enabling with an empty sprite still
        // enables the button but clears the pending picture, which leaves the uploaded-photo path
        // in UpdateProfileButtonClicked to handle it. Disabling keeps the button enabled while a
        // name change is pending.
        if (enable)
        {
            PerformEnableButtonAction();
            if (!string.IsNullOrEmpty(sprite))
            {
                _newProfilePic = sprite;
            }
            else
            {
                _newProfilePic = string.Empty;
            }
        }
        else
        {
            if (_newProfileName == string.Empty)
            {
                PerformDisableButtonAction();
            }

            _newProfilePic = string.Empty;
        }
    }

    /// <summary>
    /// Shows the login error toaster.
    /// </summary>
    private void ShowLoginErrorToaster()
    {
        UIController.instance.ShowToaster("Login Error! Please Try Again.", Toaster.Type.ERROR);
    }

    /// <summary>
    /// Sends popup view tracking.
    /// </summary>
    private void SendPopupViewTracking()
    {
        // The user type comes from the login type, and the screen type is the class name of the
        // topmost tweened screen.
        string eventType = string.Empty;
        string curScreenType = string.Empty;
        if (UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB)
        {
            eventType = "fb_user";
        }
        else if (UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE)
        {
            eventType = "apple_user";
        }
        else
        {
            eventType = "guest_user";
        }
        curScreenType = PSScreenManager.GetTopMostTweenedScreen().GetType().ToString();
        Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "view", eventType, curScreenType, string.Empty, string.Empty);
    }

    #region Buttons

    public void HidePopup()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", string.Empty, string.Empty, "edit_profile", "close", string.Empty, string.Empty, string.Empty, string.Empty);
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// Overridden version of Hardware back button pressed.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        var curInteractiveScreen = PSScreenManager.GetTopMostTweenedScreen();
        // TopNavHud is notified only when closing over HomeScreenV2 before the profile intro
        // toaster has been marked as played.
        if (curInteractiveScreen is HomeScreenV2 && !FTUEManager.Instance.isFTUEPlayed("homeScreenProfileIntroToaster"))
        {
            TopNavHud.RaiseOnProfilePopupClosed();
        }
        
        base.HardwareBackButtonPressed();
    }

    #endregion Buttons

    #endregion Private Methods
}
