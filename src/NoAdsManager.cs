/*
 * Tracks a no-ads offer: when the feature unlocked and when a package was bought. It picks which
 * package variant to offer from the days since unlock and the player's payer status, runs the
 * purchase, and grants any bundled coins. Only the two timestamps are saved and restored, as a
 * JSON string inside the game's save data, and -1 means unset. A single lazily created instance
 * subscribes to day-change and interstitial-closed events in its constructor. Those handlers
 * reopen the offer popup's show count and flag ads that finish on the game board.
 */
using Newtonsoft.Json;
using UnityEngine;

public class NoAdsManager
{
	/// <summary>
	/// Serialized under the short key shown. It stays -1 until CheckAndSetFeatureUnlock stamps it,
	/// and it is never cleared afterwards.
	/// </summary>
	[JsonProperty("nafut")]
	private long _noAdsFeatureUnlockTimeStamp = -1;

	/// <summary>
	/// Stays -1 until a purchase succeeds. IsNoAdsPackageActive treats a package as lasting
	/// 31536000 seconds (365 days) from this value.
	/// </summary>
	[JsonProperty("nappt")]
	private long _noAdsPackagePurchaseTimeStamp = -1;

	/// <summary>
	/// Runtime-only flags, left out of the saved JSON so they start false each session.
	/// </summary>
	[JsonIgnore]
	private bool _adShownOnGameBoard = false;

	[JsonIgnore]
	private bool _adShownOnGameBoardCompleted = false;

	/// <summary>
	/// Backing field for Instance, created on first access. RestoreContent also populates this
	/// object directly.
	/// </summary>
	private static NoAdsManager _noAdsManager;
	private const string NO_ADS_DATA_KEY = "nadk";

	public static NoAdsManager Instance
	{
		get
		{
			if (_noAdsManager == null)
			{
				_noAdsManager = new NoAdsManager();
			}

			return _noAdsManager;
		}
	}

	/// <summary>
	/// Event subscriptions happen per constructed object, so going through Instance keeps it to one
	/// subscription.
	/// </summary>
	public NoAdsManager()
	{
		PSEngineEvents.RegisterForDayChange(OnDayChanged);
		GamesAdsManager.OnInterstitialClosed += OnInterstitialClosed;
	}

	~NoAdsManager()
	{
		PSEngineEvents.UnregisterFromDayChange(OnDayChanged);
		GamesAdsManager.OnInterstitialClosed -= OnInterstitialClosed;
	}

	[JsonIgnore]
	public long NoAdsFeatureUnlockTimeStamp
	{
		get { return _noAdsFeatureUnlockTimeStamp; }
	}

	[JsonIgnore]
	public long NoAdsPackagePurchaseTimeStamp
	{
		get { return _noAdsPackagePurchaseTimeStamp; }
	}

	[JsonIgnore]
	public bool AdShownOnGameBoard
	{
		get { return _adShownOnGameBoard; }
		set { _adShownOnGameBoard = value; }
	}

	[JsonIgnore]
	public bool AdShownOnGameBoardCompleted
	{
		get { return _adShownOnGameBoardCompleted; }
		set { _adShownOnGameBoardCompleted = value; }
	}

	/// <summary>
	/// Returns None while the feature is locked or the cohort is negative. Payers get Basic before
	/// day 7 and BasicPlusCoins after. Non-payers get Basic, then Discounted for days 7–29, then
	/// DiscountedPlusCoins. For example, a non-payer 10 days after unlock gets Discounted, and a
	/// payer at 10 days gets BasicPlusCoins.
	/// </summary>
	public NoAdsPackageType GetNoAdsPackageType()
	{
		long cohort = CalculateNoAdsFeatureCohort();
		NoAdsPackageType noAdsPackageType = NoAdsPackageType.Basic;

		// The cohort is computed before this check, but its value is discarded when the unlock
		// timestamp is -1.
		if (cohort < 0 || NoAdsFeatureUnlockTimeStamp == -1)
		{
			return NoAdsPackageType.None;
		}

		if (Game.GameInstance.IsPayer)
		{
			if (cohort < 7)
			{
				noAdsPackageType = NoAdsPackageType.Basic;
			}
			else
			{
				noAdsPackageType = NoAdsPackageType.BasicPlusCoins;
			}
		}
		else
		{
			if (cohort < 7)
			{
				noAdsPackageType = NoAdsPackageType.Basic;
			}
			else if (cohort >= 7 && cohort < 30)
			{
				noAdsPackageType = NoAdsPackageType.Discounted;
			}
			else
			{
				noAdsPackageType = NoAdsPackageType.DiscountedPlusCoins;
			}
		}

		return noAdsPackageType;
	}

