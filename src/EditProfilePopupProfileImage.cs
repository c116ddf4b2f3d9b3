/*
 * Displays one profile-picture card in the edit-profile popup. Setup copies the sprite and colors
 * from a ProfilesScrollData entry. For the upload card only, it re-renders the picture through
 * SetPlayerProfileObj, switches to an anonymous placeholder when no picture has been chosen, shows
 * the camera icon and wires the card's Button to ImageClicked. Every other card gets its Button
 * disabled and its listeners cleared. The placeholder sprite is loaded on first use and then
 * cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditProfilePopupProfileImage : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFRENCES")]
    [SerializeField] private WELREREN.WELRERENImage playerImage;

    [SerializeField] private WELREREN.WELRERENImage bgImage;
    [SerializeField] private WELREREN.WELRERENImage border;

    [SerializeField] private GameObject cameraIcon;

    /// <summary>
    /// The placeholder is drawn at 80% size; SetPlayerProfileObj puts the scale back to 1 when it
    /// shows a real sprite, so a reused card does not stay shrunk.
    /// </summary>
    private readonly Vector3 ANONYMOUS_ICON_SCALE = new Vector3(0.8f, 0.8f, 1f);
    
    private readonly Color32 ANONYMOUS_ICON_BG_GRADIENT1 = new Color32(234, 235, 255, 255);
    private readonly Color32 ANONYMOUS_ICON_BG_GRADIENT2 = new Color32(178, 189, 241, 255);

    private Sprite _anonymousSprite;
    private Sprite AnonymousSprite
    {
        get
        {
            // The sprite is loaded only on first access and reused after that. Unity's overloaded
            // null check also triggers a reload if the cached sprite was destroyed.
            if (_anonymousSprite == null)
            {
                _anonymousSprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("blank_profile", true);
            }
            return _anonymousSprite;
        }
    }

    public WELREREN.WELRERENImage Border => border;

    //This function is updating the profile pic and bg related to it
    //Also need to show the camera icon if the profile pic is update image
    //Else need to hide the camera icon
    public void Setup(ProfilesScrollData profilesScrollData)
    {
        // The icon is hidden first because cards that are not the upload card never reach the
        // SetActive(true) below, so they must not keep the icon from an earlier Setup.
        cameraIcon.SetActive(false);

        playerImage.sprite = profilesScrollData.ProfilePicSprite;
        border.color = profilesScrollData.ProfileImageBorderColor;
        bgImage.color = profilesScrollData.ProfileImageBgColor;
        if (profilesScrollData.ProfilePicName == EditProfilePopupV2.UPLOAD_PROFILE_PIC_CARD_NAME)
        {
            var profileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.RefId);
            // This passes the sprite just taken from the scroll data, so a null sprite shows the
            // placeholder. The profile is read only to pick a background color for APP-type
            // pictures.
            SetPlayerProfileObj(playerImage.sprite, profileData);
            // This can replace a non-null sprite with the placeholder when no picture is chosen
            // and the picture type is NONE.
            if (string.IsNullOrEmpty(Game.GameInstance.ProfilePicChosenFromProfilePopup) &&
                ProfilesScroll.profilePicType == Game.ProfilePicType.NONE)
            {
                playerImage.sprite = AnonymousSprite;
                playerImage.transform.localScale = ANONYMOUS_ICON_SCALE;
                bgImage.color = Color.white;
                var gradient = bgImage.GetComponent<WELREREN.WELRERENGradient>();
                gradient.color1 = ANONYMOUS_ICON_BG_GRADIENT1;
                gradient.color2 = ANONYMOUS_ICON_BG_GRADIENT2;
            }
            cameraIcon.SetActive(true);
            var button = GetComponent<Button>();
            if (button != null)
            {
                if (profilesScrollData.IsCardTappable)
                {
                    // The card's image must be a raycast target, or the Button receives no pointer
                    // clicks.
                    var image = GetComponent<WELREREN.WELRERENImage>();
                    image.raycastTarget = true;
                    button.enabled = true;
                    // Clearing the listeners first keeps repeated Setup calls from stacking
                    // handlers, which would run ImageClicked once per Setup on each tap.
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(ImageClicked);
                }
                else
                {
                    button.enabled = false;
                    button.onClick.RemoveAllListeners();
                }
            }
        }
        else
        {
            var button = GetComponent<Button>();
            if (button != null)
            {
                button.enabled = false;
                button.onClick.RemoveAllListeners();
            }
        }
    }

    //ON CLICK OF THE IMAGE SELECT THE PROFILE PIC FROM THE GALLERY
    public void ImageClicked()
    {
        // The counter is logged and the static flag is set before the gallery opens, so the flag
        // already holds when the pick is handled.
        Track.TrackCounter("dialog", "", "", "edit_profile", "gallery_pic", "click", "", "", "");
        EditProfileDummyPopup.ComingFromProfilePopup = true;
        Util.ChoosePhotoFromGallery();
    }

    /// <summary>
    /// With a sprite, the scale is reset to 1. The background color changes only for an APP picture
    /// that has a name; otherwise the color the caller set stays. With no sprite, the placeholder
    /// and its gradient are applied.
    /// </summary>
    public void SetPlayerProfileObj(Sprite playerSprite, ProfileData pd)
    {
        if (playerSprite != null)
        {
            playerImage.gameObject.SetActive(true);
            playerImage.transform.localScale = new Vector3(1f, 1f, 1f);
            playerImage.sprite = playerSprite;
            if (pd.ProfilePicTypeSet == Game.ProfilePicType.APP &&
                 !string.IsNullOrEmpty(pd.ProfilePicName))
            {
                bgImage.color = FetchBackGroundColorForAppImage(pd);
            }
        }
        else
        {
            playerImage.gameObject.SetActive(true);
            playerImage.sprite = AnonymousSprite;
            playerImage.transform.localScale = ANONYMOUS_ICON_SCALE;
            bgImage.color = Color.white;
            var gradient = bgImage.GetComponent<WELREREN.WELRERENGradient>();
            gradient.color1 = ANONYMOUS_ICON_BG_GRADIENT1;
            gradient.color2 = ANONYMOUS_ICON_BG_GRADIENT2;
        }
    }

    private Color32 FetchBackGroundColorForAppImage(ProfileData pd)
    {
        // The color is looked up from the picture's name alone.
        return GuestProfile.GetBackgroundColorForSpriteName(pd.ProfilePicName);

    }
}
