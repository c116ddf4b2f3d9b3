using System.Collections.Generic;
using Newtonsoft.Json;

public class DailyEngagementMetric 
{
	private int trackedDaysCount;

	private List<int> nDaysTrackedValues;
	// This is the last n days with today at the end [day(today-trackedDaysCount), ... day(today-1), day(today)]
	[JsonProperty("values")]
	public List<int> NDaysTrackedValues
	{
		get { return nDaysTrackedValues; }
		set
		{
			nDaysTrackedValues = value;
			// Replacing the list also resets the tracked count, so a deserialized list sets the
			// window size.
			trackedDaysCount = nDaysTrackedValues.Count;
		}
	}

	public DailyEngagementMetric(int trackedDaysCount)
	{
		this.trackedDaysCount = trackedDaysCount;
		SetDefaultValues();
	}

	void SetDefaultValues()
	{
		nDaysTrackedValues = new List<int>();
		for (int i = 0; i < trackedDaysCount; i++)
		{
			// The last slot is today and uses its own default, so subclasses can seed it
			// differently from past days.
			if (i == trackedDaysCount - 1)
			{
				nDaysTrackedValues.Add(GetTodaysDefaultValue());
			}
			else
			{
				nDaysTrackedValues.Add(GetUsualDefaultValue());
			}
		}
	}

	public void SetLastNDaysValues(int daysElapsed)
	{
		int oldDaysCount = nDaysTrackedValues.Count;
		// Negative when more days passed than are tracked; clamping to 0 resets every slot to its
		// default.
		int startIndex = oldDaysCount - daysElapsed;
		if (startIndex < 0)
		{
			startIndex = 0;
		}
		
		// Ascending order lets each slot read a later slot before it is overwritten. With 5 days
		// and daysElapsed 2, slots 0-2 take old slots 2-4, slot 3 gets the usual default and slot
		// 4 today's default.
		for (int i = 0; i < oldDaysCount; i++)
		{
			// For the indexes that are still within the original data pool, extract their values from the array
			if (i < startIndex)
			{
				nDaysTrackedValues[i] = nDaysTrackedValues[i + daysElapsed];
			}
			// Else, if it is the last element, set todays initial value as we are currently passing through 
			// a new day
			else if (i == oldDaysCount - 1)
			{
				nDaysTrackedValues[i] = GetTodaysDefaultValue();
			}
			else
			{
				nDaysTrackedValues[i] = GetUsualDefaultValue();
			}
		}
	}

	protected virtual int GetTodaysDefaultValue()
	{
		return 0;
	}

	protected virtual int GetUsualDefaultValue()
	{
		return 0;
	}

	public virtual bool SetTodaysValue(int value)
	{
		if (nDaysTrackedValues != null && nDaysTrackedValues.Count > 0)
		{
			nDaysTrackedValues[nDaysTrackedValues.Count - 1] = value;
			return true;
		}
		return false;
	}

	public virtual bool IncrementTodaysValue(int valueToAdd)
	{
		if (nDaysTrackedValues != null && nDaysTrackedValues.Count > 0)
		{
			nDaysTrackedValues[nDaysTrackedValues.Count - 1] += valueToAdd;
			return true;
		}
		return false;
	}

	public virtual bool DecrementTodaysValue(int valueToSubtract)
	{
		if (nDaysTrackedValues != null && nDaysTrackedValues.Count > 0)
		{
			nDaysTrackedValues[nDaysTrackedValues.Count - 1] -= valueToSubtract;
			return true;
		}
		return false;
	}

	public int GetTotalFromLastNDays(int nDays, bool includeToday = false)
	{
		int total = 0;
		// Start from today's index, or from yesterday's if today is excluded
		int startIndex = trackedDaysCount - (includeToday ? 1 : 2);

		// Within bounds
		if (nDays > startIndex + 1)
		{
			nDays = startIndex + 1;
		}

		for (int i = startIndex, counted = 0; counted < nDays; i--, counted++)
		{
			total += nDaysTrackedValues[i];
		}
		return total;
	}

	public int GetTodaysValue()
	{
		if (nDaysTrackedValues != null && nDaysTrackedValues.Count > 0)
		{
			return nDaysTrackedValues[nDaysTrackedValues.Count - 1];
		}

		return 0;
	}

	public void UpdateWithSavedData(DailyEngagementMetric savedData)
	{
		List<int> newDaysValues = savedData.NDaysTrackedValues;
		int newDataSize = newDaysValues.Count;
		
		// New tracked days count is larger than what has been saved
		if (newDataSize < trackedDaysCount)
		{
			// Keeps the first extraDays local values as the oldest days, then appends the saved
			// ones so the list keeps its length.
			int extraDays = trackedDaysCount - newDataSize;
			nDaysTrackedValues = nDaysTrackedValues.GetRange(0, extraDays);
			nDaysTrackedValues.AddRange(newDaysValues);
		}
		// New tracked days count is smaller than what has been saved
		else if (newDataSize > trackedDaysCount)
		{
			int difference = newDataSize - trackedDaysCount;
			// Drops the oldest saved days, keeping the most recent trackedDaysCount with today
			// still last.
			nDaysTrackedValues = newDaysValues.GetRange(difference, trackedDaysCount);
		}
		// Sizes are equal -> we can just update
		else
		{
			nDaysTrackedValues = newDaysValues;
		}
		trackedDaysCount = nDaysTrackedValues.Count;
	}


}

public enum DailyEngagementMetricType 
{
	DailyLogins,
	DailyTurnCount,
	DailySwapsUsed,
	DailyWins,
	DailyLosses,
	DailyRealPlayerWins,
	DailyRealPlayerLosses,
	DailyGamesCreated,
	DailyBotGamesCreated,
	DailyEngagementOptGamesCreated,
	DailyEngagementOptRealGamesCreated,
	DailyDistinctRealPlayersWithOneMove,
	DailyQuestCenterGameboardButtonInteractions
}
