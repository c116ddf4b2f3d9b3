/*
 * One-time prompt asking a player who isn't logged in to Facebook to upload a profile picture.
 * CanShowPopup allows it only when its singletons exist, the LoginFlowV2 experiment is off, the
 * upload tutorial flag is unset, it has never been shown, and at least one day has passed since
 * install. Initialize records the show time and count, so later checks fail. Choosing later opens
 * ProfilePictureMaybeLaterPopup before hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaLor;


public class ProfilePicFTUEPopup : PopupScreen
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
                // Loaded from the common bundle on first access and cached, so later reads reuse
                // the same sprite.
                _owlSprite = (Sprite)WordOnAssetLoader.LoadAsset(_owlSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "owl_thumbsup", "common", true);
            }
            return _owlSprite;
        }
    }
    public static bool CheckPopupRequirements()
    {
        return CanShowPopup();
    }

    public static bool CanShowPopup()
    {
        // Missing singletons make the popup ineligible instead of throwing further down.
        if (EngagementMetrics.Instance == null || Game.GameInstance == null || FTUEManager.Instance == null)
        {
            return false;
        }
        else if(Experiments.LoginFlowV2 > 0)
        {
            return false;
        }

        int daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();

        // The && order matters: LastScreenShownTimes is null-checked before its shown count is
        // read.
        return !Util.IsFbLoggedIn()
        && !FTUEManager.Instance.isFTUEPlayed("ProfilePicUploadedOnce")
        && LastScreenShownTimes.Instance != null
        && LastScreenShownTimes.Instance.GetTotalShownCountForScreen<ProfilePicFTUEPopup>() < 1
        && daysSinceInstall >= 1;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<ProfilePicFTUEPopup>(PSUtil.GetCurrentTimestamp());
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<ProfilePicFTUEPopup>();
        owlImage.sprite = OwlSprite;
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        SendTracking("view");
    }

    public void UploadPhotoClicked()
    {
        SoundController.instance.PlayTapSound();
        Util.ChoosePhotoFromGallery();
        CheckHide();
        SendTracking("upload");
    }

    public void MaybeLaterClicked()
    {
        SoundController.instance.PlayTapSound();
        PSScreenManager.ShowPopup<ProfilePictureMaybeLaterPopup>();
        CheckHide();
        SendTracking("close");
    }

    private void SendTracking(string track_f = "")
    {
        Track.TrackCounter("dialog", "", "", "profile_pic_ftue", track_f, "", "", "", "");
    }
}
