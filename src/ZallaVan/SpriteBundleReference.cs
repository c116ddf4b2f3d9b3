/*
 * Closed, serializable subclasses for sprites, game objects, audio clips, scriptable objects and
 * sprite atlases; only the Sprite type gets the loader's SD and atlas handling.
 */
using System;
using UnityEngine;

namespace ZallaVan
{
    [Serializable]
    public class SpriteBundleReference : AssetBundleReference<Sprite>
    {
    }

    [Serializable]
    public class GameObjectBundleReference : AssetBundleReference<GameObject>
    {
    }

    [Serializable]
    public class AudioClipBundleReference : AssetBundleReference<AudioClip>
    {
    }

    [Serializable]
    public class ScriptableObjectBundleReference : AssetBundleReference<ScriptableObject>
    {
    }

    [Serializable]
    public class AtlasBundleReference: AssetBundleReference<UnityEngine.U2D.SpriteAtlas>
    {
    }
}
