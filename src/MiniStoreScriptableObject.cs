/*
 * Maps each store product id to a list of related ids, read from the MiniStore asset held by
 * WordOnAssetLoader.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProductID
{
    public string productID;
    public List<string> ListOfProdcutID = new List<string>();

    public ProductID(string pid, List<string> listPID)
    {
        productID = pid;
        ListOfProdcutID = listPID;
    }
   private static Dictionary <string, List<string>> _productIdMap = new Dictionary<string, List<string>>();

  public static Dictionary <string, List<string>> ProductIdMap
   {
       get
       {
          // The loader instance is read on every access, even after the map is built, so it must
          // exist first.
          MiniStoreScriptableObject m_MiniStoreSo=  WordOnAssetLoader.instance.MiniStoreScriptableObject;
                // The map is filled only while empty. If the asset has no products, the loop runs
                // again on every access.
                if (_productIdMap.Keys.Count == 0)
                {
                    for (int i = 0; i < m_MiniStoreSo.ProductIds.Count; i++)
                    {
                        // Add throws if two entries share a productID.
                        _productIdMap.Add(m_MiniStoreSo.ProductIds[i].productID, m_MiniStoreSo.ProductIds[i].ListOfProdcutID);
                    }
                }
                return _productIdMap;
       }
   }
}

public class MiniStoreScriptableObject : ScriptableObject
{
    [SerializeField]
    public List<ProductID> ProductIds;
}
