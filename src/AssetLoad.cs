/*
 * Loads one asset, chosen by serialized name, type and bundle, through WordOnAssetLoader and
 * caches it for the component. Each typed getter loads on first use and then casts the same cached
 * object.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class AssetLoad : MonoBehaviour
{
    [Space]
    [Header("ASSET PROPERTIES")]

    [SerializeField] private string _assetName;
    [SerializeField] private PSAssetLoader.AssetTypes _assetType;
    [SerializeField] private PSAssetLoader.Bundle _assetBundle;
    [SerializeField] private bool _loadAutomatically = false;

    /// <summary>
    /// Single cache shared by every getter; null means the next getter call loads.
    /// </summary>
    private Object _loadedAsset;
    
    public PSAssetLoader.Bundle Bundle { get => _assetBundle; set => _assetBundle = value; }
    public PSAssetLoader.AssetTypes AssetType { get => _assetType; set => _assetType = value; }
    public string AssetName { get => _assetName; set => _assetName = value; }

    private void OnEnable()
    {
        // Only sprite assets are applied on enable, and that needs an Image component on the same
        // GameObject.
        if (_loadAutomatically)
        {
            if (_assetType == PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE)
            {
                GetComponent<Image>().sprite = GetSprite();
            }
        }
    }

    private void LoadObj(bool cacheSprite = false)
    {
        // The current cached object goes in and the result replaces it; the bundle enum is passed
        // as its name string.
        _loadedAsset = WordOnAssetLoader.LoadAsset(_loadedAsset, _assetType, _assetName, _assetBundle.ToString(), cacheSprite);
    }

    public Sprite GetSprite(bool cacheSprite = false, bool forceLoad = false)
    {
        // forceLoad reloads even when something is cached; the other getters have no such option.
        if (_loadedAsset == null || forceLoad)
        {
            LoadObj(cacheSprite);
        }

        return (Sprite)_loadedAsset;
    }

    public SpriteAtlas GetAtlas()
    {
        if (_loadedAsset == null)
        {
            LoadObj();
        }

        return (SpriteAtlas)_loadedAsset;
    }

    public GameObject GetGameObject()
    {
        if (_loadedAsset == null)
        {
            LoadObj();
        }

        return (GameObject)_loadedAsset;
    }

    public ScriptableObject GetScriptableObject()
    {
        if (_loadedAsset == null)
        {
            LoadObj();
        }

        return (ScriptableObject)_loadedAsset;
    }
}
