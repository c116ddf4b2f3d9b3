using UnityEngine;

/// <summary>
/// Base of the game's asset loaders: the kinds of asset a load asks for, the bundles named by
/// AssetLoad components, and the content assets shared by the whole game.
/// </summary>
public class PSAssetLoader : MonoBehaviour
{
    public enum AssetTypes
    {
        ASSET_TYPE_SPRITE,
        ASSET_TYPE_GAMEOBJECT,
        ASSET_TYPE_SCRIPTABLEOBJECT,
        ASSET_TYPE_ATLAS,
        ASSET_TYPE_AUDIO_CLIP,
        ASSET_TYPE_FONT,
    }

    /// <summary>
    /// Bundle names; a value's name is the bundle's file name under StreamingAssets.
    /// </summary>
    public enum Bundle
    {
        commonbg,
        gs_solo,
    }

    public const string PS_CONTENT_BUNDLE = "content";
    public const string DBH_RACK_LIST_OBJECT_NAME = "DbhRackListScriptableObject";
    public const string MINI_STORE_OBJECT_NAME = "MiniStoreScriptableObject";
    public const string WOTD_CONTROL_OBJECT_NAME = "WotdControlScriptableObject";
    public const string WOTD_VARIANT_OBJECT_NAME = "WotdVariantScriptableObject";

    private DbhRackListScriptableObject _dbhRackListScriptableObject;
    private MiniStoreScriptableObject _miniStoreScriptableObject;
    private WotdScriptableObject _wotdControlScriptableObject;
    private WotdScriptableObject _wotdVariantScriptableObject;

    public DbhRackListScriptableObject DbhRackListScriptableObject
    {
        get
        {
            if (_dbhRackListScriptableObject == null)
                _dbhRackListScriptableObject = LoadContentAsset<DbhRackListScriptableObject>(DBH_RACK_LIST_OBJECT_NAME);
            return _dbhRackListScriptableObject;
        }
    }

    public MiniStoreScriptableObject MiniStoreScriptableObject
    {
        get
        {
            if (_miniStoreScriptableObject == null)
                _miniStoreScriptableObject = LoadContentAsset<MiniStoreScriptableObject>(MINI_STORE_OBJECT_NAME);
            return _miniStoreScriptableObject;
        }
    }

    public WotdScriptableObject WotdControlScritpableObject
    {
        get
        {
            if (_wotdControlScriptableObject == null)
                _wotdControlScriptableObject = LoadContentAsset<WotdScriptableObject>(WOTD_CONTROL_OBJECT_NAME);
            return _wotdControlScriptableObject;
        }
    }

    public WotdScriptableObject WotdVariantScritpableObject
    {
        get
        {
            if (_wotdVariantScriptableObject == null)
                _wotdVariantScriptableObject = LoadContentAsset<WotdScriptableObject>(WOTD_VARIANT_OBJECT_NAME);
            return _wotdVariantScriptableObject;
        }
    }

    /// <summary>
    /// Loads the named asset from the content bundle, as WordOnAssetLoader loads the game's other
    /// content assets.
    /// </summary>
    protected static T LoadContentAsset<T>(string assetName) where T : Object
    {
        return WordOnAssetLoader.LoadAsset(null, AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, assetName, PS_CONTENT_BUNDLE) as T;
    }
}
