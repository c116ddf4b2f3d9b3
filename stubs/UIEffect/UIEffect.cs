// Stand-in for UIEffect (Coffee.UIExtensions): shine, gradient, blur/shadow effects and the particle attractor. They
// hold their settings; UIShiny.Play runs the shine (effectFactor 0 to 1) on the tween runner.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIShiny : BaseMeshEffect
    {
        [SerializeField] private float m_EffectFactor;
        [SerializeField] private float m_Width = 0.25f;
        [SerializeField] private float m_Rotation = 135f;
        [SerializeField] private float m_Softness = 1f;
        [SerializeField] private float m_Brightness = 1f;
        [SerializeField] private float m_Gloss = 1f;
        [SerializeField] private float m_Duration = 1f;
        [SerializeField] private float m_LoopDelay;
        private Tween m_Playing;

        public float effectFactor
        {
            get => m_EffectFactor;
            // These setters only clamp and store the value, while UIShiny also has its graphic
            // redrawn.
            set => m_EffectFactor = Mathf.Clamp01(value);
        }

        public float width
        {
            get => m_Width;
            set => m_Width = Mathf.Clamp01(value);
        }

        public float rotation
        {
            get => m_Rotation;
            set => m_Rotation = value;
        }

        public float softness
        {
            get => m_Softness;
            set => m_Softness = Mathf.Clamp01(value);
        }

        public float brightness
        {
            get => m_Brightness;
            set => m_Brightness = Mathf.Clamp01(value);
        }

        public float gloss
        {
            get => m_Gloss;
            set => m_Gloss = Mathf.Clamp01(value);
        }

        public float loopDelay
        {
            get => m_LoopDelay;
            set => m_LoopDelay = Mathf.Max(value, 0f);
        }

        /// <summary>Plays the shine once: effectFactor runs from 0 to 1 over the duration.</summary>
        public void Play()
        {
            // Plays once and ignores loopDelay, while UIShiny's own player can repeat the shine
            // after that delay.
            m_Playing?.Kill();
            m_Playing = DOTween.To(x => effectFactor = x, 0f, 1f, m_Duration).SetEase(Ease.Linear);
        }

        protected override void OnDestroy()
        {
            m_Playing?.Kill();
            base.OnDestroy();
        }
    }

    public class UIGradient : BaseMeshEffect
    {
        [SerializeField] private Color m_Color1 = Color.white;
        [SerializeField] private Color m_Color2 = Color.white;
        [SerializeField] private Color m_Color3 = Color.white;
        [SerializeField] private Color m_Color4 = Color.white;

        public virtual Color color1
        {
            get => m_Color1;
            set
            {
                m_Color1 = value;
                Changed();
            }
        }

        public virtual Color color2
        {
            get => m_Color2;
            set
            {
                m_Color2 = value;
                Changed();
            }
        }

        public virtual Color color3
        {
            get => m_Color3;
            set
            {
                m_Color3 = value;
                Changed();
            }
        }

        public virtual Color color4
        {
            get => m_Color4;
            set
            {
                m_Color4 = value;
                Changed();
            }
        }

        /// <summary>Tweens the gradient's first colour to top and its second to bottom.</summary>
        public Tweener DOColor(Color top, Color bottom, float duration)
        {
            Color fromTop = color1, fromBottom = color2;
            return DOTween.To(f =>
            {
                color1 = Color.Lerp(fromTop, top, f);
                color2 = Color.Lerp(fromBottom, bottom, f);
            }, 0f, 1f, duration);
        }

        private void Changed()
        {
            Graphic g = graphic;
            if (g != null) g.SetVerticesDirty();
        }
    }

    public class UIEffect : BaseMeshEffect
    {
        [SerializeField] private float m_BlurFactor = 1f;

        public float blurFactor
        {
            get => m_BlurFactor;
            set => m_BlurFactor = Mathf.Clamp01(value);
        }
    }

    public class UIShadow : Shadow
    {
    }

    /// <summary>
    /// Empty here, while UIParticle's attractor pulls particles toward itself.
    /// </summary>
    public class UIParticleAttractor : MonoBehaviour
    {
    }
}
