/*
 * Follow-up popup opened when the profile picture prompt is put off; it highlights the user's
 * profile entry while open. The highlight is switched on in PostShow and off in DoBeforeHide
 * through TopProfileHeader or TopNavHud, chosen by HomeScreenRevamp. The got-it button just
 * requests a hide.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaLor;


public class ProfilePictureMaybeLaterPopup : PopupScreen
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

    public void GotItButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Hiding goes through the CheckHide override, which sends the close event before base
        // hiding.
        CheckHide();
    }

    public override bool CheckHide()
    {
        SendTracking("close");
        return base.CheckHide();
    }

    private void SendTracking(string track_f = "")
    {
        string track_p = "";
        var topTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (topTweenedScreen is HomeScreen || topTweenedScreen is HomeScreenV2)
        {
            track_p = "main";
        }
        else if (topTweenedScreen is ProfileScreen)
        {
            track_p = "profile";
        }
        // Same fields as the upload reminder except the third, close; track_p is main, profile or
        // empty depending on the top screen.
        Track.TrackCounter("dialog", track_p, "close", "reminder_pic", track_f, "", "", "", "");
    }
}
