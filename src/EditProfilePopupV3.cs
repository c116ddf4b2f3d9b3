/*
 * Runs the edit profile popup, which has a name field, a profile picture picker, an update button,
 * and Facebook and Apple login buttons in a footer. PostShow fills the UI, starts the button
 * inactive and logs the view. Input validation keeps a pending name, and a static event from
 * EditProfileDummyPopup keeps a pending picture; the button flag turns on when either one is
 * valid. Saving writes the changes to Game.GameInstance and the stored profile, saves and syncs,
 * and then closes the popup. Unless the grant was already given or the player is logged in with
 * Facebook or Apple, a one-time coin reward with a burst animation comes before the close.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using WELREREN;

public class EditProfilePopupV3 : BaseDealsAndSalesPopup
{
    [SerializeField]
    private ProfilesScroll profilesScroll;
    [SerializeField]
    private RectTransform _profilesSectionRectTransform;
    [SerializeField]
    private WELRERENInputField inputField;
    [SerializeField]
    private RectTransform updateButton;
    [SerializeField]
    private WELRERENGradient updateProfileButtonGradient;
    [SerializeField]
    private WELRERENText feedbackTextForInput;
    [SerializeField]
    private GameAppleSignIn appleLoginButton;
    [SerializeField]
    private GameObject footer;
    [SerializeField]
    private GameObject updateButtonRibbon;
    [SerializeField]
    private RectTransform updateProfileText;
    [SerializeField]
    private CoinsCounter coinsCounter;
    [SerializeField]
    private CanvasGroup pencilIconCG;
    [SerializeField]
    private WELRERENText _fbRewardText;
    [SerializeField]
    private WELRERENText _updateProfileRibbonText;
    [SerializeField]
    private PSTrueShadow _depthShadow;
    [SerializeField]
    private RectTransform _popupRectTransform;
    [SerializeField]
    private GameObject _appleLoginButtonContainer;
    [SerializeField]
    private PSTrueShadow _updateButtonTextShadow;
    private Sprite _bgSprite;
    /// <summary>
    /// Kept in step with the button colors by PerformEnableButtonAction and
    /// PerformDisableButtonAction. UpdateProfileButtonClicked saves only while it is true.
    /// </summary>
    private bool _updateProfileButtonActive = false;
    /// <summary>
    /// Pending picture and pending name; an empty string means no change of that kind waits to be
    /// saved.
    /// </summary>
    private string _newProfilePic = string.Empty;
    private string _newProfileName = string.Empty;
    /// <summary>
    /// Counts begin-edit events so only the first one is logged.
    /// </summary>
    private int _inputFieldTouchCount = 0;
    /// <summary>
    /// Recorded as ProfilePicChosenFromProfilePopup when an uploaded photo is used instead of an
    /// in-app picture.
    /// </summary>
    public static readonly string UPLOAD_PROFILE_PIC_CARD_NAME = "Player";
    private readonly string INACTIVE_UPDATE_BUTTON_TOASTER_TEXT = "Please edit your name or profile pic to save!";
    private readonly string INVALID_TEXT = "Invalid word";
    private readonly string EXCEEDED_LIMIT_TEXT = "Exceeded Character limit";
    /// <summary>
    /// %COINS% is replaced with a coin count, both for the Facebook reward text and for the update
    /// button ribbon.
    /// </summary>
    private readonly string FREE_TEXT = "FREE\n%COINS%";
    private readonly Vector2 UPDATE_PROFILE_BUTTON_POSITION = new Vector2(0.5f, 0.5f);
    private const int UPDATE_PROFILE_COINS_NEW_ECONOMY = 100;
    private const float TIME_TO_CLOSE_POPUP = 0.8f;

    private static int UPDATE_PROFILE_COINS
    {
        get
        {
            return UPDATE_PROFILE_COINS_NEW_ECONOMY;
        }
    }

    /// <summary>
    /// Subscriptions to the static events are added here and removed in OnDestroy, so they last
    /// only as long as this instance.
    /// </summary>
    private void Awake()
    {
        EditProfileDummyPopup.OnChangeProfileButtonState += ChangeProfileButtonState;
        FacebookWrappper.OnFbLoginError += ShowLoginErrorToaster;
    }

    private void OnDestroy()
    {
        EditProfileDummyPopup.OnChangeProfileButtonState -= ChangeProfileButtonState;
        FacebookWrappper.OnFbLoginError -= ShowLoginErrorToaster;
    }

    public override void OnIntroAnimationComplete()
    {
        _updateButtonTextShadow.enabled = true;
    }

    /// <summary>
    /// PerformDisableButtonAction runs after the UI setup, so the button always opens inactive
    /// whatever the field shows. trackO is assigned just before base.PostShow runs.
    /// </summary>
    public override void PostShow()
    {
        SetProfilePicSectionUi();
        InitInputFieldUi();
        InitContentAndFooterSection();
        InitUpdateButtonUi();
        PerformDisableButtonAction();
        CheckAndPlayCoinBurstAnimation();
        SendPopupViewTracking();
        trackO = "edit_profile";
        base.PostShow();
    }

    private void SetProfilePicSectionUi()
    {
        profilesScroll.SetProfilePicSectionUi();
        _profilesSectionRectTransform.anchoredPosition = new Vector2(0, -303);
    }

    private void InitInputFieldUi()
    {
        // The field starts equal to the current name, which OnInputValueChanged treats as no name
        // change.
        inputField.PlaceHolderText = Game.GameInstance.Name;
        inputField.text = Game.GameInstance.Name;
    }

    private void CheckAndPlayCoinBurstAnimation()
    {
        // Plays only when the dummy popup flag is set and the server login type is LOCAL, and
        // clearing the flag keeps it to one showing. The counter starts below the total by the
        // connect reward: with a reward of 200 and 1200 coins it counts from 1000 up to 1200. The
        // popup closes one second after the burst.
        if (EditProfileDummyPopup.ShowPopup && MultipleLoginsPopup.ServerLoginType == ServerLoginType.LOCAL)
        {
            EditProfileDummyPopup.ShowPopup = false;
            coinsCounter.gameObject.SetActive(true);
            coinsCounter.Init(Economy.instance.TotalCoins - Constants.FB_CONNECT_COINS_COUNT);
            CoinsCounter.RaiseCoinBurstAnimation(Constants.FB_CONNECT_COINS_COUNT, updateButton.position, coinsCounter, () =>
            {
                Invoke(nameof(HardwareBackButtonPressed), 1f);
            });
        }
    }

    public void OnBeginEdit()
    {
        // Only the first begin-edit is logged. The pencil icon is dimmed, and the field text is
        // selected 0.1 s later through Invoke.
        if (_inputFieldTouchCount == 0)
        {
            Track.TrackCounter("dialog", "", "", "edit_profile", "edit_name", "first_click", "", "", "");
        }
        _inputFieldTouchCount++;
        pencilIconCG.alpha = 0.5f;
        Invoke(nameof(UpdateSelection), 0.1f);
    }

   private void UpdateSelection()
    {
        inputField.SelectCurrentEnteredText();
    }

    public void OnInputValueChanged()
    {
        if (string.IsNullOrEmpty(inputField.text))
        {
            PerformDisableButtonAction();
            feedbackTextForInput.gameObject.SetActive(false);
        }
        else
        {
            // Text equal to the current name clears the pending name; the button stays on only
            // for a pending picture change.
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
                feedbackTextForInput.themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1);
                PerformDisableButtonAction();
                _newProfileName = string.Empty;
                Track.TrackCounter("dialog", "", "", "edit_profile", "edit_name", "char_limit", "", "", "");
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
                feedbackTextForInput.themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1);
                PerformDisableButtonAction();
                _newProfileName = string.Empty;
                Track.TrackCounter("dialog", "", "", "edit_profile", "edit_name", "invalid_word", "", "", "");
            }
            // Applies the themed color set above; it runs for every non-empty entry, including the
            // branches that hide the text.
            feedbackTextForInput.OnThemedSetup();
        }
    }

    private void PerformEnableButtonAction()
    {
        // Enable also switches the gradient component on, while disable only recolors it to
        // neutrals. Each sets the flag and then calls OnThemedSetup so the new palette colors are
        // applied.
        updateProfileButtonGradient.enabled = true;
        updateProfileButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._5);
        updateProfileButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);
        _depthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._1);

        _updateProfileButtonActive = true;
        updateProfileButtonGradient.OnThemedSetup();
        _depthShadow.OnThemedSetup();
    }

    private void PerformDisableButtonAction()
    {
        updateProfileButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._5);
        updateProfileButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._4);
        _depthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._3);

        _updateProfileButtonActive = false;
        updateProfileButtonGradient.OnThemedSetup();
        _depthShadow.OnThemedSetup();
    }

    private void InitContentAndFooterSection()
    {
        _fbRewardText.text = FREE_TEXT.Replace("%COINS%", Constants.FB_CONNECT_COINS_COUNT.ToString());

        // if facebook or apple login then don't show login buttons at the bottom
        if (Util.IsFbLoggedIn() || (UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE))
        {
            footer.SetActive(false);
            // Without the footer the popup height is set to a fixed value while its width is kept.
            _popupRectTransform.sizeDelta = new Vector2(_popupRectTransform.sizeDelta.x, 1081);
        }
    }

    private void InitUpdateButtonUi()
    {
        // The ribbon shows the same coin count that UpdateProfileButtonClicked grants, and it is
        // hidden under the same three conditions that skip the grant.
        _updateProfileRibbonText.text = FREE_TEXT.Replace("%COINS%", UPDATE_PROFILE_COINS.ToString());

        // if the grant was already redeemed, remove the ribbon
        if (FTUEManager.Instance.isFTUEPlayed("updateProfileCoinGrant") || Util.IsFbLoggedIn() || (UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE))
        {
            updateButtonRibbon.SetActive(false);
            // Centering the anchors and pivot with a zero offset puts the label in the middle of
            // the button once the ribbon is gone.
            updateProfileText.anchorMin = UPDATE_PROFILE_BUTTON_POSITION;
            updateProfileText.anchorMax = UPDATE_PROFILE_BUTTON_POSITION;
            updateProfileText.pivot = UPDATE_PROFILE_BUTTON_POSITION;
            updateProfileText.anchoredPosition = Vector3.zero;
        }
    }

    public void UpdateProfileButtonClicked()
    {
        // An invalid-word error is logged on every tap, before the button state is checked.
        if (feedbackTextForInput.gameObject.activeSelf)
        {
            if (feedbackTextForInput.text == INVALID_TEXT)
            {
                Track.TrackCounter("dialog", "", "", "edit_profile", "save", "error", "invalid_word", "", "");
            }
        }

        if (_updateProfileButtonActive)
        {
            SoundController.instance.PlayTapSound();
            bool isPersonalDetailChanged = false;
            // Name and picture are applied independently. The picture is written both to
            // Game.GameInstance and to the profile fetched by SyncId, with type APP.
            if (!string.IsNullOrEmpty(_newProfileName))
            {
                isPersonalDetailChanged = true;
                Game.GameInstance.Name = _newProfileName;
            }
            if (!string.IsNullOrEmpty(_newProfilePic))
            {
                isPersonalDetailChanged = true;
                Game.GameInstance.ProfilePicTypeSet = Game.ProfilePicType.APP;
                Game.GameInstance.ProfilePicName = _newProfilePic;
                Game.GameInstance.ProfilePicChosenFromProfilePopup = _newProfilePic;
                ProfileData userProfile = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId);
                userProfile.ProfilePicName = _newProfilePic;
                userProfile.ProfilePicTypeSet = Game.ProfilePicType.APP;
            }

            // Saving, syncing and the profile-changed event run once even when both the name and
            // the picture changed.
            if (isPersonalDetailChanged)
            {
                ProfileData profileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId);
                GameEvents.RaiseOnProfileDataChanged(profileData);
                PSGameUtil.RequestSaveContent(Game.GameInstance);
                PSEngineEvents.RaiseSyncToServer(Game.GameInstance);
                Track.TrackCounter("dialog", "", "", "edit_profile", "save", _newProfileName, _newProfilePic, "", "");
            }
            // An uploaded photo is applied only when no in-app picture is pending. A custom upload
            // goes through ImageDownloader, and any other non-NONE type goes through the Facebook
            // picture choice.
            if (string.IsNullOrEmpty(_newProfilePic) && ProfilesScroll.uploadedPhoto && ProfilesScroll.profilePicType != Game.ProfilePicType.NONE)
            {
                if (ProfilesScroll.profilePicType == Game.ProfilePicType.CUSTOM)
                {
                    ImageDownloader.instance.SaveUserProfileImageInSpriteMap("");
                }
                else
                {
                    ImageDataSet.imageDataSet.ChooseFBProfilePicture();
                }
                Game.GameInstance.ProfilePicChosenFromProfilePopup = UPLOAD_PROFILE_PIC_CARD_NAME;
            }

            // if the grant was already redeemed, just close the popup
            if (FTUEManager.Instance.isFTUEPlayed("updateProfileCoinGrant") || Util.IsFbLoggedIn() || (UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE))
            {
                HardwareBackButtonPressed();
            }
            else
            {
                // The flag is cleared before the grant so another tap cannot save or grant again.
                // The counter starts at the old total, and the tracked value adds the grant first:
                // with 500 coins it logs 600 and 100, then AddCoins brings the total to 600. The
                // popup closes 0.8 s after the burst.
                coinsCounter.gameObject.SetActive(true);
                _updateProfileButtonActive = false;
                FTUEManager.Instance.SetFTUEPlayed("updateProfileCoinGrant");
                coinsCounter.Init(Economy.Instance.TotalCoins);
                Track.TrackCounter("cash", "earn", "edit_profile", "", (Economy.Instance.TotalCoins + UPDATE_PROFILE_COINS).ToString(), UPDATE_PROFILE_COINS.ToString());
                Economy.Instance.AddCoins(UPDATE_PROFILE_COINS, "", "", "");
                SoundController.instance.PlayDLRCoinGrantSound();
                CoinsCounter.RaiseCoinBurstAnimation(UPDATE_PROFILE_COINS, updateButton.gameObject.transform.position, coinsCounter, () =>
                {
                    // The grant is already marked as played before the burst starts.
                    Invoke(nameof(ClosePopupAfterCoinBurstAnimation), TIME_TO_CLOSE_POPUP);
                });
            }
        }
        else
        {
            // An inactive tap only shows a toast. Empty or whitespace names and an unchanged name
            // are logged as distinct errors; other cases are not logged here.
            UIController.instance.ShowToaster(INACTIVE_UPDATE_BUTTON_TOASTER_TEXT, Toaster.Type.INFO,2f);
            if (string.IsNullOrWhiteSpace(inputField.text))
            {
                Track.TrackCounter("dialog", "", "", "edit_profile", "save", "error", "empty_name", "", "");
            }
            else if (inputField.text == Game.GameInstance.Name)
            {
                Track.TrackCounter("dialog", "", "", "edit_profile", "save", "error", "not_updated", "", "");
            }
        }
    }

    private void ClosePopupAfterCoinBurstAnimation()
    {
        coinsCounter.gameObject.SetActive(false);
        HardwareBackButtonPressed();
    }

    public void FacebookButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Offline taps show a notice and stop before logging. Otherwise the ComingFromProfilePopup
        // flag is set before Login starts.
        if (false == UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        Track.TrackCounter("dialog", "", "", "edit_profile", "fb_login", "", "", "", "");

        EditProfileDummyPopup.ComingFromProfilePopup = true;
        FacebookWrappper.Login();
    }

    public void AppleLogin()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "edit_profile", "apple_login", "", "", "", "");
        // The loading screen is shown before the Apple login starts.
        UIController.RaiseOnToggleLoadingScreen(true, "Loading");
        appleLoginButton.DoAppleLogin();
    }

    // To handle Profile Pic Changes from upload usecase
    private void ChangeProfileButtonState(bool enable, string sprite)
    {
        // Enabling with an empty sprite still turns the button on but clears the pending picture,
        // so a save then relies on the uploaded-photo path. Disabling keeps the button on if a
        // name is still pending.
        if (enable)
        {
            PerformEnableButtonAction();
            if(!string.IsNullOrEmpty(sprite))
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

    private void ShowLoginErrorToaster()
    {
        UIController.instance.ShowToaster("Login Error! Please Try Again.", Toaster.Type.ERROR, 2f);
    }

    private void SendPopupViewTracking()
    {
        string userType = "";
        string pageType = "";

        // User type comes from the login type, and anything other than Facebook or Apple counts as
        // a guest. Page type is the class name of the topmost tweened screen.
        if (UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB)
        {
            userType = "fb_user";
        }
        else if (UserWrapper.Instance.LoginType == UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE)
        {
            userType = "apple_user";
        }
        else
        {
            userType = "guest_user";
        }
        pageType = (PSScreenManager.GetTopMostTweenedScreen()).GetType().ToString();
        Track.TrackCounter("dialog", "", "", "edit_profile", "view", userType, pageType, "", "");
    }

    public void HidePopup()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "edit_profile", "close", "", "", "", "");
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        WellaLor.TweenedScreen tScreen = PSScreenManager.GetTopMostTweenedScreen();
        // When the popup closes over HomeScreenV2 before the profile intro toaster has been
        // played, TopNavHud is notified before the base close runs.
        if ((tScreen is HomeScreenV2) && FTUEManager.Instance.isFTUEPlayed("homeScreenProfileIntroToaster") == false)
        {
            TopNavHud.RaiseOnProfilePopupClosed();
        }

        base.HardwareBackButtonPressed();
    }
}
