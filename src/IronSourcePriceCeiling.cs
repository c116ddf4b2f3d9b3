/*
 * Picks a price ceiling bucket for a user from recent banner revenue and persists that state
 * between sessions. The constructor subscribes to banner impressions from the mediation object.
 * InitPriceCeilingFeature must succeed with a matching runtime before anything is counted, because
 * the impression handler and Save both return early until then. Each banner impression updates the
 * counters and a rolling list of per-impression CPMs, then either rechecks eligibility or
 * recalculates the bucket, and the result is saved as JSON. A changed bucket is pushed back to the
 * mediation object and reported through a tracking event.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class IronSourcePriceCeiling
{
    private PriceCeilingRuntime _priceCeilingRuntime;
    private PriceCeilingUserData _priceCeilingUserData;
    private IronSourceAdMediation _ironSourceAdMediation;
    /// <summary>
    /// Set only when the runtime matched the current variant, so an unmatched call leaves the
    /// feature inactive and a later call may try again.
    /// </summary>
    private bool _initDone = false;
    private readonly string _fileName = "IronSourcePC.dat";

    public IronSourcePriceCeiling(IronSourceAdMediation ironSourceAdMediation)
    {
        _ironSourceAdMediation = ironSourceAdMediation;
        _priceCeilingRuntime = new PriceCeilingRuntime();
        _priceCeilingUserData = new PriceCeilingUserData();
        _ironSourceAdMediation.OnBannerImpressionRecieved += HandleOnImpressionReceived;
    }

    ~IronSourcePriceCeiling()
    {
        _ironSourceAdMediation.OnBannerImpressionRecieved -= HandleOnImpressionReceived;
    }

    public string CurrentPcCpmBucket => _priceCeilingUserData.CurrentCpmBucket;

    /// <summary>
    /// Initialise price ceiling feature. Parse runtimes and update userDayInfo
    /// </summary>
    /// <param name="runtimeData"> Price ceiling runtimes parsed from server side JSON file</param>
    /// <param name="isFirstSessionOfDay">Bool to indicate after session start is it is firstSessionOfDay</param>
    /// <param name="userCalendarDay">Number of days user has spent on the game</param>
    public void InitPriceCeilingFeature(string runtimeData, bool isFirstSessionOfDay, int userCalendarDay, SegmentConfig userSegmentConfig)
    {
        // Repeat calls after a successful init do nothing; until then each call re-parses the
        // runtime and reloads the saved data.
        if (_initDone) return;

        _priceCeilingRuntime.Init(runtimeData);
        if (_ironSourceAdMediation.ShowLogs)
        {
            Debug.Log("IronSource : Runtime of price ceiling EligibleDayNum: " + _priceCeilingRuntime.EligibleDayNum);
            Debug.Log("IronSource : Runtime of price ceiling MinBannerImpsFromEligibleDay: " + _priceCeilingRuntime.MinBannerImpsFromEligibleDay);
            Debug.Log("IronSource : Runtime of price ceiling LastNumBannerImpsForCpmCalculation: " + _priceCeilingRuntime.LastNumBannerImpsForCpmCalculation);
            Debug.Log("IronSource : Runtime of price ceiling RuntimeID: " + _priceCeilingRuntime.RuntimeIdToUse);
        }

        // Load replaces the fresh user data with the stored copy, so the day number set further
        // down overrides the stored one.
        Load();

        if (_priceCeilingRuntime.RuntimeIdToUse >= 0)
        {
            _initDone = true;
            if (HasPriceCeilingStartedForUser)
            {
                // At start-up the flag is enabled only for users whose feature started in an
                // earlier session and whose segment config has price ceiling entries; the Lat list
                // counts only on Android with IsLat set.
                if (userSegmentConfig != null && ((MediationHandler.Client == (int)Client.ANDROID && MediationHandler.IsLat && userSegmentConfig.ConfigPcV2Lat.Count > 0)
                    || (userSegmentConfig.ConfigPcV2.Count > 0)))
                {
                    IronSourceSegmentConfig.PriceCeilingFeatureEnabled = true;
                }
            }
        }

        if (isFirstSessionOfDay)
        {
            // The new day number is held in memory and reaches the file with the next Save, which
            // happens on a banner impression.
            UpdatePriceCeilingDailyInfo(userCalendarDay);
        }
    }

    private void Load()
    {
        try
        {
            string jsonData = AdUtils.LoadTextFromFile(_fileName);
            if (!string.IsNullOrEmpty(jsonData))
            {
                _priceCeilingUserData = JsonConvert.DeserializeObject<PriceCeilingUserData>(jsonData);
            }

            if (_ironSourceAdMediation.ShowLogs)
            {
                Debug.Log("IronSource : Stored pc data: " + jsonData);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("Error in reading the price ceiling user data " + e.Message));
        }
    }

    private void Save()
    {
        if (!_initDone) return;

        string jsonToSave = JsonConvert.SerializeObject(_priceCeilingUserData);
        AdUtils.WriteTextToFile(_fileName, jsonToSave);
        if (_ironSourceAdMediation.ShowLogs)
        {
            Debug.Log("IronSource : Storing pc data: " + jsonToSave);
        }
    }

    private void UpdatePriceCeilingDailyInfo(int calendarDayForUser)
    {
        _priceCeilingUserData.UserDayNum = calendarDayForUser;
    }

    private bool IsUserEligibleForPriceCeiling => _priceCeilingUserData.IsUserEligible;

    private bool HasPriceCeilingStartedForUser => _priceCeilingUserData.IsUserEligible && _priceCeilingUserData.HasFeatureStarted;

    private void HandleOnImpressionReceived(string placementType, string revenue)
    {
        if (!_initDone) return;

        switch (placementType)
        {
            case MediationConstants.AD_TYPE_BANNER:
                // Per-impression revenue becomes CPM by multiplying by 1000; a revenue of 0.0015
                // gives 1.5.
                double cpmValue = revenue.ParseToDouble() * 1000;
                UpdateUserBannerImpressionInfo(cpmValue);
                break;
        }
    }

    private void UpdateUserBannerImpressionInfo(double cpmValue)
    {
        // Impressions are counted from the eligible day onward, or once eligibility has already
        // been recorded.
        if (IsUserEligibleForPriceCeiling || (_priceCeilingUserData.UserDayNum >= _priceCeilingRuntime.EligibleDayNum))
        {
            _priceCeilingUserData.UserBannerImpsFromEligibleDay++;
        }

        _priceCeilingUserData.BannerCpmPerImpression.Insert(0, cpmValue);

        // remove all impression from n rows excluding n i.e list should contain last n elements
        var numImpsForCpmCalc = _priceCeilingRuntime.LastNumBannerImpsForCpmCalculation;
        if (_priceCeilingUserData.BannerCpmPerImpression.Count >= numImpsForCpmCalc)
        {
            // The newest CPMs sit at the front, so this keeps the first n; with n of 3 and four
            // entries, the one entry at index 3 is removed.
            _priceCeilingUserData.BannerCpmPerImpression.RemoveRange(numImpsForCpmCalc, _priceCeilingUserData.BannerCpmPerImpression.Count - numImpsForCpmCalc);
        }

        // Until the feature has started, each impression rechecks eligibility, which may compute
        // the first bucket itself; afterwards each impression recalculates the bucket.
        if (!_priceCeilingUserData.IsUserEligible || !_priceCeilingUserData.HasFeatureStarted)
        {
            UpdateUserEligibilityForPriceCeiling();
        }
        else
        {
            CalculateCpmBucketForUser();
        }

        Save();
    }

    private void UpdateUserEligibilityForPriceCeiling()
    {
        if (_priceCeilingUserData.IsUserEligible && _priceCeilingUserData.HasFeatureStarted)
            return;

        // Eligibility needs the day threshold and a matched runtime, and the feature starts once
        // enough impressions are counted; with EligibleDayNum 3 and MinBannerImpsFromEligibleDay
        // 10, a user on day 3 with 10 counted impressions starts.
        bool isUserEligibleDayDiff = _priceCeilingUserData.UserDayNum >= _priceCeilingRuntime.EligibleDayNum;
        bool isRuntimeApplicable = _priceCeilingRuntime.RuntimeIdToUse >= 0;

        _priceCeilingUserData.IsUserEligible = isUserEligibleDayDiff && isRuntimeApplicable;

        bool isImpDiffReached = _priceCeilingUserData.UserBannerImpsFromEligibleDay >= _priceCeilingRuntime.MinBannerImpsFromEligibleDay;
        _priceCeilingUserData.HasFeatureStarted = _priceCeilingUserData.IsUserEligible && isImpDiffReached;
        if (_priceCeilingUserData.HasFeatureStarted)
        {
            CalculateCpmBucketForUser();
        }
    }

    private void CalculateCpmBucketForUser()
    {
        if (!_priceCeilingUserData.IsUserEligible || !_priceCeilingUserData.HasFeatureStarted) return;

        // Only the retained recent CPMs are averaged, and the average is multiplied by 100 before
        // it is compared with the bucket bounds.
        double avgBannerCpm = _priceCeilingUserData.BannerCpmPerImpression.Average();
        avgBannerCpm *= 100;

        List<string> cpmBucketsToUse = MediationHandler.ConfigPriceCeilings;

        if (cpmBucketsToUse.Count == 0)
            return;

        List<string> cpmBucketSplitsToUse = new List<string>();
        // Each bucket except the last is read as its text before "to", and the last as its text
        // before "plus"; only these lower bounds are compared, and their positions index back into
        // cpmBucketsToUse.
        for (int i = 0; i < (cpmBucketsToUse.Count - 1); i++)
        {
            string[] cpmBucketSplit = cpmBucketsToUse[i].Split(new string[] { "to" }, StringSplitOptions.None);
            if (!string.IsNullOrEmpty(cpmBucketSplit[0]))
            {
                cpmBucketSplitsToUse.Add(cpmBucketSplit[0]);
            }
        }

        var lastPriceBucket = cpmBucketsToUse[cpmBucketsToUse.Count - 1].Split(new string[] { "plus" }, StringSplitOptions.None);
        if (!string.IsNullOrEmpty(lastPriceBucket[0]))
        {
            cpmBucketSplitsToUse.Add(lastPriceBucket[0]);
        }

        // Using binary search to find the index of price ceiling bucket
        int left = 0;
        // The search finds the first bound not below the average; for bounds 0, 50 and 100 and an
        // average of 75, it ends with left at 2.
        int right = cpmBucketSplitsToUse.Count;

        while (left < right)
        {
            double middle = (right - left) / 2;
            int middleIndex = left + (int)Math.Floor(middle);

            if (avgBannerCpm <= MediationParsingExtensions.ParseToDouble(cpmBucketSplitsToUse[middleIndex]))
            {
                right = middleIndex;
            }
            else
            {
                left = middleIndex + 1;
            }
        }

        // An average equal to a bound belongs to that bound's bucket, so left steps past it, and
        // indexFound becomes the last bound not above the average; in the example 100 is above 75,
        // so indexFound is 1.
        if (left < cpmBucketSplitsToUse.Count && MediationParsingExtensions.ParseToDouble(cpmBucketSplitsToUse[left]) <= avgBannerCpm)
        {
            left++;
        }

        int indexFound = left - 1;
        // An average below the first bound matches no bucket and leaves the current bucket
        // unchanged.
        if (indexFound == -1) return;

        if (indexFound >= 0 && indexFound < cpmBucketsToUse.Count)
        {
            var cpmBucketFoundByBinarySearch = cpmBucketsToUse[indexFound];
            if (cpmBucketFoundByBinarySearch != null && _priceCeilingUserData.CurrentCpmBucket != cpmBucketFoundByBinarySearch)
            {
                _priceCeilingUserData.CurrentCpmBucket = cpmBucketFoundByBinarySearch;
                // With the early cohort flag on, the new bucket is stored and saved but is not
                // applied to the mediation or reported.
                if (!IronSourceSegmentConfig.EarlyCohortFeatureEnabled)
                {
                    IronSourceSegmentConfig.PriceCeilingFeatureEnabled = true;
                    if (_ironSourceAdMediation.ShowLogs)
                    {
                        Debug.Log("IronSource : Calculation done for CPM bucket: " + _priceCeilingUserData.CurrentCpmBucket);
                    }

                    // The round-trip format writes the scaled average at full precision with a dot
                    // separator, whatever the device culture.
                    var formattedAvgCpm = string.Format(CultureInfo.InvariantCulture, "{0:R}", avgBannerCpm);
                    _ironSourceAdMediation.FireTrackingInGame?.Invoke(MediationConstants.AD_TYPE_BANNER, "price_ceiling_set", _priceCeilingUserData.CurrentCpmBucket, formattedAvgCpm, "", "");
                    _ironSourceAdMediation.OverridePriceCeilingBucket(_priceCeilingUserData.CurrentCpmBucket);
                    _ironSourceAdMediation.SetSegmentName();
                }
                Save();
            }
        }
    }
}
