/*
 * Reminder popup about uploading a profile picture that highlights the user's profile entry while
 * it is open. PostShow turns the highlight on in TopProfileHeader or TopNavHud, chosen by the
 * HomeScreenRevamp experiment, and DoBeforeHide turns it off in the same component. Tracking tags
 * each event with main or profile depending on the top tweened screen.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaLor;


public class ProfilePicUploadConfirmationPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Image owlImage;
    private Sprite _owlSprite;
    public Sprite OwlSprite
    {
        get
        {
            if (_owlSprite == null)
            {
                _owlSprite = (Sprite)WordOnAssetLoader.LoadAsset(_owlSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "owl_thumbsup", "common", true);
            }
            return _owlSprite;
        }
    }
    public override void PostShow()
    {
        // DoBeforeHide repeats this check so the highlight is cleared in the component that set
        // it.
        if(Experiments.HomeScreenRevamp == 0)
        {
            TopProfileHeader.RaiseOnHighlightUserProfile(true);
        }
        else
        {
            TopNavHud.RaiseOnHighlightUserProfile(true);
        }
        owlImage.sprite = OwlSprite;
        base.PostShow();
        SendTracking("view");
    }

    public override void DoBeforeHide()
    {

        if(Experiments.HomeScreenRevamp == 0)
        {
            TopProfileHeader.RaiseOnHighlightUserProfile(false);
        }
        else
        {
            TopNavHud.RaiseOnHighlightUserProfile(false);
        }
        base.DoBeforeHide();
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        CheckHide();
    }

    public override bool CheckHide()
    {
        // Close is tracked on every hide request routed through CheckHide, not only from the close
        // button.
        SendTracking("close");
        return base.CheckHide();
    }

    private void SendTracking(string track_f = "")
    {
        string track_p = "";
        var topTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        // Any other top screen leaves track_p empty.
        if (topTweenedScreen is HomeScreen || topTweenedScreen is HomeScreenV2)
        {
            track_p = "main";
        }
        else if (topTweenedScreen is ProfileScreen)
        {
            track_p = "profile";
        }
        Track.TrackCounter("dialog", track_p, "upload", "reminder_pic", track_f, "", "", "", "");
    }
}
