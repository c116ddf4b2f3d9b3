/*
 * Sets up the Amazon ad SDK next to an IronSourceAdMediation and exposes two delegates that start
 * Amazon bid loads for banners and video interstitials. The constructor reads the API key and slot
 * ids from the mediation's IronSourceConfig, using the tablet or mobile banner slot according to
 * isTablet. InitAmazonAdNetworkSDK parses the runtime variant list and sets the shared
 * IronSourceSegmentConfig.AmazonAdNetworkEnabled flag when the given variant is listed. Only when
 * that flag is true does it initialize Amazon, create the banner and interstitial helpers and
 * attach them to the delegates. The mediation checks GetInitDone when it wires its banner and
 * interstitial events, so this init has to finish before the mediation's InitialiseSDK.
 */
using System;
using AmazonAds;
using Obsario.Ads.IronSource.Scripts;

namespace AmazonAdNetwork
{
    public class AmazonAdNetwork
    {
        private AmazonAdNetworkBanner _amazonAdNetworkBannerObj;
        private AmazonAdNetworkVideoInterstitial _amazonAdNetworkVideoInterstitialObj;

        private readonly IronSourceAdMediation _ironSourceAdMediation;
        /// <summary>
        /// Holds the eligible variant list; until Init parses runtime data, that list holds only
        /// -1.
        /// </summary>
        private readonly AmazonAdNetworkRuntime _amazonAdNetworkRuntime = new AmazonAdNetworkRuntime();

        private bool _isInitDone;

        private readonly bool _isTablet;
        private readonly string _amazonApiKey;
        private readonly string _amazonBannerSlotId;
        private readonly string _amazonVideoInterstitialSlotId;

        #region Internal Methods

        /// <summary>
        /// Null until InitAmazonAdNetworkSDK succeeds. The mediation adds this delegate's value at
        /// wiring time to its ad objects, so later changes to it do not reach them.
        /// </summary>
        public Action LoadAmazonBannerBids;
        public Action LoadAmazonVideoInterstitialBids;

        #endregion

        public AmazonAdNetwork(IronSourceAdMediation ironSourceAdMediation, bool isTablet)
        {
            _ironSourceAdMediation = ironSourceAdMediation;
            _isTablet = isTablet;
            _amazonApiKey = _ironSourceAdMediation.IronSourceConfig.amazonApiKey;
            _amazonBannerSlotId = _isTablet
                ? _ironSourceAdMediation.IronSourceConfig.amazonBannerTabletSlotId
                : _ironSourceAdMediation.IronSourceConfig.amazonBannerMobileSlotId;
            _amazonVideoInterstitialSlotId = _ironSourceAdMediation.IronSourceConfig.amazonVideoInterstitialSlotId;
        }

        /// <summary>
        /// Removes the two handlers added at the end of init; removing a handler that was never
        /// added leaves the delegate unchanged.
        /// </summary>
        ~AmazonAdNetwork()
        {
            LoadAmazonBannerBids -= LoadBannerAd;
            LoadAmazonVideoInterstitialBids -= LoadInterstitialAd;
        }

        #region ClassMethods

        public void InitAmazonAdNetworkSDK(string runtimeData, int ironSourceVariant)

        {
            // Makes repeat calls no-ops after a successful init, so the SDK is not initialized
            // twice and the handlers are not subscribed twice.
            if (_isInitDone)
            {
                return;
            }

            _amazonAdNetworkRuntime.Init(runtimeData);
            // Example: runtimeData "3_7" with ironSourceVariant 7 sets the flag. This method only
            // ever sets it to true, so a flag that is already true lets init continue even when
            // the variant is not listed.
            if (_amazonAdNetworkRuntime.EligibleVariants.Contains(ironSourceVariant))
            {
                IronSourceSegmentConfig.AmazonAdNetworkEnabled = true;
            }

            if (!IronSourceSegmentConfig.AmazonAdNetworkEnabled) return;

            Amazon.Initialize(_amazonApiKey);

            Amazon.SetMRAIDSupportedVersions(new string[] { "1.0", "2.0", "3.0" });
            Amazon.SetMRAIDPolicy(Amazon.MRAIDPolicy.CUSTOM);
            Amazon.SetAdNetworkInfo(new
                AmazonAds.AdNetworkInfo(AmazonAds.DTBAdNetwork.IRON_SOURCE));
            // Set before EnableApsTestMode, which returns early unless _isInitDone is true.
            _isInitDone = true;
            _ironSourceAdMediation.FireTrackingInGame?.Invoke("amazon", "init", "", "", "", "");

            if (_ironSourceAdMediation.ShowLogs)
                EnableApsTestMode();

            // The helpers exist only after a successful init, and LoadBannerAd and
            // LoadInterstitialAd dereference them, so those methods are attached to the delegates
            // only after this point.
            _amazonAdNetworkBannerObj =
                new AmazonAdNetworkBanner(_amazonBannerSlotId, _ironSourceAdMediation, _isTablet);
            _amazonAdNetworkVideoInterstitialObj =
                new AmazonAdNetworkVideoInterstitial(_amazonVideoInterstitialSlotId, _ironSourceAdMediation);

            LoadAmazonBannerBids += LoadBannerAd;
            LoadAmazonVideoInterstitialBids += LoadInterstitialAd;
        }

        private void EnableApsTestMode()
        {
            if (!_isInitDone || !Amazon.IsInitialized()) return;
            Amazon.EnableTesting(true);
            Amazon.EnableLogging(true);
        }

        public bool GetInitDone()
        {
            return _isInitDone;
        }

        #endregion

        #region InternalMethods

        private void LoadBannerAd()
        {
            _amazonAdNetworkBannerObj.LoadAmazonBannerBids();
        }

        private void LoadInterstitialAd()
        {
            _amazonAdNetworkVideoInterstitialObj.LoadAmazonVideoInterstitialBids();
        }

        #endregion

    }
}
