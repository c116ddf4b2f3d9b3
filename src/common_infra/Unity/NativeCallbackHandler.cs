using Newtonsoft.Json.Linq;
using Obsario;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;
using common_infra.Unity.Sytezo;
using VeldeDex.GLM;
using Obsario.Runtime.VeldeDexSupport.Infra.Captcha;

namespace common_infra.Unity {
    public class NativeCallbackHandler : MonoBehaviour {

        public delegate void NativeCallback(string data);

        //Structure to store each android bridge call from unity.
        private struct NativeCallbackData {
            public string   className;
            public string   methodName;
            public bool     isStatic;
            public object[] args;


            public NativeCallbackData(string className, string methodName, bool isStatic, object[] args) {
                this.className = className;
                this.methodName = methodName;
                this.isStatic = isStatic;
                this.args = args;
            }
        }
        private ConcurrentQueue<NativeCallbackData> _bridgeCallRequests;

        private static             NativeCallbackHandler              _instance;
        private                    Dictionary<string, NativeCallback> _callbackMap;

        public static NativeCallbackHandler Instance {
            get {
                return _instance;
            }
            set {
                _instance = value;
            }
        }

        public virtual void Awake() {
            // Keeps this handler alive across scene loads. Every Awake overwrites _instance, so
            // the latest instance receives the static calls.
            DontDestroyOnLoad(gameObject);
            _instance = this;
            _callbackMap = new Dictionary<string, NativeCallback>();

            _bridgeCallRequests = 
                new ConcurrentQueue<NativeCallbackData>();

            // Subclasses hook in here once the map and queue exist and before the first queue
            // drain.
            Initialize();
            FireBridgeCallOnMainThread();
        }

        public virtual void Initialize() {
        }

        /// <summary>
        /// Function that should be called every time a bridge call 
        /// is to be made to the native(Android/Flutter) side.
        /// </summary>
        /// <param name="className"> Class that needs to be reflected</param>
        /// <param name="methodName">Method to be invoked</param>
        /// <param name="isStatic">Whether the invoked method is static or not</param>
        /// <param name="args">Variable number of argument that the method takes</param>
        public static void FireBridgeCall(string className, string methodName, bool isStatic, params object[] args) {
            // Needs an instance whose Awake has already run, or _instance is null and this throws.
            // One main-thread run is scheduled per enqueued request, so every request is
            // eventually dequeued.
            _instance._bridgeCallRequests.Enqueue(new NativeCallbackData(className, methodName, isStatic, args));
            ThreadHelper.ScheduleActionOnUnityThread(_instance.FireBridgeCallOnMainThread);
        }

        //Helper function that every asynchronous bridge call should call after adding the request to 
        //the queue. this function will kick in triggering the pending call to android from Unity.
        //This function should be always called in the Unity thread(using ThreadHelper)
        private void FireBridgeCallOnMainThread() {
            NativeCallbackData callInfo;
            // TryDequeue on an empty queue leaves callInfo at its default with a null className,
            // so the check below makes that case a no-op. Each scheduled run sends at most one
            // request, oldest first.
            _bridgeCallRequests.TryDequeue(out callInfo);

            // Also stops the first run from Awake, since the queue is still empty then.
            if (string.IsNullOrEmpty(callInfo.className))
                return;
            if (callInfo.isStatic) {
                using (var jClass = new AndroidJavaClass(callInfo.className)) {
                    jClass.CallStatic(callInfo.methodName, callInfo.args);
                }
            } else {
                // Builds a new Java object through its no-argument constructor for every call and
                // disposes it afterwards, so no state carries over between non-static calls.
                using (var jObject = new AndroidJavaObject(callInfo.className)) {
                    jObject.Call(callInfo.methodName, callInfo.args);
                }
            }
        }

        /// <summary>
        /// Function that gets called from android asynchronously to be forwarded to game logic
        /// Passes the data along to callbackMap
        /// </summary>
        /// <param name="data">Result of the call that was intiatied with "handle" as identifier </param>
        public void HandleBridgeCall(string data) {
            if (string.IsNullOrEmpty(data)) return;

            try {
                // Check for registered callback.
                JObject dataJson = JObject.Parse(data);
                JToken handleToken = dataJson["handle"];
                string handle = handleToken?.ToObject<string>();
                
                // A reply whose handle was never registered is dropped. A handle still in the map
                // with a null delegate is skipped by the ?. below.
                if (!string.IsNullOrEmpty(handle) && _instance._callbackMap.ContainsKey(handle)) {
                    string innerData = new JSONObject(data).GetField("data").str;
                    _instance._callbackMap[handle]?.Invoke(PSUtil.DestringifyInnerJsons(innerData));
                }
            } catch (Exception ex) {
                // Parse failures and exceptions thrown by callbacks are logged here and never
                // reach the native caller.
                PSGameUtil.LoggerError(nameof(NativeCallbackHandler), nameof(HandleBridgeCall), 
                    "Exception in HandleBridgeCall" + data);
            }
        }