	/// <summary>
	/// Whole days from the unlock timestamp to now, as counted by
	/// PSUtil.GetDaysDiffBetweenTimestamps.
	/// </summary>
	private long CalculateNoAdsFeatureCohort()
	{
		long cohort = PSUtil.GetDaysDiffBetweenTimestamps(PSUtil.GetCurrentTimestamp(), NoAdsFeatureUnlockTimeStamp, false);

		return cohort;
	}

	/// <summary>
	/// Saves locally and then requests a server sync, so the purchase time persists beyond this
	/// device session.
	/// </summary>
	public void SetNoAdsPackagePurchaseTimeStamp()
	{
		_noAdsPackagePurchaseTimeStamp = PSUtil.GetCurrentTimestamp();
		PSGameUtil.RequestSaveContent(Game.GameInstance, false);
		PSGameUtil.RequestedSyncToServer(Game.GameInstance, "none");
	}

	/// <summary>
	/// Compares calendar dates, not exact times, so the whole expiry day still counts as active. A
	/// purchase on day D stays active through the date of D plus 365 days and turns inactive the
	/// next date.
	/// </summary>
	public bool IsNoAdsPackageActive()
	{
		if (_noAdsFeatureUnlockTimeStamp == -1)
		{
			return false;
		}

		long noAdsExpiryTs = NoAdsPackagePurchaseTimeStamp + 31536000;
		System.DateTime noAdsExpiryTsString = PSUtil.ConvertTimestampToDateTime(noAdsExpiryTs);

		if (PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date > noAdsExpiryTsString.Date)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The deal appears only when no package is active, the feature has unlocked, the NoAds
	/// experiment is nonzero, and a package type applies.
	/// </summary>
	public bool CanShowNoAdsPackageDeal()
	{
		if (IsNoAdsPackageActive() 
			|| _noAdsFeatureUnlockTimeStamp == -1 
			|| Experiments.NoAds == 0
			|| GetNoAdsPackageType() == NoAdsPackageType.None)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Two-step lookup from package type to product id to package. It returns null if either
	/// mapping lacks the key.
	/// </summary>
	public IAPPackage GetNoAdsIapPackageFromPackageType(NoAdsPackageType noAdsPackageType)
	{
		if (IAPManager.instance.PricingIapScriptableObject.NoAdsPackagesTypeToProductIdMapping.ContainsKey(noAdsPackageType))
		{
			string productId = IAPManager.instance.PricingIapScriptableObject.NoAdsPackagesTypeToProductIdMapping[noAdsPackageType];
			return GetNoAdsPackageFromProductId(productId);
		}

		return null;
	}

	private IAPPackage GetNoAdsPackageFromProductId(string productId)
	{
		if (IAPManager.instance.PricingIapScriptableObject.NoAdsPackagesProductIdMapping.ContainsKey(productId))
		{
			return IAPManager.instance.PricingIapScriptableObject.NoAdsPackagesProductIdMapping[productId];
		}

		return null;
	}

	/// <summary>
	/// Reverse lookup by scanning the values. The first type whose product id matches wins, and it
	/// returns None when nothing matches.
	/// </summary>
	private NoAdsPackageType GetNoAdsPackageTypeFromProductId(string productId)
	{
		foreach (var mapping in IAPManager.instance.PricingIapScriptableObject.NoAdsPackagesTypeToProductIdMapping)
			{
				if (mapping.Value.Equals(productId))
				{
					return mapping.Key;
				}
			}

		return NoAdsPackageType.None;
	}

	/// <summary>
	/// Clears every handler on the shared static purchase delegate, then chains this class's
	/// handler ahead of the caller's. That way the timestamp and coin grant run before the
	/// callback.
	/// </summary>
	public void PurchaseNoAdsPack(NoAdsPackageType noAdsPackageType, IAPManager.PackagePurchaseSuccessful callBack)
	{
		IAPPackage package = GetNoAdsIapPackageFromPackageType(noAdsPackageType);
		IAPManager.packagePurchaseSuccessful = null;
		IAPManager.packagePurchaseSuccessful += new IAPManager.PackagePurchaseSuccessful(OnNoAdsPackPurchaseSuccessfully);
		IAPManager.packagePurchaseSuccessful += callBack;
		bool purchase = IAPManager.instance.BuyProductID(package.productId);
	}

	/// <summary>
	/// Stamps and saves the purchase first, so the package reads as active before coins are added.
	/// Substring(1) drops the first character of each price string, for example "$4.99" becomes
	/// "4.99".
	/// </summary>
	private void OnNoAdsPackPurchaseSuccessfully(string productId)
	{
		SetNoAdsPackagePurchaseTimeStamp();
		IAPPackage iAPPackage = GetNoAdsPackageFromProductId(productId);
		Game.GameInstance.UpdateIapGameDataParams();

		if (iAPPackage.totalGrantValue > 0)
		{
			Economy.Instance.AddCoins(iAPPackage.totalGrantValue, "purchase", iAPPackage.price.Substring(1).Trim(), iAPPackage.dollarPrice.Substring(1).Trim());
			CoinsCounter.RaiseOnRefreshEconomy(false);
		}

		// Resets the offer popup's show count, then shows the thank-you popup with the type
		// recovered from the product id.
		LastScreenShownTimes.Instance.ResetTotalShownCountForScreen<NoAdsPackagePopup>();
		PSScreenManager.ShowPopup<NoAdsPackPurchaseGratificationPopup>(GetNoAdsPackageTypeFromProductId(productId));
	}

	/// <summary>
	/// Unlocks at most once. It only acts while the timestamp is -1 and only when the NoAds
	/// experiment equals exactly 1.
	/// </summary>
	public void CheckAndSetFeatureUnlock()
	{
		if (_noAdsFeatureUnlockTimeStamp == -1 && Experiments.NoAds == 1)
		{
			_noAdsFeatureUnlockTimeStamp = PSUtil.GetCurrentTimestamp();
			PSGameUtil.RequestSaveContent(Game.GameInstance, false);
			PSGameUtil.RequestedSyncToServer(Game.GameInstance, "none");
		}
	}

	/// <summary>
	/// Serializes Instance rather than this. Every public property is JsonIgnore, so only the two
	/// JsonProperty timestamp fields are written, and the JSON is stored as a string under
	/// NO_ADS_DATA_KEY.
	/// </summary>
	public void SaveContent(JSONObject data)
	{
		JSONObject noAdsDataObj = new JSONObject(JsonConvert.SerializeObject(Instance));
		string noAdsDataString = PSUtil.StringifyInnerJson(noAdsDataObj);
		data.AddField(NO_ADS_DATA_KEY, noAdsDataString);
	}
	
	/// <summary>
	/// A missing key or an empty decoded string leaves the current values untouched.
	/// </summary>
	public void RestoreContent(JSONObject data)
	{
		if (data.HasField(NO_ADS_DATA_KEY))
		{
			string noAdsDataString = data.GetField(NO_ADS_DATA_KEY).str;
			string noAdsJson = PSUtil.DestringifyInnerJsonString(noAdsDataString);

			if (!string.IsNullOrEmpty(noAdsJson))
			{
				JsonConvert.PopulateObject(noAdsJson, _noAdsManager);
			}
		}
	}

	/// <summary>
	/// Skips a zero change count. diffDays measures the days from unlock to the popup's last
	/// persisted show. Non-payers get the popup count reset at cohort 7–29 when it was last shown
	/// within 7 days of unlock, or at cohort 30 and beyond within 30 days. For example, cohort 12
	/// with a last show on day 3 resets. Payers need cohort 7 or more with diffDays under 7.
	/// </summary>
	private void OnDayChanged(int daychangecount)
	{
		if (daychangecount < 1)
		{
			return;
		}

		long cohort = CalculateNoAdsFeatureCohort();
		long diffDays = PSUtil.GetDaysDiffBetweenTimestamps(LastScreenShownTimes.Instance.GetPersistentLastScreenShownTimestamp<NoAdsPackagePopup>(), NoAdsFeatureUnlockTimeStamp, false);

		if (!Game.GameInstance.IsPayer
			&& (cohort >= 7 && cohort < 30 && diffDays < 7 || (cohort >= 30 && diffDays < 30)))
        {
			LastScreenShownTimes.Instance.ResetTotalShownCountForScreen<NoAdsPackagePopup>();
		}
        else if (Game.GameInstance.IsPayer
					&& (cohort >= 7 && diffDays < 7))
        {
			LastScreenShownTimes.Instance.ResetTotalShownCountForScreen<NoAdsPackagePopup>();
		}
	}

	/// <summary>
	/// Only interstitials closed while the game board is the topmost screen set the completion flag
	/// and raise the game action.
	/// </summary>
	private void OnInterstitialClosed()
	{
		if (PSScreenManager.GetTopMostTweenedScreen() is GameboardScreen)
		{
			AdShownOnGameBoardCompleted = true;
			GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnAdShownOnGameBoard);
		}
    }

    public static bool IsAdShownOnGameBoardCompleted()
    {
        return Instance.AdShownOnGameBoardCompleted;
    }
}
