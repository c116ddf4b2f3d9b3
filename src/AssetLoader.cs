using System.IO;

public class AssetLoader : PSAssetLoader
{
	public static void Init()
	{
	}


	//This has to be the same for all projects
	public static UnityEngine.Object LoadAssetInternal(UnityEngine.Object obj, PSAssetLoader.AssetTypes assetType, string assetName, UnityEngine.AssetBundle assetBundle)
	{
		// Sprite, atlas and audio need a typed load; other types fall back to the untyped overload.
		if (assetType == PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE)
		{
			obj = assetBundle.LoadAsset<UnityEngine.Sprite>(assetName);
		}
		else if (assetType == PSAssetLoader.AssetTypes.ASSET_TYPE_ATLAS)
		{
			obj = assetBundle.LoadAsset<UnityEngine.U2D.SpriteAtlas>(assetName);
		}
		else if (assetType == PSAssetLoader.AssetTypes.ASSET_TYPE_AUDIO_CLIP)
		{
			obj = assetBundle.LoadAsset<UnityEngine.AudioClip>(assetName);
		}
		else
		{
			obj = assetBundle.LoadAsset(assetName);
		}

		return obj;
	}


	//This will be project specific
	public static UnityEngine.AssetBundle LoadAssetBundle(string assetBundleName)
	{
		// Loads synchronously from StreamingAssets; returns null if the file is missing.
		UnityEngine.AssetBundle loadedAsset = UnityEngine.AssetBundle.LoadFromFile(Path.Combine(UnityEngine.Application.streamingAssetsPath, assetBundleName));
		PSGameUtil.LoggerUtil("AssetLoader","Loading Asset Bundle on Demand is: " + assetBundleName);
		return loadedAsset;
	}

}
