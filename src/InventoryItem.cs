/*
 * Describes one catalogue entry and resolves its rules at run time. ParseInventoryItemsData builds
 * an entry from a row of six text columns and links its group members to entries already parsed.
 * CheckRequirements reads a "Type;Method" string and GetRuntimeOverrideValue reads a "Type:Method"
 * string, and each invokes that public static method by reflection. When anything throws, they
 * fall back to false or an empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[Serializable]
public class InventoryItem
{
    public string ItemId;
    public InventoryItemType ItemType;
    public string Requirements;
    public string RuntimeOverride;
    public bool AutoGrant;
    public List<InventoryItem> GroupedItems;
    public List<int> GroupedItemsGrantValue;

    /// <summary>
    /// Columns are id, type, requirements, auto-grant flag, group list and runtime override. Group
    /// members must already be in items; for "Gems:5#Coins:100" the entry gets both matching items
    /// with grant values 5 and 100, kept in the same order in the two parallel lists. An unknown id
    /// is logged and skipped.
    /// </summary>
    public static InventoryItem ParseInventoryItemsData(List<InventoryItem> items, string[] values)
    {
        InventoryItem item = new InventoryItem();
        item.ItemId = values[0];
        Enum.TryParse(values[1], out item.ItemType);
        item.Requirements = values[2];
        bool.TryParse(values[3], out item.AutoGrant);

        item.GroupedItems = new List<InventoryItem>();
        item.GroupedItemsGrantValue = new List<int>();
        values[4].Split('#').ToList().ForEach(Eachitem =>
        {
            if (!String.IsNullOrEmpty(Eachitem))
            {
                var itemsVal = Eachitem.Split(':');

                InventoryItem groupedItem = null;
                int grantValue = 0;
                // The loop does not stop at the first match, so if several entries share the id,
                // the last one wins.
                foreach (var i in items)
                {
                    if(i.ItemId == itemsVal[0])
                    {
                        groupedItem = i;
                        grantValue = int.Parse(itemsVal[1]);
                    }
                }

                if (groupedItem == null)
                {
                    Debug.LogError("Unrecognized item" + itemsVal[0]);
                }
                else
                {
                    item.GroupedItems.Add(groupedItem);
                    item.GroupedItemsGrantValue.Add(grantValue);
                }
            }
        });

        item.RuntimeOverride = values[5];
        return item;
    }

    public Dictionary<string, int> GetRuntimeOverrideValue()
    {
        Dictionary<string, int> returnVal = new Dictionary<string, int>();
        if (string.IsNullOrEmpty(RuntimeOverride))
        {
            return returnVal;
        }
        try
        {
            RuntimeOverride = RuntimeOverride.Trim();
            String[] termArr = RuntimeOverride.Split(':');
            Type type = Type.GetType(termArr[0]);
            MethodInfo methodInfo = type.GetMethod(termArr[1], BindingFlags.Static | BindingFlags.Public);
            // The method receives ItemId, and its returned dictionary maps item ids to values that
            // replace the normal grant amounts.
            returnVal = (Dictionary<string, int>)methodInfo.Invoke(null, new object[] { ItemId });
        }
        catch (Exception e)
        {
            PSGameUtil.LogException(nameof(InventoryItem), "CheckRequirements", "Exception in Requirements check in InventoryItem: ", e);
        }
        return returnVal;
    }

    public bool CheckRequirements()
    {
        if (string.IsNullOrEmpty(Requirements))
        {
            return false;
        }

        // The text checks ignore case and "true" is tested first, so any string containing it
        // passes without reflection.
        if (Requirements.ToLower().Contains("true"))
        {
            return true;
        }

        if (Requirements.ToLower().Contains("false"))
        {
            return false;
        }

        bool returnVal = false;
        try
        {
            Requirements = Requirements.Trim();
            String[] termArr = Requirements.Split(';');
            Type type = Type.GetType(termArr[0]);
            MethodInfo methodInfo = type.GetMethod(termArr[1], BindingFlags.Static | BindingFlags.Public);
            // The target method takes no arguments and must return bool; any exception leaves the
            // result false.
            returnVal = (bool)methodInfo.Invoke(null, null);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException(nameof(InventoryItem), "CheckRequirements", "Exception in Requirements check in InventoryItem: ", e);
        }
        return returnVal;

    }
}
