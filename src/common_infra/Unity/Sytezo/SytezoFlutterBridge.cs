/*
 * Creates a long-lived Unity GameObject that carries JSON requests out to a native static method
 * and receives string messages back, turning them into typed calls on quests and adwall callback
 * providers. One of the two CreateInstance overloads must run before FireBridgeCall, because it
 * stores the static native class and method names that every outgoing call uses. Incoming handlers
 * URL-unescape and parse each message into a JObject, read fields through the lenient helpers, and
 * forward results only when the matching provider is set. The quests overload sets both providers;
 * the adwall overload sets only the adwall one, so quests handlers then do nothing.
 */
using common_infra.Unity.Sytezo.DataModels;
using common_infra.Unity.Sytezo.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace common_infra.Unity.Sytezo
{
    /// <summary>
    /// This class gets instantiated in QuestProvider and a gameobject will serve as a bridge from native to Unity and native to flutter.
    /// 
    /// This is also an interface between callback handlers to handle all the callbacks received from native.
    /// </summary>
    public class SytezoFlutterBridge : MonoBehaviour
    {
        /// <summary>
        /// Only the quests overload of CreateInstance assigns this, so in an adwall-only bridge it
        /// stays null and every quests handler skips its callback.
        /// </summary>
        IQuestsCallbacks _questsCallbackProvider;
        IAdwallCallbacks _adwallCallbackProvider;
        SytezoAdwallDataProvider _adwallDataProvider;

        /// <summary>
        /// Chooses the outgoing path in FireBridgeCall: true calls the Android class directly from
        /// the calling thread, false hands the call to NativeCallbackHandler.
        /// </summary>
        public static bool AssumeMainThread { get => _assumeMainThread; set => _assumeMainThread = value; }
        static bool _assumeMainThread = false;

        /// <summary>
        /// Static, so it survives a new Instance; it is written only by HandleNotifyInitComplete.
        /// </summary>
        static bool _questsInitComplete = false;
        public static bool QuestsInitComplete => _questsInitComplete;
        /// <summary>
        /// Each CreateInstance call builds a new GameObject and repoints Instance to it; an earlier
        /// bridge object is not destroyed and, being DontDestroyOnLoad, keeps existing.
        /// </summary>
        public static SytezoFlutterBridge Instance { get; private set; }

        /// <summary>
        /// Shared by all instances and overwritten by whichever CreateInstance ran last; both stay
        /// empty until then.
        /// </summary>
        static string nativeClass = "";
        static string nativeMethod = "";

        /// <summary>
        /// use this to initialize sytezo bridge for QuestProvider
        /// </summary>
        public static void CreateInstance(IQuestsInitParams questsInitParams, IQuestsCallbacks callbackProvider, IAdwallCallbacks adwallCallbackProvider)
        {
            // The object is created fresh here, so a caller that already has a bridge must not
            // call this again.
            GameObject sytezoFlutterBridgeGameObject = new GameObject("SytezoFlutterBridge");
            Instance = sytezoFlutterBridgeGameObject.AddComponent<SytezoFlutterBridge>();
            Instance._questsCallbackProvider = callbackProvider;
            Instance._adwallCallbackProvider = adwallCallbackProvider;
            // Outgoing calls depend on these two names; FireBridgeCall reads them from the
            // statics, not from the instance.
            nativeClass = questsInitParams.GetNativeFlutterClass();
            nativeMethod = questsInitParams.GetNativeFlutterMethod();
            // Keeps the bridge and its providers alive across scene loads, so replies arriving
            // after a scene change still reach a handler.
            DontDestroyOnLoad(sytezoFlutterBridgeGameObject);
        }

        /// <summary>
        /// use this to initialize sytezo bridge for Adwallprovider alone
        /// </summary>
        public static void CreateInstance(IAdwallInitParams adwallInitParams, IAdwallCallbacks adwallCallbackProvider)
        {
            // Same setup as the quests overload minus the quests provider, which stays null.
            GameObject sytezoFlutterBridgeGameObject = new GameObject("SytezoFlutterBridge");
            Instance = sytezoFlutterBridgeGameObject.AddComponent<SytezoFlutterBridge>();
            Instance._adwallCallbackProvider = adwallCallbackProvider;
            nativeClass = adwallInitParams.GetNativeFlutterClass();
            nativeMethod = adwallInitParams.GetNativeFlutterMethod();
            DontDestroyOnLoad(sytezoFlutterBridgeGameObject);
        }

        /// <summary>
        /// Arguments are forwarded as given; the adwall handler passes a compact JSON string
        /// followed by two booleans.
        /// </summary>
        public static void FireBridgeCall(params object[] args) {
            if (_assumeMainThread)
            {
                // This emptiness check guards only the direct path; the other branch passes
                // nativeClass and nativeMethod on unchanged.
                if (string.IsNullOrEmpty(nativeClass) || string.IsNullOrEmpty(nativeMethod)) {

                    Debug.LogWarning("Native class or method is not defined to make bridge calls");
                    return;
                }

                // The using block releases the Java class reference right after the single static
                // call.
                using (var jc = new AndroidJavaClass(nativeClass)) {
                    jc.CallStatic(nativeMethod, args);
                }
            }
            else
            {
                NativeCallbackHandler.FireBridgeCall(nativeClass, nativeMethod, true, args);
            }
        }

        /// <summary>
        /// Messages arrive percent-encoded, so unescaping comes before parsing; for example
        /// %7B%22msg%22%3A%22hi%22%7D becomes {"msg":"hi"}.
        /// </summary>
        JObject DecodeMessage(string data)
        {
            try
            {
                string unescapedData = Uri.UnescapeDataString(data);
                return JObject.Parse(unescapedData);
            }
            catch(Exception ex)
            {
                Debug.LogError("SytezoFlutterBridge: DecodeMessage exception in decoding " + data + " ex: " + ex.Message);
            }

            // Any decode or parse error yields an empty object rather than null, so callers can
            // call ContainsKey without a null check and the helpers then log and return defaults.
            return new JObject();
        }

        /// <summary>
        /// A missing key logs an error and returns 0, so callers cannot tell an absent value from a
        /// real 0; conversion errors from ToObject are not caught here.
        /// </summary>
        int GetSafeIntFromJson(JObject jObj, string key) {
            if (jObj != null && jObj.ContainsKey(key)  && jObj[key] != null)
            {
                return jObj.GetValue(key).ToObject<int>();
            }

            Debug.LogError(string.Format("SytezoFlutterBridge: GetSafeIntFromJson parsing for {0} failed in {1}", key, jObj));
            return 0;
        }

        string GetSafeStringFromJson(JObject jObj, string key)
        {
            if (jObj != null && jObj.ContainsKey(key) && jObj[key] != null)
            {
                // For a string token this returns the raw text without quotes, while for an object
                // or array it returns JSON text, so callers can reparse the result either way.
                return jObj.GetValue(key).ToString();
            }

            Debug.LogError(string.Format("SytezoFlutterBridge: GetSafeStringFromJson parsing for {0} failed in {1}", key, jObj));
            // Missing keys come back as an empty string, which callers use as the "nothing to do"
            // signal.
            return "";
        }

        #region quests handlers
        public void HandleUpdateQuestViewList(string data)
        {
            JObject response = DecodeMessage(data);

            try
            {
                // The view list may come as an embedded JSON string or a nested array;
                // GetSafeStringFromJson turns either into JSON text for the deserializer.
                string condensedQuestsString = GetSafeStringFromJson(response, "condensedQuestsViewData");

                if (!string.IsNullOrEmpty(condensedQuestsString))
                {
                    List<QuestViewData> condensedQuestsViewData = JsonConvert.DeserializeObject<List<QuestViewData>>(condensedQuestsString);

                    if (condensedQuestsViewData != null && _questsCallbackProvider != null)
                    {
                        _questsCallbackProvider.UpdateQuestViewList(condensedQuestsViewData);
                    }
                }
                                
            }
            catch (Exception ex) 
            {
                Debug.LogError("SytezoFlutterBridge: HandleUpdateQuestViewList" + data + " \nexception: " + ex.Message);
            }
        }

        public void HandleAddCash(string data)
        {
            JObject response = DecodeMessage(data);
            // Both reads happen outside the try block, and a missing cashReward reads as 0.
            int cashReward = GetSafeIntFromJson(response, "cashReward");
            string questId = GetSafeStringFromJson(response, "questId");
           
            // Only a positive reward is forwarded; a missing or zero cashReward, or a negative
            // one, adds nothing.
            if (cashReward > 0 && _questsCallbackProvider != null) {
                _questsCallbackProvider.AddCash(cashReward, questId);
            }
        }

        /// <summary>
        /// The payload is ignored; the message itself is the signal.
        /// </summary>
        public void HandleResetDailyQuests(string data) {
            if (_questsCallbackProvider != null)
            {
                _questsCallbackProvider.ResetDailyQuests();
            }
        }

        public void HandleUpdateQuestCounts(string data)
        {
            JObject response = DecodeMessage(data);
            // These counts come from their own integer fields, not from the lengths of the id
            // lists below, so a message with completedQuests 2 and an empty completedQuestIds
            // array is passed on as is.
            int completedQuestCount = GetSafeIntFromJson(response, "completedQuests");
            int activeQuestCount = GetSafeIntFromJson(response, "activeQuests");
            int claimedQuestCount = GetSafeIntFromJson(response, "claimedQuests");

            try
            {
                // Lists start empty so that a message without an id array still hands the callback
                // an empty list for that status.
                var completedQuestIds = new List<string>();
                var activeQuestIds = new List<string>();
                var claimedQuestIds = new List<string>();

                if (response != null && response.ContainsKey("completedQuestIds") && response["completedQuestIds"] != null) 
                {
                    completedQuestIds = JsonConvert.DeserializeObject<List<string>>(response.GetValue("completedQuestIds").ToString());
                }

                if (response != null && response.ContainsKey("activeQuestIds") && response["activeQuestIds"] != null)
                {
                    activeQuestIds = JsonConvert.DeserializeObject<List<string>>(response.GetValue("activeQuestIds").ToString());
                }

                if (response != null && response.ContainsKey("claimedQuestIds") && response["claimedQuestIds"] != null)
                {
                    claimedQuestIds = JsonConvert.DeserializeObject<List<string>>(response.GetValue("claimedQuestIds").ToString());
                }

                QuestStatusCountsData questStatusCountsData = new QuestStatusCountsData()
                {
                    completed = completedQuestCount,
                    active = activeQuestCount,
                    claimed = claimedQuestCount,
                    completedIds = completedQuestIds,
                    activeIds = activeQuestIds,
                    claimedIds = claimedQuestIds,
                };

                if (_questsCallbackProvider != null)
                {
                    _questsCallbackProvider.UpdateQuestCounts(questStatusCountsData);
                }
            }
            catch (Exception ex) 
            { 
                Debug.LogError("SytezoFlutterBridge: HandleUpdateQuestCounts exception: " + ex.Message);
            }
        }

        /// <summary>
        /// update whether quest provider loaded new quests as it turns true that day
        /// </summary>
        public void HandleUpdateNewTag(string data) {

            // Like the reset handler, this ignores its payload.
            if (_questsCallbackProvider != null)
            {
                _questsCallbackProvider.UpdateNewTag();
            }
        }

        public void HandleNotifyQuestComplete(string data)
        {
            JObject response = DecodeMessage(data);

            try
            {
                // The whole decoded message is mapped onto QuestUpdateData, so the field names at
                // the top level must match that type.
                QuestUpdateData questUpdateData = JsonConvert.DeserializeObject<QuestUpdateData>(response.ToString());

                if (questUpdateData != null && _questsCallbackProvider != null)
                {
                    _questsCallbackProvider.NotifyQuestComplete(questUpdateData);
                }
            } 
            catch(Exception ex)
            {
                Debug.LogError("SytezoFlutterBridge: HandleNotifyQuestComplete" + data + " \nexception: " + ex.Message);
            }
        }

        public void HandleNotifyQuestMilestone(string data)
        {
            JObject response = DecodeMessage(data);

            try {
                QuestUpdateData questUpdateData = JsonConvert.DeserializeObject<QuestUpdateData>(response.ToString());
                
                if (questUpdateData != null && _questsCallbackProvider != null)
                {
                    _questsCallbackProvider.NotifyQuestMilestone(questUpdateData);
                }
            } catch (Exception ex)
            {
                Debug.LogError("SytezoFlutterBridge: HandleNotifyQuestMilestone exception: " + ex.Message);
            }
        }

        public void HandleNotifyQuestClaim(string data) {
            JObject response = DecodeMessage(data);

            // This field holds a JSON string that is parsed a second time below to reach questId;
            // when it is missing, nothing is sent.
            string completeToasterString = GetSafeStringFromJson(response, "deleteQuestComepleteToaster");

            if (completeToasterString != "")
            {
                try
                {
                    JObject completeToasterJson = JObject.Parse(completeToasterString);
                    // A missing questId inside the nested object is passed on as an empty string.
                    string questId = GetSafeStringFromJson(completeToasterJson, "questId");

                    if (_questsCallbackProvider != null)
                    {
                        _questsCallbackProvider.NotifyQuestClaim(questId);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("SytezoFlutterBridge: HandleNotifyQuestClaim exception: " + ex.Message);
                }
            }
        }

        public void HandleUpdateQuestClaim(string data) {
            JObject response = DecodeMessage(data);

            try
            {
                string updatedQuestsString = GetSafeStringFromJson(response, "updatedQuests");

                if (!string.IsNullOrEmpty(updatedQuestsString))
                {
                    List<QuestViewData> updatedQuestsList = JsonConvert.DeserializeObject<List<QuestViewData>>(updatedQuestsString);
                    if (updatedQuestsList != null && _questsCallbackProvider != null)
                    {
                        _questsCallbackProvider.UpdateQuestClaim(updatedQuestsList);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("SytezoFlutterBridge: HandleUpdateQuestClaim exception: " + ex.Message);
            }
        }

        public void HandleToastMessage(string data)
        {
            JObject response = DecodeMessage(data);
            if (_questsCallbackProvider != null)
            {
                // A missing msg still triggers a toast, with empty text.
                string msg = GetSafeStringFromJson(response, "msg");
                _questsCallbackProvider.ToastMessage(msg);
            }
        }
        /// <summary>
        /// quests component received bridge set as load completed
        /// </summary>
        public void HandleNotifyLoadComplete(string data) {
            if (_questsCallbackProvider != null)
            {
                _questsCallbackProvider.NotifyLoadComplete();
            }
        }

        public void HandleNotifyInitComplete(string data) {
            JObject response = DecodeMessage(data);
            // Only the value 1 counts as complete; 0, a missing key or any other number becomes
            // false.
            int initcomplete = GetSafeIntFromJson(response, "initComplete");
            if (_questsCallbackProvider != null)
            {
                _questsCallbackProvider.NotifyInitComplete(initcomplete == 1);
                // The static flag is updated only when a quests provider exists, so an adwall-only
                // bridge never marks quests as initialized.
                _questsInitComplete = initcomplete == 1;
            }
        }

        public void HandleNotifyEligibleGames(string data) {
            var response = DecodeMessage(data);
            try
            {
                // Parse the eligible game IDs
                var eligibleGameIds = new List<int>();
                // Each list defaults to empty, so any of the four keys may be absent and the
                // callback still receives four lists.
                var completedGameIds  = new List<int>();
                var claimedGameIds = new List<int>();
                var completeBeforeStartGameIds = new List<int>();

                if (response != null  && response.ContainsKey("eligibleGames") && response["eligibleGames"] != null)
                {
                    eligibleGameIds = JsonConvert.DeserializeObject<List<int>>(response.GetValue("eligibleGames").ToString());
                }

                if (response != null && response.ContainsKey("completedGames") && response["completedGames"] != null)
                {
                    completedGameIds = JsonConvert.DeserializeObject<List<int>>(response.GetValue("completedGames").ToString());
                }

                if (response != null && response.ContainsKey("claimedGames") && response["claimedGames"] != null)
                {
                    claimedGameIds = JsonConvert.DeserializeObject<List<int>>(response.GetValue("claimedGames").ToString());
                }

                if (response != null && response.ContainsKey("completeBeforeStartGames") && response["completeBeforeStartGames"] != null)
                {
                    completeBeforeStartGameIds = JsonConvert.DeserializeObject<List<int>>(response.GetValue("completeBeforeStartGames").ToString());
                }

                QuestEligibleGamesData questEligibleGamesData = new QuestEligibleGamesData()
                {
                    eligibleGameIds = eligibleGameIds,
                    completedGameIds = completedGameIds,
                    claimedGameIds = claimedGameIds,
                    completeBeforeStartGameIds = completeBeforeStartGameIds
                };

                if (_questsCallbackProvider != null)
                {
                    _questsCallbackProvider.UpdateEligibleGames(questEligibleGamesData);
                }
            }
            catch (Exception ex) 
            {
                Debug.LogError("SytezoFlutterBridge: HandleNotifyEligibleGames exception: " + ex.Message);
            }
        }
        #endregion quests handlers

        #region adwall specific
        /// <summary>
        /// Private, yet reachable by name: the adwall handler lists FlutterActionRedirectToStore as
        /// a callback name in its init payload, so renaming it breaks that link.
        /// </summary>
        private void FlutterActionRedirectToStore(string data)
        {
            JObject response = DecodeMessage(data);

            // All six keys must be present or the message is dropped with no log; presence is
            // checked here, conversion happens in the helpers.
            if (response.ContainsKey("adrAppId")
            && response.ContainsKey("gameLink")
            && response.ContainsKey("gameId")
            && response.ContainsKey("fbId")
            && response.ContainsKey("iosAppId")
            && response.ContainsKey("campaignName"))
            {
                String adrAppId = GetSafeStringFromJson(response, "adrAppId");
                String gameLink = GetSafeStringFromJson(response, "gameLink");
                int gameId = GetSafeIntFromJson(response, "gameId");
                String fbId = GetSafeStringFromJson(response, "fbId");
                String iosAppId = GetSafeStringFromJson(response, "iosAppId");
                String campaignName = GetSafeStringFromJson(response, "campaignName");

                if (_adwallCallbackProvider != null)
                {
                    // The callback takes campaignName before iosAppId, unlike the order the values
                    // are read above.
                    _adwallCallbackProvider.FlutterActionRedirectToStore(adrAppId, gameLink, gameId, fbId, campaignName, iosAppId);
                }
            }
        }

        /// <summary>
        /// Named in the adwall init payload as a callback, like the redirect handler, and needs
        /// both questId and status or it does nothing.
        /// </summary>
        private void UpdateCrossGameQuestStatus(string data)
        {
            JObject response = DecodeMessage(data);

            if (response.ContainsKey("questId") && (response.ContainsKey("status")))
            {
                String questId = GetSafeStringFromJson(response, "questId");
                int status = GetSafeIntFromJson(response, "status");

                if (_adwallCallbackProvider != null)
                {
                    _adwallCallbackProvider.UpdateCrossGameQuestStatus(questId, status);
                }
            }
        }

        /// <summary>
        /// The payload is nested JSON strings: featureQuestDataString holds an object with
        /// featureName and featureQuestData, and featureQuestData is itself a string holding an
        /// object keyed by numeric ids.
        /// </summary>
        private void InitialiseFeatureQuests(string data)
        {
            JObject response = DecodeMessage(data);

            if (response.ContainsKey("featureQuestDataString"))
            {
                // These parses sit outside the per-entry try, so a malformed outer string is not
                // caught in this method.
                JObject featureQuestUpdateData = JObject.Parse(GetSafeStringFromJson(response, "featureQuestDataString"));
                String featureName = GetSafeStringFromJson(featureQuestUpdateData, "featureName");
                JObject featureQuestDataJson = JObject.Parse(GetSafeStringFromJson(featureQuestUpdateData, "featureQuestData"));

                Dictionary<int, AdwallQuestsData> featureQuestData = new Dictionary<int, AdwallQuestsData>();

                // Entries are handled one at a time so a bad one is logged and skipped while the
                // rest are kept; with keys "3" and "x", only 3 ends up in the dictionary.
                foreach (var kvp in featureQuestDataJson)
                {
                    try
                    {
                        JObject value = (JObject)kvp.Value;
                        // Keys are parsed as integers, so "3" and "03" both map to 3 and the later
                        // entry overwrites the earlier one through the indexer below.
                        int key = int.Parse(kvp.Key);

                        AdwallQuestsData adwallTabData = JsonConvert.DeserializeObject<AdwallQuestsData>(value.ToString());
                        featureQuestData[key] = adwallTabData;
                    }
                    catch (Exception ex)
                    {
                        Debug.Log("SytezoFlutterBridge: InitialiseFeatureQuests some excpetion in deserialize " + ex.ToString());
                    }
                }

                // The adwall provider check only gates the update; it is not the object that
                // receives the data.
                if (featureQuestData != null && _adwallCallbackProvider != null)
                {
                    // The data goes to the static SytezoAdwallDataProvider.Instance, not to the
                    // _adwallDataProvider field.
                    SytezoAdwallDataProvider.Instance.UpdateFeatureSpecificData(featureName, featureQuestData);
                }

            }
        }
        #endregion
    }
}
