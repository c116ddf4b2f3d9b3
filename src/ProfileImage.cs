using static Game;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Shows one player's avatar, first-name or full-name label, frame and online marker, and redraws
/// itself when that player's online status or profile data changes.
/// </summary>
public class ProfileImage : MonoBehaviour
{
    #region variables

    //*********************REFRENCES TO GAME OBJECTS**********************

    [Space]
    [Header("GAMEOBJECT REFRENCES")]

    [SerializeField]
    private WELRERENText nameText = null;
    [SerializeField]
    private WELRERENText nameLetterText = null;   //The Initials of name
    [SerializeField]
    private WELRERENImage playerImage = null;     //The player profile picture
    [SerializeField]
    private GameObject onlineIcon = null;     //The online indicator
    [SerializeField]
    private WELRERENImage bgImage = null;         //The Background Profile Image on which all these will be placed
    [SerializeField]
    private WELRERENImage _profileBorder;

    //****************************MEMBERS**************************

    ProfileData pd = null;                        //The profile data for the player to display
    private const string DEFAULT_PROFILE_FRAME_NAME = "ProfleFrame_0";

    #endregion variables

    #region private properties

    /// <summary>
    /// Loaded on first use and cached, so the atlas is queried at most once per instance.
    /// </summary>
    private Sprite AnonymousSprite
    {
        get
        {
            if (_anonymousSprite == null)
            {
                _anonymousSprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas("blank_profile");
            }
            return _anonymousSprite;
        }
    }

    #endregion private properties

    #region private fields

    private Sprite _anonymousSprite = null;
    private bool _hasSubscribedToEvents = false;

    private readonly Vector3 ANONYMOUS_ICON_SCALE = new Vector3(0.8f, 0.8f, 1f);
    private readonly Color32 ANONYMOUS_ICON_BG_GRADIENT1 = new Color32(234, 235, 255, 255);
    private readonly Color32 ANONYMOUS_ICON_BG_GRADIENT2 = new Color32(178, 189, 241, 255);
    private static readonly Vector3 NORMAL_SCALE = new Vector3(0.945f, 0.945f, 1f);
    private static readonly Color32 WHITE_COLOR = new Color32(255, 255, 255, 255);

    #endregion private fields

    #region public methods


    //Setup all it's parameters and show it
    //The Item can either be in it's original form(picture)
    //Or after clicking on it, it will show the full name
    public void Setup(ProfileData profileData, bool fullName = false, bool showDefaultName = false)
    {
        if (profileData == null)
            return;

        // Stored before the Show calls because each of them reads pd.
        pd = profileData;

        ShowName(fullName, showDefaultName);
        ShowImage();
        ShowOnlineIcon();

        // Only the first Setup subscribes, so reusing this instance for another player does not
        // add duplicate handlers.
        CheckAndSubscribeToOnlineStatusUpdatedEvent();

    }
    /// <summary>
    /// Second method for setup to use in case you want to provide individual parameters
    /// It creates a new ProfileData and shows it
    /// </summary>
    /// <param name="name">name of the player</param>
    /// <param name="refId">reference ID of the player(uniqueID for a user)</param>
    /// <param name="fbId">FaceBookId of the user if he has connected his facebook account</param>
    /// <param name="fullName">true of you want full name of false for only first name</param>
    public void Setup(string name, string refId, string fbId,  bool fullName = false, ProfilePicType profilePicType = ProfilePicType.NONE)
    {
        // Builds a throwaway profile from the raw values, so the online marker and frame come only
        // from what this constructor sets.
        pd = new ProfileData(refId, fbId, name, 3);
        pd.ProfilePicTypeSet = profilePicType;

        ShowName(fullName);
        ShowImage();
        ShowOnlineIcon();

        CheckAndSubscribeToOnlineStatusUpdatedEvent();
    }
    #endregion public methods
    #region private

    /// <summary>
    /// Fetches Name from the profile data and changes associated progress the name widget.
    /// </summary>
    /// <param name="fullName">
    /// If true, full name is shown from ProfileData. 
    /// If fasle, first name is shown from profileData.
    /// </param>
    private void ShowName(bool fullName,bool showDefaultName=false)
    {
        if (nameText != null)
        {
            if (!fullName)
                nameText.text = Util.GetFirstName(pd.Name);
            else
                nameText.text = pd.Name;
        }

        // Overrides whatever name was written above; this line assumes nameText is assigned even
        // though the block above checks it for null.
        if (showDefaultName)
        {
            nameText.text = "You";
        }
    }

    /// <summary>
    /// Fetches profile picture from profileData and changes the image to its associated sprite.
    /// </summary>
    private void ShowImage()
    {
        // Shows the anonymous placeholder straight away, and the local image load below can
        // replace it with the real picture through this same method.
        SetPlayerProfileObj(null, pd);
        ImageDownloader.instance.LoadLocalImage(this, pd);
        SetupBorder();
    }

    private Color32 FetchBackGroundColorForAppImage(ProfileData pd)
    {
        return GuestProfile.GetBackgroundColorForSpriteName(pd.ProfilePicName);
    }

    /// <summary>
    /// Fills the profile image with texture
    /// </summary>
    /// <param name="playerSprite">Texture that is to be shown in ProfileImage</param>
    /// <param name="pd">User profile whose texture is to be shown in ProfileImage</param>
    /// <returns></returns>
    public void SetPlayerProfileObj(Sprite playerSprite, ProfileData pd)
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so a late
        // image callback does nothing on a dead object.
        if (this == null || playerImage == null)
            return;

