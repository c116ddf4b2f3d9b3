// Stand-in for True Shadow (LeTai.TrueShadow): the UI shadow component, a holder of its size, offset, colour and
// inset settings.
using UnityEngine;
using UnityEngine.EventSystems;

namespace LeTai.TrueShadow
{
    [RequireComponent(typeof(RectTransform))]
    public class TrueShadow : UIBehaviour
    {
        [SerializeField] private float size = 5f;
        [SerializeField] private float offsetAngle = 90f;
        [SerializeField] private float offsetDistance = 2f;
        [SerializeField] private Color color = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private bool inset;
        [SerializeField] private bool disableFitCompensation;

        public float Size
        {
            get => size;
            set => size = Mathf.Max(0f, value);
        }

        public float OffsetAngle
        {
            get => offsetAngle;
            set => offsetAngle = (value % 360f + 360f) % 360f;
        }

        public float OffsetDistance
        {
            get => offsetDistance;
            set => offsetDistance = Mathf.Max(0f, value);
        }

        public Color Color
        {
            get => color;
            set => color = value;
        }

        public bool Inset
        {
            get => inset;
            set => inset = value;
        }

        public bool DisableFitCompensation
        {
            get => disableFitCompensation;
            set => disableFitCompensation = value;
        }
    }
}

namespace LeTai.Effects
{
    /// <summary>Blur settings of the LeTai effects (the game imports this namespace; nothing in it is used).</summary>
    public class BlurConfig : ScriptableObject
    {
    }
}
