/*
 * Shows a swipeable row of cards on the OSA scroll adapter. Outside code fills the static
 * CarouselCardModelsList, and ShowCarouselCards copies it into _Params.data, resets the item count
 * and scrolls back to the first card. Each CarouselCardType has its own prefab, and a views holder
 * is reused only for a card of the same type. On every bind, the card component's own Init is
 * called. The gallery pass highlights the card nearest the snap pivot, and CarouselSrollParent's
 * static event rescales items when the parent's size changes.
 */
using System;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using WELREREN;
using UnityEngine;

public class CarouselSectionScroll : OSA<CarouselParams, BaseItemViewsHolder>
{
	[SerializeField] RectTransform _parent;
	const float MAX_SCALE_SCROLL_ELEMENTS = 1.5f; 
	const float MIN_SCLAE_SCROLL_ELEMENTS = 1.0f; 
	const float ASPECT_RATIO_16_9_DEVICES = 0.56f; 
	/// <summary>
	/// Static, so the last factor chosen by SetScrollViewElementsCustomScale is shared by every
	/// instance and can be read by other code.
	/// </summary>
	public static float ScaleToUse { get; private set; }

	private bool _scrollInited = false;
	/// <summary>
	/// Awake replaces it with a new empty list, so models must be added after Awake. Changes appear
	/// only on the next ShowCarouselCards call.
	/// </summary>
	public static List<CarouselCardDataModel> CarouselCardModelsList;
	private Vector3 endScale = new Vector3();

	public static bool ShowWotdInCenter = false;

	protected override void Start()
	{
		float ratio = PSUtil.GetAspectRatio();

		// Gained by trial and error. May not work in certain resolutions
		int contentSpacing = -100;
		// The ranges are contiguous, so any finite ratio picks one branch. For example, 0.5 falls
		// in [0.49, 0.51) and gives -25, and 0.6 gives -90.
		if (ratio < 0.45f)
		{
			contentSpacing = 40;
		}
		else if (ratio >= 0.45f && ratio < 0.46f)
		{
			contentSpacing = 25;
		}
		else if (ratio >= 0.46f && ratio < 0.47f)
		{
			contentSpacing = 10;
		}
		else if (ratio >= 0.47f && ratio < 0.48f)
		{
			contentSpacing = 0;
		}
		else if (ratio >= 0.48f && ratio < 0.49f)
		{
			contentSpacing = -15;
		}
		else if (ratio >= 0.49f && ratio < 0.51f)
		{
			contentSpacing = -25;
		}
		else if (ratio >= 0.51f && ratio < 0.64f)
		{
			contentSpacing = -90;
		}
		else if (ratio >= 0.64f)
		{
			contentSpacing = -80;
		}
		// Set before base.Start so the base initialisation already sees the spacing.
		_Params.ContentSpacing = contentSpacing;
		base.Start();
		// Calls to ShowCarouselCards before this point returned early, so the call here loads
		// whatever the model list holds now.
		_scrollInited = true;
		ShowCarouselCards();
	}

	protected override void Awake()
	{
		// So that it is not null in base class _Initialized
		CarouselCardModelsList = new List<CarouselCardDataModel>();
		// Paired with the unsubscribe in OnDestroy, because the static event would otherwise keep
		// calling into a destroyed component.
		CarouselSrollParent.OnRectTransformChanged += OnParentRectTransformChanged;
	}

	private void OnParentRectTransformChanged()
	{
		SetScrollViewElementsCustomScale();
	}

	// Called from outside
	public void ShowCarouselCards()
	{
		if (!_scrollInited)
			return;

		OnItemChangeCountRequested();

		if (ShowWotdInCenter)
		{
			ShowWotdInCenter = false;
		}

		ScrollTo(0, 0, 0);
	}
	
	/// <summary>
	/// Copies the models in their order, then ResetItems makes OSA bind items again through
	/// IsRecyclable, CreateViewsHolder and UpdateViewsHolder. An empty list gives zero items.
	/// </summary>
	void OnItemChangeCountRequested()
	{
		var modelCount = CarouselCardModelsList.Count;
		_Params.data.Clear();
		
		for (int i = 0; i < modelCount; i++)
		{
			_Params.data.Add(CarouselCardModelsList[i]);
		}

		ResetItems(modelCount);
	}

	protected override bool IsRecyclable(BaseItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, double sizeOfItemThatWillBecomeVisible)
	{
		// For example, an Invite holder is never handed a Wotd item, so OSA creates a new holder
		// for it instead. The root must carry a CarouselCard component.
		var currentCarouselCardType = potentiallyRecyclable.root.GetComponent<CarouselCard>().CarouselCardDataModel.CarouselCardType;
		var newCarouselCardType = _Params.data[indexOfItemThatWillBecomeVisible].CarouselCardType;
		return currentCarouselCardType == newCarouselCardType;
	}

	protected override BaseItemViewsHolder CreateViewsHolder(int itemIndex)
	{
		var carouselCardType = _Params.data[itemIndex].CarouselCardType;
		var instance = new BaseItemViewsHolder();
		
		switch (carouselCardType)
		{
			case CarouselCardType.Invite:
				instance.Init(_Params.InviteCardPrefab, _parent, itemIndex);
				break;
			case CarouselCardType.Motd:
				instance.Init(_Params.MotdCardPrefab, _parent, itemIndex);
				break;
			case CarouselCardType.Wotd:
				instance.Init(_Params.WotdCardPrefab, _parent, itemIndex);
				break;
			case CarouselCardType.BestMatch:
				instance.Init(_Params.BestMatchCardPrefab, _parent, itemIndex);
				break;
			default:
				break;
		}
		return instance;
	}

