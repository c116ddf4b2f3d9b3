/*
 * Gives a static, lazily built lookup of inventory items by item ID, filled from the asset
 * instance that WordOnAssetLoader holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryScriptableObject : ScriptableObject
{
    [SerializeField]
    private List<InventoryItem> allInventoryItems;
    private static Dictionary<string, InventoryItem> _allInventoryItemsList;

    public static Dictionary<string, InventoryItem> AllInventoryItemsList
    {
        get
        {
            // The rebuild runs whenever the cache is null or empty, so an asset with no items is
            // re-scanned on every access.
            if (_allInventoryItemsList == null || _allInventoryItemsList.Count ==0)
            {
                _allInventoryItemsList = new Dictionary<string, InventoryItem> ();
                InventoryScriptableObject allInventoryListSo = WordOnAssetLoader.instance.InventoryScriptableObjectData;
                foreach (var item in allInventoryListSo.allInventoryItems)
                {
                    // If two items share an ID, the first one listed wins and later ones are
                    // skipped.
                    if(!_allInventoryItemsList.ContainsKey(item.ItemId))
                        _allInventoryItemsList.Add(item.ItemId, item);
                }
            }
            return _allInventoryItemsList;
        }
    }
}
