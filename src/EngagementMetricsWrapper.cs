/*
 * Holds one EngagementMetric per value of the enum T, together with a last-login timestamp and a
 * last-period-end timestamp for each period type, and persists them as JSON. Init builds a metric
 * for each enum value, sized from the per-type map or the default, and merges in any metric
 * already present. The protected accessors forward reads and writes to the metric for a type, and
 * OnPeriodChanged rolls forward each metric whose period type matches. Deserialize loads a saved
 * wrapper and either folds it into the current metrics or replaces them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class EngagementMetricsWrapper<T> where T : Enum
{
    [JsonProperty("llts")]
    public long LastLoginTimestamp
    {
        get => _lastLoginTs;
        set => _lastLoginTs = value;
    }

    [JsonProperty("lpets")]
    public Dictionary<EngagementMetricPeriodType, long> LastPeriodEndTimeStamp
    {
        get => _lastPeriodEndTimeStamp;
        set => _lastPeriodEndTimeStamp = value;
    }
    
    /// <summary>
    /// Keys are written as enum names and read back through EngagementMetricsJsonConverter, which
    /// drops names that no longer parse as T.
    /// </summary>
    [JsonProperty("emcMap")] 
    [JsonConverter(typeof(EngagementMetricsJsonConverter))]
    private Dictionary<T, EngagementMetric> _trackedEngagementMetricsClasses = new();

    private long _lastLoginTs;
    private Dictionary<EngagementMetricPeriodType, long> _lastPeriodEndTimeStamp = new();

    public void Init(int defaultEngagementTrackedDays, Dictionary<T, int> metricToTrackedDaysMap = null)
    {
        SetupAllMetrics(defaultEngagementTrackedDays, metricToTrackedDaysMap);
    }

    private void SetupAllMetrics(int defaultEngagementTrackedDays, Dictionary<T, int> metricToTrackedDaysMap = null)
    {
        if(_trackedEngagementMetricsClasses == null)
        {
            _trackedEngagementMetricsClasses = new Dictionary<T, EngagementMetric>();    
        }
        
        bool hasMap = metricToTrackedDaysMap != null;
        

        // Every value of T gets a metric, so enum members added since a save start with default
        // values.
        foreach (T engType in Enum.GetValues(typeof(T)))
        {
            int trackedDays = defaultEngagementTrackedDays;
            if (hasMap && metricToTrackedDaysMap.ContainsKey(engType))
            {
                trackedDays = metricToTrackedDaysMap[engType];
            }
            
            EngagementMetric newMetric = new EngagementMetric(trackedDays);

            // A metric already present, such as one loaded by Deserialize before Init, is replaced
            // by a freshly sized one merged with its values, so saved windows are cut or padded to
            // the configured length.
            if (_trackedEngagementMetricsClasses.ContainsKey(engType))
            {
                newMetric.UpdateWithSavedData(_trackedEngagementMetricsClasses[engType]);
                _trackedEngagementMetricsClasses[engType] = newMetric;
            }
            else
            {
                _trackedEngagementMetricsClasses.Add(engType, newMetric);
            }
        }
        
       
    }

    
    
    protected int GetMetricValueForCurrentPeriod(T metricType)
    {
        if (_trackedEngagementMetricsClasses.ContainsKey(metricType))
        {
            return _trackedEngagementMetricsClasses[metricType].GetCurrentValue();
        }

        // -1 marks a type with no metric, whereas the total method below returns 0 in that case.
        return -1;
    }
    
    protected int GetTotalMetricValueForLastNTrackedValues(T metricType, int nDays, bool includeToday = false)
    {
        int total = 0;
        if (_trackedEngagementMetricsClasses.ContainsKey(metricType))
        {
            total = _trackedEngagementMetricsClasses[metricType].GetTotalFromLastNValues(nDays, includeToday);
        }

        return total;
    }
    protected virtual bool SetCurrentMetricValue(T metricType, int value, EngagementMetricPeriodType periodType)
    {
        if (_trackedEngagementMetricsClasses.ContainsKey(metricType))
        {
            return _trackedEngagementMetricsClasses[metricType].SetCurrentlyTrackedValue(value, periodType);
        }

        return false;
    }
    
    protected virtual bool IncrementCurrentPeriodMetric(T metricType, int valueToAdd, EngagementMetricPeriodType periodType)
    {
        if (_trackedEngagementMetricsClasses.ContainsKey(metricType))
        {
            return _trackedEngagementMetricsClasses[metricType].IncrementCurrentlyTrackedValue(valueToAdd, periodType);
        }

        return false;
    }
    
    protected virtual bool DecrementCurrentPeriodMetric(T metricType, int valueToSubtract, EngagementMetricPeriodType periodType)
    {
        if (_trackedEngagementMetricsClasses.ContainsKey(metricType))
        {
            return _trackedEngagementMetricsClasses[metricType].DecrementCurrentlyTrackedValue(valueToSubtract, periodType);
        }

        return false;
    }

    public bool OnPeriodChanged(EngagementMetricPeriodType periodType, int elapsedPeriod = 1)
    {
        if (_trackedEngagementMetricsClasses != null && _trackedEngagementMetricsClasses.Count > 0)
        {
            foreach (var type in _trackedEngagementMetricsClasses.Keys)
            {
                if (_trackedEngagementMetricsClasses[type].PeriodType == periodType)
                {
                    _trackedEngagementMetricsClasses[type].SetLastNValues(elapsedPeriod);
                }
            }

            // True only means metrics exist; it does not mean any of them matched periodType.
            return true;
        }

        return false;
    }


    protected string Serialize()
    {
        string jsonString = "";
        if(_trackedEngagementMetricsClasses != null)
        {
            // The JSON holds the properties and the private map marked with JsonProperty; an empty
            // string comes back when the map is null.
            jsonString = JsonConvert.SerializeObject(this);
        }
        
        return jsonString;
    }

    protected void Deserialize(string jsonStr)
    {
        if (string.IsNullOrEmpty(jsonStr))
        {
            return;
        }
        EngagementMetricsWrapper<T> savedWrapper = JsonConvert.DeserializeObject<EngagementMetricsWrapper<T>>(jsonStr);
        
        // When more metrics exist here than were saved, each saved metric is merged into its
        // matching existing one, keeping the current window lengths. Otherwise the saved map
        // replaces the current one as loaded, without resizing.
        if (_trackedEngagementMetricsClasses != null && _trackedEngagementMetricsClasses.Count > savedWrapper._trackedEngagementMetricsClasses.Count)
        {
            foreach (var kvPair in savedWrapper._trackedEngagementMetricsClasses)
            {
                if (_trackedEngagementMetricsClasses.ContainsKey(kvPair.Key))
                {
                    EngagementMetric newMetric = _trackedEngagementMetricsClasses[kvPair.Key];
                    newMetric.UpdateWithSavedData(kvPair.Value);
                    _trackedEngagementMetricsClasses[kvPair.Key] = newMetric;
                }
            }
        }
        else
        {
            _trackedEngagementMetricsClasses = savedWrapper._trackedEngagementMetricsClasses;   
        }
        
        LastPeriodEndTimeStamp = savedWrapper._lastPeriodEndTimeStamp;

        // A nonzero saved LastLoginTimestamp is moved into the Day entry of
        // LastPeriodEndTimeStamp, either overwriting or adding it. This wrapper's own field is
        // then zeroed, so a later Serialize writes 0 for it.
        if (savedWrapper.LastLoginTimestamp != 0)
        {
            if (LastPeriodEndTimeStamp.ContainsKey(EngagementMetricPeriodType.Day))
            {
                LastPeriodEndTimeStamp[EngagementMetricPeriodType.Day] = savedWrapper.LastLoginTimestamp;
            }
            else
            {
                LastPeriodEndTimeStamp.Add(EngagementMetricPeriodType.Day, savedWrapper.LastLoginTimestamp);
            }

            LastLoginTimestamp = 0;
        }
    }
}
