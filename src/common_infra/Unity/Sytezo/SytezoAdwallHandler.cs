using common_infra.Unity.Sytezo.DataModels;
using common_infra.Unity.Sytezo.Interfaces;
using Newtonsoft.Json.Linq;


namespace common_infra.Unity.Sytezo
{
    /// <summary>
    /// handles all the native calls for sytezo adwall
    /// includes init, sytezoUser Id refresh and get adwall info call.
    /// This requires the flutter bridge to be already initialized, so quests should be initialized first
    /// </summary>
    public class SytezoAdwallHandler
    {
        readonly IAdwallInitParams _paramsProvider;
        readonly IAdwallCallbacks _callbackProvider;

        /// <summary>
        /// initFromQuestCenter true means the quests side has already created
        /// SytezoFlutterBridge, so this handler must not create a second bridge.
        /// </summary>
        public SytezoAdwallHandler(IAdwallInitParams paramsProvider, IAdwallCallbacks callbackProvider, bool initFromQuestCenter)
        {
            _paramsProvider = paramsProvider;
            _callbackProvider = callbackProvider;

            // Only the adwall-only overload is used here, so the bridge built by this path has no
            // quest callbacks and every quest handler on it does nothing.
            if (!initFromQuestCenter)
            {
                SytezoFlutterBridge.CreateInstance(_paramsProvider, _callbackProvider);
            }
        }

        //Use this to kickstart sytezo calls
        public void Initialize()
        {
            //fire sytezo sdk init
            JObject flutterData = new JObject()
            {
                { "route", "sytezo" },
                { "controller", "adwall" },
                { "action", "initialize" },
            };

            // Both helpers add keys to the same flutterData object, so the payload carries the
            // route keys, env, isFlutterApp and initAdwall in a single bridge call.
            GetBaseFlutterParams(flutterData);
            GetInitParams(flutterData);

            // The arguments after the JSON string are passed to the native method unchanged, and
            // their order must match what the native side expects.
            SytezoFlutterBridge.FireBridgeCall(flutterData.ToString(Newtonsoft.Json.Formatting.None), false, true);
        }

        //use this to show adwall - invoked from playhub shortcut icon.
        public void ShowAdwall(string source = "unknown")
        {
            // Unlike Initialize, this payload carries no env or adwall state, only the route keys
            // and the source label.
            JObject flutterData = new JObject()
            {
                { "route", "sytezo" },
                { "controller", "adwall" },
                { "action", "showAdwall" },
                { "source", source }
            };

            SytezoFlutterBridge.FireBridgeCall(flutterData.ToString(Newtonsoft.Json.Formatting.None), false, true);
        }

        private void GetInitParams(JObject flutterData)
        {
            // Each call builds a new snapshot from the params provider, so values are read again
            // at send time rather than cached.
            flutterData["initAdwall"] = GetAdwallInfo();
        }

        private void GetBaseFlutterParams(JObject flutterData) 
        {
            flutterData["env"] = _paramsProvider.GetEnvironment();
            flutterData["isFlutterApp"] = false;
        }


        /// <summary>
        /// more important is the SytezoQuestsAdwallState object being set, and not per-se the ability to return json as native/fetch fresh data uses a piece of this.
        /// </summary>
        public JObject GetAdwallInfo()
        {
            // Each call reads every provider getter again, so the JSON always reflects the
            // provider's current values.
            return new SytezoQuestsAdwallState(_paramsProvider).GetJson();
        }

        //handled via JObject manipulcation for now. no values sent only client -> native sent back for us to launch adwall
        class SytezoQuestsAdwallState 
        {
            readonly IAdwallInitParams _paramsProvider;
            readonly int _gameId = 0;
            readonly int _clientId = 0;
            readonly string _gameName = "";
            readonly bool _isAdwallFlutterViewEnabled = false;
            readonly bool _isPayer = false;
            readonly int _installTime = 0;
            readonly bool _enableAutoTrigger = false;
            readonly bool _isTablet = false;
            readonly string _country = "";
            readonly int _build = -1;
            /// <summary>
            /// All values are copied once here, and later changes in the provider do not reach an
            /// existing instance.
            /// </summary>
            public SytezoQuestsAdwallState(IAdwallInitParams paramsProvider) 
            {
                _paramsProvider = paramsProvider;
                _gameName = _paramsProvider.GetGameName();
                _gameId = _paramsProvider.GetGameId();
                _clientId = _paramsProvider.GetClientId();
                _isTablet = _paramsProvider.IsTablet();
                _country = _paramsProvider.GetCountry();
                _isAdwallFlutterViewEnabled = _paramsProvider.GetIsAdwallViewEnabled();
                _isPayer = _paramsProvider.GetIsPayer();
                _installTime = _paramsProvider.GetInstallTime();
                _enableAutoTrigger = _paramsProvider.GetAutoTriggerEnabled();
                _build = _paramsProvider.GetBuildNumber();
            }

            JObject Callbacks {
                get {
                    // The callback names must match the private handler names on
                    // SytezoFlutterBridge, because the native side sends messages back to those
                    // names. Only the store redirect has exit set to true.
                    JObject callbacks = new JObject()
                    {
                        { "redirectToStore", new SytezoQuestCallback("FlutterActionRedirectToStore", true ).GetJson()},
                        { "updateCrossGameQuestStatus", new SytezoQuestCallback("UpdateCrossGameQuestStatus", false).GetJson()},
                        { "initialiseFeatureQuests", new SytezoQuestCallback("InitialiseFeatureQuests", false).GetJson()},
                    };

                    return callbacks;
                }
            }

            public JObject GetJson()
            {
                // The native side reads these key names, so renaming one breaks the contract.
                // relayAdwallStateInfo is always sent as false.
                JObject json = new JObject
                {
                    {"gameName" , _gameName},
                    {"gameId" , _gameId },
                    {"clientId", _clientId},
                    {"isTablet" , _isTablet },
                    {"country", _country},
                    {"isAdwallFlutterViewEnabled", _isAdwallFlutterViewEnabled },
                    {"isPayer", _isPayer},
                    {"installTime" , _installTime},
                    {"enableAutoTrigger", _enableAutoTrigger},
                    {"build", _build},
                    { "relayAdwallStateInfo", false},
                    {"callbacks", Callbacks},
                };

                return json;
            }
        }        
    }
}
