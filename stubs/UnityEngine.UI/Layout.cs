// Stand-in for UnityEngine.UI (Unity UI package): layout groups, LayoutElement, ContentSizeFitter and
// LayoutRebuilder. The settings are kept; ForceRebuildLayoutImmediate lays the children of a layout group out in a row
// or column from their sizes, padding, spacing and child alignment.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The padding of a layout group. Unity has it as UnityEngine.RectOffset; the engine stand-in has none yet,
    /// so it lives here until it does (the game never names the type, only reads and sets its sides).</summary>
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        public TextAnchor childAlignment
        {
            get => m_ChildAlignment;
            set => m_ChildAlignment = value;
        }

        protected RectTransform rectTransform => transform as RectTransform;

        /// <summary>The active children that take part in the layout.</summary>
        protected List<RectTransform> LayoutChildren()
        {
            List<RectTransform> children = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy) continue;
                LayoutElement element = child.GetComponent<LayoutElement>();
                if (element != null && element.enabled && element.ignoreLayout) continue;
                children.Add(child);
            }
            return children;
        }

        internal abstract void Arrange();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        protected void Arrange(bool vertical)
        {
            RectTransform self = rectTransform;
            if (self == null) return;
            List<RectTransform> children = LayoutChildren();
            List<Vector2> sizes = new List<Vector2>();
            float total = 0f;
            foreach (RectTransform child in children)
            {
                Vector2 size = LayoutRebuilder.SizeOf(child);
                sizes.Add(size);
                total += vertical ? size.y : size.x;
            }
            if (children.Count > 1) total += m_Spacing * (children.Count - 1);

            // the row or column is placed in the group's rect (less the padding) by the child alignment
            Rect r = self.rect;
            float innerW = r.width - m_Padding.left - m_Padding.right;
            float innerH = r.height - m_Padding.top - m_Padding.bottom;
            int h = (int)m_ChildAlignment % 3;   // 0 left, 1 centre, 2 right
            int v = (int)m_ChildAlignment / 3;   // 0 upper, 1 middle, 2 lower
            float pos = vertical
                ? m_Padding.top + (innerH - total) * v * 0.5f
                : m_Padding.left + (innerW - total) * h * 0.5f;
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform child = children[i];
                Vector2 size = sizes[i];
                float x, y;   // offsets of the child's top-left corner from the group's top-left corner
                if (vertical)
                {
                    x = m_Padding.left + (innerW - size.x) * h * 0.5f;
                    y = pos;
                    pos += size.y + m_Spacing;
                }
                else
                {
                    x = pos;
                    y = m_Padding.top + (innerH - size.y) * v * 0.5f;
                    pos += size.x + m_Spacing;
                }
                child.anchorMin = new Vector2(0f, 1f);
                child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = size;
                Vector2 pivot = child.pivot;
                child.anchoredPosition = new Vector2(x + size.x * pivot.x, -(y + size.y * (1f - pivot.y)));
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange() => Arrange(false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange() => Arrange(true);
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;

        public bool ignoreLayout
        {
            get => m_IgnoreLayout;
            set => m_IgnoreLayout = value;
        }

        public float preferredWidth
        {
            get => m_PreferredWidth;
            set => m_PreferredWidth = value;
        }

        public float flexibleHeight
        {
            get => m_FlexibleHeight;
            set => m_FlexibleHeight = value;
        }
    }

    /// <summary>Sizes its rect to its content in Unity; no fit mode is set here, so it keeps the rect as it is.</summary>
    public class ContentSizeFitter : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the layout groups under layoutRoot, innermost first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Rebuild(layoutRoot);
        }

        private static void Rebuild(Transform t)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeInHierarchy) Rebuild(child);
            }
            LayoutGroup group = t.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.Arrange();
        }

        /// <summary>The size a child takes in a layout: its rect, with its LayoutElement's preferred width if set.</summary>
        internal static Vector2 SizeOf(RectTransform child)
        {
            Rect r = child.rect;
            Vector2 size = new Vector2(r.width, r.height);
            LayoutElement element = child.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                if (element.preferredWidth >= 0f) size.x = element.preferredWidth;
            }
            return size;
        }
    }
}