        /// <summary>
        /// Function to register a callback. The nativecallback will be executed when data arrives in HandleBridgeCall
        /// Will be called with specific handle by the components which wants to register for bridge call.
        /// </summary>
        /// <param name="handle">identifier of the callback to be registered</param>
        /// <param name="nativeCallback">an action to be executed at the end of callback execution for the handle </param>
        public static void RegisterForNativeCallback(string handle, NativeCallback nativeCallback) {
            // Register, Unregister and HandleBridgeCall share this plain Dictionary without
            // locking, so they are meant to be called from one thread.
            if (!_instance._callbackMap.ContainsKey(handle)) {
                _instance._callbackMap.Add(handle, nativeCallback);
            } else {
                NativeCallback existingCallback = _instance._callbackMap[handle];
                if (existingCallback == null) {
                    existingCallback = nativeCallback;
                } else {
                    // Delegates are combined, so registering the same delegate twice makes it run
                    // twice for each reply.
                    existingCallback += nativeCallback;
                }
                
                _instance._callbackMap[handle] = existingCallback;
            }
        }

        /// <summary>
        /// Function to unregister a callback. The callback is removed from the map.
        /// Will be called with specific handle by the components which wants to unregister for bridge call.
        /// </summary>
        /// <param name="handle">identifier of the callback to be unregistered</param>
        public static void UnregisterForNativeCallback(string handle, NativeCallback nativeCallback) {
            if (_instance._callbackMap.ContainsKey(handle)) {
                NativeCallback existingCallback = _instance._callbackMap[handle];
                // Removing the last delegate leaves null under the key. The key stays in the map,
                // and Register treats the null as empty.
                existingCallback -= nativeCallback;

                _instance._callbackMap[handle] = existingCallback;
            }
        }

        /// <summary>
        /// function to parse callBackInfo of all callbacks before ysks loaded. callbacks wil be execute based on below format string method names which received after syks.
        /// format for string {CallbackId1_methodname1:param1_methodname2:param2...},{CallbackId2_methodname1:param1_methodname2:param2}}
        /// </summary>
        /// <param name="stringListOfCallBackInfo"></param>
        public void ParseInfoFromStorageAndExecuteCallBacks(string stringListOfCallBackInfo) {
            try {
                // Entries are separated by '_'. A null input throws here and is logged below. The
                // finally block still runs in that case.
                string[] callBacksString = stringListOfCallBackInfo.Split('_');
                WriteableCallBackInfo.InitialiseListOfCallBacks();
                for (int index = 0; index < callBacksString.Length; index++) {
                    
                    WriteableCallBackInfo writeableCallBackInfo = 
                        new WriteableCallBackInfo(callBacksString[index]);
                }
                List<WriteableCallBackInfo> listOfCallbacks = WriteableCallBackInfo.getListOfCallbacks();
                if (listOfCallbacks != null && listOfCallbacks.Count > 0) {
                    for (int index = 0; index < listOfCallbacks.Count; index++) {
                        // Each stored entry is replayed in list order as "methodName:arguments"
                        // through the same dispatch used for native calls.
                        HandleFunctionCallFromNative(listOfCallbacks[index].methodName + ":" +
                                                    listOfCallbacks[index].arguments);
                    }
                }   
            } catch (Exception ex) {
                PSGameUtil.LogException(nameof(NativeCallbackHandler), nameof(ParseInfoFromStorageAndExecuteCallBacks), 
                                        "Exception in ParseInfoFromStorageAndExecuteCallBacks ", ex);
            } finally {
                // if exception happened in the parsing, so try to remove existing callbacks from queue
                WriteableCallBackInfo.removeGivenCallBackIdsFromQueue();
            }
        }

