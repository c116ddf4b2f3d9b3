/*
 * Typed bundle reference whose GetAsset passes itself to the loader to get a T.
 */
using System;
using UnityEngine;

namespace ZallaVan
{
    [Serializable]
    public class AssetBundleReference<T> : AssetBundleObjectRefBase where T : UnityEngine.Object
    {
        public T GetAsset() => ObsaRioAssetLoader.LoadAssetFromBundle(this);
    }
}
