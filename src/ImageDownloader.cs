/*
 * Turns profile pictures into sprites for ProfileImage objects, checking in-memory caches before
 * downloading. LoadLocalImage wraps the lookup in a coroutine that ImageRunner either starts at
 * once or queues, and ImageQueue caps how many run together. A lookup tries the guest atlas, then
 * the refId sprite map, then the stored base64 dictionary. A miss starts a web download, and the
 * result is encoded back into both caches. A gallery pick event feeds
 * SaveUserProfileImageInSpriteMap, which caches the user's own picture and uploads it.
 */
using System.Collections;
using Match3;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ImageDownloader : MonoBehaviour {

    /// <summary>
    /// ImageRunner checks this cap: with 2, a third lookup requested while two are running waits in
    /// the queue.
    /// </summary>
    private const int MAX_ACTIVE_COROUTINE_ALLOWED = 2;
    private const string TAG = "ImageDownloader";
    /// <summary>
    /// Awake sets this, so the instance that woke most recently is the one reachable here.
    /// </summary>
    public static ImageDownloader instance;

    private ImageQueue obj; // Restricted handling of image downloading

    public void Awake()
    {
        instance = this;
        obj = new ImageQueue(MAX_ACTIVE_COROUTINE_ALLOWED);
        // OnDestroy removes this handler, so it stays attached to the static event until then.
        GameNativeCallbackHandler.OnUserImageSelectedFromGallery += OnImageSelectedFromGallery;
    }

    /// <summary>
    /// Load local image if exists else download it
    /// </summary>
    public void LoadLocalImage(ProfileImage profileImage, ProfileData pd)
    {
        if (pd == null || profileImage == null) {
           
            return;
        }
        IEnumerator runner = null;
        runner = LoadImageOnObject(profileImage,pd);

        // Goes through the throttle rather than StartCoroutine directly, so this lookup counts
        // against the active limit.
        ImageRunner(runner);
       
    }

    private IEnumerator LoadImageOnObject(ProfileImage profileImage, ProfileData pd) {
        if (profileImage == null || pd == null) {
            yield break;
        }
        Sprite playerSprite = GetImageDataFromMap(pd);
        if (playerSprite == null) {

            // The download runs as its own coroutine, so the throttled runner ends and frees its
            // slot right after starting it, not when the download completes.
            StartCoroutine(DownloadAndLoadImage(profileImage, pd));
        } else {
            // A guest atlas sprite is stored under the refId here for the first time; the other
            // hits came from that map or were already put into it.
            ImageDataSet.imageDataSet.StoreImageInRefIdSpriteMap(pd.RefId, playerSprite);
            profileImage.SetPlayerProfileObj(playerSprite, pd);
        }
    }

    /// <summary>
    /// Load the image data for a refId if present
    /// </summary>
    public Sprite GetImageDataFromMap(ProfileData pd) {

        string refId = pd.RefId;
        Sprite playerSprite = null;

        if (string.IsNullOrEmpty(refId))
            return playerSprite;

        // Order matters: an APP picture with a name always uses the guest atlas, even when a
        // sprite for the refId is cached; otherwise a ready sprite in the refId map wins over
        // decoding base64 data.
        try {

            if (pd.ProfilePicTypeSet == Game.ProfilePicType.APP && !string.IsNullOrEmpty(pd.ProfilePicName)) { // Profile pic for guest profiles
                if (!ImageDataSet.imageDataSet.IsProfileImageAtlasLoaded()) {
                    ImageDataSet.imageDataSet.LoadGuestProfileImageAtlas();
                }
                playerSprite = ImageDataSet.imageDataSet.GetSpriteFromProfileSpriteMap(pd.ProfilePicName);

            } else if (ImageDataSet.imageDataSet.DoesImageExistsInRefIdSpriteMap(refId)) { // RefIdSpriteMap - If image is already loaded then no need to regenerate image
                playerSprite = ImageDataSet.imageDataSet.GetSpriteFromRefIdSpriteMap(refId);
            } else if (ImageDataSet.imageDataSet.DoesImageExistsInImageDictionary(refId)) {

                // The decoded sprite is stored at once so later lookups hit the cheaper refId map.
                playerSprite = GetSpriteFromBase64String(ImageDataSet.imageDataSet.GetBase64StringData(refId));
                ImageDataSet.imageDataSet.StoreImageInRefIdSpriteMap(refId, playerSprite);
            }
        } catch (System.Exception ex) {
            // Any failure, such as malformed base64, is logged, and the method returns whatever
            // sprite was set, usually null.
            PSGameUtil.LogException(TAG, "GetImageDataFromMap", "Exception while getting image data for refId " + refId, ex);
        }

        return playerSprite;
    }

    private Sprite GetSpriteFromBase64String(string base64String) {
        Sprite playerSprite = null;
        var byteArray = System.Convert.FromBase64String(base64String);
        // LoadImage replaces this 128x128 size with the decoded image's own dimensions.
        Texture2D texture = new Texture2D(128, 128, TextureFormat.RGB565, false);
        texture.LoadImage(byteArray);

        // The sprite covers the whole texture with a centred pivot, the same shape used for
        // downloaded and file-loaded images.
        playerSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        return playerSprite;
    }

    public string GetURLForImage(ProfileData pd)
    {
        string fullUrl = string.Empty;
        // Only CUSTOM, or FACEBOOK with an FbId, yields a URL; any other type returns empty, and
        // DownloadAndLoadImage then stops without a request.
        if (pd.ProfilePicTypeSet == Game.ProfilePicType.NONE)
            return fullUrl;

        if (pd.ProfilePicTypeSet == Game.ProfilePicType.CUSTOM)
        {
            fullUrl = Util.GetS3ProfileImageURL(pd);
        }
        else if (pd.ProfilePicTypeSet == Game.ProfilePicType.FACEBOOK && !string.IsNullOrEmpty(pd.FbId))
        {
            fullUrl = Util.GetFbImageURL(pd.FbId);
        }
        return fullUrl;
    }

    /// <summary>
    /// To be used when downloading  a image
    /// </summary>
    private IEnumerator DownloadAndLoadImage(ProfileImage profileImage, ProfileData pd) {
        if (profileImage == null || pd == null) {
            yield break;
        }

        string url = GetURLForImage(pd);
        if (string.IsNullOrEmpty(url)) {
            yield break;
        }
        using (UnityWebRequest uwr = new UnityWebRequest(url)) {

            // The texture must be readable (true) because SaveImageLocally calls EncodeToJPG on
            // it.
            DownloadHandlerTexture downloadHandlerTexture = new DownloadHandlerTexture(true);
            uwr.downloadHandler = downloadHandlerTexture;
            yield return uwr.SendWebRequest();
            Sprite playerSprite = null;

            // On failure nothing is cached, and the ProfileImage below still gets a null sprite.
            if (uwr.isNetworkError || uwr.isHttpError) {
                PSGameUtil.LoggerError(TAG, "DownloadAndLoadImage", "Error while downloading the image for url " + url);
            } else {
                Texture2D texture = downloadHandlerTexture.texture;
                playerSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                SaveImageLocally(pd.RefId, texture, playerSprite);
            }

            if (profileImage != null) {
                profileImage.SetPlayerProfileObj(playerSprite, pd);
            }
        }
    }

    private void SaveImageLocally(string refId, Texture2D texture, Sprite playerSprite) {

        // Stores the picture two ways: as base64 JPG in the image dictionary, which
        // GetImageDataFromMap can decode later, and as the live sprite for direct reuse.
        byte[] bytes = texture.EncodeToJPG();
        string base64String = System.Convert.ToBase64String(bytes);
        ImageDataSet.imageDataSet.AddImage(refId, base64String);

        #region Save to refId map
        ImageDataSet.imageDataSet.StoreImageInRefIdSpriteMap(refId, playerSprite);
        #endregion

    }

    /// <summary>
    /// Save the user's profile image in sprite map and upload it to the server
    /// </summary>
    public void SaveUserProfileImageInSpriteMap(string profilePicFileName = "") {
        // With no SyncId, nothing is cached, uploaded or saved.
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId)) {
        
        } else {
            if (string.IsNullOrEmpty(profilePicFileName)) {
                profilePicFileName = "mypic.jpeg";
            }
            // This also caches the sprite under the user's SyncId through SaveImageLocally; a
            // missing or unreadable file ends the method before any upload.
            Sprite playerSprite = GetLocalCustomImage(profilePicFileName);
            if (playerSprite == null) {
                return;
            }
            ProfileManager.profileManager.AddPersonalProfileToQueue();
         
            ProfileData pd = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false);
            string profilePicPath = Game.GameInstance.GetProfilePicName();
            // Uploads profilePicFileName, the same file whose sprite was cached above.
            S3Uploader.UploadPhotoToServer(profilePicFileName, profilePicPath, Constants.S3_PROFILE_PIC_FOLDER, Game.GameInstance.OnPhotoUploaded, new object[] { false, Game.ProfilePicType.CUSTOM });
            // Asks for ImageDataSet, which now holds the new base64 entry, to be saved.
            PSGameUtil.RequestSaveContent(ImageDataSet.imageDataSet, false);
        }
    }

    /// <summary>
    /// Get the custom image from the specified file path and set it
    /// </summary>
    /// <param name="filename">File name of the image</param>
    public Sprite GetLocalCustomImage(string filename, bool saveImageInRefIdSpriteMap = true) {
        Texture2D texture = PSUtil.LoadImageFromFile(filename, false);
        if (texture == null) {
            return null;
        }

        Sprite playerSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (playerSprite == null) {
           
            return null;
        }

        // Pass false to get the sprite without touching the caches; the default stores it under
        // the current user's SyncId.
        if (saveImageInRefIdSpriteMap)
            SaveImageLocally(UserWrapper.Instance.SyncId,texture, playerSprite); // save the new image to ref id map

        return playerSprite;  
    }

    #region Image selection from gallery
    private void OnImageSelectedFromGallery(bool status, string fileName) {
        // A false status is ignored.
        if (!status) {
            return;
        }
        SaveUserProfileImageInSpriteMap(fileName);
    }
    #endregion
    
    /// <summary>
    /// Example with the cap at 2: the first two calls start at once, and the third is queued until
    /// one of them finishes.
    /// </summary>
    private void ImageRunner(IEnumerator coroutine) {

        if (coroutine == null) {
            return;
        }

        if (obj.currActive < obj.maxActive) {

            // StartCoroutine runs RunCoroutine up to its first yield at once, so currActive is
            // already raised before the next ImageRunner call checks it.
            StartCoroutine(RunCoroutine(coroutine));

        } else {

            obj.queue.Enqueue(coroutine);

        }
    }

    private IEnumerator RunCoroutine(IEnumerator coroutine) {
        obj.currActive++;
        // Steps the wrapped enumerator by hand and passes on each yielded value, so Unity still
        // honours its waits.
        while (coroutine.MoveNext()) {
            yield return coroutine.Current;
        }

        // The slot is released only after the wrapped coroutine completes, and it then goes to the
        // oldest queued item.
        obj.currActive--;
        if (obj.queue.Count > 0) {
            IEnumerator next = obj.queue.Dequeue();
            if (next != null) {
                // currActive is below the cap at this point, so ImageRunner starts the item
                // instead of queueing it again.
                ImageRunner(next);
            }
        }
    }

    private void OnDestroy() {
        GameNativeCallbackHandler.OnUserImageSelectedFromGallery -= OnImageSelectedFromGallery;
    }

}

/// <summary>
/// Holds the throttle state; ImageDownloader reads and changes these public fields directly.
/// </summary>
public class ImageQueue {
    public Queue<IEnumerator> queue;
    public int maxActive = 0;
    public int currActive = 0;

    public ImageQueue(int maxActive) {
        this.maxActive = maxActive;
        queue = new Queue<IEnumerator>();
    }
}
