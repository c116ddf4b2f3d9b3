/*
 * Turns bundle references into loaded assets, opening each named bundle from streaming assets once
 * and caching it in a lazily created singleton's dictionary. Sprite requests may first try an SD
 * bundle or an atlas lookup, and any null result falls back to a plain load by bundle and asset
 * name. Every bundle request raises OnAssetBundleLoaded, whether the bundle came from the cache or
 * the file.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace ZallaVan
{
    public partial class ObsaRioAssetLoader
    {
        static ObsaRioAssetLoader _instance;
        /// <summary>
        /// When true, sprites are first sought in bundle name plus "sd" under asset name plus
        /// "_SD", e.g. "ui"/"icon" becomes "uisd"/"icon_SD".
        /// </summary>
        public static bool UseSDSprites = false;

        /// <summary>
        /// Keyed by bundle name and created on the first GetBundle; values may be null.
        /// </summary>
        public Dictionary<string, AssetBundle> _assetBundles;

        public static ObsaRioAssetLoader Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ObsaRioAssetLoader();
                return _instance;
            }
        }

        /// <summary>
        /// Receives the bundle name on every GetBundle call, not only on the first load.
        /// </summary>
        public static Action<string> OnAssetBundleLoaded;

        public static void RaiseOnAssetBundleLoaded(string param)
        {
            OnAssetBundleLoaded?.Invoke(param);
        }

        public static T LoadAssetFromBundle<T>(AssetBundleReference<T> assetBundleObjectReference) where T : UnityEngine.Object
        {
            T assetA = null;
            string bundleName = assetBundleObjectReference.BundleName;
            string assetName = assetBundleObjectReference.AssetName;

            // Only Sprite takes the SD or atlas route; other types go straight to the plain load.
            if (typeof(T) == typeof(Sprite))
            {
                if (UseSDSprites)
                {
                    assetA = LoadAsset<T>(bundleName + "sd", assetBundleObjectReference.AssetName + "_SD");
                }
                //not sd sprites
                else if (!string.IsNullOrEmpty(assetBundleObjectReference.SpriteAtlasName))
                {
                    assetA = LoadSpriteFromAtlas<T>(assetBundleObjectReference);
                }
            }

            
            // Also catches an SD or atlas lookup that returned null.
            if (assetA == null)
            {
                assetA = LoadAsset<T>(bundleName, assetName);
            }

            return assetA;
        }

        public static T LoadAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            var ab = Instance.GetBundle(assetBundleName);
            // A missing bundle gives a null asset rather than an exception.
            return ab != null ? ab.LoadAsset<T>(assetName) : null;
        }

        AssetBundle GetBundle(string assetBundleName)
        {
            if (_assetBundles == null)
            {
                _assetBundles = new Dictionary<string, AssetBundle>();
            }
            // Cached entries, null ones included, are returned without touching the file again.
            if (_assetBundles.ContainsKey(assetBundleName))
            {
                RaiseOnAssetBundleLoaded(assetBundleName);
                return _assetBundles[assetBundleName];
            }

            // A failed LoadFromFile returns null, and that null is cached, so later calls for this
            // name yield no asset from LoadAsset.
            var result = LoadAssetBundle(assetBundleName);
            RaiseOnAssetBundleLoaded(assetBundleName);
            _assetBundles.Add(assetBundleName, result);
            return result;
        }

        private static AssetBundle LoadAssetBundle(string assetBundleName)
        {
            // Resolves the bundle name under streamingAssetsPath, e.g. "ui" becomes that folder
            // plus "/ui".
            return AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, assetBundleName));
        }
    }
}
