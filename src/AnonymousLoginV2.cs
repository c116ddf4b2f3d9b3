/*
 * Runs the guest-login popup and the static anonymous login that comes before it. Login checks
 * connectivity, gives a player with no name a random guest name and picture through
 * AuthenticateAnonymous, saves User and Game, hides the login screen and raises login-flow
 * completion. When the popup appears, PostShow shows the chosen name and picture if a picture name
 * is set. PlayIntroAnimation then slides in a strip of other guest pictures, fades the name in
 * and, after a fixed pause, calls ContinueButton, which hides the popup and raises
 * OnGuestNameFixed. Game.GameInstance.ProfilePicName, written by AuthenticateAnonymous, is the
 * state both halves share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Facebook.Unity;
using WellaLor;
using WELREREN;
using UnityEngine;

public class AnonymousLoginV2 : PopupScreen
{
    /// <summary>
    /// The strip overshoots to the offset Y and then settles back: it reaches 2270 after 2 seconds,
    /// then moves 24 units back to 2246 in 0.3 seconds, 2.3 seconds in all.
    /// </summary>
    private const float IMAGE_CONTAINER_OFFSET_POS = 2270f;
    private const float IMAGE_CONTAINER_FINAL_POS = 2246f;
    private const float IMAGE_CONTAINER_ANIM_TIME = 2f;
    private const float IMAGE_CONTAINER_SETTLE_DURATION = 0.3f; // Final position settle duration post offset position animation.
    private const float FADE_MAX = 1f;
    private const float FADE_MIN = 0f;
    private const float FADE_DURATION = 0.5f;
    private const float FADE_DURATION_CHOOSE_PROFILE = 1f;
    /// <summary>
    /// Pause after the name appears and before the popup closes itself through ContinueButton.
    /// </summary>
    public const float LOGIN_FLOW_EXIT_DURATION = 3f;
    private const float BLUR_MIN = 0f;
    private const float BLUR_MAX = 1f;
    private const float DESC_TEXT_SHOW_TIME = 2f;
    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    private ProfileImage ProfilePicture = null;

    [SerializeField]
    private WELRERENText profileName = null;

    [SerializeField]
    private WELRERENImage[] _randomGuestImages = null;

    [SerializeField]
    private Coffee.UIExtensions.UIEffect _finalProfileUIEffect = null;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private RectTransform _randomGuestImageContainerRT = null;
    
    [SerializeField]
    private CanvasGroup _descriptionTextCanvasGroup = null;

    [SerializeField]
    private CanvasGroup _nameContainerCanvasGroup = null;

    [SerializeField]
    private CanvasGroup _chooseContainerCanvasGroup = null;

    /// <summary>
    /// Static, so subscribers are not tied to one popup; it is raised through RaiseGuestNameFixed,
    /// which does nothing when there are no subscribers.
    /// </summary>
    public static Action OnGuestNameFixed;

    public static void RaiseGuestNameFixed()
    {
        OnGuestNameFixed?.Invoke();
    }

    /// <summary>
    /// Both branches start the intro, but the name, picture and view tracking are only set when a
    /// profile picture name exists; otherwise those fields are left untouched.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        if (!string.IsNullOrEmpty(Game.GameInstance.ProfilePicName))
        {
            profileName.text = Util.GetFirstName(Game.GameInstance.ProfilePicName);

            ProfileData profile = ProfileManager.profileManager.GetProfile(User.UserInstance.SyncId, false);
            ProfilePicture.Setup(profile, false, false);

            SendTracking();
            StartCoroutine(PlayIntroAnimation());
        }
        else
        {
            StartCoroutine(PlayIntroAnimation());
        }
    }

    /// <summary>
    /// Coroutine plays #animation for showing name container by moving #image_container & fading #desc_text.
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayIntroAnimation()
    {
        // First the random images are placed to slide in from outside the view port.
        GuestNamesScriptableObject guestObj = WordOnAssetLoader.instance.GuestNamesScriptableObjectData;
        // Distinct guest names used to fill the image slots, skipping the player's own picture
        // name.
        List<string> guestNames = new List<string>();

        // Add guest names except the one the user has as profile pic.
        int counter = -1;
        int iterations = 0;
        // The counter is incremented before each read, so the loop reads Guests from index 0 up to
        // and including the index equal to the image count, one entry more than there are slots.
        // Skipped entries still use up a read, so at most one may be skipped for the next loop to
        // find a name for every slot.
        while (counter < _randomGuestImages.Length)
        {
            var guest = guestObj.Guests[++counter];
            // Skip if name is current profile pic.
            if (guest.Name.Equals(Game.GameInstance.ProfilePicName) || guestNames.Contains(guest.Name))
                continue;

            guestNames.Add(guest.Name);
            ++iterations;
        }

        // Slot i takes the i-th collected name, so the order of Guests decides which picture lands
        // in which slot.
        for (int i = 0; i < _randomGuestImages.Length; i++)
        {
            var profileSprite = ImageDataSet.imageDataSet.GetSpriteFromProfileSpriteMap(guestNames[i]);
            _randomGuestImages[i].sprite = profileSprite;
        }

        // Fade description text after delay.
        _descriptionTextCanvasGroup.DOFade(FADE_MAX, FADE_DURATION).SetDelay(DESC_TEXT_SHOW_TIME);

        // Move Image container offscreen to onscreen.
        Sequence imageContainerMove = DOTween.Sequence().Append(_randomGuestImageContainerRT.DOAnchorPosY(IMAGE_CONTAINER_OFFSET_POS, IMAGE_CONTAINER_ANIM_TIME))
        .OnComplete(() =>
        {
            // OnComplete is set on the whole sequence, so this blur fade from 1 to 0 starts only
            // after both moves have finished, and the wait below does not cover it.
            DOTween.To(
                x => _finalProfileUIEffect.blurFactor = x, 
                BLUR_MAX, // Max blur start.
                BLUR_MIN,
                IMAGE_CONTAINER_SETTLE_DURATION); 
        })
        .Append(_randomGuestImageContainerRT.DOAnchorPosY(IMAGE_CONTAINER_FINAL_POS, IMAGE_CONTAINER_SETTLE_DURATION));

        // Holds the coroutine for the 2.3 seconds of both moves; the description fade above runs
        // on its own after its 2-second delay.
        yield return imageContainerMove.WaitForCompletion();

        // Show Name container & Hide choose image container.
        _nameContainerCanvasGroup.DOFade(FADE_MAX, FADE_DURATION);
        _chooseContainerCanvasGroup.DOFade(FADE_MIN, FADE_DURATION_CHOOSE_PROFILE);

        // Leave some time for user to see selected image.
        yield return new WaitForSeconds(LOGIN_FLOW_EXIT_DURATION);
        // Closes the popup without player input once the pause ends.
        ContinueButton();
    }

    private void SendTracking()
    {
        Track.TrackCounter(
            "home",
            "login_screen",
            "view",
            Game.GameInstance.Name,
            Game.GameInstance.ProfilePicName,
            "",
            "",
            "",
            ""
            );
    }

    /// <summary>
    /// CheckHide is called before the game-action and guest-name events are raised.
    /// </summary>
    public void ContinueButton()
    {
        CheckHide();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        RaiseGuestNameFixed();
    }

    public static bool IsNewLoginFlowEnabled()
    {
        return (Experiments.LoginFlowOpt > 0) ? true : false;
    }

    /// <summary>
    /// True only when the experiment option is positive and the player is not logged in to
    /// Facebook; IsNewLoginFlowEnabled checks the experiment alone.
    /// </summary>
    public static bool ShouldShowNewLoginFlow()
    {
        return (Experiments.LoginFlowOpt > 0 && !FB.IsLoggedIn) ? true: false;
    }    

    /// <summary>
    /// Does not depend on a popup instance; with no connection it shows an offline notice and
    /// returns before changing anything.
    /// </summary>
    public static void Login()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null);
            return;
        }

        // Stays true for a player who already has a name, so a returning player skips guest
        // creation and goes straight to the save steps.
        bool loginValid = true;

        //Anonymous Login.
        if (string.IsNullOrEmpty(Game.GameInstance.Name))
        {
            // Randomize profile name & image whenever first time login.
            GuestProfile guestProfile = GuestNamesScriptableObject.RandomizeGuestNameAndImage();
            // A name that fails validation stops the login here with nothing saved.
            loginValid = AuthenticateAnonymous(guestProfile.Name);
        }

        if (loginValid)
        {
            // Save writes the launch time to PlayerPrefs at once.
            PlayerPrefs.SetString("LAUNCH_TIME", PSUtil.GetCurrentTimestamp().ToString());
            PlayerPrefs.Save();
            User.loginDone = true;

            //First time setup if Login Completion was never done before. Post registration set up.
            if (User.UserInstance.SyncId != "" && Game.GameInstance != null)
            {
                // Skipped when the sync id is empty.
                Game.GameInstance.SyncToServer(PSConstants.ACTION_NONE, false);
            }

            PSGameUtil.RequestSaveContent(User.UserInstance, false);
            PSGameUtil.RequestSaveContent(Game.GameInstance, true);

            User.UserInstance.RegisterFirstLaunchKey();

            if (LoginScreen.instance != null)
                LoginScreen.instance.CheckHide();

            // Completion is raised only after saving and hiding the login screen, carrying the
            // user's deep-link encoding.
            PSEngineEvents.RaiseOnLoginFlowComplete(User.EncodeDataForDeepLink(), true);
            AdjustEventManager.FireAdjustEvent(
                "YOUR_ADJUST_EVENT_TOKEN", 
                "guest_login",
                null);
        }
    }

    /// <summary>
    /// Trims and validates the name; on success the display name gets a suffix while the picture
    /// name keeps the bare name. For " Sky " the name becomes "Sky_" followed by ShuffleString's
    /// result for the sync id, and ProfilePicName becomes "Sky". An invalid name returns false with
    /// Game unchanged.
    /// </summary>
    private static bool AuthenticateAnonymous(string name)
	{
        name = name.Trim();
        if (Util.isNameValid(name))
        {
            var sb = new StringBuilder();
            sb.Append(name);
            sb.Append("_");
            sb.Append(PSUtil.ShuffleString(User.UserInstance.SyncId));
            // This non-empty name is what makes later Login calls skip guest creation.
            Game.GameInstance.Name = sb.ToString();
            Game.GameInstance.ProfilePicTypeSet = Game.ProfilePicType.APP;
            Game.GameInstance.ProfilePicName = name;
            PSGameUtil.RequestSaveContent(Game.GameInstance, true);

            return true;
        }

        return false;
	}
}
