// Stand-in for Optimized ScrollView Adapter (Com.TheFallenGames.OSA): the adapter base, its params and views holders.
// ResetItems asks the game's overrides for one views holder per item (recycling hidden ones the game accepts) and
// binds each to its item, so lists fill from data. Every item counts as visible (there is no screen to clip to).
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
    public abstract class AbstractViewsHolder
    {
        public RectTransform root;

        public virtual int ItemIndex { get; set; }

        /// <summary>Instantiates the prefab under parent as this holder's root.</summary>
        public void Init(RectTransform rootPrefab, RectTransform parent, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            root = UnityEngine.Object.Instantiate(rootPrefab, parent, false);
            ItemIndex = itemIndex;
            if (activateRootGameObject) root.gameObject.SetActive(true);
            if (callCollectViews) CollectViews();
        }

        public virtual void CollectViews()
        {
        }
    }

    public class BaseItemViewsHolder : AbstractViewsHolder
    {
    }

    [Serializable]
    public class BaseParams
    {
        [SerializeField] private RectTransform _Content;
        [SerializeField] private float _ContentSpacing;
        [SerializeField] private float _DefaultItemSize = 60f;

        public Snapper8 Snapper;
        public EffectsParams effects = new EffectsParams();

        public RectTransform Content
        {
            get => _Content;
            set => _Content = value;
        }

        public float ContentSpacing
        {
            get => _ContentSpacing;
            set => _ContentSpacing = value;
        }

        public float DefaultItemSize
        {
            get => _DefaultItemSize;
            set => _DefaultItemSize = value;
        }

        [Serializable]
        public class EffectsParams
        {
            public GalleryEffectParams Gallery = new GalleryEffectParams();
        }

        [Serializable]
        public class GalleryEffectParams
        {
            public GalleryAnimation Scale = new GalleryAnimation();
        }

        [Serializable]
        public class GalleryAnimation
        {
            public float CustomScaleMultiplier = 1f;
        }
    }

    /// <summary>Snaps the item nearest a point of the viewport (the pivots are kept).</summary>
    public class Snapper8 : MonoBehaviour
    {
        public float viewportSnapPivot01 = 0.5f;
        public float itemSnapPivot01 = 0.5f;

        public Canvas FindOrGetCanvas() => GetComponentInParent<Canvas>();

        public RectTransform FindOrGetCanvasRT()
        {
            Canvas c = FindOrGetCanvas();
            return c == null ? null : c.transform as RectTransform;
        }
    }

    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params = Activator.CreateInstance<TParams>();

        /// <summary>The holders bound to items, in item order.</summary>
        protected List<TItemViewsHolder> _VisibleItems = new List<TItemViewsHolder>();

        private readonly List<TItemViewsHolder> recycleBin = new List<TItemViewsHolder>();
        private int itemsCount;
        private float scrollPosition;   // item index at the viewport's snap point
        private Tween scrollTween;

        private bool initialized;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            initialized = true;
        }

        protected virtual void OnDestroy()
        {
            scrollTween?.Kill();
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        protected virtual bool IsRecyclable(TItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, double sizeOfItemThatWillBecomeVisible)
        {
            return true;
        }

        protected virtual void OnApplyCustomGalleryEffects(TItemViewsHolder vh, double itemCenterDistFromStart01, double itemCenterPosRelativeToPivot01Signed)
        {
        }

        /// <summary>Shows itemsCount items: every current holder goes to the recycle bin, then each item gets one.</summary>
        public virtual void ResetItems(int itemsCount, bool contentPanEndEdgeStationary = false, bool keepVelocity = false)
        {
            // Unlike OSA, this ignores contentPanEndEdgeStationary and keepVelocity.
            if (!initialized) throw new InvalidOperationException("OSA: ResetItems called before Start initialized the adapter");
            foreach (TItemViewsHolder vh in _VisibleItems)
            {
                if (vh.root != null) vh.root.gameObject.SetActive(false);
                recycleBin.Add(vh);
            }
            _VisibleItems.Clear();
            this.itemsCount = itemsCount;
            // Unlike OSA, which builds holders only for the items that fit in the viewport, this
            // loop creates or recycles a holder for every item, so a list of n items always ends
            // with n bound holders.
            for (int i = 0; i < itemsCount; i++)
            {
                TItemViewsHolder vh = null;
                for (int r = 0; r < recycleBin.Count; r++)
                {
                    if (IsRecyclable(recycleBin[r], i, _Params.DefaultItemSize))
                    {
                        vh = recycleBin[r];
                        recycleBin.RemoveAt(r);
                        break;
                    }
                }
                if (vh == null) vh = CreateViewsHolder(i);
                vh.ItemIndex = i;
                if (vh.root != null) vh.root.gameObject.SetActive(true);
                _VisibleItems.Add(vh);
                UpdateViewsHolder(vh);
            }
            scrollPosition = Mathf.Clamp(scrollPosition, 0f, Mathf.Max(0, itemsCount - 1));
            ApplyGalleryEffects();
        }

        /// <summary>
        /// Jumps at once and ignores both normalized offsets, unlike OSA, which uses them to place
        /// the item within the viewport.
        /// </summary>
        public virtual void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0f, float normalizedPositionOfItemPivotToUse = 0f)
        {
            scrollTween?.Kill();
            scrollPosition = Mathf.Clamp(itemIndex, 0, Mathf.Max(0, itemsCount - 1));
            ApplyGalleryEffects();
        }

        /// <summary>Scrolls to the item over duration seconds (on the tween runner); onDone runs at the end.</summary>
        public virtual bool SmoothScrollTo(int itemIndex, float duration, float normalizedOffsetFromViewportStart = 0f, float normalizedPositionOfItemPivotToUse = 0f,
            Func<float, bool> onProgress = null, Action onDone = null, bool overrideCurrentScrollingAnimation = false)
        {
            if (scrollTween != null && scrollTween.IsActive() && !overrideCurrentScrollingAnimation) return false;
            scrollTween?.Kill();
            float target = Mathf.Clamp(itemIndex, 0, Mathf.Max(0, itemsCount - 1));
            float from = scrollPosition;
            scrollTween = DOTween.To(x =>
                {
                    scrollPosition = x;
                    ApplyGalleryEffects();
                    if (onProgress != null && !onProgress(from == target ? 1f : (x - from) / (target - from))) scrollTween?.Kill();
                }, from, target, duration)
                .SetEase(Ease.Linear)
                .OnComplete(() => onDone?.Invoke());
            return true;
        }

        /// <summary>The visible holder nearest the viewport point; distance in items.</summary>
        public virtual TItemViewsHolder GetViewsHolderClosestToViewportLongitudinalNormalizedAbstractPoint(Canvas c, RectTransform canvasRectTransform,
            float viewportPoint01, float itemPoint01, out float distance)
        {
            // The canvas and both point arguments are ignored. The distance is |ItemIndex − scroll
            // position| in items, so with the scroll at 2.4 the holder of item 2 wins with 0.4.
            // OSA measures on screen instead.
            TItemViewsHolder best = null;
            distance = float.PositiveInfinity;
            foreach (TItemViewsHolder vh in _VisibleItems)
            {
                float d = Mathf.Abs(vh.ItemIndex - scrollPosition);
                if (d < distance)
                {
                    distance = d;
                    best = vh;
                }
            }
            return best;
        }

        private void ApplyGalleryEffects()
        {
            if (itemsCount == 0) return;
            foreach (TItemViewsHolder vh in _VisibleItems.ToArray())
            {
                // Positions come from item indices, not from viewport geometry as in OSA. With 4
                // items and the scroll at 1, item 2 gets (2+0.5)/4 = 0.625 from the start and
                // (2−1)/4 = 0.25 relative to the pivot.
                double fromStart01 = (vh.ItemIndex + 0.5) / itemsCount;
                double relativeToPivot = (vh.ItemIndex - scrollPosition) / Math.Max(1, itemsCount);
                OnApplyCustomGalleryEffects(vh, fromStart01, relativeToPivot);
            }
        }
    }
}

namespace Com.TheFallenGames.OSA.CustomParams
{
    using Com.TheFallenGames.OSA.Core;

    [Serializable]
    public class BaseParamsWithPrefab : BaseParams
    {
        [SerializeField] private RectTransform _ItemPrefab;

        public RectTransform ItemPrefab
        {
            get => _ItemPrefab;
            set => _ItemPrefab = value;
        }
    }

    [Serializable]
    public class BaseParamsWithPrefabAndData<TData> : BaseParamsWithPrefab
    {
        public List<TData> Data { get; } = new List<TData>();
    }
}

namespace Com.TheFallenGames.OSA.CustomAdapters.GridView
{
    using Com.TheFallenGames.OSA.Core;

    /// <summary>Params of a grid adapter (the namespace is imported by the game; no grid is used).</summary>
    [Serializable]
    public class GridParams : BaseParams
    {
    }
}
