using UnityEngine;
using UnityEngine.U2D;

namespace ZallaVan
{
    public partial class ObsaRioAssetLoader
    {
        /// <summary>
        /// Loads the sprite atlas named by the reference from its bundle and takes the sprite with
        /// the reference's asset name out of it; null when the asset is not a sprite or the atlas
        /// has no such sprite, so the caller falls back to the plain bundle asset.
        /// </summary>
        public static T LoadSpriteFromAtlas<T>(AssetBundleReference<T> assetBundleObjectReference) where T : UnityEngine.Object
        {
            if (typeof(T) != typeof(Sprite))
            {
                return null;
            }

            var bundle = Instance.GetBundle(assetBundleObjectReference.BundleName);
            if (bundle == null)
            {
                return null;
            }

            var atlas = bundle.LoadAsset<SpriteAtlas>(assetBundleObjectReference.SpriteAtlasName);
            if (atlas == null)
            {
                return null;
            }

            return atlas.GetSprite(assetBundleObjectReference.AssetName) as T;
        }
    }
}
