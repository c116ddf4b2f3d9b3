/*
 * Stores date-to-word pairs in a ScriptableObject asset. A static property picks the control or
 * the variant asset by the Wotd experiment value and copies that asset's list into one shared
 * dictionary, building it lazily on first access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WotdScriptableObject : ScriptableObject
{
    [SerializeField]
    public List<WOTDData> wotdListToDateMapping;
    
    [Serializable]
    public class WOTDData
    {
        public string date;
        public string wotd;

        public WOTDData(string date, string wotd)
        {
            this.date = date;
            this.wotd = wotd;
        }
        
        /// <summary>
        /// Returns a Dictionary containing mapping the Date for which the WOTD is available to the Word associated to that date 
        /// </summary>
        public static Dictionary<string, string> WotdListToDateMap
        {
            get
            {
                var wotdScriptableObject = Experiments.Wotd == 0
                    ? WordOnAssetLoader.instance.WotdControlScritpableObject
                    : WordOnAssetLoader.instance.WotdVariantScritpableObject;

                // The map is filled only while empty, so later calls return the cached map even if
                // Experiments.Wotd changes. A duplicate date makes Add throw ArgumentException,
                // and an empty list leaves the map empty, so the copy loop runs again on every
                // access.
                if (_wotdListToDateMap.Keys.Count == 0)
                {
                    foreach (var wotdData in wotdScriptableObject.wotdListToDateMapping)
                    {
                        _wotdListToDateMap.Add(wotdData.date, wotdData.wotd);
                    }
                }

                return _wotdListToDateMap;
            }
        }

        /// <summary>
        /// Static, so all instances and both assets share this one cache.
        /// </summary>
        private static Dictionary<string, string> _wotdListToDateMap = new Dictionary<string, string>();

    }
}
