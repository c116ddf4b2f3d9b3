/*
 * Runs the guest-name popup. Initialize sets up the tick icon and the Done button from any name
 * already on the current game, and InputValueChanged re-validates on each edit. Login checks
 * connectivity, then commits the trimmed name through AuthenticateAnonymous. It then saves, raises
 * the login-complete event and closes this popup and the login screen beneath it. The valid and
 * invalid looks (sprite, tint, text colour, gradient, button state) appear in both Initialize and
 * InputValueChanged, so the matching branches must be kept in step.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class AnonymousLogin : PopupScreen
{
    public static AnonymousLogin instance;
    [SerializeField] GameObject invalidMessageText;
    [SerializeField] WELRERENImage correctIncorrectImage;
    [SerializeField] WELRERENInputField inputField;
    [SerializeField] Image playerImage;
    [SerializeField] GameObject addIcon;
    [SerializeField] PSButton psButton;
    [SerializeField] WELRERENText doneButtonText;
    [SerializeField] WELRERENGradient _psButtonWELRERENGradient;

    const string TICK_SPRITE_NAME = "tick";
    const string CROSS_SPRITE_NAME = "cross";

    [SerializeField] Color32 TICK_COLOR;
    [SerializeField] Color32 CROSS_COLOR;
    [SerializeField] Color32 DISABLED_BUTTON_TEXT_COLOR, ENABLED_BUTTON_TEXT_COLOR;

    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A stored name is shown with a tick and an enabled button, and it is not validated here.
    /// Without one, the tick image is hidden until the first edit and the button starts greyed and
    /// disabled.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {

        if (Game.GameInstance != null && !string.IsNullOrEmpty(Game.GameInstance.Name))
        {
            inputField.text = Game.GameInstance.Name;
            invalidMessageText.SetActive(false);

            correctIncorrectImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(TICK_SPRITE_NAME);
            correctIncorrectImage.color = TICK_COLOR;
            doneButtonText.color = ENABLED_BUTTON_TEXT_COLOR;
            psButton.EnableButton();
            _psButtonWELRERENGradient.color1 = new Color32(50, 212, 122, 255);
            _psButtonWELRERENGradient.color2 = new Color32(2, 153, 81, 255);
        }
        else
        {
            correctIncorrectImage.gameObject.SetActive(false);
            invalidMessageText.SetActive(false);

            _psButtonWELRERENGradient.color1 = new Color32(223, 223, 223, 255);
            _psButtonWELRERENGradient.color2 = new Color32(212, 212, 212, 255);
            psButton.DisableButton(false);
            doneButtonText.color = DISABLED_BUTTON_TEXT_COLOR;
        }
        return base.Initialize(parameters);
    }


    /// <summary>
    /// Makes the field editable again each time the popup object is enabled.
    /// </summary>
    private void OnEnable()
    {
        inputField.interactable = true;
    }

    public override void PostShow()
    {
        Track.TrackCounter("home", "login_screen", "view");
        // Invoke finds OpenKeyboard by its name string after 0.5 seconds, so renaming that method
        // quietly stops the field from being selected.
        Invoke("OpenKeyboard", 0.5f);
    }

    void OpenKeyboard()
    {
        inputField.Select();
    }

    /// <summary>
    /// Checks the text as typed, while AuthenticateAnonymous trims it and checks again. The icon
    /// and button therefore reflect the raw text, and the final decision reflects the trimmed text.
    /// </summary>
    public void InputValueChanged()
    {
        // Re-shows the image that Initialize hides when there is no stored name.
        correctIncorrectImage.gameObject.SetActive(true);
        var name = inputField.text;
        if (Util.isNameValid(name))
        {
            invalidMessageText.SetActive(false);

            correctIncorrectImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(TICK_SPRITE_NAME);
            correctIncorrectImage.color = TICK_COLOR;
            doneButtonText.color = ENABLED_BUTTON_TEXT_COLOR;
            _psButtonWELRERENGradient.color1 = new Color32(50, 212, 122, 255);
            _psButtonWELRERENGradient.color2 = new Color32(2, 153, 81, 255);
            psButton.EnableButton();

        }
        else
        {
            invalidMessageText.SetActive(true);

            correctIncorrectImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(CROSS_SPRITE_NAME);
            correctIncorrectImage.color = CROSS_COLOR;
            doneButtonText.color = DISABLED_BUTTON_TEXT_COLOR;
            _psButtonWELRERENGradient.color1 = new Color32(223, 223, 223, 255);
            _psButtonWELRERENGradient.color2 = new Color32(212, 212, 212, 255);
            psButton.DisableButton(false);
        }
    }

    public void Login()
    {
        // When offline, nothing is saved and the "next" counter is skipped because of the early
        // return.
        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }

        // On success the name is already stored and the game saved; a false result goes straight
        // to tracking with the popup left open.
        bool authenticated = AuthenticateAnonymous(inputField.text);

        if (authenticated)
        {
            UIController.RaiseOnToggleLoadingScreen(true, "Loading");

            // A server sync is attempted only when the account has a non-empty sync id and a game
            // exists.
            if (UserWrapper.Instance.SyncId != "" && Game.GameInstance != null)
            {
                Game.GameInstance.SyncToServer("none", false);
            }

            // The user and the game are saved again here, and the second call passes true.
            PSGameUtil.RequestSaveContent(UserWrapper.Instance, false);
            PSGameUtil.RequestSaveContent(Game.GameInstance, true);
            //register Guest login in firebase
            UserWrapper.Instance.RegisterFirstLaunchKey();
            PSEngineEvents.RaiseOnLoginFlowComplete(UserWrapper.EncodeDataForDeepLink(), true);

            // Closes this popup first, then asks the login screen under it to hide.
            HardwareBackButtonPressed();
            LoginScreen.instance.CheckHide();
            AdjustEventManager.FireAdjustEvent("ADJUST_EVENT_TOKEN", "guest_login", null);
        }

        // Tracked for both accepted and rejected names, but not when offline.
        Track.TrackCounter("home", "login_screen", "next");

    }

    public void BackButtonClicked()
    {
        Track.TrackCounter("home", "login_screen", "back");
        CheckHide();
    }

    string SCREEN = "Login";

    /// <summary>
    /// Trims first, so "  Sam  " is validated and stored as "Sam". On success it writes the launch
    /// timestamp to PlayerPrefs and saves it at once, marks login as done, and sets the name
    /// directly on Game.GameInstance, so that instance must exist. An invalid name returns false
    /// and changes nothing.
    /// </summary>
    bool AuthenticateAnonymous(string name)
    {
        name = name.Trim();
        if (Util.isNameValid(name))
        {
            PlayerPrefs.SetString("LAUNCH_TIME", PSUtil.GetCurrentTimestamp().ToString());
            PlayerPrefs.Save();

            UserWrapper.loginDone = true;

            Game.GameInstance.Name = name;

            PSGameUtil.RequestSaveContent(Game.GameInstance);

            return true;
        }

        return false;
    }
}
