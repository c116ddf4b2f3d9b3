/*
 * Builds JSON command messages for a quest module and sends them as compact strings through
 * SytezoFlutterBridge.FireBridgeCall. Each public action starts a JObject with route "sytezo", a
 * controller and an action. It then fills the object through the Get*Params helpers, which build
 * fresh snapshot objects from the provider interfaces, so every message carries the providers'
 * values at the moment of the call. One flag, _questCenterInitialized, gates almost every action:
 * the constructor runs first, then Initialize, and only then the other quest actions. Initialize
 * also registers a TimeManager timer that resends the initialize message once if the module has
 * not acknowledged it.
 */
using common_infra.Unity.Sytezo.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace common_infra.Unity.Sytezo {
	public class SytezoQuestsHandler
	{
		/// <summary>
		/// Parameterless callback run by OnAppPausedUnityThread and OnAppResumedUnityThread before
		/// they send their messages; it may be null.
		/// </summary>
		public delegate void PauseEvent();

		/// <summary>
		/// Caps the resends made by CheckInitializationStatus. The counter it is compared with is
		/// only ever incremented, so one resend at most happens over the handler's lifetime, even
		/// when Initialize runs again after ResetInGameQuestData.
		/// </summary>
		private const int INITIALIZE_REATTEMPT_LIMIT = 1;
		/// <summary>
		/// Seconds between CheckInitializationStatus runs. Timeline: the initialize message is sent
		/// at 0, checked at 30 (and resent if unacknowledged), and checked again at 60, which stops
		/// the timer.
		/// </summary>
		private const int INITIALIZE_RETRY_INTERVAL_SEC = 30;

		private readonly IQuestsInitParams _initParamsProvider;
        private readonly IQuestsGameStateParams _gameStateParamsProvider;
        private readonly IQuestsGameProgressParams _gameProgressProvider;
		private readonly IQuestsCallbacks _callbacksProvider;
		private readonly IAdwallInitParams _adwallInitParamsProvider;
		private readonly IAdwallCallbacks _adwallCallbacksProvider;
		/// <summary>
		/// Built in the constructor with initFromQuestCenter set to true; InitializeHelper embeds
		/// its GetAdwallInfo result, and ShowAdWall delegates to it.
		/// </summary>
		private SytezoAdwallHandler _sytezoAdwallHandler;

		/// <summary>
		/// Becomes true once the initialize message has been handed to the bridge, not when the
		/// module acknowledges it. Acknowledgement is read separately from
		/// SytezoFlutterBridge.QuestsInitComplete.
		/// </summary>
		private bool _questCenterInitialized = false;
		/// <summary>
		/// Resends made so far by CheckInitializationStatus.
		/// </summary>
		private int _questCenterInitializeReattempts = 0;
		/// <summary>
		/// Handle from TimeManager.RegisterForRepeatInvoke, needed to unregister the check; each
		/// Initialize call that gets past its guard overwrites it.
		/// </summary>
		private int _questCenterReattemptTimer = 0;

        /// <summary>
        /// Only the initialize message carries "init". A new SytezoQuestsInitState is built on each
        /// call, so all provider values are read again.
        /// </summary>
        private void GetInitParams(JObject flutterData)
        {
			SytezoQuestsInitState sytezoInitState = new SytezoQuestsInitState(_initParamsProvider);
			flutterData["init"] = sytezoInitState.GetJson();
		}

		/// <summary>
		/// Adds "env", "isFlutterApp" (always false) and "gameState" to every quest message.
		/// Building a new SytezoQuestsGameState each time means values such as coins and level are
		/// current rather than cached.
		/// </summary>
		private void GetBaseFlutterParams(JObject flutterData)
        {
			flutterData["env"] = _initParamsProvider.GetEnvironment();
			flutterData["isFlutterApp"] = false;

			SytezoQuestsGameState sytezoGameState = new SytezoQuestsGameState(_gameStateParamsProvider);
			flutterData["gameState"] = sytezoGameState.GetJson();
		}

		/// <summary>
		/// Adds four progress objects. Each one becomes {"_": ""} when its provider yields nothing,
		/// so none of these keys is ever missing or an empty object.
		/// </summary>
		private void GetGameProgressParams(JObject flutterData)
        {
			SytezoQuestsGameProgress sytezoGameProgress = new SytezoQuestsGameProgress(_gameProgressProvider);
			
			flutterData["gameProgress"] = sytezoGameProgress.GetGameProgress();
			
			flutterData["questUnlockState"] = sytezoGameProgress.GetQuestUnlockState();
			flutterData["questDescOverrides"] = sytezoGameProgress.GetQuestDescOverrides();
			flutterData["questRewardOverrides"] = sytezoGameProgress.GetQuestRewardOverrides();
		}

		/// <summary>
		/// Called only from InitializeHelper, so adwall data travels only with the initialize
		/// message.
		/// </summary>
		private void GetAdwallParam(JObject flutterData)
		{
			flutterData["initAdwall"] = _sytezoAdwallHandler.GetAdwallInfo();
		}

		/// <summary>
		/// Shared body of the three IncrementActionForQuestType overloads: the incQuestProgress
		/// header plus base and progress params. Callers then add questType and, optionally,
		/// conditionalProgress.
		/// </summary>
		private JObject IncrementActionHandler()
		{
			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "incQuestProgress" }
			};

			GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);

			return flutterData;
		}

		/// <summary>
		/// Stores the providers, builds the adwall handler, creates the bridge instance from the
		/// init, quest callback and adwall callback providers, and then sends an experiments
		/// update. CreateInstance runs before that first FireBridgeCall.
		/// </summary>
		public SytezoQuestsHandler (
			IQuestsInitParams initParamsProvider,
			IQuestsGameStateParams gameStateParamsProvider,
			IQuestsGameProgressParams gameProgressProvider,
			IQuestsCallbacks callbacksProvider,
			IAdwallInitParams adwallInitParams,
			IAdwallCallbacks adwallCallbacks
        ) {
			_initParamsProvider = initParamsProvider;
            _gameStateParamsProvider = gameStateParamsProvider;
            _gameProgressProvider = gameProgressProvider;
			_callbacksProvider = callbacksProvider;

			_adwallInitParamsProvider = adwallInitParams;
			_adwallCallbacksProvider = adwallCallbacks;
			_sytezoAdwallHandler = new SytezoAdwallHandler(_adwallInitParamsProvider, _adwallCallbacksProvider, initFromQuestCenter: true);

			SytezoFlutterBridge.CreateInstance(_initParamsProvider, _callbacksProvider, _adwallCallbacksProvider);
			
			_questCenterInitialized = false;
			// UpdateExperimentInfo does not check _questCenterInitialized, so this message goes
			// out from the constructor, before Initialize is ever called.
			UpdateExperimentInfo();
		}

		/// <summary>
		/// Sends the initialize message right away, then registers a repeating status check. It
		/// does nothing, and registers no timer, once the message has been sent.
		/// ResetInGameQuestData clears the flag first so that its call here goes through.
		/// </summary>
		public void Initialize()
        {
			if (_questCenterInitialized)
				return;
			
			InitializeHelper();
					
			// The timer is registered after the first send, so the first check comes one full
			// interval later.
			_questCenterReattemptTimer = TimeManager.Instance.RegisterForRepeatInvoke(
				INITIALIZE_RETRY_INTERVAL_SEC,
				CheckInitializationStatus
			);
		}

        /// <summary>
        /// The only message that combines init, base, progress and adwall params. Initialize uses
        /// it for the first send and CheckInitializationStatus for the resend.
        /// </summary>
        private void InitializeHelper() 
        {
			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "initialize" }
			};

			GetInitParams(flutterData);
			GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);

			GetAdwallParam(flutterData);


			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				true
			});

			// Set only after FireBridgeCall returns. If that call throws, the flag stays false and
			// every gated action keeps refusing to run.
			_questCenterInitialized = true;
		}

		/// <summary>
		/// Public, so it can be called again to push a changed experiment set. The provider's
		/// JObject is nested as-is under "experimentsInfo", and nothing is sent when that object
		/// has no properties.
		/// </summary>
		public void UpdateExperimentInfo()
		{
			JObject syncedExpHash = _initParamsProvider.GetSyncedExperiments();

			if (syncedExpHash.Count == 0)
				return;

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "experiments" },
				{ "action", "update" },
				{ "experimentsInfo", syncedExpHash }
			};

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				true
			});
		}

		/// <summary>
		/// Cases: (a) the message was never sent, or the module has acknowledged it: stop the
		/// timer. (b) Sent, not acknowledged, 0 resends so far: resend, raise the count to 1, and
		/// keep the timer. (c) Sent, not acknowledged, 1 resend: stop the timer. A resend is the
		/// only outcome that leaves the timer registered.
		/// </summary>
		private void CheckInitializationStatus() 
        {		
			bool conditionsMet = false;

			// QuestsInitComplete is read from the bridge; this class never writes it.
			if (_questCenterInitialized && !SytezoFlutterBridge.QuestsInitComplete)
			{
				if (_questCenterInitializeReattempts < INITIALIZE_REATTEMPT_LIMIT)
				{
					InitializeHelper();
					_questCenterInitializeReattempts++;
				}
				else
				{
					conditionsMet = true;
				}
			}
			else 
			{
				conditionsMet = true;
			}

			// Unregistering here ends the repeat cycle, so a stopped check never resends later.
			if (conditionsMet)
				TimeManager.Instance.UnregisterForRepeatInvoke(_questCenterReattemptTimer);	
		}

		/// <summary>
		/// Passes "unknown" as the source and, unlike the quest actions, does not require the
		/// initialize message to have been sent.
		/// </summary>
		public void ShowAdWall()
		{
			_sytezoAdwallHandler.ShowAdwall("unknown");
		}

		/// <summary>
		/// Like most actions below, this drops the request with a warning when initialize has not
		/// been sent yet. Nothing is queued for replay.
		/// </summary>
		public void ShowQuestCenter()
        {
			if (!_questCenterInitialized){
				Debug.LogWarning("SytezoQuestsHandler - trying to execute ShowQuestCenter before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "showQuestCenter" }
			};

			GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
        }

        /// <summary>
        /// Returns nothing itself. The callback object names HandleUpdateQuestViewList as the
        /// handler for this request, and only base params are sent, with no progress.
        /// </summary>
        public void GetQuestList() 
        {
			if (!_questCenterInitialized){
				Debug.LogWarning("SytezoQuestsHandler - trying to execute GetQuestList before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "getCondensedQuestsViewData" },
			};

			GetBaseFlutterParams(flutterData);
			flutterData["callback"] = new SytezoQuestCallback("HandleUpdateQuestViewList", false).GetJson();

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
        }

        /// <summary>
        /// Also run by OnAppPausedUnityThread, ahead of SaveDataToFlutter.
        /// </summary>
        public void UpdateAllQuests()
        {
			if (!_questCenterInitialized){
				Debug.LogWarning("SytezoQuestsHandler - trying to execute UpdateAllQuests before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "updateAllQuests" }
			};

			GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
        }

        /// <summary>
        /// The overloads differ only in conditionalProgress: absent here, a JSON number in the int
        /// overload, a JSON string in the string one. For example, ("x", 3) adds
        /// "conditionalProgress": 3, while ("x", "3") adds "conditionalProgress": "3".
        /// </summary>
        public void IncrementActionForQuestType(string questType)
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute IncrementActionForQuestType before initialization");
				return;
			}

			JObject flutterData = IncrementActionHandler();
			flutterData["questType"] = questType;

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        public void IncrementActionForQuestType(string questType, int conditionalProgress)
        {
			if (!_questCenterInitialized)
			{
				Debug.LogWarning("SytezoQuestsHandler - trying to execute IncrementActionForQuestType before initialization");
				return;
			}

			JObject flutterData = IncrementActionHandler();
			flutterData["questType"] = questType;
			flutterData["conditionalProgress"] = conditionalProgress;

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        public void IncrementActionForQuestType(string questType, string conditionalProgress)
        {
			if (!_questCenterInitialized)
			{
				Debug.LogWarning("SytezoQuestsHandler - trying to execute IncrementActionForQuestType before initialization");
				return;
			}

			JObject flutterData = IncrementActionHandler();
			flutterData["questType"] = questType;
			flutterData["conditionalProgress"] = conditionalProgress;

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// Each dictionary is added only when it is non-null and non-empty. If all three are
        /// skipped, nothing is sent. Nested int keys serialize as strings: {"collect": {5: 2}}
        /// becomes {"collect": {"5": 2}}.
        /// </summary>
        public void IncrementActionForQuestTypeBatched(
			Dictionary<string, int> incNonConditional,
			Dictionary<string, Dictionary<int, int>> incIntConditional,
			Dictionary<string, Dictionary<string, int>> incStringConditional
		)
        {
			if (!_questCenterInitialized)
			{
				Debug.LogWarning("SytezoQuestsHandler - trying to execute IncrementActionForQuestTypeBatched before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "incQuestProgressBatched" }
			};

			JObject batchedData = new JObject();

			if (null != incNonConditional && incNonConditional.Count > 0)
			{
				batchedData["nonConditional"] = JObject.FromObject(incNonConditional);
			}

            if (null != incIntConditional && incIntConditional.Count > 0)
            {
                batchedData["intConditional"] = JObject.FromObject(incIntConditional);
            }

            if (null != incStringConditional && incStringConditional.Count > 0)
            {
                batchedData["stringConditional"] = JObject.FromObject(incStringConditional);
            }

			// This check sits before the provider reads, so an all-empty batch returns without
			// building base or progress params.
			if (batchedData.Count == 0)
                return;

            GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);
			flutterData["batchedData"] = batchedData;


			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// Sends the full base and progress snapshot under the updateQuestStatusCounts action.
        /// </summary>
        public void UpdateQuestStatusCounts()
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute UpdateQuestStatusCounts before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "updateQuestStatusCounts" }
			};

			GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// Sends shouldResetDailyQuests with base params only and no progress.
        /// </summary>
        public void TryResetDailyQuests()
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute TryResetDailyQuests before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "shouldResetDailyQuests" }
			};

			GetBaseFlutterParams(flutterData);

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// Unlike TryResetDailyQuests, this includes progress params along with the base params.
        /// </summary>
        public void ResetDailyQuestsComplete()
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute ResetDailyQuestsComplete before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "resetDailyQuestsComplete" }
			};

			GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// The ids become a JSON array under "claimList". The callback names
        /// HandleUpdateQuestClaim, and no progress params are sent.
        /// </summary>
        public void ClaimQuests(List<string> questIds)
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute ClaimQuests before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "claimListOfQuests" }
			};

			GetBaseFlutterParams(flutterData);
			flutterData["claimList"] = JArray.FromObject(questIds);
			flutterData["callback"] = new SytezoQuestCallback("HandleUpdateQuestClaim", false).GetJson();

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
        }

        /// <summary>
        /// Sends one questId with base params only.
        /// </summary>
        public void ClickQuest(string questId)
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute XpromoRedirection before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "handleQuestClickAction" }
			};

			GetBaseFlutterParams(flutterData);
			flutterData["questId"] = questId;

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// The status is the integer value of SytezoQuestStatus.EnumValue.Claimed, as defined by
        /// that enum.
        /// </summary>
        public void UpdateRelatedQuestsClaimed(List<string> questIds)
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute UpdateRelatedQuestsClaimed before initialization");
				return;
			}

			UpdateRelatedQuestsStatus(questIds, ((int)SytezoQuestStatus.EnumValue.Claimed));
        }

		/// <summary>
		/// Same path as UpdateRelatedQuestsClaimed but with the Running value.
		/// </summary>
		public void UpdateRelatedQuestsStarted(List<string> questIds)
		{
			if (!_questCenterInitialized)
			{
				Debug.LogWarning("SytezoQuestsHandler - trying to execute UpdateRelatedQuestsClaimed before initialization");
				return;
			}

			UpdateRelatedQuestsStatus(questIds, ((int)SytezoQuestStatus.EnumValue.Running));
		}

        /// <summary>
        /// Has no initialization check of its own; it relies on the checks in its two public
        /// callers.
        /// </summary>
        private void UpdateRelatedQuestsStatus(List<string> questIds, int status)
        {
			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "updateRelatedQuestsStatus" }
			};

			GetBaseFlutterParams(flutterData);
			flutterData["relatedQuests"] = JArray.FromObject(questIds);
			flutterData["questStatus"] = status;

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// Sends handleQuestCenterView with base params only.
        /// </summary>
        public void ViewQuestCenter()
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute ViewQuestCenter before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "handleQuestCenterView" }
			};

			GetBaseFlutterParams(flutterData);

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// The ids go out as "questList", and source is sent as given.
        /// </summary>
        public void ViewQuests(List<string> questIds, string source)
        {
			if (!_questCenterInitialized)
            {
				Debug.LogWarning("SytezoQuestsHandler - trying to execute ViewQuests before initialization");
				return;
			}

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "handleQuestsViewAction" }
			};

			GetBaseFlutterParams(flutterData);
			flutterData["questList"] = JArray.FromObject(questIds);
			flutterData["source"] = source;

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				false
			});
		}

        /// <summary>
        /// Returns silently, with no warning, before initialization. Like the other lifecycle
        /// messages, it passes true as the third bridge argument.
        /// </summary>
        public void SaveDataToFlutter()
        {
			if (!_questCenterInitialized)
				return;

			JObject flutterData = new JObject
			{
				{ "route", "sytezo" },
				{ "controller", "quests" },
				{ "action", "saveProgress" }
			};

			GetBaseFlutterParams(flutterData);
			GetGameProgressParams(flutterData);

			SytezoFlutterBridge.FireBridgeCall(new object[]
			{
				flutterData.ToString(Formatting.None),
				false,
				true
			});
		}

        /// <summary>
        /// If initialize was sent, this sends resetQuestData with the retention state (default 0),
        /// clears the flag and reinitializes. If it was never sent, it just runs Initialize. Either
        /// way a new retry timer is registered.
        /// </summary>
        public void ResetInGameQuestData(int progressRetentionState = 0)
        {
			if (_questCenterInitialized)
            {
				JObject flutterData = new JObject
				{
					{ "route", "sytezo" },
					{ "controller", "quests" },
					{ "action", "resetQuestData" },
					{ "progressRetentionState", progressRetentionState }
				};

				GetBaseFlutterParams(flutterData);
				GetGameProgressParams(flutterData);

				SytezoFlutterBridge.FireBridgeCall(new object[]
				{
					flutterData.ToString(Formatting.None),
					false,
					true
				});

				// Without clearing the flag, the guard in Initialize would return and no new
				// initialize message would go out.
				_questCenterInitialized = false;
			}

			Initialize();
		}

        /// <summary>
        /// Silently does nothing before initialization; no warning is logged.
        /// </summary>
        public void ShareDataBetweenGames()
        {
			if (_questCenterInitialized)
            {
				JObject flutterData = new JObject
				{
					{ "route", "sytezo" },
					{ "controller", "quests" },
					{ "action", "shareDataBetweenGames" }
				};

				GetBaseFlutterParams(flutterData);
				GetGameProgressParams(flutterData);

				SytezoFlutterBridge.FireBridgeCall(new object[]
				{
					flutterData.ToString(Formatting.None),
					false,
					true
				});
			}
		}

        /// <summary>
        /// Same guard and payload as ShareDataBetweenGames, but with the gettingSharedData action;
        /// called on resume.
        /// </summary>
        public void GettingSharedData()
        {
			if (_questCenterInitialized)
            {
				JObject flutterData = new JObject
				{
					{ "route", "sytezo" },
					{ "controller", "quests" },
					{ "action", "gettingSharedData" }
				};

				GetBaseFlutterParams(flutterData);
				GetGameProgressParams(flutterData);

				SytezoFlutterBridge.FireBridgeCall(new object[]
				{
					flutterData.ToString(Formatting.None),
					false,
					true
				});
			}
		}

        /// <summary>
        /// Keeps AssumeMainThread true while the callback and the updateAllQuests, saveProgress and
        /// shareDataBetweenGames messages run, in that order, then clears it. There is no
        /// try/finally, so an exception from method leaves the flag true and skips the messages.
        /// Before initialization only the callback has any effect.
        /// </summary>
        public void OnAppPausedUnityThread(PauseEvent method)
        {
			SytezoFlutterBridge.AssumeMainThread = true;

			method?.Invoke();

			UpdateAllQuests();
			SaveDataToFlutter();
			ShareDataBetweenGames();
			SytezoFlutterBridge.AssumeMainThread = false;
		}

        /// <summary>
        /// Resume counterpart: runs the callback, then sends gettingSharedData, with
        /// AssumeMainThread set for the duration.
        /// </summary>
        public void OnAppResumedUnityThread(PauseEvent method)
        {
			SytezoFlutterBridge.AssumeMainThread = true;
			method?.Invoke();
			GettingSharedData();
			SytezoFlutterBridge.AssumeMainThread = false;
		}

        /// <summary>
        /// Snapshot of init parameters, read once in the constructor and serialized by GetJson.
        /// Every field is assigned in the constructor, so the initializer defaults never reach the
        /// JSON.
        /// </summary>
        private class SytezoQuestsInitState
        {
            private readonly IQuestsInitParams _paramsProvider;

			// Required Init Params
			private readonly int _gameId = 0;		//Game Specific ID
			private readonly int _clientId = 0;		//ClientId for this platform.

            // Optional Init Params
            private readonly string _refId = "";
			private readonly string _adId = "";
			private readonly string _nativeAdId = "";
			private readonly bool _isLat = false;
			private readonly bool _isLatWithoutAdjust = false;
			private readonly bool _isTablet = false;
			private readonly string _country = "";
			private readonly int _build = -1;
			private readonly int _maxCoins = -1;
			private readonly string _baseFile = "";
			private readonly int _genericMetric = -1;
			private readonly JObject _questVersion = null;
			private readonly JObject _gameUserInfoHash = null;
			private readonly string _questAllocation = "";
			private readonly int _customisableUIAllocation = 0;
			private readonly int _minPayout = -1;
			private readonly int _payoutRoundOff = -1;
			private readonly JObject _questTypeParams = null;
			private readonly JObject _callbacks = null;
			private readonly List<double> _milestones;
			private readonly int _milestoneMinThreshold;

			public SytezoQuestsInitState(IQuestsInitParams paramsProvider)
			{
				_paramsProvider = paramsProvider;

				
				_gameId = _paramsProvider.GetGameId();
				_clientId = _paramsProvider.GetClientId();

				_refId = _paramsProvider.GetRefId();
                _adId = _paramsProvider.GetAdvertiserOrAdjustId();
                _nativeAdId = _paramsProvider.GetAdvertiserId();
                _isLat = _paramsProvider.IsLimitAdTracking();
                _isLatWithoutAdjust = _paramsProvider.IsLimitAdTrackingWithoutAdjust();
                _isTablet = _paramsProvider.IsTablet();
                _country = _paramsProvider.GetCountry();
				_build = _paramsProvider.GetBuildNumber();
				_maxCoins = _paramsProvider.GetMaxCoinLimit();
				_minPayout = _paramsProvider.GetMinimumCoinPayout();
				_payoutRoundOff = _paramsProvider.GetCoinPayoutRoundOff();
				_genericMetric = _paramsProvider.GetGenericMetric();
				_baseFile = _paramsProvider.GetBaseQuestFile();

				// The key includes the client id, for example client id 7 gives
				// {"sytezo_qc_ab_7": <quest version>}.
				_questVersion = SytezoQuestVersion;
				// A variant of 2 gives "var2"; 0 or any negative value gives "control".
				int questExperimentVariant = _paramsProvider.GetQuestExperimentVariant();
				_questAllocation = questExperimentVariant > 0 ? 
					$"var{questExperimentVariant}" : 
					"control";
				_customisableUIAllocation = _paramsProvider.GetCustomizableUIVariant();

				_gameUserInfoHash = _paramsProvider.GetUserInfoParams();
				// QuestTypeParams and Callbacks are computed properties, so each constructor call
				// builds new objects.
				_questTypeParams = QuestTypeParams;
				_callbacks = Callbacks;

				_milestones = _paramsProvider.GetMilestones();
				_milestoneMinThreshold = _paramsProvider.GetMilestoneMinimumThreshold();
			}
			
			/// <summary>
			/// "gameUserHashInfoParams" is added only when the provider returned a non-null object
			/// with at least one property; otherwise the key is absent.
			/// </summary>
			public JObject GetJson()
            {
				JObject flutterData = new JObject
				{
					// Required Init Params
					{ "gameId", _gameId },	//Game Specific ID
					{ "clientId", _clientId },	//ClientId for this platform

					// Optional Init Params
					{ "refId", _refId },
					{ "adId", _adId },
					{ "nativeAdId", _nativeAdId},
					{ "isLat", _isLat },
					{ "isLatWithoutAdjust", _isLatWithoutAdjust},
					{ "isTablet", _isTablet },
					{ "country", _country },
					{ "build", _build },
					{ "maxCoins", _maxCoins },
					{ "baseFile", _baseFile },
					{ "genericMetric", _genericMetric },
					{ "questVersion", _questVersion },
					{ "questAllocation", _questAllocation },
					{ "sytezoCustomisableQCVariant", _customisableUIAllocation },
					{ "minPayout", _minPayout },
					{ "payoutRoundOff", _payoutRoundOff },
					{ "questTypeParams", _questTypeParams },
					{ "callbacks", _callbacks },
					{ "milestones", JArray.FromObject(_milestones) },
					{ "milestoneMinThreshold", _milestoneMinThreshold}
				};

                if (null != _gameUserInfoHash && _gameUserInfoHash.Count > 0)
                {
					flutterData["gameUserHashInfoParams"] = _gameUserInfoHash;
				}

				return flutterData;
			}

			/// <summary>
			/// Calls GetClientId again instead of reusing _clientId, so the key follows the
			/// provider's current value.
			/// </summary>
			private JObject SytezoQuestVersion
			{
				get
				{
					JObject sytezoQuestVersion = new JObject
					{
						{ "sytezo_qc_ab_" + _paramsProvider.GetClientId().ToString(), _paramsProvider.GetQuestVersion() },
					};

					return sytezoQuestVersion;
				}
			}

			/// <summary>
			/// Keyed by each entry's GetQuestType(). When two entries share a type, the later one
			/// overwrites the earlier. A null list throws NullReferenceException at the ForEach
			/// call.
			/// </summary>
			private JObject QuestTypeParams
			{
				get
				{
                    JObject questTypeParams = new JObject();
					List<SytezoQuestTypeParams> paramsList = _paramsProvider.GetQuestTypeParams();
                    paramsList.ForEach(questTypeParam =>
                    {
                        questTypeParams[questTypeParam.GetQuestType()] = questTypeParam.GetJson();
                    });
                    return questTypeParams;
				}
			}

			/// <summary>
			/// Always maps the ten listed keys to handler names, plus "toastHandler" only when the
			/// provider enables custom toasts. Every callback is built with false as its second
			/// argument.
			/// </summary>
			private JObject Callbacks
			{
				get 
				{
					JObject callback = new JObject
					{
						{ "addCash", new SytezoQuestCallback("HandleAddCash", false).GetJson() },
						{ "resetDailyQuests", new SytezoQuestCallback("HandleResetDailyQuests", false).GetJson() },
						{ "updateNotifs", new SytezoQuestCallback("HandleUpdateQuestCounts", false).GetJson() },
						{ "updateNewTag", new SytezoQuestCallback("HandleUpdateNewTag", false).GetJson() },
						{ "showQuestAnim", new SytezoQuestCallback("HandleNotifyQuestComplete", false).GetJson() },
						{ "showMilestone", new SytezoQuestCallback("HandleNotifyQuestMilestone", false).GetJson() },
						{ "deleteQuestFromQuestCompletedConfig", new SytezoQuestCallback("HandleNotifyQuestClaim", false).GetJson() },
						{ "loadComplete", new SytezoQuestCallback("HandleNotifyLoadComplete", false).GetJson() },
						{ "initAcknowledge", new SytezoQuestCallback("HandleNotifyInitComplete", false).GetJson() },
						{ "updateEligibleGames", new SytezoQuestCallback("HandleNotifyEligibleGames", false).GetJson() },
					};

					if (_paramsProvider.IsCustomToastHandlerEnabled())
					{
						callback["toastHandler"] = new SytezoQuestCallback("HandleToastMessage", false).GetJson();
					}

					return callback;
				}
			}
		}

        /// <summary>
        /// Per-message snapshot of game state. Every field is assigned in the constructor, so the
        /// defaults shown are overwritten.
        /// </summary>
        private class SytezoQuestsGameState
        {
            private readonly IQuestsGameStateParams _paramsProvider;

			// Required Params
			private readonly int _userLevel = 0;		//userlevel
			private readonly int _consLogins = 0;		//consecutive login
			private readonly int _appVersion = 0;		//appversion
			private readonly int _ratedVersion = -1;	//ratedversion
			private readonly int _userCreated = 0;		//createdtimeinepoch(UNIX timestamp in seconds)
			private readonly bool _fbConnected = false;	//Is connected with fb
			private readonly bool _notifPerms = false;	//notification permission

            private readonly bool _isOnline = false;
			private readonly bool _isPayer = false;
			private readonly bool _areQuestsUnlocked = false;
			private readonly int _coins = 0;

			private readonly string _trackingPhylum = "";
			private readonly string _trackingClass = "";

			private readonly JObject _questTypeSpecificMetrics = new JObject();
			private readonly int _dollarOverride = 0;
			private readonly int _subscriptionStatus = 0;
			private readonly int _fbConnectCoins = 0;
			private readonly int _inviteCoins = 0;

            public SytezoQuestsGameState(IQuestsGameStateParams paramsProvider)
            {
                _paramsProvider = paramsProvider;
				_userLevel = _paramsProvider.GetUserLevel();
				_consLogins = _paramsProvider.GetConsecutiveLoginCount();
				_appVersion = _paramsProvider.GetAppVersion();
				_ratedVersion = _paramsProvider.GetRatedVersion();
				_userCreated = _paramsProvider.GetUserCreatedTimestamp();
				_fbConnected = _paramsProvider.IsFbConnected();
				_notifPerms = _paramsProvider.IsNotificationPermissionGranted();

				_isOnline = _paramsProvider.IsOnline();
				_isPayer = _paramsProvider.IsPayer();
				_areQuestsUnlocked = _paramsProvider.AreQuestsUnlocked();
				_coins = _paramsProvider.GetCurrentCoins();

				_trackingClass = _paramsProvider.GetTrackingClass();
				_trackingPhylum = _paramsProvider.GetTrackingPhylum();

				_fbConnectCoins = _paramsProvider.GetFbConnectCoinReward();
				_inviteCoins = _paramsProvider.GetInviteCoinReward();
				_dollarOverride = _paramsProvider.GetDollarOverride();
				_subscriptionStatus = _paramsProvider.GetSubscriptionStatus();
				_questTypeSpecificMetrics = _paramsProvider.GetQuestTypeSpecificMetric();
			}
			
			public JObject GetJson()
            {
				JObject flutterData = new JObject
				{
					//Required
					{ "userLevel", _userLevel }, //userLevel
					{ "consLogins", _consLogins }, //consecutive login days
					{ "appVersion", _appVersion },	//appVersion
					{ "ratedVersion", _ratedVersion },	//ratedVersion
					{ "userCreated", _userCreated },	//userCreated
					{ "fbConnected", _fbConnected },	//fbconnected
					{ "notifPerms", _notifPerms },	//notifPerms
					{ "isOnline", _isOnline },
					{ "isPayer", _isPayer },
					{ "areQuestsUnlocked", _areQuestsUnlocked},
					{ "coins", _coins},

					{ "trackingPhylum", _trackingPhylum},
					{ "trackingClass", _trackingClass},

					{ "fbConnectCoins", _fbConnectCoins},
					{ "inviteCoins", _inviteCoins},
					{ "dollarOverride", _dollarOverride},
					{ "subscriptionStatus", _subscriptionStatus},

					{ "questTypeSpecificMetrics", _questTypeSpecificMetrics},
				};

				return flutterData;
            }

		}

        /// <summary>
        /// Holds only the provider, so each getter reads fresh data on every call.
        /// </summary>
        private class SytezoQuestsGameProgress
		{
			private readonly IQuestsGameProgressParams _progressProvider;

			public SytezoQuestsGameProgress(IQuestsGameProgressParams progressProvider)
            {
				_progressProvider = progressProvider;

			}

			/// <summary>
			/// Copies the provider dictionary, so {"level": 3, "stars": 10} becomes the same JSON
			/// object. A null or empty dictionary yields {"_": ""}.
			/// </summary>
			public JObject GetGameProgress()
            {
				JObject progress = new JObject();

				Dictionary<string, int> progressTypes = _progressProvider.GetGameProgress();
				if (null != progressTypes)
                {
					foreach (KeyValuePair<string, int> entry in progressTypes)
					{
						progress[entry.Key] = entry.Value;
					}
				}
				
				if (progress.Count == 0)
					progress["_"] = "";

				return progress;
			}

			/// <summary>
			/// Same copy-then-placeholder pattern as GetGameProgress, with boolean values.
			/// </summary>
			public JObject GetQuestUnlockState()
			{
				JObject state = new JObject();

				Dictionary<string, bool> unlockStates = _progressProvider.GetQuestUnlockStateByType();
				if (null != unlockStates)
                {
					foreach (KeyValuePair<string, bool> entry in unlockStates)
					{
						state[entry.Key] = entry.Value;
					}
				}

				if (state.Count == 0)
					state["_"] = "";

				return state;
			}

			/// <summary>
			/// Same pattern with string values; an empty or null map yields {"_": ""}.
			/// </summary>
			public JObject GetQuestDescOverrides()
			{
				JObject overrides = new JObject();

				Dictionary<string, string> descOverrides = _progressProvider.GetQuestDescOverridesByType();
				if (null != descOverrides) 
				{
					foreach (KeyValuePair<string, string> entry in descOverrides)
					{
						overrides[entry.Key] = entry.Value;
					}
				}

				if (overrides.Count == 0)
					overrides["_"] = "";

				return overrides;
			}

			/// <summary>
			/// Same pattern with integer reward values.
			/// </summary>
			public JObject GetQuestRewardOverrides()
			{
				JObject overrides = new JObject();

				Dictionary<string, int> rewardOverrides = _progressProvider.GetQuestRewardOverridesByType();
				if (null != rewardOverrides)
                {
					foreach (KeyValuePair<string, int> entry in rewardOverrides)
					{
						overrides[entry.Key] = entry.Value;
					}
				}

				if (overrides.Count == 0)
					overrides["_"] = "";

				return overrides;
			}

		}

	}
}
