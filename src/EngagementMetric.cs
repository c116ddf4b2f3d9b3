/*
 * Keeps a fixed-length window of integer counters, oldest first, where the last slot is the
 * current period. The Set, Increment and Decrement methods change only that last slot.
 * SetLastNValues rolls the window forward, GetTotalFromLastNValues sums backwards from the newest
 * slot, and UpdateWithSavedData fits a loaded window into the configured length.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class EngagementMetric
{
    [JsonProperty("empt")]
    public EngagementMetricPeriodType PeriodType
    {
        get => _periodType;
        set => _periodType = value;
    }
    
    private EngagementMetricPeriodType _periodType = EngagementMetricPeriodType.Day;
    
    [JsonProperty("values")]
    public List<int> NTrackedValues
    {
        get => _nTrackedValues;
        set
        {
            _nTrackedValues = value;
            // Keeps the cached length in step with the list, because GetTotalFromLastNValues and
            // UpdateWithSavedData index by _trackedValuesCount rather than by Count.
            _trackedValuesCount = _nTrackedValues.Count;
        }
    }
    
    private int _trackedValuesCount;
    private List<int> _nTrackedValues;

    public EngagementMetric(int trackedValuesCount)
    {
        _trackedValuesCount = trackedValuesCount;
        
        SetDefaultValues();
    }
    
    private void SetDefaultValues()
    {
        _nTrackedValues = new List<int>();
        for(int i = 0; i < _trackedValuesCount; i++)
        {
            if(i == _trackedValuesCount - 1)
            {
                _nTrackedValues.Add(GetCurrentDefaultValue());
            }
            else
            {
                _nTrackedValues.Add(GetUsualDefaultValue());    
            }
        }
    }
    
    /// <summary>
    /// Shifts values left by elapsedCount and refills the freed tail with defaults, working in
    /// ascending order so slot i + elapsedCount is read before it is overwritten. For [a,b,c,d,e]
    /// and elapsedCount 2, shiftBoundary is 3 and the result is [c,d,e,usual,current]. An
    /// elapsedCount of the full length or more clamps the boundary to 0 and resets every slot.
    /// </summary>
    public void SetLastNValues(int elapsedCount)
    {
        int totalV = _nTrackedValues.Count;
        int shiftBoundary = totalV - elapsedCount;
        if (shiftBoundary < 0)
        {
            shiftBoundary = 0;
        }

        for(int i = 0; i < totalV; i++)
        {
            if (i < shiftBoundary)
            {
                _nTrackedValues[i] = _nTrackedValues[i + elapsedCount];
                continue;
            }

            if (i == totalV - 1)
            {
                _nTrackedValues[i] = GetCurrentDefaultValue();
            }
            else
            {
                _nTrackedValues[i] = GetUsualDefaultValue();
            }
        }
    }
    
    protected virtual int GetCurrentDefaultValue()
    {
        return 0;
    }

    protected virtual int GetUsualDefaultValue()
    {
        return 0;
    }

    
    public virtual bool SetCurrentlyTrackedValue(int value, EngagementMetricPeriodType periodType)
    {
        if (_nTrackedValues != null && _nTrackedValues.Count > 0)
        {
            _nTrackedValues[_nTrackedValues.Count - 1] = value;
            PeriodType = periodType;
            return true;
        }

        return false;
    }
    
    public virtual bool IncrementCurrentlyTrackedValue(int valueToAdd, EngagementMetricPeriodType periodType)
    {
        if (_nTrackedValues != null && _nTrackedValues.Count > 0)
        {
            _nTrackedValues[_nTrackedValues.Count - 1] += valueToAdd;
            PeriodType = periodType;
            return true;
        }

        return false;
    }
    
    public virtual bool DecrementCurrentlyTrackedValue(int valueToSubtract, EngagementMetricPeriodType periodType)
    {
        if (_nTrackedValues != null && _nTrackedValues.Count > 0)
        {
            _nTrackedValues[_nTrackedValues.Count - 1] -= valueToSubtract;
            PeriodType = periodType;
            return true;
        }

        return false;
    }

    public int GetTotalFromLastNValues(int nValues, bool includeCurrent = false)
    {
        int totalV = 0;
        // last is the newest slot summed: the current one when includeCurrent is true, otherwise
        // the one before it. With 7 slots and includeCurrent false, last is 5 and nValues is
        // capped at 6, so nValues 3 sums slots 5, 4 and 3.
        int last = _trackedValuesCount - (includeCurrent ? 1 : 2);
        if (nValues > last + 1)
        {
            nValues = last + 1;
        }
        
        for(int i = last, count = 0; count < nValues; i--, count++)
        {
            totalV += _nTrackedValues[i];
        }

        return totalV;
    }

    public int GetCurrentValue()
    {
        if (_nTrackedValues != null && _nTrackedValues.Count > 0)
        {
            return _nTrackedValues[_nTrackedValues.Count - 1];
        }

        return 0;
    }

    public void UpdateWithSavedData(EngagementMetric savedData)
    {
        List<int> savedList = savedData.NTrackedValues;
        int savedCount = savedList.Count;
       
        // A shorter saved list keeps this window's front default slots and appends the saved
        // values at the newest end. With 7 configured and 5 saved, 2 defaults stay in front.
        if (savedCount < _trackedValuesCount)
        {
            int nElements = _trackedValuesCount - savedCount;
            _nTrackedValues = _nTrackedValues.GetRange(0, nElements);
            _nTrackedValues.AddRange(savedList);
        }
        else if (savedCount > _trackedValuesCount)
        {
            // A longer saved list drops its oldest entries: with 9 saved and 7 configured, saved
            // slots 2 to 8 are kept.
            int firstToSave = savedCount - _trackedValuesCount;
            _nTrackedValues = savedList.GetRange(firstToSave, _trackedValuesCount);
        }
        else
        {
            // With equal lengths, the saved list object itself becomes this window.
            _nTrackedValues = savedList;
        }


        _trackedValuesCount = _nTrackedValues.Count;

    }
}
