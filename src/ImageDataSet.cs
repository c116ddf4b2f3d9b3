/*
 * Keeps base64 image data for profile pictures by ref id and for game icons by key, saved as two
 * content files chosen by index: index 1 holds the icons and any other index holds the profile
 * pictures. Alongside them it keeps session-only sprite caches, which are never saved, and loads
 * the guest profile atlas on demand to resolve guest pictures by sprite name. Any change to either
 * base64 dictionary requests a save through PSGameUtil; changes to the sprite caches do not.
 * Setting the user's own picture clears their stored image, reports the new type to Game and
 * updates their ProfileData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// Profile pictures and quest game icons: base64 image data saved in imageData.dat (by ref id)
/// and gameIconData.dat (by icon key), plus the sprites already built from them this session.
/// Guest pictures come from the guest profile atlas by name.
/// </summary>
public class ImageDataSet : BaseGameDataManager
{
    public static ImageDataSet imageDataSet;

    /// <summary>
    /// SaveContent and RestoreContent treat only this index as game icons; every other index means
    /// profile pictures.
    /// </summary>
    private const int GAME_ICON_DATA_INDEX = 1;
    private const string GUEST_PROFILE_ATLAS = "GuestProfileAtlas";

    private Dictionary<string, string> _imageDictionary = new Dictionary<string, string>();
    private Dictionary<string, string> _gameIconDictionary = new Dictionary<string, string>();
    private readonly Dictionary<string, Sprite> _refIdSpriteMap = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> _gameIconSpriteMap = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> _profileSpriteMap = new Dictionary<string, Sprite>();
    private SpriteAtlas _guestProfileAtlas;

    public ImageDataSet(long syncDuration) : base(syncDuration)
    {
        // Subclasses keep their own static instance.
        if (GetType() == typeof(ImageDataSet))
        {
            imageDataSet = this;
        }
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type);
    }

    // Nothing to fetch from the server: the login sync completes at once.
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }

    public override JSONObject SaveContent(int index)
    {
        JSONObject obj = new JSONObject();
        // Index 1 writes the icon dictionary, while index 0 or 2 writes the profile one; each
        // entry becomes a string field keyed by ref id or icon key.
        Dictionary<string, string> images = index == GAME_ICON_DATA_INDEX ? _gameIconDictionary : _imageDictionary;
        foreach (KeyValuePair<string, string> image in images)
        {
            obj.AddField(image.Key, image.Value);
        }
        return obj;
    }

    public override void RestoreContent(JSONObject obj, int index)
    {
        // A null or keyless object leaves the current dictionary as it is; otherwise the restored
        // dictionary replaces it entirely instead of being merged in.
        if (!PSUtil.IsJsonObjectNull(obj) && obj.keys != null)
        {
            Dictionary<string, string> images = new Dictionary<string, string>();
            for (int i = 0; i < obj.keys.Count; i++)
            {
                // keys and list are parallel, so the i-th key pairs with the i-th value, and a
                // repeated key keeps its last value.
                images[obj.keys[i]] = obj.list[i].str;
            }
            if (index == GAME_ICON_DATA_INDEX)
            {
                _gameIconDictionary = images;
            }
            else
            {
                _imageDictionary = images;
            }
        }
        // The base call runs even for null input, so the base class's restore step happens either
        // way.
        base.RestoreContent(obj, index);
    }

    /// <summary>
    /// Clears both dictionaries and two of the sprite caches but keeps the guest sprite cache and
    /// the atlas, then returns an empty object as the reset content.
    /// </summary>
    public override JSONObject ResetContent()
    {
        _imageDictionary.Clear();
        _gameIconDictionary.Clear();
        _refIdSpriteMap.Clear();
        _gameIconSpriteMap.Clear();
        return new JSONObject();
    }

    #region Profile pictures

    public void AddImage(string refId, string base64String)
    {
        if (string.IsNullOrEmpty(refId) || string.IsNullOrEmpty(base64String))
            return;
        _imageDictionary[refId] = base64String;
        // Every add requests a save, even when it overwrites an entry with the same data.
        PSGameUtil.RequestSaveContent(this);
    }

    public bool DoesImageExistsInImageDictionary(string refId)
    {
        return !string.IsNullOrEmpty(refId) && _imageDictionary.ContainsKey(refId);
    }

    public string GetBase64StringData(string refId)
    {
        string base64String;
        // A missing or null ref id gives an empty string, not null.
        return refId != null && _imageDictionary.TryGetValue(refId, out base64String) ? base64String : string.Empty;
    }

    public void StoreImageInRefIdSpriteMap(string refId, Sprite sprite)
    {
        if (string.IsNullOrEmpty(refId) || sprite == null)
            return;
        _refIdSpriteMap[refId] = sprite;
    }

    public bool DoesImageExistsInRefIdSpriteMap(string refId)
    {
        // The != null check uses Unity's overloaded comparison, so a sprite destroyed after being
        // cached counts as absent.
        return !string.IsNullOrEmpty(refId) && _refIdSpriteMap.ContainsKey(refId) && _refIdSpriteMap[refId] != null;
    }

    public Sprite GetSpriteFromRefIdSpriteMap(string refId)
    {
        Sprite sprite;
        return refId != null && _refIdSpriteMap.TryGetValue(refId, out sprite) ? sprite : null;
    }

    public void CleanUpImageFromSpriteMapAndDictionary(string refId)
    {
        if (string.IsNullOrEmpty(refId))
            return;
        _refIdSpriteMap.Remove(refId);
        // A save is requested only if base64 data was actually removed; dropping only a cached
        // sprite needs none.
        if (_imageDictionary.Remove(refId))
        {
            PSGameUtil.RequestSaveContent(this);
        }
    }

    public void CleanUpImageFromSpriteMapAndDictionary(List<string> refIds)
    {
        if (refIds == null)
            return;
        bool removed = false;
        foreach (string refId in refIds)
        {
            if (string.IsNullOrEmpty(refId))
                continue;
            _refIdSpriteMap.Remove(refId);
            // The |= collects whether any id was removed, so the whole list leads to at most one
            // save request.
            removed |= _imageDictionary.Remove(refId);
        }
        if (removed)
        {
            PSGameUtil.RequestSaveContent(this);
        }
    }

    /// <summary>
    /// Makes the user's Facebook picture their profile picture.
    /// </summary>
    public void ChooseFBProfilePicture()
    {
        SetOwnProfilePicture(Game.ProfilePicType.FACEBOOK);
    }

    /// <summary>
    /// Drops the user's picture; the profile shows no picture.
    /// </summary>
    public void RemoveUserProfilePicture()
    {
        SetOwnProfilePicture(Game.ProfilePicType.NONE);
    }

    /// <summary>
    /// The server refused the uploaded picture: it is removed and the user is told.
    /// </summary>
    public void InappropriatePhotoUploadFailed()
    {
        RemoveUserProfilePicture();
        GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Error, "Your profile photo was removed as it does not follow our guidelines.");
    }

    /// <summary>
    /// The steps run in order: clear the user's stored image and cached sprite, call
    /// Game.OnPhotoUploaded with an empty string and the new type, then set the type on the
    /// profile. Last, it raises the profile-changed event so that listeners see the update.
    /// </summary>
    private void SetOwnProfilePicture(Game.ProfilePicType type)
    {
        // Without a user or a game instance nothing changes, not even the caches.
        if (UserWrapper.Instance == null || Game.GameInstance == null)
            return;
        string syncId = UserWrapper.Instance.SyncId;
        CleanUpImageFromSpriteMapAndDictionary(syncId);
        Game.GameInstance.OnPhotoUploaded(string.Empty, type, true);
        if (ProfileManager.profileManager != null && !string.IsNullOrEmpty(syncId))
        {
            ProfileData profile = ProfileManager.profileManager.GetProfile(syncId);
            if (profile != null)
            {
                profile.ProfilePicTypeSet = type;
                GameEvents.RaiseOnProfileDataChanged(profile);
            }
        }
    }

    #endregion

    #region Guest pictures

    public bool IsProfileImageAtlasLoaded()
    {
        return _guestProfileAtlas != null;
    }

    public void LoadGuestProfileImageAtlas()
    {
        if (_guestProfileAtlas == null)
        {
            // Loaded once and then kept; if the load fails the field stays null, and each later
            // lookup tries again.
            _guestProfileAtlas = WordOnAssetLoader.LoadAsset(_guestProfileAtlas, PSAssetLoader.AssetTypes.ASSET_TYPE_ATLAS,
                GUEST_PROFILE_ATLAS, WordOnAssetLoader.ATLAS_BUNDLE) as SpriteAtlas;
        }
    }

    public Sprite GetSpriteFromProfileSpriteMap(string spriteName)
    {
        if (string.IsNullOrEmpty(spriteName))
            return null;
        Sprite sprite;
        // Cached sprites are checked first; a destroyed entry fails the != null check and falls
        // through to the atlas.
        if (_profileSpriteMap.TryGetValue(spriteName, out sprite) && sprite != null)
            return sprite;
        LoadGuestProfileImageAtlas();
        sprite = _guestProfileAtlas != null ? _guestProfileAtlas.GetSprite(spriteName) : null;
        if (sprite != null)
        {
            // Only sprites that were found are cached, so a name missing from the atlas is looked
            // up again on every call.
            _profileSpriteMap[spriteName] = sprite;
        }
        return sprite;
    }

    #endregion

    #region Game icons

    public void AddGameIconImage(string key, string base64String)
    {
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(base64String))
            return;
        // Same rules as AddImage: an empty key or empty data is ignored, and each add requests a
        // save.
        _gameIconDictionary[key] = base64String;
        PSGameUtil.RequestSaveContent(this);
    }

    public string GetBase64StringDataForGameIcon(string key)
    {
        string base64String;
        return key != null && _gameIconDictionary.TryGetValue(key, out base64String) ? base64String : string.Empty;
    }

    public void AddGameIconSprite(string key, Sprite sprite)
    {
        if (string.IsNullOrEmpty(key) || sprite == null)
            return;
        // Icon sprites live only for the session; ResetContent clears them.
        _gameIconSpriteMap[key] = sprite;
    }

    public Sprite GetGameIconFromSpriteMap(string key)
    {
        Sprite sprite;
        return key != null && _gameIconSpriteMap.TryGetValue(key, out sprite) ? sprite : null;
    }

    #endregion
}
