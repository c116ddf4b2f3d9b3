/*
 * Drives a horizontal snap scroll of profile picture cards. SetProfilePicSectionUi builds an
 * ordered list of card data from the built-in avatar names plus one upload card. It binds each
 * entry to the scroll snap child at the same index, and fills the upload card from a Facebook
 * download, a stored sprite or a local custom image. OnSelectionEnd runs after each snap: it marks
 * the snapped card active and the rest inactive, then tells EditProfileDummyPopup whether the
 * change button should be enabled. UpdateScrollListSivze scales cards near the scroll snap's
 * position up and the others down. The card list, uploadedPhoto, profilePicType and the cached
 * Facebook sprite are static, so every instance shares them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;
using TMPro;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine.Networking;

public class ProfilesScroll : MonoBehaviour
{
    public static readonly string UPLOAD_PROFILE_PIC_CARD_NAME = "Player";
    /// <summary>
    /// Default avatar order; SetProfilePicSectionUi resets the list to this before reordering it.
    /// </summary>
    private List<string> _profileSpriteNames = new List<string>(){ "Bean", "Sum", "Bear", "Snow", "Kai" };

    /// <summary>
    /// Replaced by each SetProfilePicSectionUi call. Entry i is bound to
    /// HorizontalScrollSnap.ChildObjects[i], so the scroll snap needs at least as many children as
    /// entries.
    /// </summary>
    private static List<ProfilesScrollData> _profileScrollDataList = new List<ProfilesScrollData>();

    [SerializeField]
    private HorizontalScrollSnap horizontalScrollSnap;

    private const int ACTIVE_CARD_INDEX = 0;

    private readonly Color32 INACTIVE_CARD_BORDER_COLOR = new Color32(94, 97, 205, 255);
    private const float SCROLL_SNAP_POS_Y = -337f;

    private const float PIVOT_MID = 0.5f;
    private const float PIVOT_ZERO = 0f;

    private const float PROFILE_PIC_UP_SCALE = 1.0f;
    private const float PROFILE_PIC_DOWN_SCALE = 0.85f;

    /// <summary>
    /// Horizontal distance from the scroll snap's position within which a card counts as centred
    /// and gets full scale.
    /// </summary>
    private const int DIFF_THRESHOLD = 128;

    private bool scrollInitialised = false;
    private EditProfilePopupProfileImage playerProfileImage = null;
    private Sprite uploadedPic = null;
    /// <summary>
    /// Makes the first UpdateScrollListSivze call set scales instantly instead of tweening them.
    /// </summary>
    private bool firstTimePopupOpened = true;

    /// <summary>
    /// Set by a device upload or a saved APP picture type; only then can selecting the upload card
    /// enable the change button.
    /// </summary>
    private bool explicitlyUploadedProfilePic = false;
    public static bool uploadedPhoto = false;

    /// <summary>
    /// Static, so RaiseOnSuccessfulProfilePicChosen reaches every instance that subscribed in
    /// Start; OnDestroy removes the handler so destroyed instances are not called.
    /// </summary>
    private static event System.Action<bool> OnSuccessfulProfilePicChosen;
    public static void RaiseOnSuccessfulProfilePicChosen(bool picUploadedFromDevice = false)
    {
        if(OnSuccessfulProfilePicChosen != null)
            OnSuccessfulProfilePicChosen(picUploadedFromDevice);
    }

    public static Game.ProfilePicType profilePicType = Game.ProfilePicType.NONE;
    private static Sprite fbImage = null;
    private void Start()
    {
        OnSuccessfulProfilePicChosen += OnPhotoUploaded;
        horizontalScrollSnap.OnSelectionChangeEndEvent.AddListener(OnSelectionEnd);
    }

    private void OnDestroy()
    {
        OnSuccessfulProfilePicChosen -= OnPhotoUploaded;
    }

    /// <summary>
    /// A negative snappedIndex skips all card updates, but the swipe is still tracked.
    /// </summary>
    public void OnSelectionEnd(int snappedIndex)
    {
        bool isAvatarSelected = false;
        bool isCardTappable = true;
        bool isAlreadyChosen = false;

        if (snappedIndex >= 0)
        {
            var selectedProfileData = _profileScrollDataList[snappedIndex];

            // The upload card counts as a selection only when a photo is held. It is then marked
            // untappable, so an empty name is sent with the button state.
            if(selectedProfileData.ProfilePicName == EditProfilePopupV2.UPLOAD_PROFILE_PIC_CARD_NAME)
            {
                if (uploadedPhoto && uploadedPic != null)
                {
                    selectedProfileData.ProfilePicSprite = uploadedPic;
                    isAvatarSelected = true;
                    isCardTappable = false;
                }
            }
            else
            {
                // Snapping back to the avatar that is already saved keeps the change button
                // disabled.
                if (Game.GameInstance.ProfilePicChosenFromProfilePopup == selectedProfileData.ProfilePicName)
                {
                    isAlreadyChosen = true;
                }
                isAvatarSelected = true;
            }

            selectedProfileData.SetupActiveCard();

            // Every other card is made inactive; the upload card among them gets the photo first,
            // so it redraws with it.
            for (int i = 0; i < _profileScrollDataList.Count; i++)
            {
                if (i != snappedIndex)
                {
                    var profileScrollData = _profileScrollDataList[i];
                    if(profileScrollData.ProfilePicName == EditProfilePopupV2.UPLOAD_PROFILE_PIC_CARD_NAME)
                    {
                        if (uploadedPhoto && uploadedPic != null)
                        {
                            profileScrollData.ProfilePicSprite = uploadedPic;
                        }
                    }
                    profileScrollData.SetupInactiveCard();
                }
            }

            // Example: saved avatar "Bean" and the player snaps to "Sum" gives (true, "Sum").
            // Snapping to the upload card with no photo gives (false, that card's name).
            if(selectedProfileData.ProfilePicName == EditProfilePopupV2.UPLOAD_PROFILE_PIC_CARD_NAME)
            {
                EditProfileDummyPopup.RaiseOnChangeProfileButtonState(isAvatarSelected && explicitlyUploadedProfilePic, isCardTappable ? selectedProfileData.ProfilePicName : "");   
            }
            else
            {
                EditProfileDummyPopup.RaiseOnChangeProfileButtonState(isAvatarSelected && !isAlreadyChosen, isCardTappable ? selectedProfileData.ProfilePicName : "");
            }
        }

        // Sent on every snap end, whatever the index.
        Track.TrackCounter(
            "dialog",
            "",
            "",
            "edit_profile",
            "swipe_avatar",
            ""
        );
    }

    /// <summary>
    /// Example: saved "Bear" gives Bear, Bean, Sum, Snow, Kai, upload card. An empty or unknown
    /// saved name gives upload card, Bean, Sum, Bear, Snow, Kai. Either way there are six cards.
    /// </summary>
    public void SetProfilePicSectionUi()
    {
        string profilePicChosen = Game.GameInstance.ProfilePicChosenFromProfilePopup;
        _profileSpriteNames = new List<string>(){ "Bean", "Sum", "Bear", "Snow", "Kai" };
        if(!string.IsNullOrEmpty(profilePicChosen))
        {
            // _profileSpriteNames is reset above, so each call builds the order from the default
            // list with a single upload card.
            if (_profileSpriteNames.Contains(profilePicChosen))
            {
                _profileSpriteNames.Remove(profilePicChosen);

                _profileSpriteNames.Add(UPLOAD_PROFILE_PIC_CARD_NAME);
                //show user profile pic at 1st position
                _profileSpriteNames.Insert(0, profilePicChosen);
            }
            else
            {
                _profileSpriteNames.Insert(0, UPLOAD_PROFILE_PIC_CARD_NAME);
            }
        }
        else
        {
            _profileSpriteNames.Insert(0, UPLOAD_PROFILE_PIC_CARD_NAME);
        }
        
        var sc = new List<ProfilesScrollData>();
        for (int i = 0; i < _profileSpriteNames.Count; i++)
        {
            var spriteName = _profileSpriteNames[i];

            var obj = new ProfilesScrollData();
            
            // The upload card has no sprite here; it takes uploadedPic further down.
            if (spriteName != UPLOAD_PROFILE_PIC_CARD_NAME)
            {
                obj.ProfilePicSprite = ImageDataSet.imageDataSet.GetSpriteFromProfileSpriteMap(spriteName);
            }

            obj.ProfilePicName = spriteName;
            obj.ProfileImageBorderColor = INACTIVE_CARD_BORDER_COLOR;
            obj.ProfileImageBgColor = GuestProfile.GetBackgroundColorForSpriteName(spriteName);

            sc.Add(obj);
        }
        _profileScrollDataList = sc;

        for(var i = 0; i < _profileSpriteNames.Count; i++)
        {
            var obj = sc[i];
            // The card at list index i drives the scroll snap child at the same index.
            var pfi = horizontalScrollSnap.ChildObjects[i].GetComponent<EditProfilePopupProfileImage>();

            obj.ProfileImage = pfi;
            if(obj.ProfilePicName == EditProfilePopupV2.UPLOAD_PROFILE_PIC_CARD_NAME)
            {
                // Kept so the download coroutine, SetPlayerLocalPic and OnPhotoUploaded can draw
                // onto the upload card.
                playerProfileImage = pfi;

                //FB player pic
                if (Util.IsFbLoggedIn())
                {
                    // When logged in, FACEBOOK downloads the picture and CUSTOM uses the stored
                    // sprite. APP reads the local custom image and falls back to the Facebook
                    // download if none was found.
                    if (Game.GameInstance.ProfilePicTypeSet == Game.ProfilePicType.FACEBOOK)
                    {
                        StartCoroutine(DownloadAndLoadImage());
                    }
                    else if (Game.GameInstance.ProfilePicTypeSet == Game.ProfilePicType.CUSTOM)
                    {
                        SetPlayerLocalPic();
                    }
                    else if (Game.GameInstance.ProfilePicTypeSet == Game.ProfilePicType.APP)
                    {
                        explicitlyUploadedProfilePic = true;
                        OnPhotoUploaded();
                        if(uploadedPic == null)
                        {
                            StartCoroutine(DownloadAndLoadImage());
                        }
                    }
                }
                else
                {
                    if (Game.GameInstance.ProfilePicTypeSet == Game.ProfilePicType.CUSTOM)
                    {
                        SetPlayerLocalPic();
                    }
                    else if (Game.GameInstance.ProfilePicTypeSet == Game.ProfilePicType.APP) //use previously set pic - app pic or custom pic
                    {
                        explicitlyUploadedProfilePic = true;
                        OnPhotoUploaded();
                    }
                }

                // Applies a photo found synchronously above, or one held from an earlier call. A
                // download started above reaches the card later through SetPlayerProfileObj.
                if (uploadedPhoto && uploadedPic != null)
                {
                    obj.ProfilePicSprite = uploadedPic;
                }
            }

            //do this to apply data changes
            if (obj == sc[0])
                obj.SetupActiveCard();
            else
                obj.SetupInactiveCard();
        }
        var horiRt = horizontalScrollSnap.gameObject.GetComponent<RectTransform>();

        // Resets the scroll snap's vertical placement each time the section is rebuilt.
        horiRt.localPosition = new Vector3(0, SCROLL_SNAP_POS_Y);
    }

    /// <summary>
    /// Uses the static cached Facebook sprite when one exists. Otherwise it requests the picture
    /// from a URL built from the profile's FbId and gives up on an empty URL.
    /// </summary>
    IEnumerator DownloadAndLoadImage()
    {
        var pd = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false);

        if (fbImage != null)
        {
            // Without a bound upload card the shared state is left unchanged.
            if(playerProfileImage == null)
            {
                yield break;
            }

            uploadedPhoto = true;
            uploadedPic = fbImage;
            profilePicType = Game.ProfilePicType.FACEBOOK;
            playerProfileImage.SetPlayerProfileObj(fbImage, pd);
        }
        else
        {
            var url = Util.GetFbImageURL(pd.FbId);
            if(string.IsNullOrEmpty(url))
            {
                yield break;
            }

            // The request is disposed when the block ends, after the response has been handled.
            using (UnityWebRequest webRequest = new UnityWebRequest(url))
            {
                // The argument asks for a readable texture.
                DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
                webRequest.downloadHandler = texDl;
                yield return webRequest.SendWebRequest();
                Sprite playerSprite = null;
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    PSGameUtil.LoggerError("ProfilesScroll", "DownloadAndLoadImage", "Error while downloading the image for url " + url);
                }
                else
                {
                    Texture2D webTexture = texDl.texture;
                    // The sprite covers the whole texture with a centred pivot.
                    playerSprite = Sprite.Create(webTexture, new Rect(0, 0, webTexture.width, webTexture.height), new Vector2(0.5f, 0.5f));
                }
                // Checked again after the wait, since the request spans frames.
                if (playerProfileImage == null)
                {
                    yield break;
                }
                // Cached statically so later calls skip the download.
                fbImage = playerSprite;
                uploadedPhoto = true;
                uploadedPic = playerSprite;
                profilePicType = Game.ProfilePicType.FACEBOOK;
                playerProfileImage.SetPlayerProfileObj(playerSprite, pd);
            }
        }
    }

    /// <summary>
    /// Looks up a sprite stored under the player's SyncId. It relies on playerProfileImage having
    /// been bound in SetProfilePicSectionUi.
    /// </summary>
    private void SetPlayerLocalPic()
    {
        //use pic stored in the sprite dataset
        Sprite photo = ImageDataSet.imageDataSet.GetSpriteFromRefIdSpriteMap(UserWrapper.Instance.SyncId);
        if (photo != null)
        {
            uploadedPhoto = true;
            uploadedPic = photo;
            profilePicType = Game.ProfilePicType.CUSTOM;
            playerProfileImage.SetPlayerProfileObj(photo, ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false));
        }
        else
        {
            // Only uploadedPic is cleared; uploadedPhoto keeps its previous value.
            uploadedPic = null;
        }
    }

    // Custom pic can be set when uploading pic
    private void OnPhotoUploaded(bool picUploadedFromDevice = false)
    {
        // Once set by a device upload, the flag stays true for this instance.
        if(picUploadedFromDevice)
        {
            explicitlyUploadedProfilePic = true;
        }

        Sprite photo = ImageDownloader.instance.GetLocalCustomImage("mypic.jpeg", false);
        if (photo != null)
        {
            // Before SetProfilePicSectionUi binds the upload card, a found photo is ignored and no
            // state changes.
            if (playerProfileImage != null)
            {
                uploadedPhoto = true;
                uploadedPic = photo;
                profilePicType = Game.ProfilePicType.CUSTOM;
                // Enables the button only for an explicit upload; the empty name matches the
                // untappable upload card.
                EditProfileDummyPopup.RaiseOnChangeProfileButtonState(explicitlyUploadedProfilePic, "");
                playerProfileImage.SetPlayerProfileObj(uploadedPic, ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false));
            }
        }
        else
        {
            uploadedPic = null;
        }
    }

    /// <summary>
    /// Resets pivots, then compares each card's horizontal position with the scroll snap's. Cards
    /// within DIFF_THRESHOLD get scale 1.0 and others 0.85: set directly on the first call and
    /// tweened over 0.5 seconds afterwards.
    /// </summary>
    public void UpdateScrollListSivze()
    {
        bool isFirstTime = firstTimePopupOpened;
        for(int i = 0; i < _profileScrollDataList.Count; i++)
        {
            var pfi = horizontalScrollSnap.ChildObjects[i].GetComponent<EditProfilePopupProfileImage>();
            var profileImgRt = pfi.gameObject.GetComponent<RectTransform>();
            profileImgRt.pivot = new Vector2(PIVOT_MID, PIVOT_MID);

            var horiRt = horizontalScrollSnap.gameObject.GetComponent<RectTransform>();
            horiRt.pivot = new Vector2(PIVOT_ZERO, PIVOT_MID);

            float diff = Mathf.Abs(pfi.transform.position.x - horizontalScrollSnap.transform.position.x);
            
            if(!isFirstTime)
            {
                if (diff >= PIVOT_ZERO && diff <= DIFF_THRESHOLD)
                {
                    profileImgRt.DOScale(PROFILE_PIC_UP_SCALE, 0.5f);
                }
                else
                {
                    profileImgRt.DOScale(PROFILE_PIC_DOWN_SCALE, 0.5f);
                }
            }
            else
            {
                if (diff >= PIVOT_ZERO && diff <= DIFF_THRESHOLD)
                {
                    profileImgRt.localScale = new Vector3(PROFILE_PIC_UP_SCALE, PROFILE_PIC_UP_SCALE, PROFILE_PIC_UP_SCALE);
                }
                else
                {
                    profileImgRt.localScale = new Vector3(PROFILE_PIC_DOWN_SCALE, PROFILE_PIC_DOWN_SCALE, PROFILE_PIC_UP_SCALE);
                }
            }
        }

        // Every later call animates the scale.
        if (firstTimePopupOpened) firstTimePopupOpened = false;
    }
}

/// <summary>
/// Holds one card's display state. Setup pushes it into the bound EditProfilePopupProfileImage, and
/// the active and inactive setups change the border colour and tappability before pushing.
/// </summary>
public class ProfilesScrollData
{
    public string ProfilePicName = null;
    public bool IsCardTappable = false;
    public Sprite ProfilePicSprite = null;
    public Color32 ProfileImageBorderColor = new Color32(0, 0, 0, 0);
    public Color32 ProfileImageBgColor = new Color32(0, 0, 0, 0);
    public EditProfilePopupProfileImage ProfileImage = null;

    private readonly Color32 INACTIVE_CARD_BORDER_COLOR = new Color32(94, 97, 205, 255);
    private readonly Color32 ACTIVE_CARD_BORDER_COLOR = new Color32(255, 255, 255, 100);
    private readonly Color32 ACTIVE_CARD_BORDER_COLOR_WHITE = new Color32(255, 255, 255, 255);

    public void Setup()
    {
        // An unbound card keeps its data without drawing anything.
        if (ProfileImage != null)
        {
            ProfileImage.Setup(this);
        }
    }

    public void SetupInactiveCard()
    {
        ProfileImageBorderColor = INACTIVE_CARD_BORDER_COLOR;
        IsCardTappable = false;

        Setup();
    }

    public void SetupActiveCard()
    {
        ProfileImageBorderColor = ACTIVE_CARD_BORDER_COLOR;

        // Requires a bound ProfileImage. The border tweens to opaque white over 0.3 seconds, while
        // the stored colour stays semi-transparent white.
        ProfileImage.Border.DOColor(ACTIVE_CARD_BORDER_COLOR_WHITE, 0.3f).SetEase(Ease.Linear);
        IsCardTappable = true;

        Setup();
    }
}
