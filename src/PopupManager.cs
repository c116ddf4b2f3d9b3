/*
 * Keeps one shared popup manager that groups popup configuration entries by screen and records
 * which popup types fall under the global cooldown and the global move cooldown. On Awake, the
 * entries from GetPopupAssetList are grouped into PopupListData, and the two type sets are filled
 * along the way; the lookup methods at the end read those sets. The cooldown, runtime-count and
 * last-seen members are virtual, and their base versions return fixed values or do nothing.
 */
using System;
using System.Collections.Generic;
using Frenzy.Scripts.Settings;
using UnityEngine;

    public class PopupManager : MonoBehaviour
    {
        private static PopupManager _instance;
        public static PopupManager Instance
        {
            get
            {
                // Creates a new GameObject with this component when none is assigned; Unity's
                // overloaded == also treats a destroyed component as null, so a replacement is
                // made in that case too.
                if (_instance == null)
                {
                    _instance = new GameObject(nameof(PopupManager)).AddComponent<PopupManager>();
                }
                return _instance;
            }
            set => _instance = value;
        }
        /// <summary>
        /// Keys are matched through TweenedScreenComparer, so which ScreenData values share one
        /// list depends on that comparer.
        /// </summary>
        public Dictionary<TweenedScreenData, List<PopupConfigData>> PopupListData = new Dictionary<TweenedScreenData, List<PopupConfigData>>(new TweenedScreenComparer());
        public HashSet<Type> GlobalCooldownApplicable = new HashSet<Type>();
        public HashSet<Type> GlobalMoveCooldownApplicable = new HashSet<Type>();
        protected virtual Dictionary<TweenedScreenData, List<PopupConfigData>> PopulatePopupConfigs(List<PopupListData> popupList)
        {
            // The field initializer already creates an empty map, so the first call fills it and
            // any later call returns the existing map unchanged, even when given a different list.
            if (PopupListData == null || PopupListData.Count == 0)
            {
                PopupListData = new Dictionary<TweenedScreenData, List<PopupConfigData>>(new TweenedScreenComparer()); 
                var configStorage = new List<PopupConfigData>();
                foreach (var popupScreense in popupList)
                {
                    // The first entry for a screen starts a new list and later equal screens
                    // append to it; entries (A,p1),(B,p2),(A,p3) give A→[p1,p3] and B→[p2].
                    if (!PopupListData.ContainsKey(popupScreense.ScreenData))
                    {
                        configStorage = new List<PopupConfigData>();
                        
                        if (popupScreense.popupConfigData.IsGlobalCooldownApplicableForPopup())
                        {
                            // When the name does not resolve, Type.GetType returns null and null
                            // is stored; the lookups reject null before checking the set, so such
                            // an entry never matches.
                            GlobalCooldownApplicable.Add(Type.GetType(popupScreense.popupConfigData.PopupScreen));
                        }
                        if (popupScreense.popupConfigData.IsGlobalMoveCooldownApplicableForPopup())
                        {
                            GlobalMoveCooldownApplicable.Add(Type.GetType(popupScreense.popupConfigData.PopupScreen));
                        }
                            configStorage.Add(popupScreense.popupConfigData);
                        PopupListData.Add(popupScreense.ScreenData, configStorage);
                    }
                    else
                    {
                        configStorage = PopupListData[popupScreense.ScreenData];
                        if (popupScreense.popupConfigData.IsGlobalCooldownApplicableForPopup())
                        {
                            GlobalCooldownApplicable.Add(Type.GetType(popupScreense.popupConfigData.PopupScreen));
                        }
                        if (popupScreense.popupConfigData.IsGlobalMoveCooldownApplicableForPopup())
                        {
                            GlobalMoveCooldownApplicable.Add(Type.GetType(popupScreense.popupConfigData.PopupScreen));
                        }
                        configStorage.Add(popupScreense.popupConfigData);
                        PopupListData[popupScreense.ScreenData] = configStorage;
                    }
                }
            }
            
            return PopupListData;
        }
        protected virtual List<PopupListData> GetPopupAssetList()
        {
            return new List<PopupListData>();
        }


        public virtual bool IsPopupCooldownSatisfied()
        {
            return false;
        }
        public virtual bool IsPopupMoveCooldownSatisfied()
        {
            return false;
        }

        /// <summary>
        /// The base version allows one popup at a time.
        /// </summary>
        public virtual int GetPopupManagerMaxPopupRuntimeCount()
        {
            return 1;
        }

        public virtual void SetLastPopupSeen()
        {
            
        }
        public virtual void SetLastPopupSeenMoveCount()
        {
            
        }
        
           
        /// <summary>
        /// An override that skips base.Awake leaves the map and both type sets empty.
        /// </summary>
        protected virtual void Awake()
        {
            PopulatePopupConfigs(GetPopupAssetList());
        }

        public bool IsGlobalCooldownApplicableForPopup(Type popupScreen)
        {
            // A null type is never treated as cooldown-applicable.
            if (popupScreen == null) return false;
            return GlobalCooldownApplicable.Contains(popupScreen);
        }

        public bool IsGlobalMoveCooldownApplicableForPopup(Type popupScreen)
        {
            if (popupScreen == null) return false;
            return GlobalMoveCooldownApplicable.Contains(popupScreen);
        }

    }
