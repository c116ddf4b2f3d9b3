/*
 * Serializable record, shown read-only in the inspector, naming an asset's GUID, bundle, asset
 * name and sprite atlas.
 */
using System;
using UnityEngine;

namespace ZallaVan
{
	[Serializable]
	public class AssetBundleObjectRefBase
	{
    [ReadOnly]
		public string AssetGuid;
    [ReadOnly]
		public string BundleName;
    [ReadOnly]
		public string AssetName;
    [ReadOnly]
		public string SpriteAtlasName;
	}
}