        /// <summary>
        /// function to parse method name from machine learning callback data and invoke that method.
        /// </summary>
        /// <param name="data">Call info containing className, methodName and parameter and format --> "Classname.Methodname:Params" </param>
        private void HandleFunctionCallFromNative(string data) {
            try {
                if (!string.IsNullOrEmpty(data)) {
                    // Only the first two ':' pieces are used, so any ':' inside the arguments cuts
                    // them short. For example, "NativeCallbackHandler.UpdateUserConsent:a:b"
                    // passes only "a".
                    string[] packageFunctionArgs = data.Split(':');
                    if (packageFunctionArgs.Length > 1) {
                        string[] packageClassMethod = packageFunctionArgs[0].Split('.');
                        try {
                            if (packageClassMethod.Length > 1) {
                                var className = packageClassMethod[0];
                                var methodName = packageClassMethod[1];
                                var arguments = packageFunctionArgs[1];
                                // The class name must equal the type name exactly. Any other name
                                // is ignored without logging.
                                switch (packageClassMethod[0]) {
                                    case nameof(SytezoFlutterBridge):
                                        HandleSYTEZOCallBack(methodName, arguments);
                                        break;
                                    case nameof(NativeCallbackHandler):
                                        HandleNativeCallback(methodName, arguments);
                                        break;
                                    default:
                                        //nothing to be done for default
                                        break;
                                }
                            }
                        } catch (Exception ex) {
                            PSGameUtil.LogException(nameof(NativeCallbackHandler), nameof(HandleFunctionCallFromNative), "Exception Caused while getting class and method name", ex);
                        }
                    }
                }
            } catch (Exception ex) {
                PSGameUtil.LogException(nameof(NativeCallbackHandler), nameof(HandleFunctionCallFromNative), "Overall exception", ex);
            }
        }

        public void HandleSYTEZOCallBack(string methodName, string arguments) {
            MethodInfo sytezoMethodInfo = null;
           
            Type type = typeof(SytezoFlutterBridge);
            sytezoMethodInfo = FindCallbackMethod(type, methodName);

            SytezoFlutterBridge instance = SytezoFlutterBridge.Instance;
            object[] parameters = new object[] {arguments};

            // The bridge instance must exist even when the matched method is static.
            if (instance != null && parameters != null && sytezoMethodInfo != null) {
                // To invoke a method, you should create Methodinfo instance result directly passed into invoke method and executed
                sytezoMethodInfo.Invoke(instance, parameters);
            }
        }

        public void HandleNativeCallback(string methodName, string arguments) {
            MethodInfo nativeMethodInfo = null;
            
            Type type = typeof(NativeCallbackHandler);
            nativeMethodInfo = FindCallbackMethod(type, methodName);

            NativeCallbackHandler instance = NativeCallbackHandler.Instance;
            object[] parameters = new object[] { arguments };

            if (Instance != null && parameters != null && nativeMethodInfo != null) {
                // To invoke a method, you should create Methodinfo instance result directly passed into invoke method and executed
                nativeMethodInfo.Invoke(instance, parameters);
            }
        }

        // Looks up a public method taking a single string argument that is declared by the
        // given type or its own base types, excluding those inherited from Unity's MonoBehaviour chain.
        private static MethodInfo FindCallbackMethod(Type type, string methodName) {
            if (string.IsNullOrEmpty(methodName))
                return null;
            // Matches only a method with exactly one string parameter, because the argument text
            // is always passed as a single string.
            MethodInfo method = type.GetMethod(methodName,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
                null, new Type[] { typeof(string) }, null);
            // IsAssignableFrom is true when the declaring type is MonoBehaviour or one of its base
            // classes. This rejects methods such as Component.SendMessage(string), so native data
            // can only reach methods declared by the bridge types themselves.
            if (method == null || method.DeclaringType == null ||
                method.DeclaringType.IsAssignableFrom(typeof(MonoBehaviour)))
                return null;
            return method;
        }

        /// <summary>
        /// function to update required user consent like COPPA, GDPR.
        /// Which needs to be updated before showing external services
        /// which is same format that sent from Native Platform. COPPA flag and GDPR country code.
        /// </summary>
        /// <param name="consentParams"></param>
        public void UpdateUserConsent(string consentParams) {
            if (string.IsNullOrEmpty(consentParams))
                return;
            // Expected format is "flag$country", for example "true$FR", which gives coppaFlag true
            // and gdprString "FR". RemoveEmptyEntries also accepts repeated '$' separators such as
            // "true$$FR". Input with no second part gives an empty gdprString.
            var consentValues = consentParams.Split(new string[] { "$" }, StringSplitOptions.RemoveEmptyEntries);
            // bool.TryParse ignores case. Any text that is not "true" or "false" leaves coppaFlag
            // false.
            bool.TryParse(consentValues[0], out var coppaFlag);
            var gdprString = consentValues.Length > 1 ? consentValues[1] : "";
            PSPrivacyHelper.Instance.RaiseUserAcceptedPrivacyPolicy(coppaFlag, gdprString);
        }
    }

}
