/*
 * Holds the player's item counts and applies grants from the item catalogue. A single component,
 * created on demand through Instance, keeps the catalogue in AllItemsList and owned counts in
 * InventoryItemsList. GrantItem looks up an entry, fetches its runtime overrides and dispatches by
 * type. Consumables add to counts, Coins go through Economy, groups grant each member recursively,
 * and power-ups add directly. GetAllConsumableValues walks the same group tree to total consumable
 * amounts without granting them, and SaveContent and RestoreContent carry the counts through the
 * save JSON under "idata".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager Instance
    {
        get
        {
            // The getter depends on Awake assigning instance while AddMonoBehaviour adds the
            // component; otherwise it returns null.
            if (instance == null)
            {
                GameManager.Instance.AddMonoBehaviour<InventoryManager>();
            }
            return instance;
        }
    }

    static InventoryManager instance;

    public Dictionary<string, InventoryItem> AllItemsList;

    public Dictionary<string, int> InventoryItemsList;

    public const string INVENTORY_DATA = "idata";

    public void Awake()
    {
        instance = this;
        InventoryItemsList = new Dictionary<string, int>();
        // The catalogue dictionary is shared with InventoryScriptableObject, not copied.
        AllItemsList = InventoryScriptableObject.AllInventoryItemsList;
    }

    public bool IsItemAddedToInventory(string itemName)
    {
        if (InventoryItemsList.ContainsKey(itemName))
        {
            return true;
        }
        return false;
    }

    public InventoryItem GetInventoryItem(string itemName)
    {
        if (!AllItemsList.ContainsKey(itemName))
        {
            PSGameUtil.LoggerError(nameof(InventoryManager), "GetInventoryItem", "Item not present in master inventory sheet");
            return null;
        }

        return AllItemsList[itemName];
    }
 
    public Dictionary<string,int> GetAllConsumableValues(InventoryItem item, Dictionary<string ,int> consumablesData, Dictionary<string,int> overrideValue)
    {
        if (item == null || consumablesData == null)
        {
            PSGameUtil.LoggerError(nameof(InventoryManager), "GetAllConsumableValues", "Item is null");
            return consumablesData;
        }

        if (item.ItemType == InventoryItemType.GROUP)
        {
            for (int i = 0; i < item.GroupedItems.Count ; i ++)
            {
                InventoryItem subItem = item.GroupedItems[i];
                if (subItem.ItemType == InventoryItemType.CONSUMABLE)
                {
                    // An override for the sub-item's id replaces its grant value, whatever the
                    // group's own number is.
                    int value = overrideValue != null && overrideValue.ContainsKey(subItem.ItemId) ? overrideValue[subItem.ItemId] : item.GroupedItemsGrantValue[i];

                    if (consumablesData.ContainsKey(subItem.ItemId))
                    {
                        consumablesData[subItem.ItemId] = consumablesData[subItem.ItemId] + value;
                    }
                    else
                    {
                        consumablesData.Add(subItem.ItemId, value);
                    }
                }
                else
                {
                    // Nested groups add into the same dictionary: a group with Coins:100 and a
                    // sub-group holding Gems:5 yields Coins 100 and Gems 5, added onto any totals
                    // already present.
                    consumablesData = GetAllConsumableValues(item.GroupedItems[i], consumablesData,overrideValue);
                }
            }
        }
        return consumablesData;
    }

    public void GrantItem(string ItemId, int value)
    {
        if (!AllItemsList.ContainsKey(ItemId))
        {
            PSGameUtil.LoggerError(nameof(InventoryManager), "GrantItems", "itemId is not present in the list");
            return;
        }
       // Overrides come from the top-level item and are passed unchanged to every nested grant.
       var overrideValue = AllItemsList[ItemId].GetRuntimeOverrideValue();
      GrantItem(AllItemsList[ItemId], value, overrideValue);
    }

    public void AddItemToInventoryList(string itemId, int value)
    {
        InventoryItem item = GetInventoryItem(itemId);
       AddItemToInventoryList(item, value);
    }

    public void AddItemToInventoryList(InventoryItem item, int value)
    {
        if (item == null)
        {
            return;
        }

        if (InventoryItemsList.ContainsKey(item.ItemId))
        {
            InventoryItemsList[item.ItemId] = InventoryItemsList[item.ItemId] + value ;
        }
        else
        {
            // On the first Coins entry the current Economy balance is folded in, so with
            // TotalCoins 500 and value 100 the list stores 600; later adds only increase it.
            if (item.ItemId.Equals("Coins", StringComparison.OrdinalIgnoreCase))
            {
                value += Economy.Instance.TotalCoins;
            }

            InventoryItemsList.Add(item.ItemId, value);
        }
    }

    public void GrantItem(InventoryItem item, int value, Dictionary<string,int> overrideValue)
    {
        if (item == null)
        {
            PSGameUtil.LoggerError(nameof(InventoryManager), "GrantItems" , "item to be granted is null");
            return;
        }
        if (!item.CheckRequirements())
        {
            PSGameUtil.LoggerError(nameof(InventoryManager), "GrantItems", "item requirement not met");
        }
        // Item types other than the three cases below are not granted.
        switch (item.ItemType)
        {
            case InventoryItemType.CONSUMABLE:

                value = overrideValue != null && overrideValue.ContainsKey(item.ItemId) ? overrideValue[item.ItemId] : value;
                // Coins go through Economy so the balance changes; AddCoins also updates the list.
                if (item.ItemId.Equals("Coins", StringComparison.OrdinalIgnoreCase))
                {
                    Economy.instance.AddCoins(value, "", "", "");
                }
                else
                {
                    AddItemToInventoryList(item, value);
                    PSGameUtil.RequestSaveContent(Game.GameInstance, false);
                }

                break;

            case InventoryItemType.GROUP:
                // For groups, value is a repeat count, and each member is granted its own grant
                // value that many times. A group with Gems:5 granted with 2 adds 10 Gems; with an
                // override of Gems:3 it adds 6.
                for (int i = 0; i < value; i++)
                {
                    for (int j = 0; j < item.GroupedItems.Count; j++)
                    {
                        GrantItem(item.GroupedItems[j], item.GroupedItemsGrantValue[j], overrideValue);
                    }
                }
                break;


            case InventoryItemType.POWERUP:
                // Power-ups ignore overrides and skip the local save request that consumables
                // make.
                AddItemToInventoryList(item, value);
                break;

        }
    }

    public void OnDestroy()
    {

    }

    public void SaveContent(JSONObject dataToSave)
    {
        // An empty list adds no idata field, so a later restore keeps whatever counts it starts
        // with.
        if (InventoryItemsList.Count == 0)
        {
            return;
        }

        string value = JsonConvert.SerializeObject(InventoryItemsList);
        var jsonByteArray = new JSONObject(value);
        // The dictionary is stringified so it sits in one string field, which RestoreContent turns
        // back with DestringifyInnerJsonString.
        var stringifiedJson = PSUtil.StringifyInnerJson(jsonByteArray);

        dataToSave.AddField(INVENTORY_DATA, stringifiedJson);
    }

    public void RestoreContent(JSONObject gameData)
    {
        if (gameData.HasField(INVENTORY_DATA))
        {            
            var inventoryDataString = gameData.GetField(INVENTORY_DATA).str;
            if (!string.IsNullOrEmpty(inventoryDataString))
            {     
                var json = PSUtil.DestringifyInnerJsonString(inventoryDataString);
                if(!string.IsNullOrEmpty(json)){
                    // The restored dictionary replaces the counts wholesale, while a missing or
                    // empty field leaves the current counts in place.
                    InventoryItemsList = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
                }
            }
        }
    }
}
