/*
 * Fills one carousel page for a special tiered coin pack and reports clicks and expiry through
 * events. Initialize sets the tier tracking label, reads the expiry time from the pack's save
 * data, and fills the sprites, price, coin amounts and claimed progress. It also registers both a
 * countdown text and an expiry callback with TimeManager. When the expiry time is reached,
 * SpecialIAPPackageExpired unregisters itself and raises OnSpecialIAPPackageExpired, and OnDestroy
 * removes both registrations. Clicks are routed to the store or the mini store depending on which
 * screen is on top.
 */
using System;
using DG.Tweening;
using PS.PSRemoteConfig;
using StateMachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpecialTieredIAPCarouselPage : MonoBehaviour
{
	private const string OFFER_ENDS_IN_PREFIX = "Offer ends in ";
	private const string BG_SPRITE_ASSET_NAME = "iap_master_carousel_bg";
	private const string COIN_STACK_ASSET_NAME = "coin_bag";
	private const string COIN_VALUE_STR = "%COINS% Coins";
	private const string TYPE_TRACK = "type_%TIER%";
	/// <summary>
	/// TextMeshPro rich text: the value is followed by a smaller EXTRA on its own line.
	/// </summary>
	private const string PERCENT_EXTRA = "#VALUE#% \n<size=20>EXTRA</size>";
	private const string CLAIMED_PERCENT_STRING = "#PERCENT#% Claimed! Hurry!";

	[SerializeField] private Image backgroundImage;
	[SerializeField] private Image coinStackImage;
	[SerializeField] private TMP_Text buyButtonText;
	[SerializeField] private TMP_Text timeRemainingText;
	[SerializeField] private TMP_Text claimedText;
	[SerializeField] private TMP_Text coinValueText;
	[SerializeField] private TMP_Text coinValueNormalText;
	[SerializeField] private TMP_Text percentExtraText;
	[SerializeField] private ProgressBar claimedProgressBar;

	private Sprite _bgSprite;
	private Sprite _coinStackSprite;
	private SpecialIAPPackageTiers _tier;

	private string _tierTracking = "";
	/// <summary>
	/// Kept so that the same time value is used both to register and to unregister the expiry
	/// callback.
	/// </summary>
	private long _packExpiryTime;

	private Sprite BGSprite
	{
		get
		{
			if (_bgSprite == null)
			{
				_bgSprite = (Sprite) WordOnAssetLoader.LoadAsset(_coinStackSprite,
					PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, BG_SPRITE_ASSET_NAME, "artbundle");
			}

			return _bgSprite;
		}
	}

	private Sprite CoinStackSprite
	{
		get
		{
			if (_coinStackSprite == null)
			{
				_coinStackSprite = (Sprite) WordOnAssetLoader.LoadAsset(_coinStackSprite,
					PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, COIN_STACK_ASSET_NAME, "common");
			}

			return _coinStackSprite;
		}
	}

	public event Action OnSpecialIAPPackageExpired;
	public event Action<SpecialIAPPackageTiers> OnSpecialIAPPackageClicked;
	/// <summary>
	/// Static, so it holds the coin image of whichever page was last clicked while a MiniStorePopup
	/// was on top. It is set just before the click event is raised.
	/// </summary>
	public static RectTransform coinStackRT = null;

	private void RaiseOnSpecialIAPPackageClicked(SpecialIAPPackageTiers tier)
	{
		OnSpecialIAPPackageClicked?.Invoke(tier);
	}

	public void Initialize(SpecialIAPPackageDetails iapPackageDetails, IAPPackage package)
	{
		_tier = iapPackageDetails.Tier;

		switch (_tier)
		{
			case SpecialIAPPackageTiers.NonPayer:
				_tierTracking = TYPE_TRACK.Replace("%TIER%", "1");
				break;

			case SpecialIAPPackageTiers.PayerNoRecentPurchase:
				_tierTracking = TYPE_TRACK.Replace("%TIER%", "2");
				break;

			case SpecialIAPPackageTiers.PayerRecentPurchase:
				_tierTracking = TYPE_TRACK.Replace("%TIER%", "3");
				break;
		}

		IAPOptimizationPackageSaveData packageSaveData = IAPManager.IapOptimisationPackageSaveData[_tier];
		_packExpiryTime = packageSaveData.lastSurfacingEndTime;

		backgroundImage.sprite = BGSprite;
		coinStackImage.sprite = CoinStackSprite;
		buyButtonText.text = package.price;
		float normalCoins = package.totalGrantValue - package.freeGrantValue;
		// The divisor is a float and the result is truncated, so 300 free on 1000 normal gives 30.
		int percentExtra = (int) ((package.freeGrantValue / normalCoins) * 100);
		coinValueText.text =COIN_VALUE_STR.Replace("%COINS%",package.totalGrantValue.ToString());
		coinValueNormalText.text = normalCoins.ToString();
		percentExtraText.text = PERCENT_EXTRA.Replace("#VALUE#", percentExtra.ToString());
		int claimedPercentaged = IAPManager.instance.GetSpecialTieredPackClaimedPercentage(iapPackageDetails);
		claimedText.text = CLAIMED_PERCENT_STRING.Replace("#PERCENT#", claimedPercentaged.ToString());
		claimedProgressBar.SetFillAmount(claimedPercentaged);

		// Two registrations: one keeps the countdown text current, and the other calls
		// SpecialIAPPackageExpired once the expiry time arrives.
		TimeManager.Instance.RegisterTextComponentToBeUpdated(timeRemainingText, _packExpiryTime,
			TimeManager.TimerFormat.HMS,
			OFFER_ENDS_IN_PREFIX);
		TimeManager.Instance.RegisterForTimeComplete(_packExpiryTime, SpecialIAPPackageExpired);
	}

	public void IapSpecialPackageClicked()
	{
		// The same click is tracked as "store" when the store screen is on top and as "game"
		// otherwise.
		bool isTopScreenTypeStore = PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreen));
		string trackType = "game";

		if (isTopScreenTypeStore)
		{
			trackType = "store";
		}

		Track.TrackCounter("main", "footer", trackType, "master_pack", _tierTracking);

		WellaLor.TweenedScreen currentTopScreen = PSScreenManager.GetTopMostTweenedScreen();

		bool isTopMostScreenHomeScreenV2OrHome = currentTopScreen is HomeScreenV2 ||
		                                         currentTopScreen is HomeScreen;
		bool isTopMostScreenMiniStorePopup = PSScreenManager.IsTopBaseScreenOfType(typeof(MiniStorePopup));
		// On the mini store path no store is opened; the page only records its coin image and
		// raises the event.
		if (isTopMostScreenMiniStorePopup)
		{
			Track.TrackCounter("dialog", "", "", "mini_store", "master_pack", "", "", "", "");
			coinStackRT = coinStackImage.rectTransform;
			RaiseOnSpecialIAPPackageClicked(_tier); 
		}
		else
		{
			// If the store is already on top the click is only tracked; otherwise the store opens
			// with "carousel_deal" as the source. The event is raised in both cases.
			if (isTopScreenTypeStore)
			{
				Track.TrackCounter("dialog", "", "", "store", "master_pack", _tierTracking);
			}
			else
			{
				UIController.instance.ShowStoreScreen(true, "carousel_deal", _tier);
			}

			// From either home screen a back button is shown, on TopProfileHeader or TopNavHud
			// depending on the home screen revamp experiment.
			if (isTopMostScreenHomeScreenV2OrHome)
			{
				if (Experiments.HomeScreenRevamp == 0)
				{
					TopProfileHeader.RaiseOnShowBackButton();
				}
				else
				{
					TopNavHud.RaiseOnShowBackButton();
				}
			}

			RaiseOnSpecialIAPPackageClicked(_tier);
		}
	}

	private void SpecialIAPPackageExpired()
	{
		// Removes its own registration before notifying listeners, so nothing stays registered for
		// this expiry time after it fires.
		TimeManager.Instance.UnregisterForTimeComplete(_packExpiryTime, SpecialIAPPackageExpired);
		OnSpecialIAPPackageExpired?.Invoke();
	}

	private void OnDestroy()
	{
		// The null check skips both unregister calls when no TimeManager instance exists.
		if (TimeManager.Instance != null)
		{
			TimeManager.Instance.UnregisterUpdatedTextComponent(timeRemainingText);
			TimeManager.Instance.UnregisterForTimeComplete(_packExpiryTime, SpecialIAPPackageExpired);
		}
	}
}
