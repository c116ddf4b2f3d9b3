// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the horizontal scroll snap and the Gradient2 effect,
// holders of what the game reads and sets.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public abstract class ScrollSnapBase : UIBehaviour
    {
        [Serializable]
        public class SelectionChangeEndEvent : UnityEvent<int> { }

        /// <summary>The pages of the snap, in order.</summary>
        public GameObject[] ChildObjects = new GameObject[0];

        [SerializeField] private SelectionChangeEndEvent m_OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        public SelectionChangeEndEvent OnSelectionChangeEndEvent
        {
            get => m_OnSelectionChangeEndEvent;
            set => m_OnSelectionChangeEndEvent = value;
        }

        protected override void Awake()
        {
            base.Awake();
            // the pages are the children of the scroll rect's content, as laid out in the scene
            ScrollRect scroll = GetComponent<ScrollRect>();
            if (ChildObjects.Length == 0 && scroll != null && scroll.content != null)
            {
                Transform content = scroll.content;
                ChildObjects = new GameObject[content.childCount];
                for (int i = 0; i < content.childCount; i++) ChildObjects[i] = content.GetChild(i).gameObject;
            }
        }
    }

    public class HorizontalScrollSnap : ScrollSnapBase
    {
    }

    public class Gradient2 : BaseMeshEffect
    {
        [SerializeField] private Gradient _effectGradient = new Gradient();

        public Gradient EffectGradient
        {
            get => _effectGradient;
            set
            {
                _effectGradient = value;
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }
    }
}