        if (playerSprite != null)
        {
            if (nameLetterText != null)
            {
                nameLetterText.gameObject.SetActive(false);
            }
            playerImage.gameObject.SetActive(true);
            playerImage.sprite = playerSprite;
            // Only app-provided pictures get a per-sprite background color; other pictures keep
            // the current bgImage color.
            if (pd.ProfilePicTypeSet == ProfilePicType.APP && !string.IsNullOrEmpty(pd.ProfilePicName))
            {
                bgImage.color = FetchBackGroundColorForAppImage(pd);
            }
        }
        else
        {
            if (PSScreenManager.IsTopBaseScreenOfType(typeof(GameStartScreen)))
            {
                GameStartScreen.RaiseOnSetupProfilePicture();
            }
          
            nameLetterText.gameObject.SetActive(false);
            playerImage.gameObject.SetActive(true);
            playerImage.sprite = AnonymousSprite;
            // The placeholder is drawn smaller (0.8) than a real picture (0.945, set further
            // down).
            playerImage.transform.localScale = ANONYMOUS_ICON_SCALE;
            playerImage.color = Color.white;
            bgImage.color = Color.white;
            // Assumes bgImage carries a WELRERENGradient; the solo-bot branch below disables this
            // gradient and uses a flat color instead.
            WELRERENGradient bgGradient = bgImage.GetComponent<WELRERENGradient>();
            bgGradient.color1 = ANONYMOUS_ICON_BG_GRADIENT1;
            bgGradient.color2 = ANONYMOUS_ICON_BG_GRADIENT2;
        }

        //If the user is a Solo Game Bot

        if (!string.IsNullOrEmpty(pd.RefId) && pd.IsSoloBot)
        {
            //Get the his profile pic info
            SoloStat botInfo = SoloStat.GetSoloBotInfo(pd.RefId);

            //Set his position and scale
            if (botInfo.profilePicData.UseNativeSize)
                playerImage.SetNativeSize();

            // Solo bots use position and scale from their own data, which overrides the scale set
            // above.
            playerImage.transform.localPosition = new Vector3(botInfo.profilePicData.XPos, botInfo.profilePicData.YPos,0);
            playerImage.transform.localScale = new Vector3(botInfo.profilePicData.Scale, botInfo.profilePicData.Scale, 1);

            //Set his Profile picture background
            if (bgImage != null)
            {
                WELRERENGradient gr = bgImage.GetComponent<WELRERENGradient>();
                if (gr != null)
                {
                    gr.enabled = false;
                    bgImage.color = botInfo.profilePicData.BgColor;
                }
            }
        }
        else
        {
            // Re-centres the image, which matters when this view earlier showed a solo bot with an
            // offset. The scale is left alone when there is no sprite, so the placeholder scale
            // stays.
            playerImage.transform.localPosition = Constants.VECTOR3_ZERO;
            if (playerSprite != null)
            {
                playerImage.transform.localScale = NORMAL_SCALE;
            }
        }
    }



    /// <summary>
    ///Sets the green online indicator on  the profile images
    /// </summary>
    public void ShowOnlineIcon()
    {
        if (onlineIcon != null)
        {
            if (pd != null)
            {
                onlineIcon.SetActive(pd.IsOnline());
            }
            else
            {
                onlineIcon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Function to handle when the online status of a user has been chnaged
    /// </summary>
    /// <param name="Id">Id of the user whose online satus has been chnaged</param>
    private void OnlineStatusChanged(string refId)
    {
        // Status changes for every player are broadcast, so events for other players are ignored
        // here.
        if (pd == null || !pd.RefId.Equals(refId))
            return;

        ShowOnlineIcon();
    }
    private void OnProfilePicChanged(ProfileData profile) {
        // Only the player currently shown is refreshed; the this == null check skips destroyed
        // instances that are still subscribed.
        if (pd == null ||
            (pd != null && pd.RefId != profile.RefId) ||
            this == null)
        {
            return;
        }
        
        pd = profile;

        ShowImage();

        // Always shows the first name, whatever fullName value Setup was called with.
        ShowName(false);
    }

    private void CheckAndSubscribeToOnlineStatusUpdatedEvent()
    {
        //if subscription is not done , Just do it!.
        if (!_hasSubscribedToEvents)
        {
            GameEvents.OnOnlineStatusChanged += OnlineStatusChanged;
            GameEvents.OnProfileDataChanged += OnProfilePicChanged;
            _hasSubscribedToEvents = true;
        }
    }
    protected virtual void SetupBorder() {
        // The default frame is set first, so a missing or unloadable frame name still leaves a
        // frame on screen.
        _profileBorder.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(DEFAULT_PROFILE_FRAME_NAME);
        Sprite frameSprite = null;
        string frameName = pd.ProfilePicFrameName;
        if (string.IsNullOrEmpty(frameName)) {
            return;
        }
        if (frameName == DEFAULT_PROFILE_FRAME_NAME) {
            frameSprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(DEFAULT_PROFILE_FRAME_NAME);
        } else {
            // Any non-default frame is loaded from the "dailybingohunt" asset group; a null result
            // keeps the default frame.
            frameSprite = (Sprite)WordOnAssetLoader.LoadAsset(frameSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, frameName, "dailybingohunt", true);
        }
        if (frameSprite != null) {
            _profileBorder.sprite = frameSprite;
            _profileBorder.color = WHITE_COLOR;
        }
    }
    private void OnDestroy()
    {
        // Unsubscribing here matters because the static events would otherwise keep calling
        // handlers on this destroyed component.
        GameEvents.OnOnlineStatusChanged -= OnlineStatusChanged;
        GameEvents.OnProfileDataChanged -= OnProfilePicChanged;
        _hasSubscribedToEvents = false;
    }
    #endregion private
}
