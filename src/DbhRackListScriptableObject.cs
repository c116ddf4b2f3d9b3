/*
 * Scriptable asset listing rack strings by date, with a static date-to-rack lookup built from the
 * loaded asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DbhRackListScriptableObject : ScriptableObject
{
    [Serializable]
    public class DbhRack
    {
        public string date;
        public string rack;

        public DbhRack(string date, string rack)
        {
            this.date = date;
            this.rack = rack;
        }

        private static Dictionary<string, string> _rackListToDateMap = new Dictionary<string, string>();
        /// <summary>
        /// Built from the asset only while the map is empty; later reads return the cached entries.
        /// A repeated date makes Dictionary.Add throw, and an asset with no entries leaves the map
        /// empty, so every read rescans the asset.
        /// </summary>
        public static Dictionary<string, string> DbhRackListToDateMap
        {
            get
            {
                DbhRackListScriptableObject dbhRackListScriptableObject = WordOnAssetLoader.instance.DbhRackListScriptableObject;
                if (_rackListToDateMap.Keys.Count == 0)
                {
                    foreach (var whiteWashRackData in dbhRackListScriptableObject.rackListToDateMapping)
                    {
                        _rackListToDateMap.Add(whiteWashRackData.date, whiteWashRackData.rack);
                    }
                }

                return _rackListToDateMap;
            }
        }
    }

    [SerializeField] public List<DbhRack> rackListToDateMapping;
}
