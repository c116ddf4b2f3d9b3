#define CCPA_ENABLED
using System.IO;
using Library;
using NonGdpr;
using ObsaRioAnimation;
using PSCommonServices;
using WellaLor;
using UnityEngine;

namespace commonInfra.Unity
{
	public class CCPAv3
	{
		private static CCPAv3 Instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}
				
				_instance = new CCPAv3();
				PSAppLifecycleEvents.OnApplicationResumed += OnApplicationResumed;

				return _instance;
			}
		}

		public static void Initialize()
		{
			if (_isInitialized == false)
			{
				Instance.LoadFromFile();
				_isInitialized = true;
			}
		}

		private static void OnApplicationResumed()
		{
			if (Instance._lastStatusCheckTimestamp + 3600L < PSUtil.GetCurrentServerTimestamp())
			{
				Instance._lastStatusCheckTimestamp = PSUtil.GetCurrentServerTimestamp();
				Instance.PerformStatusCheck();
			}
		}

		#region Native Call
		private void PerformStatusCheck()
		{
#if CCPA_ENABLED && UNITY_ANDROID && !UNITY_EDITOR
			using (var fMBridgeClass = new AndroidJavaClass("in.obsario.common.flutter.FlutterBridge"))
			{
				var keyValues = new JSONObject();
				keyValues.AddField("route", "data_privacy");
				keyValues.AddField("action", "updateDataRequestStatus");
				fMBridgeClass.CallStatic("sendDataToFlutterModule", keyValues.Print(false), false);
			}
#endif
		}
		#endregion
		
		public static void TriggerCancelDeletion()
		{
#if CCPA_ENABLED && UNITY_ANDROID && !UNITY_EDITOR
			using (var fMBridgeClass = new AndroidJavaClass("in.obsario.common.flutter.FlutterBridge"))
			{
				var keyValues = new JSONObject();
				keyValues.AddField("route", "data_privacy");
				keyValues.AddField("action", "sendCancelDeletionRequest");
				fMBridgeClass.CallStatic("sendDataToFlutterModule", keyValues.Print(false), false);
			}
#endif
		}
		
		private void CheckAndShowLockScreen()
		{
			if (IsAccountLocked)
				PSScreenManager.ShowPopup<CCPAv3DeleteOrCancelPopup>(ShouldCancelDeletionOptionBeShown, DataDeletionTime);
		}

		public static void UIControllerDataCallback(string data)
		{
			Instance.OnNativeCallback(data);
		}

		public void OnNativeCallback(string data)
		{
			OnDataLoaded(data);
			
			HandleLockScreen();
		}
		
		public static bool HandleLockScreen()
		{
			if (PSScreenManager.IsTopBaseScreenOfType(typeof(CCPAv3DeleteOrCancelPopup)) && !Instance.IsAccountLocked)
			{
				(PSScreenManager.GetTopMostBaseScreen() as CCPAv3DeleteOrCancelPopup)?.CheckHide();
			}
			else if (Instance.IsAccountLocked && !PSScreenManager.IsTopBaseScreenOfType(typeof(CCPAv3DeleteOrCancelPopup)))
			{
				Instance.CheckAndShowLockScreen();
			}

			return Instance.IsAccountLocked;
		}

		
		#region Variables

		private static CCPAv3 _instance;

		private CCPAv3.AccountDeletionRequestStatus _deletionRequestStatus = CCPAv3.AccountDeletionRequestStatus.RequestStatusEmpty;
		
		private string _userTicketId = "";
		private string _refIdSha = "";
		private string _retrievalRequestId = "";
		private string _retrievalRequestStatus = "";
		private string _retrievalRequestSuccessTime = "";
		private int _retrievalRequestSuccessCount = 0;
		private string _firstRetrievalRequestAcceptTime = "";
		private bool _isRetrievalRequestPendingToBeSent = false;
		private string _retrievalRequestCreatedTime = "";

		
		private string _deletionRequestId = "";
		private string _deletionRequestSuccessTime = "";
		private string _deletionRequestReceivedTime = "";
		private bool _isDeletionRequestPendingToBeSent = false;
		
		
		private bool _userEmailChosen = false;
		private bool _userOptedOut = false;
		private string _chosenOptOutReason = "";
		private bool _isOptInRewardToBeShown = false;
		private bool _hasUserReadTerms = false;

		private string _chosenDeleteReason = "";
		private bool _isDeleteReasonChosen = false;

		private bool _currentConsentStatus = true;

		/// <summary>
		/// Stores Last time the status check was made.
		/// Next time will not be made until atleast an hour has passed since then.
		/// </summary>
		private long _lastStatusCheckTimestamp = 0L;
		
		/// <summary>
		/// Bool to track when to show the jewel notif for retrieval request status success from help center. Will reset once shown.
		/// </summary>
		public static bool ShowJewelNotifForHelpCenter = false;

		#endregion
		

		#region Load For File

		private const string CCPA_FILE_NAME = "ccpa_v3.json";

		private static bool _isInitialized = false;

		private void LoadFromFile()
		{
			string contentString = Util.LoadTextFromFile(CCPA_FILE_NAME, true);

			if (string.IsNullOrEmpty(contentString))
			{
				SaveToFile();
				return;
			}

			JSONObject values = new JSONObject(contentString);
			
			_userTicketId = values.GetField("userTicketId").str;
			_refIdSha = values.GetField("refIdSha").str;
			_retrievalRequestId = values.GetField("retrievalRequestId").str;
			_retrievalRequestStatus = values.GetField("retrievalRequestStatus").str;
			_retrievalRequestSuccessTime = values.GetField("retrievalRequestSuccessTime").str;
			int.TryParse(values.GetField("retrievalRequestSuccessCount").str, out _retrievalRequestSuccessCount);
			_firstRetrievalRequestAcceptTime = values.GetField("firstRetrievalRequestAcceptTime").str;
			bool.TryParse(values.GetField("isRetrievalRequestPendingToBeSent").str, out _isRetrievalRequestPendingToBeSent);
			_retrievalRequestCreatedTime = values.GetField("retrievalRequestCreatedTime").str;

			_deletionRequestId = values.GetField("deletionRequestId").str;
			int.TryParse(values.GetField("deletionRequestStatus").str, out int tempDeletionRequestStatus);
			_deletionRequestStatus = (CCPAv3.AccountDeletionRequestStatus) tempDeletionRequestStatus;
			_deletionRequestSuccessTime = values.GetField("deletionRequestSuccessTime").str;
			_deletionRequestReceivedTime = values.GetField("deletionRequestReceivedTime").str;
			bool.TryParse(values.GetField("isDeletionRequestPendingToBeSent").str, out _isDeletionRequestPendingToBeSent);

			bool.TryParse(values.GetField("userEmailChosen").str, out _userEmailChosen);
			bool.TryParse(values.GetField("userOptedOut").str, out _userOptedOut);
			_chosenOptOutReason = values.GetField("chosenOptOutReason").str;
			bool.TryParse(values.GetField("isOptInRewardToBeShown").str, out _isOptInRewardToBeShown);
			bool.TryParse(values.GetField("hasUserReadTerms").str, out _hasUserReadTerms);

			_chosenDeleteReason = values.GetField("chosenDeleteReason").str;
			bool.TryParse(values.GetField("isDeleteReasonChosen").str, out _isDeleteReasonChosen);
			
			bool.TryParse(values.GetField("currentConsentStatus").str, out _currentConsentStatus);
		}

		private void SaveToFile()
		{
			var jsonObj = new JSONObject();
			jsonObj.AddField("userTicketId", _userTicketId);
			jsonObj.AddField("refIdSha", _refIdSha);
			jsonObj.AddField("retrievalRequestId", _retrievalRequestId);
			jsonObj.AddField("retrievalRequestStatus", _retrievalRequestStatus);
			jsonObj.AddField("retrievalRequestSuccessTime", _retrievalRequestSuccessTime);
			jsonObj.AddField("retrievalRequestSuccessCount", _retrievalRequestSuccessCount.ToString());
			jsonObj.AddField("firstRetrievalRequestAcceptTime", _firstRetrievalRequestAcceptTime);
			jsonObj.AddField("isRetrievalRequestPendingToBeSent", _isRetrievalRequestPendingToBeSent.ToString());
			jsonObj.AddField("retrievalRequestCreatedTime", _retrievalRequestCreatedTime);
			
			jsonObj.AddField("deletionRequestId", _deletionRequestId);
			jsonObj.AddField("deletionRequestStatus", ((int) _deletionRequestStatus).ToString());
			jsonObj.AddField("deletionRequestSuccessTime", _deletionRequestSuccessTime);
			jsonObj.AddField("deletionRequestReceivedTime", _deletionRequestReceivedTime);
			jsonObj.AddField("isDeletionRequestPendingToBeSent", _isDeletionRequestPendingToBeSent.ToString());
			
			jsonObj.AddField("userEmailChosen", _userEmailChosen.ToString());
			jsonObj.AddField("userOptedOut", _userOptedOut.ToString());
			jsonObj.AddField("chosenOptOutReason", _chosenOptOutReason);
			jsonObj.AddField("isOptInRewardToBeShown", _isOptInRewardToBeShown.ToString());
			jsonObj.AddField("hasUserReadTerms", _hasUserReadTerms.ToString());
			
			jsonObj.AddField("chosenDeleteReason", _chosenDeleteReason);
			jsonObj.AddField("isDeleteReasonChosen", _isDeleteReasonChosen.ToString());
			
			jsonObj.AddField("currentConsentStatus", _currentConsentStatus.ToString());
			
			Util.WriteTextToFile(CCPA_FILE_NAME, jsonObj.Print(false));
		}
		
		#endregion


		#region Data Retrieval

		/// <summary>
		/// Responsible for consuming data pushed from the V3 Flutter Modules
		/// </summary>
		private void OnDataLoaded(string data)
		{
			string resetRetrievalRequestStatus = _retrievalRequestStatus;

			if (string.IsNullOrEmpty(data) == false)
			{
				JSONObject values = new JSONObject(data);
				if (values.HasField("userTicketId"))
				{
					_userTicketId = values.GetField("userTicketId").str;
				}
				if (values.HasField("refIdSha"))
				{
					_refIdSha = values.GetField("refIdSha").str;
				}

				if (values.HasField("retrievalRequestId"))
				{
					_retrievalRequestId = values.GetField("retrievalRequestId").str;
				}

				if (values.HasField("retrievalRequestStatus"))
				{
					_retrievalRequestStatus = values.GetField("retrievalRequestStatus").str;
					if (resetRetrievalRequestStatus != _retrievalRequestStatus && _retrievalRequestStatus == "success")
					{
						ShowJewelNotifForHelpCenter = true;
					}
				}

				if (values.HasField("retrievalRequestSuccessTime"))
				{
					_retrievalRequestSuccessTime = values.GetField("retrievalRequestSuccessTime").str;
				}

				if (values.HasField("retrievalRequestSuccessCount"))
				{
					int.TryParse(values.GetField("retrievalRequestSuccessCount").str, out _retrievalRequestSuccessCount);
				}
				
				if (values.HasField("firstRetrievalRequestAcceptTime"))
				{
					_firstRetrievalRequestAcceptTime = values.GetField("firstRetrievalRequestAcceptTime").str;
				}
				
				if (values.HasField("isRetrievalRequestPendingToBeSent"))
				{
					bool.TryParse(values.GetField("isRetrievalRequestPendingToBeSent").str, out _isRetrievalRequestPendingToBeSent);
				}
				
				if (values.HasField("retrievalRequestCreatedTime"))
				{
					_retrievalRequestCreatedTime = values.GetField("retrievalRequestCreatedTime").str;
				}

				if (values.HasField("deletionRequestId"))
				{
					_deletionRequestId = values.GetField("deletionRequestId").str;
				}
				
				if (values.HasField("deletionRequestStatus"))
				{
					switch (values.GetField("deletionRequestStatus").str)
					{
						case "requested":
							_deletionRequestStatus = CCPAv3.AccountDeletionRequestStatus.RequestStatusRequested;
							break;
                            
						case "processing":
							_deletionRequestStatus = CCPAv3.AccountDeletionRequestStatus.RequestStatusRequested;
							break;
                            
						case "success":
							_deletionRequestStatus = CCPAv3.AccountDeletionRequestStatus.RequestStatusSuccess;
							break;
						
						case "user-cancelled":
							_deletionRequestStatus = CCPAv3.AccountDeletionRequestStatus.RequestStatusUserCancelled;
							break;
                            
						default:
							_deletionRequestStatus = CCPAv3.AccountDeletionRequestStatus.RequestStatusEmpty;
							break;
					}
				}

				if (values.HasField("deletionRequestSuccessTime"))
				{
					_deletionRequestSuccessTime = values.GetField("deletionRequestSuccessTime").str;
				}
				
				if (values.HasField("deletionRequestReceivedTime"))
				{
					_deletionRequestReceivedTime = values.GetField("deletionRequestReceivedTime").str;
				}
				
				if (values.HasField("isDeletionRequestPendingToBeSent"))
				{
					bool.TryParse(values.GetField("isDeletionRequestPendingToBeSent").str, out _isDeletionRequestPendingToBeSent);
				}
				
				if (values.HasField("userEmailChosen"))
				{
					bool.TryParse(values.GetField("userEmailChosen").str, out _userEmailChosen);
				}
				
				if (values.HasField("userOptedOut"))
				{
					bool.TryParse(values.GetField("userOptedOut").str, out _userOptedOut);
				}
				
				if (values.HasField("chosenOptOutReason"))
				{
					_chosenOptOutReason = values.GetField("chosenOptOutReason").str;
				}
				
				if (values.HasField("isOptInRewardToBeShown"))
				{
					bool.TryParse(values.GetField("isOptInRewardToBeShown").str, out _isOptInRewardToBeShown);
				}
				
				if (values.HasField("hasUserReadTerms"))
				{
					bool.TryParse(values.GetField("hasUserReadTerms").str, out _hasUserReadTerms);
				}
				
				if (values.HasField("chosenDeleteReason"))
				{
					_chosenDeleteReason = values.GetField("chosenDeleteReason").str;
				}
				
				if (values.HasField("isDeleteReasonChosen"))
				{
					bool.TryParse(values.GetField("isDeleteReasonChosen").str, out _isDeleteReasonChosen);
				}
				
				if (values.HasField("currentConsentStatus"))
				{
					bool.TryParse(values.GetField("currentConsentStatus").str, out _currentConsentStatus);
				}
				
				SaveToFile();
			}
		}

		#endregion

		#region Account Lock
		
		//Accounts last seen status
		private enum AccountDeletionRequestStatus
		{
			RequestStatusEmpty = 0, 
			RequestStatusRequested = 1,
			RequestStatusUserCancelled = 2,
			RequestStatusSuccess = 3
		}
		
		#endregion


		private long DataDeletionTime
		{
			get
			{
				long.TryParse(_deletionRequestReceivedTime, out long deletionRequestReceivedTime);
				return deletionRequestReceivedTime + (DELETION_CANCEL_DAYS_LIMIT * 24 * 60 * 60);
			}
		}

		public const int DELETION_CANCEL_DAYS_LIMIT = 7;
		
		bool ShouldCancelDeletionOptionBeShown => _deletionRequestStatus == AccountDeletionRequestStatus.RequestStatusRequested
		                                          && PSUtil.GetCurrentServerTimestamp() < DataDeletionTime;

		bool IsAccountLocked => _deletionRequestStatus != AccountDeletionRequestStatus.RequestStatusEmpty
		                        && _deletionRequestStatus != AccountDeletionRequestStatus.RequestStatusUserCancelled;
	}
}
