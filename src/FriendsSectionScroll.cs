/*
 * Drives a recycling OSA list of friend cards. Awake empties the shared static
 * FriendsCardDataModelList and subscribes to the parent's size-change action. Start marks the
 * scroll ready and shows the cards. ShowFriendsCards copies the static list into _Params.data and
 * resets the item count, so UpdateViewsHolder can bind each item to the model at its index. It can
 * then animate the first visible card, and it ends by raising OnFriendsSectionSetupComplete. Each
 * size change runs a coroutine that scales the viewport by its height and narrows its width to
 * make up for the scale.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendsSectionScroll : OSA<FriendsScrollParams, BaseItemViewsHolder>
{
    /// <summary>
    /// ShowFriendsCards ignores calls until Start sets this, and Start then shows the cards itself.
    /// </summary>
    private bool _scrollInited = false;
    private readonly Vector3 INTERMEDIATE_CARD_SCALE = new Vector3(1.1f, 1.1f, 1);
    /// <summary>
    /// This list is shared by all instances and replaced with an empty list in Awake, so it must be
    /// filled after Awake for any card to appear.
    /// </summary>
    public static List<FriendDataModel> FriendsCardDataModelList;
    /// <summary>
    /// Raised each time the friends cards have been set up.
    /// </summary>
    public static event System.Action OnFriendsSectionSetupComplete;
    private const float MAX_SCALE_SCROLL_ELEMENTS = 1.2f;
    private const float CARD_APPEAR_DELAY = 0.33f;
    private const float TIME_18_FRAMES = 0.3f;
    private const float TIME_15_FRAMES = 0.25f;
    /// <summary>
    /// Reference height at which the viewport scale is 1.
    /// </summary>
    private const float SCROLL_VIEW_HEIGHT_DEFAULT = 556f;

    private float ScaleToUse;
    private float viewportWidth;
    private RectTransform viewportRectTransform;
    /// <summary>
    /// Only its width is used. It holds the viewport width read once, before any sizeDelta change,
    /// so every later rescale starts from the same base.
    /// </summary>
    private Rect viewportRectCached;

    protected override void Start()
    {
        base.Start();

        _scrollInited = true;
        ShowFriendsCards();
    }

    protected override void Awake()
    {
        base.Awake();
        FriendsCardDataModelList = new List<FriendDataModel>();
        // Removed again in OnDestroy, so the static action does not keep a destroyed scroll alive.
        FriendsSectionScrollParent.OnRectTransformChanged += SetScrollViewElementsCustomScale;
        // Assumes the first child is the viewport.
        viewportRectTransform = transform.GetChild(0).transform as RectTransform;
    }

    protected override BaseItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new BaseItemViewsHolder();
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        return instance;
    }

    private void SetScrollViewElementsCustomScale()
    {
        // Unity cannot start a coroutine on an inactive object, so size changes while hidden are
        // skipped.
        if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(SetViewportCustomScaleAndWidth());
    }

    private IEnumerator SetViewportCustomScaleAndWidth()
    {
        // Waits until the end of the frame so the rects reflect the new size before they are read.
        yield return new WaitForEndOfFrame();
        // A zero width means nothing is cached yet, so the original width is captured only once.
        if (viewportRectCached.width == 0)
        {
            viewportWidth = viewportRectTransform.rect.width;
            viewportRectCached.width = viewportWidth;
        }

        viewportRectTransform.localScale = Constants.VECTOR3_ONE;
        var height = transform.GetComponent<RectTransform>().rect.height;

        // Example: a height of 667 gives about 1.2. A height of 800 gives 1.44, clamped to 1.2. A
        // height of 400 gives 0.72, raised to 1.
        var scale = height / SCROLL_VIEW_HEIGHT_DEFAULT;

        if (scale > MAX_SCALE_SCROLL_ELEMENTS)
        {
            scale = MAX_SCALE_SCROLL_ELEMENTS;
        }
        if (scale < 1)
        {
            scale = 1;
        }
        var width = viewportRectCached.width;
        viewportRectTransform.localScale = new Vector3(scale, scale, 1);
        yield return new WaitForEndOfFrame();
        // With a cached width of 1000 and a scale of 1.2, the width is 833.33. The sizeDelta.x
        // becomes -(1000 - 833.33) = -166.67, and 833.33 × 1.2 gives back 1000.
        width = width / scale;
        viewportRectTransform.sizeDelta = new Vector2(-1 * (viewportRectCached.width - width), viewportRectTransform.rect.height);
    }

    protected override void UpdateViewsHolder(BaseItemViewsHolder newOrRecycled)
    {
        // Activated in case a recycled root was hidden.
        newOrRecycled.root.gameObject.SetActive(true);
        // ItemIndex is a valid index into data because OnItemChangeCountRequested fills data with
        // exactly the count it passes to ResetItems.
        newOrRecycled.root.GetComponent<FriendPanelV2>().Init(_Params.data[newOrRecycled.ItemIndex], newOrRecycled.ItemIndex);
    }

    public void ShowFriendsCards()
    {
        if (!_scrollInited)
        {
            return;
        }
        // The data is refreshed and the items are reset before the animation, which reads
        // _VisibleItems from that reset.
        this.OnItemChangeCountRequested();
        if (FriendsSection.CardAnimationToBePlayed)
        {
            PlayCardAppearAnimation();
        }
        // Raised whether or not the animation played, but never while the scroll is not yet
        // initialized.
        OnFriendsSectionSetupComplete?.Invoke();
    }

    private void PlayCardAppearAnimation()
    {
        // Only the first visible card is animated. Nothing is animated when no item is visible
        // after the reset.
        if (_VisibleItems.Count == 0)
        {
            return;
        }
        var visibleCardRectTransform = _VisibleItems[0].root;
        var cardCanvasGroup = visibleCardRectTransform.GetComponent<CanvasGroup>();
        var screenPlayCardAppearSequence = DOTween.Sequence();
        // Alpha drops at once, while the scale goes to zero only when the sequence starts.
        cardCanvasGroup.alpha = 0;
        screenPlayCardAppearSequence.OnStart(() =>
        {
            visibleCardRectTransform.localScale = Vector3.zero;
        });
        // Timeline: a wait until 0.33 s, then scale to 1.1 and fade in until 0.63 s, then settle
        // back to scale 1 until 0.88 s.
        screenPlayCardAppearSequence.AppendInterval(CARD_APPEAR_DELAY);
        screenPlayCardAppearSequence.Insert(CARD_APPEAR_DELAY, visibleCardRectTransform.DOScale(INTERMEDIATE_CARD_SCALE, TIME_18_FRAMES));
        screenPlayCardAppearSequence.Insert(CARD_APPEAR_DELAY, cardCanvasGroup.DOFade(1f, TIME_18_FRAMES));
        // Insert returns the sequence, so OnKill clears the flag when the whole sequence ends or
        // is killed. This lets the appear animation run once each time the flag is set.
        screenPlayCardAppearSequence.Insert(0.63f, visibleCardRectTransform.DOScale(Vector3.one, TIME_15_FRAMES)).OnKill(() =>
        {
            FriendsSection.CardAnimationToBePlayed = false;
        });
    }
    private void OnItemChangeCountRequested()
    {
        // Copies the elements instead of keeping the static list, so later changes to
        // FriendsCardDataModelList show only on the next call.
        _Params.data.Clear();

        var count = FriendsCardDataModelList.Count;
        for (int i = 0; i < count; ++i)
        {
            _Params.data.Add(FriendsCardDataModelList[i]);
        }
        ResetItems(count);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        FriendsSectionScrollParent.OnRectTransformChanged -= SetScrollViewElementsCustomScale;
    }
}
