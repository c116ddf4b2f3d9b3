// Stand-in for UnityEngine.UI (Unity UI package): CanvasScaler, GraphicRaycaster and the mesh effects Shadow and
// Outline. The raycaster finds the graphics of its canvas under a screen point (canvas space = screen pixels).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Only stores the clamped value, while Unity's CanvasScaler also rescales the canvas to
        /// the screen.
        /// </summary>
        [SerializeField] private float m_MatchWidthOrHeight;

        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = Mathf.Clamp01(value);
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>Adds the raycast targets of this canvas that contain the pointer, with their draw depth.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            Vector3[] corners = new Vector3[4];
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (!g.IsActive() || !g.raycastTarget || g.canvas != canvas) continue;
                if (!BlocksRaycasts(g.transform)) continue;
                RectTransform rt = g.rectTransform;
                if (rt == null) continue;
                rt.GetWorldCorners(corners);
                Vector2 p = eventData.position;
                // World corners are compared with the pointer as if they were screen pixels. The
                // canvas camera and masks are ignored, though Unity's raycaster takes them into
                // account, and depth comes from sorting order and child order.
                if (p.x < corners[0].x || p.x > corners[2].x || p.y < corners[0].y || p.y > corners[2].y) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    depth = canvas.sortingOrder * 100000 + i
                });
            }
        }

        private static bool BlocksRaycasts(Transform t)
        {
            while (t != null)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts) return false;
                    if (group.ignoreParentGroups) return true;
                }
                t = t.parent;
            }
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get => m_EffectColor;
            set
            {
                m_EffectColor = value;
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }
    }

    public class Outline : Shadow
    {
    }
}
