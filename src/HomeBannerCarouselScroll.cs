using System;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using QuickEngine.Extensions;
using UnityEngine;


/// <summary>
/// Horizontal carousel of home banners, built on <see cref="OSA{TParams, TItemViewsHolder}"/>.
/// One page is created for each value of <see cref="HomeBannerCarouselType"/>.
/// </summary>
public class HomeBannerCarouselScroll : OSA<HomeBannerCarouselParam, HomeBannerCarouselPrefabHolder>
{
    #region - Object References -
    [SerializeField]
    private RectTransform _parent;
    #endregion
    #region OSA implementation

    /// <summary>
    /// base.Start must run first so the adapter is initialized before ResetItems is called.
    /// </summary>
    protected override void Start()
    {
        // Calling this initializes internal data and prepares the adapter to handle item count change
        base.Start();

        OnItemCountChangeRequested();
    }

    #endregion


    //Model is equal to itemIndex and each index corresponds to each BannerCarouselpage
    //For example Model = 0 corresponds to page index = 0
    //The order of the pages shown is controlled by index of enum HomeBannerCarouselType
    //And in the same index order the banners are added to list in Inspector of HomeBannerCarouselScroll script in Unity
    private void OnItemCountChangeRequested()
    {
        // Modifying (add/remove/modify values) the views holders model (items)
        _Params.Data.Clear();

        // Enum.GetValues returns the values sorted by their underlying numbers, so reordering the
        // enum values reorders the pages.
        Array types = Enum.GetValues(typeof(HomeBannerCarouselType));
        for (int i = 0; i < types.Length; ++i)
        {
            // The model index equals the position in the enum list, so for an enum with 3 values
            // the models get indices 0, 1 and 2.
            _Params.Data.Add(CreateNewModel(i, (HomeBannerCarouselType)types.GetValue(i)));
        }
        // The count passed here must match the number of models in Data, because UpdateViewsHolder
        // indexes Data by item index.
        ResetItems(types.Length);
    }

    #region Model Data Creator

    private HomeBannerCarouselModel CreateNewModel(int index, HomeBannerCarouselType bannerType) => new HomeBannerCarouselModel()
    {
        itemIndex = index,
        bannerCarouselType = bannerType
    };

    #endregion

    #region ViewsHolder create and update

    protected override HomeBannerCarouselPrefabHolder CreateViewsHolder(int itemIndex)
    {
        HomeBannerCarouselPrefabHolder instance = new HomeBannerCarouselPrefabHolder();
        // Every holder is parented to _parent rather than the default content container.
        instance.Init(_Params.ItemPrefab, _parent,itemIndex, true, true);
        return instance;
    }

    protected override void UpdateViewsHolder(HomeBannerCarouselPrefabHolder newOrRecycled)
    {
        // Retrieving the item's model, that was set in OnItemCountChangeRequested() 
        HomeBannerCarouselModel model = _Params.Data[newOrRecycled.ItemIndex];
        // Views are recycled, so Init must run on every update to switch the visible panel to this
        // item's type.
        newOrRecycled.root.GetComponent<HomBannerCarouselScrollElement>().Init(model.bannerCarouselType);
        
    }

    public void ScrollToPage(int index)
    {
        // Scrolls over 0.7 seconds, lining up the centre of the item with the centre of the
        // viewport.
        SmoothScrollTo(index, 0.7f, 0.5f, 0.5f);
    }

    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}

public class HomeBannerCarouselModel
{
    public HomeBannerCarouselType bannerCarouselType;

    public int itemIndex;
}
