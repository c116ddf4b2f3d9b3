/*
 * Keeps one process-wide record of a user's privacy consent and data retrieval and deletion
 * requests, and saves it as JSON in a local file. Initialize runs once: it loads the file,
 * registers a native callback and a server connection, then asks the server for the current policy
 * version and law, which HandleResponse stores. Native messages pass through OnDataLoaded, which
 * overwrites only the fields present and saves, and then one of two callback lists fires depending
 * on whether the account is locked. BlockGameplay combines country and law rules, the accepted
 * policy version and deletion state to decide whether play is blocked.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Playsimple;
using PS.Util;
using UnityEngine;

namespace common_infra.Unity
{
    /// <summary>
    /// Members marked virtual are hooks for subclasses: the two file methods change where the state
    /// is stored, and the empty UI methods do nothing in this class.
    /// </summary>
    public class PSPrivacyHelper
    {
        private static PSPrivacyHelper _instance;
         /// <summary>
         /// Created on first read. The setter lets a subclass instance replace it; setting null
         /// makes the next read create a fresh base instance.
         /// </summary>
         public static PSPrivacyHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PSPrivacyHelper();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// None means the file has not been loaded yet, and the ConsentStatus getter uses it as the
        /// trigger to load. Values are saved as their integers, so renumbering them would change
        /// the meaning of files already on disk.
        /// </summary>
        public enum ConsentType
        {
            None = 0,
            NotAsked = 1,
            Accepted = 2,
            Rejected = 3,
            RequestedDelete = 4,
            DeleteRequestCancelled = 5,
            DataDeleted = 6
        }

        /// <summary>
        /// Makes Initialize do its work only once, including adding the actions passed to it.
        /// </summary>
        private bool _isInitialized = false;
        private PSPrivacyHelper.ConsentType _consentStatus = ConsentType.None;

        private const string LAW_NONE = "";
        private const string LAW_UNKNOWN = "unknown";
        /// <summary>
        /// Starts as "unknown", which is not LAW_NONE, so until the file or the server supplies a
        /// law, IsPrivacyAcceptanceRequired does not return false on law grounds.
        /// </summary>
        private string _applicablePrivacyLaw = LAW_UNKNOWN;
        /// <summary>
        /// The checked version and the accepted version start out different ("1" and "0"), so
        /// IsCurrentPrivacyAccepted is false until an acceptance copies the checked version into
        /// the accepted one.
        /// </summary>
        private string _privacyVersionChecked = "1";
        public string _privacyPolicyAcceptedVersion = "0";
        /// <summary>
        /// The fields from here to _currentConsentStatus mirror keys of the same names in native
        /// messages and in the saved file.
        /// </summary>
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
        private const string FILE_NAME = ".privacy.dat";
        /// <summary>
        /// Read by OnApplicationResumed and compared against PSUtil.GetCurrentTimestamp, so it must
        /// be on the same seconds scale. It is only changed through LastStatusCheckTimestamp.
        /// </summary>
        private long _lastStatusCheckTimestamp = 0;
        private const int DELETION_CANCEL_DAYS_LIMIT = 7;
        /// <summary>
        /// Matched with an exact, case-sensitive Contains against GetCountry's result, so only
        /// these lowercase codes are exempt.
        /// </summary>
        private static readonly List<string> ExcludedCountryList = new List<string> { "ng", "au", "in", "ca", "nz" };

        /// <summary>
        /// These three keys are used both in the saved file and in the object read by
        /// SetOldPrivacyPolicyState.
        /// </summary>
        public const string PRIVACY_VERSRION_CHECKED = "pvc";
        public const string APPLICABLE_PRIVACY_LAW = "apl";
        public const string PRIVACY_POLICY_ACCEPTED_VERSION = "ppav";

        public const string COUNTRY_US = "us";
        public const string COUNTRY_OTHER = "other";
        /// <summary>
        /// Set to true by OnDataLoaded when the retrieval status changes to "success"; this class
        /// never sets it back to false.
        /// </summary>
        public static bool ShowJewelNotifForHelpCenter = false;

        public long LastStatusCheckTimestamp
        {
            get => _lastStatusCheckTimestamp;
            set => _lastStatusCheckTimestamp = value;
        }
        
        /// <summary>
        /// Reading the status while it is still None loads the file. If the load leaves it at None,
        /// for example after a parse error, the next read loads again. The setter saves only when
        /// the value actually changes.
        /// </summary>
        public PSPrivacyHelper.ConsentType ConsentStatus
        {
            get
            {
                if (_consentStatus == PSPrivacyHelper.ConsentType.None)
                {
                    this.LoadFromFile();
                }
                return _consentStatus;
            }
            private set
            {
                bool changing = _consentStatus != value;
                _consentStatus = value;

                if (changing)
                {
                    this.SaveToFile();
                }
            }
        }

        /// <summary>
        /// Adds 604800 seconds (7 × 24 × 3600) to the received time. A received time of
        /// "1700000000" gives 1700604800; text that does not parse counts as 0, giving 604800.
        /// </summary>
        public long DataDeletionTime
        {
            get
            {
                long deletionTime;
                long.TryParse(_deletionRequestReceivedTime, out deletionTime);
                return deletionTime + 604800; //7 days in unix timestamp
            }
        }

        /// <summary>
        /// Multicast delegates: each registration adds another handler, so registering the same
        /// action twice makes it run twice.
        /// </summary>
        private Action _userAcceptedPrivacyPolicy;
        private Action _userCancelledDeletionRequest;
        private Action _userRaisedDeletionRequest;

        public void RegisterForUserAcceptedPrivacyPolicy(Action action)
        {
            _userAcceptedPrivacyPolicy += action;
        }

        /// <summary>
        /// Fired after every accept or reject handled by RaiseUserAcceptedPrivacyPolicy, with the
        /// reason the caller passed.
        /// </summary>
        public static Action<bool, string> OnUserConsentUpdated;

        public static void RaiseOnUserConsentUpdated(bool consentGranted, string chosenReason = "")
        {
            OnUserConsentUpdated?.Invoke(consentGranted, chosenReason);
        }

        /// <summary>
        /// Accepting copies the checked version into the accepted version, sets Accepted, saves and
        /// then runs the accepted handlers. Rejecting sets Rejected, which is saved only if the
        /// status was different before, and runs no accepted handlers.
        /// </summary>
        public void RaiseUserAcceptedPrivacyPolicy(bool consentGranted = true, string chosenReason = "")
        {
            if (consentGranted)
            {
                // The version is assigned before the status because the status setter is what
                // writes the file. The setter writes only when the status changes, so accepting
                // again while already Accepted is saved explicitly below.
                bool alreadyAccepted = _consentStatus == PSPrivacyHelper.ConsentType.Accepted;
                _privacyPolicyAcceptedVersion = _privacyVersionChecked;
                ConsentStatus = PSPrivacyHelper.ConsentType.Accepted;
                if (alreadyAccepted)
                {
                    SaveToFile();
                }
                // Runs after the save, so handlers see the accepted state both in memory and in
                // the file.
                _userAcceptedPrivacyPolicy?.Invoke();
            }
            else
            {
                ConsentStatus = PSPrivacyHelper.ConsentType.Rejected;
            }
            RaiseOnUserConsentUpdated(consentGranted, chosenReason);
        }

        public void RegisterForUserCancelledDeletionRequest(Action action)
        {
            _userCancelledDeletionRequest += action;
        }

        public void RegisterForUserRaisedDeletionRequest(Action action)
        {
            _userRaisedDeletionRequest += action;
        }

        /// <summary>
        /// LoadFromFile runs first so that saved state is in place before any native message or
        /// server response can change it. The actions passed here join the same lists the Register
        /// methods use. Calls after the first one are ignored, and so are their actions.
        /// </summary>
        public virtual void Initialize(Action userAcceptedPrivacyPolicy = null, Action userRaisedDeletionRequest = null,
            Action userCancelledDeletionRequest = null)
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                LoadFromFile();
                NativeCallbackHandler.RegisterForNativeCallback("SendDataToCCPAv3", OnNativeCallback);
                if (userAcceptedPrivacyPolicy != null)
                {
                    _userAcceptedPrivacyPolicy += userAcceptedPrivacyPolicy;
                }

                if (userRaisedDeletionRequest != null)
                {
                    _userRaisedDeletionRequest += userRaisedDeletionRequest;
                }

                if (userCancelledDeletionRequest != null)
                {
                    _userCancelledDeletionRequest += userCancelledDeletionRequest;
                }

                // Uses the same two names that CheckAndRequestForPrivacyStatus sends below, and is
                // registered before that request goes out.
                ConnectionWrapper.Conn.RegisterConnection("ip", "privacy",
                    UserWrapper.Instance);
                CheckAndRequestForPrivacyStatus();
            }
        }

        /// <summary>
        /// Sends nothing when the user has no SyncId. Otherwise it sends a status-update packet
        /// over the Flutter bridge and does not wait for a reply.
        /// </summary>
        public void PerformStatusCheck()
        {
            if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            {
                return;
            }

            JSONObject packet = new JSONObject();
            packet.AddField("route", "data_privacy");
            packet.AddField("action", "updateDataRequestStatus");
            NativeCallbackHandler.FireBridgeCall("in.playsimple.common.flutter.FlutterBridge",
                "sendDataToFlutterModule", true, packet.Print(), false);
        }

        /// <summary>
        /// Static and sent without the SyncId check that PerformStatusCheck makes; it uses the same
        /// route with the cancel-deletion action.
        /// </summary>
        public static void TriggerCancelDeletion()
        {
            JSONObject packet = new JSONObject();
            packet.AddField("route", "data_privacy");
            packet.AddField("action", "sendCancelDeletionRequest");
            NativeCallbackHandler.FireBridgeCall("in.playsimple.common.flutter.FlutterBridge",
                "sendDataToFlutterModule", true, packet.Print(), false);
        }

        /// <summary>
        /// Unwraps a "data" field when one exists and otherwise treats the whole message as the
        /// payload. The consent check runs after every message, even one that changed no field.
        /// </summary>
        public void OnNativeCallback(string data)
        {
            var message = new JSONObject(data);
            if (message.HasField("data"))
            {
                var jsonData = message.GetField("data");
                OnDataLoaded(jsonData.ToString());
            }
            else
            {
                OnDataLoaded(message.ToString());
            }
            
            CheckForChangeInConsentStatus();
        }

        /// <summary>
        /// Fires one of the two lists on every call, whatever the previous status was. An Accepted
        /// status runs the cancelled-deletion handlers, and a NotAsked or Rejected status runs the
        /// raised-deletion handlers.
        /// </summary>
        private void CheckForChangeInConsentStatus()
        {
            if (!IsAccountLocked())
            {
                _userCancelledDeletionRequest?.Invoke();
            }
            else
            {
                _userRaisedDeletionRequest?.Invoke();
            }
        }

        /// <summary>
        /// Applies a partial update: keys missing from the message keep their current values. Empty
        /// data changes nothing and saves nothing. The old retrieval status is captured first so
        /// that a change can be detected.
        /// </summary>
        private void OnDataLoaded(string data)
        {
            var oldStatus = _retrievalRequestStatus;
            if(!string.IsNullOrEmpty(data))
            {
                JSONObject jsonObj = new JSONObject(data);
                if (jsonObj.HasField("userTicketId"))
                {
                    _userTicketId = jsonObj.GetField("userTicketId").str; 
                }
                if (jsonObj.HasField("refIdSha"))
                {
                    _refIdSha = jsonObj.GetField("refIdSha").str; 
                }
                if (jsonObj.HasField("retrievalRequestId"))
                {
                    _retrievalRequestId = jsonObj.GetField("retrievalRequestId").str; 
                }
                if (jsonObj.HasField("retrievalRequestStatus"))
                {
                    _retrievalRequestStatus = jsonObj.GetField("retrievalRequestStatus").str;
                    // Moving from "pending" to "success" raises the flag; receiving "success"
                    // again while already "success" does not.
                    if (oldStatus != _retrievalRequestStatus && _retrievalRequestStatus == "success")
                    {
                        ShowJewelNotifForHelpCenter = true;
                    }
                }

                if (jsonObj.HasField("retrievalRequestSuccessTime"))
                {
                    _retrievalRequestSuccessTime = jsonObj.GetField("retrievalRequestSuccessTime").str; 
                }
                if (jsonObj.HasField("retrievalRequestSuccessCount"))
                {
                    // TryParse writes 0 or false when parsing fails, so a malformed value
                    // overwrites the field with the default.
                    int.TryParse(jsonObj.GetField("retrievalRequestSuccessCount").str, out _retrievalRequestSuccessCount);
                }
                if (jsonObj.HasField("firstRetrievalRequestAcceptTime"))
                {
                    _firstRetrievalRequestAcceptTime = jsonObj.GetField("firstRetrievalRequestAcceptTime").str; 
                }
                if (jsonObj.HasField("isRetrievalRequestPendingToBeSent"))
                {
                    bool.TryParse(jsonObj.GetField("isRetrievalRequestPendingToBeSent").str, out _isRetrievalRequestPendingToBeSent);
                }
                if (jsonObj.HasField("retrievalRequestCreatedTime"))
                {
                    _retrievalRequestCreatedTime = jsonObj.GetField("retrievalRequestCreatedTime").str; 
                }
                if (jsonObj.HasField("deletionRequestId"))
                {
                    _deletionRequestId = jsonObj.GetField("deletionRequestId").str; 
                }
                // Unknown status strings leave the consent status unchanged. The field is set
                // directly rather than through ConsentStatus, so the setter's save is skipped and
                // the single save below records it.
                if (jsonObj.HasField("deletionRequestStatus"))
                {
                    string deletionRequestStatus = jsonObj.GetField("deletionRequestStatus").str;
                    switch (deletionRequestStatus)
                    {
                        case "requested":
                            _consentStatus = ConsentType.RequestedDelete;
                            break;
                        case "processing":
                            _consentStatus = ConsentType.RequestedDelete;
                            break;
                        case "success":
                            _consentStatus = ConsentType.DataDeleted;
                            break;
                        case "user-cancelled":
                            _consentStatus = ConsentType.DeleteRequestCancelled;
                            break;
                    }
                }
                if (jsonObj.HasField("deletionRequestSuccessTime"))
                {
                    _deletionRequestSuccessTime = jsonObj.GetField("deletionRequestSuccessTime").str; 
                }
                if (jsonObj.HasField("deletionRequestReceivedTime"))
                {
                    _deletionRequestReceivedTime = jsonObj.GetField("deletionRequestReceivedTime").str; 
                }
                if (jsonObj.HasField("isDeletionRequestPendingToBeSent"))
                {
                    bool.TryParse(jsonObj.GetField("isDeletionRequestPendingToBeSent").str, out _isDeletionRequestPendingToBeSent);
                }
                if (jsonObj.HasField("userEmailChosen"))
                {
                    bool.TryParse(jsonObj.GetField("userEmailChosen").str, out _userEmailChosen);
                }
                if (jsonObj.HasField("userOptedOut"))
                {
                    bool.TryParse(jsonObj.GetField("userOptedOut").str, out _userOptedOut);
                }
                if (jsonObj.HasField("chosenOptOutReason"))
                {
                    _chosenOptOutReason = jsonObj.GetField("chosenOptOutReason").str; 
                }
                if (jsonObj.HasField("isOptInRewardToBeShown"))
                {
                    bool.TryParse(jsonObj.GetField("isOptInRewardToBeShown").str, out _isOptInRewardToBeShown);
                }
                if (jsonObj.HasField("hasUserReadTerms"))
                {
                    bool.TryParse(jsonObj.GetField("hasUserReadTerms").str, out _hasUserReadTerms);
                }
                if (jsonObj.HasField("chosenDeleteReason"))
                {
                    _chosenDeleteReason = jsonObj.GetField("chosenDeleteReason").str; 
                }
                if (jsonObj.HasField("isDeleteReasonChosen"))
                {
                    bool.TryParse(jsonObj.GetField("isDeleteReasonChosen").str, out _isDeleteReasonChosen);
                }
                if (jsonObj.HasField("currentConsentStatus"))
                {
                    bool.TryParse(jsonObj.GetField("currentConsentStatus").str, out _currentConsentStatus);
                }

                // One save after all fields are applied, so the file never holds half of a
                // message.
                SaveToFile();
            }
        }

        /// <summary>
        /// The default storage hooks read and write FILE_NAME through PSUtil; subclasses may store
        /// the data elsewhere.
        /// </summary>
        protected virtual string LoadCustomFile()
        {
            return PSUtil.LoadTextFromFile(FILE_NAME);
        }

        protected virtual void WriteToCustomFile(JSONObject obj)
        {
            PSUtil.WriteTextToFile(FILE_NAME, obj.Print());
        }

        /// <summary>
        /// With no stored data, the status becomes NotAsked and the file is written at once, so the
        /// next load finds data. Any exception while parsing is logged, and the fields already
        /// assigned before it keep their new values.
        /// </summary>
        private void LoadFromFile()
        {
            string data = LoadCustomFile();
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    JSONObject savedData = new JSONObject(data);
                    if (savedData.HasField(PRIVACY_POLICY_ACCEPTED_VERSION))
                    {
                        _privacyPolicyAcceptedVersion = savedData.GetField(PRIVACY_POLICY_ACCEPTED_VERSION).str;
                    }

                    if (savedData.HasField("consentStatus"))
                    {
                        int enumNumVal;
                        // A value that does not parse becomes 0, which is None.
                        int.TryParse(savedData.GetField("consentStatus").str, out enumNumVal);
                        _consentStatus = (ConsentType)enumNumVal;
                    }
                    else
                    {
                        // Covers files that have no consentStatus key. The comparison runs before
                        // "pvc" is read below, so it uses the in-memory checked version. On a
                        // first load that is "1", so a saved "ppav" of "1" counts as Accepted.
                        if (_privacyPolicyAcceptedVersion == _privacyVersionChecked)
                        {
                            _consentStatus = ConsentType.Accepted;
                        }
                    }

                    if (savedData.HasField(PRIVACY_VERSRION_CHECKED))
                    {
                        _privacyVersionChecked = savedData.GetField(PRIVACY_VERSRION_CHECKED).str;
                    }

                    if (savedData.HasField(APPLICABLE_PRIVACY_LAW))
                    {
                        _applicablePrivacyLaw = savedData.GetField(APPLICABLE_PRIVACY_LAW).str;
                    }

                    // These keys are read without a HasField check. Files written by SaveToFile
                    // always contain them.
                    _userTicketId = savedData.GetField("userTicketId").str;
                    _refIdSha = savedData.GetField("refIdSha").str;
                    _retrievalRequestId = savedData.GetField("retrievalRequestId").str;
                    _retrievalRequestStatus = savedData.GetField("retrievalRequestStatus").str;
                    _retrievalRequestSuccessTime = savedData.GetField("retrievalRequestSuccessTime").str;
                    int.TryParse(savedData.GetField("retrievalRequestSuccessCount").str,
                        out _retrievalRequestSuccessCount);
                    _firstRetrievalRequestAcceptTime = savedData.GetField("firstRetrievalRequestAcceptTime").str;
                    bool.TryParse(savedData.GetField("isRetrievalRequestPendingToBeSent").str,
                        out _isRetrievalRequestPendingToBeSent);
                    _retrievalRequestCreatedTime = savedData.GetField("retrievalRequestCreatedTime").str;
                    _deletionRequestId = savedData.GetField("deletionRequestId").str;
                    _deletionRequestSuccessTime = savedData.GetField("deletionRequestSuccessTime").str;
                    _deletionRequestReceivedTime = savedData.GetField("deletionRequestReceivedTime").str;
                    bool.TryParse(savedData.GetField("isDeletionRequestPendingToBeSent").str,
                        out _isDeletionRequestPendingToBeSent);
                    bool.TryParse(savedData.GetField("userEmailChosen").str, out _userEmailChosen);
                    bool.TryParse(savedData.GetField("userOptedOut").str, out _userOptedOut);
                    _chosenOptOutReason = savedData.GetField("chosenOptOutReason").str;
                    bool.TryParse(savedData.GetField("isOptInRewardToBeShown").str, out _isOptInRewardToBeShown);
                    bool.TryParse(savedData.GetField("hasUserReadTerms").str, out _hasUserReadTerms);
                    _chosenDeleteReason = savedData.GetField("chosenDeleteReason").str;
                    bool.TryParse(savedData.GetField("isDeleteReasonChosen").str, out _isDeleteReasonChosen);
                    bool.TryParse(savedData.GetField("currentConsentStatus").str, out _currentConsentStatus);

                }
                catch (Exception e)
                {
                    PSGameUtil.LogException("CCPA", "LoadFromFile", "Exception when parsing data from ccpa file for data :" + data + " Message : ", e);
                }
            }
            else
            {
                _consentStatus = ConsentType.NotAsked;
                SaveToFile();
            }
        }

        /// <summary>
        /// Rewrites the whole file on each call. Every value is stored as a string: the status as
        /// its integer, counts with ToString, and bools as "True" or "False", which bool.TryParse
        /// reads back when loading.
        /// </summary>
        private void SaveToFile()
        {
            JSONObject savedData = new JSONObject();
            savedData.AddField("consentStatus", ((int)_consentStatus).ToString());
            savedData.AddField(PRIVACY_VERSRION_CHECKED, _privacyVersionChecked);
            savedData.AddField(APPLICABLE_PRIVACY_LAW, _applicablePrivacyLaw);
            savedData.AddField(PRIVACY_POLICY_ACCEPTED_VERSION, _privacyPolicyAcceptedVersion);
            savedData.AddField("userTicketId", _userTicketId);
            savedData.AddField("refIdSha", _refIdSha);
            savedData.AddField("retrievalRequestId", _retrievalRequestId);
            savedData.AddField("retrievalRequestStatus", _retrievalRequestStatus);
            savedData.AddField("retrievalRequestSuccessTime", _retrievalRequestSuccessTime);
            savedData.AddField("retrievalRequestSuccessCount", _retrievalRequestSuccessCount.ToString());
            savedData.AddField("firstRetrievalRequestAcceptTime", _firstRetrievalRequestAcceptTime);
            savedData.AddField("isRetrievalRequestPendingToBeSent", _isRetrievalRequestPendingToBeSent.ToString());
            savedData.AddField("retrievalRequestCreatedTime", _retrievalRequestCreatedTime);
            savedData.AddField("deletionRequestId", _deletionRequestId);
            savedData.AddField("deletionRequestSuccessTime", _deletionRequestSuccessTime);
            savedData.AddField("deletionRequestReceivedTime", _deletionRequestReceivedTime);
            savedData.AddField("isDeletionRequestPendingToBeSent", _isDeletionRequestPendingToBeSent.ToString());
            savedData.AddField("userEmailChosen", _userEmailChosen.ToString());
            savedData.AddField("userOptedOut", _userOptedOut.ToString());
            savedData.AddField("chosenOptOutReason", _chosenOptOutReason);
            savedData.AddField("isOptInRewardToBeShown", _isOptInRewardToBeShown.ToString());
            savedData.AddField("hasUserReadTerms", _hasUserReadTerms.ToString());
            savedData.AddField("chosenDeleteReason", _chosenDeleteReason);
            savedData.AddField("isDeleteReasonChosen", _isDeleteReasonChosen.ToString());
            savedData.AddField("currentConsentStatus", _currentConsentStatus.ToString());
            WriteToCustomFile(savedData);
        }

        #region For consent
        
        /// <summary>
        /// In staging or dev environments a demo country overrides the real one unless it is empty
        /// or a string holding only a NUL character. An empty result becomes "other".
        /// </summary>
        public string GetCountry()
        {
            string country = PSUtil.GetCountry();
            if (PSUtil.IsStagingOrDevEnvironment())
            {
                string demoCountry = PSUtil.GetDemoCountry();
                if (!string.IsNullOrEmpty(demoCountry) && demoCountry != "\0")
                {
                    country = demoCountry;
                }
            }

            if (string.IsNullOrEmpty(country))
            {
                country = COUNTRY_OTHER;
            }

            return country;
        }

        /// <summary>
        /// Returns false only when the law equals LAW_NONE or the country is excluded. With the law
        /// still "unknown", "us" gives true and "in" gives false.
        /// </summary>
        public bool IsPrivacyAcceptanceRequired()
        {
            if (_applicablePrivacyLaw == LAW_NONE)
            {
                return false;
            }
            string country = GetCountry();
            if (ExcludedCountryList.Contains(country))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only Accepted and DeleteRequestCancelled unlock the account; None, NotAsked, Rejected,
        /// RequestedDelete and DataDeleted all lock it. This reads the field directly, so it never
        /// triggers a file load.
        /// </summary>
        public virtual bool IsAccountLocked()
        {
            return _consentStatus != ConsentType.Accepted && _consentStatus != ConsentType.DeleteRequestCancelled;
        }

        public bool IsDataDeletionRequested()
        {
            return _consentStatus == ConsentType.RequestedDelete;
        }

        #endregion

        /// <summary>
        /// Returns before any network call when acceptance is not required, so where the saved law
        /// equals LAW_NONE the server is not asked again.
        /// </summary>
        public void CheckAndRequestForPrivacyStatus()
        {
            if (!IsPrivacyAcceptanceRequired())
            {
                return;
            }
            
            JSONObject body = new JSONObject();
            ConnectionWrapper conn = ConnectionWrapper.Conn;

            conn.SendRequest(PSConstants.LOGIN_SERVER_REST, "privacy", "ip",
                body, false);
        }
        
        /// <summary>
        /// Takes the policy version from "v" and the law from "p". A law equal to LAW_NONE sets
        /// Accepted on the field directly, bypassing the setter's save, so the explicit save below
        /// is what records it. Any other law leaves the status unchanged.
        /// </summary>
        public void HandleResponse(JSONObject data)
        {
            _privacyVersionChecked = data.GetField("v").str;
            _applicablePrivacyLaw = data.GetField("p").str;

            if (_applicablePrivacyLaw == PSPrivacyHelper.LAW_NONE)
            {
                _consentStatus = ConsentType.Accepted;
            }
            
            SaveToFile();
        }

        /// <summary>
        /// A pause value of false means the app resumed. A check is sent only when more than
        /// PSConstants.SECONDS_IN_HOUR has passed since the stored timestamp. With the default
        /// timestamp of 0, that holds whenever the current timestamp exceeds the constant.
        /// </summary>
        private void OnApplicationResumed(bool pause)
        {
            if (!pause)
            {
                if (_lastStatusCheckTimestamp + PSConstants.SECONDS_IN_HOUR < PSUtil.GetCurrentTimestamp())
                {
                    PerformStatusCheck();
                }
            }
        }

        /// <summary>
        /// Needs both an unlocked account and matching versions. If "2" was accepted and the server
        /// now reports "3", this returns false, and BlockGameplay blocks wherever acceptance is
        /// required.
        /// </summary>
        public virtual bool IsCurrentPrivacyAccepted()
        {
            return !IsAccountLocked() && _privacyVersionChecked == _privacyPolicyAcceptedVersion;
        }

        /// <summary>
        /// A pending deletion blocks play even where acceptance is not required. For example, a
        /// LAW_NONE user whose status became RequestedDelete through a native message is blocked.
        /// </summary>
        public virtual bool BlockGameplay()
        {
            if (IsPrivacyAcceptanceRequired() && !IsCurrentPrivacyAccepted())
            {
                return true;
            }
            else if (IsDataDeletionRequested())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The UI and data hooks from here down do nothing in this class, and the two recheck
        /// methods return false, so callers get behavior only from an override.
        /// </summary>
        public virtual void UpdateCountry(JSONObject j)
        {
        }

        public virtual void UpdateAgeRange(JSONObject j)
        {
        }

        public virtual void AcceptPrivacyPolicy()
        {
        }

        public virtual void HandleLockedScreen()
        {
        }

        public virtual void HidePrivacyPolicy()
        {
        }

        public virtual bool RecheckAndTriggerPrivacyPolicy()
        {
            return false;
        }

        public virtual bool RecheckPrivacyPolicy()
        {
            return false;
        }

        /// <summary>
        /// Copies only the keys that are present. It does not change the consent status or save, so
        /// the values reach the file only on the next SaveToFile call.
        /// </summary>
        public void SetOldPrivacyPolicyState(JSONObject jObj)
        {
            if (jObj.HasField(PRIVACY_VERSRION_CHECKED))
            {
                _privacyVersionChecked = jObj.GetField(PRIVACY_VERSRION_CHECKED).str;
            }

            if (jObj.HasField(APPLICABLE_PRIVACY_LAW))
            {
                _applicablePrivacyLaw = jObj.GetField(APPLICABLE_PRIVACY_LAW).str;
            }

            if (jObj.HasField(PRIVACY_POLICY_ACCEPTED_VERSION))
            {
                _privacyPolicyAcceptedVersion = jObj.GetField(PRIVACY_POLICY_ACCEPTED_VERSION).str;
            }
        }
    }
}
