/*
 * Store catalogue asset holding coin packs, a single special pack, per-tier special packs and
 * no-ads packs. The two no-ads lookups, type to product id and product id to package, are built
 * together from noAdsPackages on the first read of either property. After that they are kept and
 * not rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store catalogue: coin packs, the default starter pack, the packs of each special tier and
/// the no-ads packs.
/// </summary>
public class IAPScriptableObject : ScriptableObject
{
    /// <summary>
    /// Coin balance cap; purchases and grants that would pass it are refused or clamped.
    /// </summary>
    public const int DEFAULT_COIN_MAX_VALUE = 9999999;

    public List<IAPPackage> coinPackages;
    public IAPPackage specialIapPackage;
    public List<TieredPackage> specialTieredPackages;
    public List<NoAdsPackage> noAdsPackages;

    [Serializable]
    public class TieredPackage
    {
        public SpecialIAPPackageTiers tier;
        public IAPPackage package;
    }

    [Serializable]
    public class NoAdsPackage
    {
        public NoAdsPackageType type;
        public IAPPackage package;
    }

    /// <summary>
    /// Built lazily and never rebuilt, so changes to noAdsPackages after the first read do not show
    /// in these lookups.
    /// </summary>
    private Dictionary<NoAdsPackageType, string> _noAdsPackagesTypeToProductIdMapping;
    private Dictionary<string, IAPPackage> _noAdsPackagesProductIdMapping;

    public Dictionary<NoAdsPackageType, string> NoAdsPackagesTypeToProductIdMapping
    {
        get
        {
            if (_noAdsPackagesTypeToProductIdMapping == null)
            {
                FillNoAdsMappings();
            }
            return _noAdsPackagesTypeToProductIdMapping;
        }
    }

    public Dictionary<string, IAPPackage> NoAdsPackagesProductIdMapping
    {
        get
        {
            if (_noAdsPackagesProductIdMapping == null)
            {
                FillNoAdsMappings();
            }
            return _noAdsPackagesProductIdMapping;
        }
    }

    private void FillNoAdsMappings()
    {
        _noAdsPackagesTypeToProductIdMapping = new Dictionary<NoAdsPackageType, string>();
        _noAdsPackagesProductIdMapping = new Dictionary<string, IAPPackage>();
        // With no list, both maps stay empty rather than null, so the getters don't rebuild them
        // on every read.
        if (noAdsPackages == null)
            return;
        foreach (NoAdsPackage noAdsPackage in noAdsPackages)
        {
            // Entries with no package or no product id are left out of both maps; with duplicate
            // types or product ids, the later entry wins.
            if (noAdsPackage == null || noAdsPackage.package == null || string.IsNullOrEmpty(noAdsPackage.package.productId))
                continue;
            _noAdsPackagesTypeToProductIdMapping[noAdsPackage.type] = noAdsPackage.package.productId;
            _noAdsPackagesProductIdMapping[noAdsPackage.package.productId] = noAdsPackage.package;
        }
    }
}
