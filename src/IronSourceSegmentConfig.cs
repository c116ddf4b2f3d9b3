/*
 * Chooses the ironSource segment config for the current user and switches optional ad features on.
 * The constructor copies build number, variant, calendar day and the first-session flag from the
 * dynamic config, and creates the feature helpers. It stores the Amazon and ad-type helpers on the
 * mediation object. Initialize must then run four steps in order: fetch the config for the
 * variant; fall back to variant 0 if the build is unknown or too old; initialize the enabled
 * features; pick the user type. TryGetIronSourceSegmentName uses that type to return a segment
 * name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

    public class IronSourceSegmentConfig
    {
        /// <summary>
        /// These flags are static, so they are shared by every instance. The banner and
        /// interstitial units read AmazonAdNetworkEnabled before each load.
        /// </summary>
        private static bool _earlyCohortFeatureEnabled = false;
        private static bool _priceCeilingFeatureEnabled = false;
        private static bool _amazonAdNetworkEnabled = false;
        private static bool _bannerTypeInitEnabled = true;
        private static bool _interstitialTypeInitEnaled = true;
        private static bool _rewardedVideoTypeInitEnabled = true;
        
        private SegmentConfig _userSegmentConfig;
        private IronSourceEarlyCohort _ironSourceEarlyCohortObj;
        private IronSourcePriceCeiling _ironSourcePriceCeilingObj;
        private IronSourceAdMediation _ironSourceAdMediation;
        
        private int _userBuildNum = 0;
        private int _ironSourceVariant = 0;
        private int _userCalendarDay = 0;
        private bool _isFirstSessionOfDay = false;

        private string _ironSourceUserType = "";
        
        public IronSourceSegmentConfig(IronSourceAdMediation mediation, MediationDynamicConfig instanceMediationDynamicConfig)
        {
            _ironSourceAdMediation = mediation;

            _ironSourceEarlyCohortObj = new IronSourceEarlyCohort();
            _ironSourcePriceCeilingObj = new IronSourcePriceCeiling(_ironSourceAdMediation);
            // The Amazon helper is created whether or not the feature is enabled. Its SDK is
            // initialized only later, in InitFeatures.
            _ironSourceAdMediation.AmazonAdNetworkObj = new AmazonAdNetwork.AmazonAdNetwork(_ironSourceAdMediation, instanceMediationDynamicConfig.IsTablet());
            _ironSourceAdMediation.AdTypeInitializationObj = new AdTypeInitialization();
            
            _userBuildNum = instanceMediationDynamicConfig.VersionCode();
            _ironSourceVariant = instanceMediationDynamicConfig.IronSourceVariant();
            _userCalendarDay = instanceMediationDynamicConfig.UserCalendarDay();
            _isFirstSessionOfDay = instanceMediationDynamicConfig.IsFirstSessionOfDay();
            if (_ironSourceAdMediation.ShowLogs)
                Debug.Log("IronSource : SessionData: ironSourceVariant-> " + _ironSourceVariant);
        }
        
        public static bool EarlyCohortFeatureEnabled
        {
            get => _earlyCohortFeatureEnabled;
            set => _earlyCohortFeatureEnabled = value;
        }
        
        /// <summary>
        /// This property has a setter only. The value is read inside this class, by
        /// UpdateIronSourceUserType.
        /// </summary>
        public static bool PriceCeilingFeatureEnabled
        {
            set => _priceCeilingFeatureEnabled = value;
        }
        public static bool AmazonAdNetworkEnabled
        {
            get => _amazonAdNetworkEnabled;
            set => _amazonAdNetworkEnabled = value;
        }

        public static bool BannerTypeInitEnabled
        {
            get => _bannerTypeInitEnabled;
            set => _bannerTypeInitEnabled = value;
        }
    
        public static bool InterstitialTypeInitEnabled
        {
            get => _interstitialTypeInitEnaled;
            set => _interstitialTypeInitEnaled = value;
        }
    
        public static bool RewardedVideoTypeInitEnabled
        {
            get => _rewardedVideoTypeInitEnabled;
            set => _rewardedVideoTypeInitEnabled = value;
        }
        public int IronSourceVariant => _ironSourceVariant;
        public SegmentConfig UserSegmentConfig => _userSegmentConfig;
        
        public void Initialize(MediationDynamicConfig instanceMediationDynamicConfig)
        {
            SetMediationConfigForUser();
            CheckMinBuildAndUpdateUserVariant();
            InitFeatures(instanceMediationDynamicConfig);
            UpdateIronSourceUserType();
        }
        
        private void SetMediationConfigForUser()
        {
            // The result can be null when the mediation data is missing or the client or variant
            // lookup fails.
            _userSegmentConfig = SegmentConfig.GetIronSourceAdConfig(MediationHandler.Client,_ironSourceVariant);
            Debug.LogWarning("mediation checking SetMediationConfigForUser: "+JsonConvert.SerializeObject(_userSegmentConfig));
        }

        /**
         * This method will update the variant to default if the build from which the user downloaded the app is less than the build for current variant
         */
        private void CheckMinBuildAndUpdateUserVariant()
        {
            var isVariantUpdated = false;

            // A build number of 0 is treated as unknown. A config BuildNum of 0 means no minimum.
            // For example, build 120 against a minimum of 130 drops the user to variant 0, and
            // build 140 keeps the variant. When the config is null and the build is known, the
            // variant is kept.
            if (_userBuildNum == 0 || (_userSegmentConfig != null && _userSegmentConfig.BuildNum > 0 && _userBuildNum < _userSegmentConfig.BuildNum))
            {
                _ironSourceVariant = 0;
                isVariantUpdated = true;
            }

            if (isVariantUpdated)
            {
                // The config is fetched again so that it matches variant 0.
                SetMediationConfigForUser();
            }

            if (_ironSourceAdMediation.ShowLogs)
                Debug.Log("IronSource : ChangedMinBuildVariant: ironSourceVariant-> " + _ironSourceVariant);
        }
        
        /// <summary>
        /// Each feature starts on its own, when its dynamic config exists and its enabled delegate
        /// returns true. The segment-based features receive the config chosen after the build
        /// fallback.
        /// </summary>
        private void InitFeatures(MediationDynamicConfig mediationDynamicConfig)
        {
            if (mediationDynamicConfig.EarlyCohortDynamicConfig != null && mediationDynamicConfig.EarlyCohortDynamicConfig.IsEarlyCohortEnabled()) 
            {
                _ironSourceEarlyCohortObj.InitEarlyCohortFeature(mediationDynamicConfig.EarlyCohortDynamicConfig.EarlyCohortRuntimeVal(), _ironSourceVariant, _userCalendarDay, _userSegmentConfig);
            }

            if (mediationDynamicConfig.PriceCeilingDynamicConfig != null && mediationDynamicConfig.PriceCeilingDynamicConfig.IsPriceCeilingEnabled()) 
            {
                _ironSourcePriceCeilingObj.InitPriceCeilingFeature(mediationDynamicConfig.PriceCeilingDynamicConfig.PriceCeilingRuntime(), _isFirstSessionOfDay, _userCalendarDay, _userSegmentConfig);
            }

            if (mediationDynamicConfig.AmazonAdNetworkDynamicConfig != null && mediationDynamicConfig.AmazonAdNetworkDynamicConfig.IsAmazonAdNetworkEnabled()) 
            {
                _ironSourceAdMediation.AmazonAdNetworkObj.InitAmazonAdNetworkSDK(mediationDynamicConfig.AmazonAdNetworkDynamicConfig.AmazonAdNetworkRuntimeVal(), _ironSourceVariant);
            }
        
            if (mediationDynamicConfig.AdTypeInitializationDynamicConfig != null && mediationDynamicConfig.AdTypeInitializationDynamicConfig.IsAdTypeInitializationEnabled()) 
            {
                _ironSourceAdMediation.AdTypeInitializationObj.InitAdTypeInitializationFeature(mediationDynamicConfig.AdTypeInitializationDynamicConfig.AdTypeInitializationRuntime());
            }
           
        }
        
        private void UpdateIronSourceUserType()
        {
            // Early cohort takes precedence over price ceiling. Its branch reads ConfigEc[0], so
            // that list must have at least one entry.
            if (_userSegmentConfig != null && _earlyCohortFeatureEnabled)
            {
                _ironSourceAdMediation.OverrideEarlyCohortFlag(_userSegmentConfig.ConfigEc[0]);
            }
            else if (_userSegmentConfig != null && _priceCeilingFeatureEnabled)
            {
                _ironSourceAdMediation.OverridePriceCeilingBucket(_ironSourcePriceCeilingObj.CurrentPcCpmBucket);
            }

            if (_ironSourceVariant == 0)
            {
                // At this point the config is the variant 0 one, so "bd" means the user's build is
                // below variant 0's own minimum. For example, build 90 against a minimum of 100
                // gives "bd".
                if (_userSegmentConfig != null && _userSegmentConfig.BuildNum > 0 && _userBuildNum < _userSegmentConfig.BuildNum)
                {
                    _ironSourceUserType = "bd";
                }
                else
                {
                    _ironSourceUserType = "d";
                }
            }
            else
            {
                _ironSourceUserType = "d";
            }
        }
        
        public string TryGetIronSourceSegmentName()
        {
            Debug.LogWarning("mediation checking TryGetIronSourceSegmentName "+(_userSegmentConfig==null)+" "+_ironSourceVariant+" "+_ironSourceUserType);
            // Without a config, the user type is reset to "d" and the fixed segment name "control"
            // is returned.
            if (_userSegmentConfig == null)
            {
                _ironSourceUserType = "d";
                return "control";
            }

            var config = new List<string>();

            // Only "bd" selects a list. Any other type leaves the empty list, which falls through
            // to DefaultConfig below.
            switch (_ironSourceUserType)
            {
                case "bd":
                    config = _userSegmentConfig.BaseDefaultConfig;
                    break;
            }

            var result = CheckAndGetValidSegmentName(config);

            if (result != null)
            {
                return result;
            }

            // This is the fallback to the default list. The result is null if that list is null or
            // empty.
            _ironSourceUserType = "d";
            result = CheckAndGetValidSegmentName(_userSegmentConfig.DefaultConfig);

            return result;
        }

        /// <summary>
        /// Returns the first entry of the list, or null when there is no config, the list is null,
        /// or the list is empty.
        /// </summary>
        private string CheckAndGetValidSegmentName(List<string> config)
        {
            if (_userSegmentConfig != null && config != null)
            {
                if (config.Count > 0 )
                {
                    return config[0];
                }
            }

            return null;
        }
    }