	protected override void UpdateViewsHolder(BaseItemViewsHolder newOrRecycled)
	{
		// Here for initialising, the instantiated prefab
		var carouselCardModel = _Params.data[newOrRecycled.ItemIndex];
		newOrRecycled.root.gameObject.SetActive(true);

		// The component fetched must match the prefab chosen in CreateViewsHolder for the same
		// type, e.g. a Motd prefab needs a MotdCard.
		switch (carouselCardModel.CarouselCardType)
		{
			case CarouselCardType.Invite:
				newOrRecycled.root.GetComponent<InviteCarouselCard>().Init(carouselCardModel, newOrRecycled.ItemIndex);
				break;
			case CarouselCardType.Motd:
				newOrRecycled.root.GetComponent<MotdCard>().Init(carouselCardModel, newOrRecycled.ItemIndex);
				break;
			case CarouselCardType.Wotd:
				newOrRecycled.root.GetComponent<WOTDCarouselCard>().Init(carouselCardModel, newOrRecycled.ItemIndex);
				break;
			case CarouselCardType.BestMatch:
				newOrRecycled.root.GetComponent<BestMatchCard>().Init(carouselCardModel, newOrRecycled.ItemIndex);
				break;
			default:
				break;
		}
	}

	protected override void OnApplyCustomGalleryEffects(BaseItemViewsHolder vh, double itemCenterDistFromStart01, double itemCenterPosRelativeToPivot01Signed)
	{
		// Does nothing without a snapper. Otherwise it finds the holder nearest the snapper's
		// viewport pivot and restyles every visible item on each call.
		if(_Params.Snapper != null)
		{
			float itemSnapForce;
			var currentlyClosestToViewportSnapPivotVH = GetViewsHolderClosestToViewportLongitudinalNormalizedAbstractPoint(_Params.Snapper.FindOrGetCanvas(), _Params.Snapper.FindOrGetCanvasRT(), _Params.Snapper.viewportSnapPivot01, _Params.Snapper.itemSnapPivot01, out itemSnapForce);

			for (int i = 0; i < _VisibleItems.Count; ++i)
			{
				if (_VisibleItems[i].ItemIndex == currentlyClosestToViewportSnapPivotVH.ItemIndex)
				{
					_VisibleItems[i].root.GetComponent<CarouselCard>().SetupShadowProperties(CarouselCard.ShadowPropertiesType.CENTER);
					// The last sibling is drawn on top, so the center card overlaps its
					// neighbours.
					_VisibleItems[i].root.SetAsLastSibling();
				}
				else
				{
					_VisibleItems[i].root.GetComponent<CarouselCard>().SetupShadowProperties(CarouselCard.ShadowPropertiesType.TERMINAL);
				}
				// Entries after the first three move to the back: with five visible items, entries
				// 3 and 4 become first sibling. This check runs after the center check in the same
				// iteration, so it overrides SetAsLastSibling for a center card at position 3 or
				// later.
				if (i > 2)
					_VisibleItems[i].root.SetAsFirstSibling();
			}
		}
	}
	/// <summary>
	/// Reads transform.parent rather than _parent. For example, a height of 900 with an item size
	/// of 500 gives 1.8, capped to 1.5, while a height of 600 gives 1.2 unchanged.
	/// </summary>
	private void SetScrollViewElementsCustomScale()
	{
		// Get height of Parent
		float parentHeight = transform.parent.GetComponent<RectTransform>().rect.height;
		float scaleFactor = parentHeight / _Params.DefaultItemSize;

		if (scaleFactor > MAX_SCALE_SCROLL_ELEMENTS)
		{
			scaleFactor = MAX_SCALE_SCROLL_ELEMENTS;
		}
		_Params.effects.Gallery.Scale.CustomScaleMultiplier = scaleFactor;

		ScaleToUse = scaleFactor;
	}

	public void OnScrollStarted()
	{
		Track.TrackCounter("best_match", "", "scroll_start");
	}

	public void OnScrollEnded()
	{
		Track.TrackCounter("best_match", "", "scroll_end");
	}


	protected override void OnDestroy()
	{
		CarouselSrollParent.OnRectTransformChanged -= OnParentRectTransformChanged;
	}
}

// Carousel parameter holder
[Serializable]
public class CarouselParams : BaseParams
{
	[NonSerialized]
	public System.Collections.Generic.List<CarouselCardDataModel> data = new System.Collections.Generic.List<CarouselCardDataModel>();
	
	[Space, Header("CAROUSEL PREFAB REFERENCES")]
	[SerializeField] private RectTransform _bestMatchCardPrefab;
	[SerializeField] private RectTransform _inviteCardPrefab;
	[SerializeField] private RectTransform _motdCardPrefab;
	[SerializeField] private RectTransform _wotdCardPrefab;

	public RectTransform BestMatchCardPrefab { get => _bestMatchCardPrefab; }
	public RectTransform InviteCardPrefab { get => _inviteCardPrefab; }
	public RectTransform MotdCardPrefab { get => _motdCardPrefab; }
	public RectTransform WotdCardPrefab { get => _wotdCardPrefab; }
}

// Action for event to be passed to the scroll to rearrange the cells
public class CarouselSrollParent : MonoBehaviour
{
	/// <summary>
	/// Static, so every subscribed scroll rescales when the size of any CarouselSrollParent
	/// changes.
	/// </summary>
	public static Action OnRectTransformChanged;

	private static void RaiseOnRectTransformChanged()
	{
		OnRectTransformChanged?.Invoke();
	}

	/// <summary>
	/// Unity calls this on a size change, and the static event does nothing when no one is
	/// subscribed.
	/// </summary>
	void OnRectTransformDimensionsChange()
	{
		RaiseOnRectTransformChanged();
	}
}
