// Stand-in for TextMeshPro (TMPro): text components that keep their text and look (font, size, colour, spacing,
// alignment), font assets, colour gradients and the input field.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4 }

    /// <summary>Horizontal flags (low byte) combined with vertical flags (high byte: 256 top, 512 middle).</summary>
    public enum TextAlignmentOptions { TopLeft = 257, Left = 513, Center = 514, Right = 516 }

    /// <summary>
    /// Holds no glyphs or atlas here, unlike TextMeshPro's font asset.
    /// </summary>
    public class TMP_FontAsset : ScriptableObject
    {
    }

    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color)
        {
            topLeft = color;
            topRight = color;
            bottomLeft = color;
            bottomRight = color;
        }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value;
                SetVerticesDirty();
            }
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set => m_fontAsset = value;
        }

        public float fontSize
        {
            // The font, size and spacing setters here only store the value, while TextMeshPro also
            // marks the text for a new mesh and layout.
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public float characterSpacing
        {
            get => m_characterSpacing;
            set => m_characterSpacing = value;
        }

        public float lineSpacing
        {
            get => m_lineSpacing;
            set => m_lineSpacing = value;
        }

        public virtual Vector4 margin
        {
            get => m_margin;
            set => m_margin = value;
        }

        public VertexGradient colorGradient
        {
            get => m_fontColorGradient;
            set => m_fontColorGradient = value;
        }

        /// <summary>The alpha of the text colour.</summary>
        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set => m_textAlignment = value;
        }

        /// <summary>The horizontal part of the alignment (the low byte); setting it keeps the vertical part.</summary>
        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions)((int)m_textAlignment & 0xFF);
            set => m_textAlignment = (TextAlignmentOptions)(((int)m_textAlignment & 0xFF00) | (int)value);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Setting a new text runs onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? string.Empty;
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
