/*
 * Stores three parallel lists in which the same index holds a type's assembly-qualified name, a
 * prefab path and an asset bundle name. Add appends to all three lists, and UpdateAt overwrites
 * the path and bundle name at an index returned by ContainsAndGetIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WellaLor
{
    [System.Serializable]
    public class ScreenManagerDictionaryScriptableObject : ScriptableObject
    {
        [SerializeField] public List<string> keys = new List<string>();
        [SerializeField] public List<string> values = new List<string>();
        [SerializeField] public List<string> labels = new List<string>(); //AssetBundleName

        /// <summary>
        /// Linear scan comparing assembly-qualified names; returns -1 when the type is absent,
        /// which UpdateAt cannot accept as an index.
        /// </summary>
        public int ContainsAndGetIndex(System.Type searchKey)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] == searchKey.AssemblyQualifiedName)
                {
                    return i;
                }
            }

            return -1;
        }

        public void UpdateAt(int indexAt, string prefabPath, string assetBundleName)
        {
            values[indexAt] = prefabPath;
            labels[indexAt] = assetBundleName;
        }

        public void Add(System.Type prefabCompType, string prefabPath, string assetBundleName)
        {
            keys.Add(prefabCompType.AssemblyQualifiedName);
            values.Add(prefabPath);
            labels.Add(assetBundleName);
        }

        public void Sort()
        {
            values = values.SortLike(keys).ToList();
            labels = labels.SortLike(keys).ToList();
            // Keys are sorted only after values and labels have been reordered against them, so
            // all three lists follow the same key order.
            keys.Sort();
        }
    }
}
