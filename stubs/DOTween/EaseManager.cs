// Stand-in for DOTween (Demigiant): the easing equations of the eases the game uses.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        internal const float DefaultOvershoot = 1.70158f;
        private const float HalfPi = (float)(Math.PI / 2);

        /// <summary>Eased value of fraction f (0..1) of a tween.</summary>
        public static float Evaluate(Ease ease, float f, float overshoot)
        {
            switch (ease)
            {
                case Ease.Linear: return f;
                case Ease.InSine: return 1f - (float)Math.Cos(f * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(f * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * f) - 1f);
                case Ease.InQuad: return f * f;
                case Ease.OutQuad: return -f * (f - 2f);
                case Ease.InOutQuad: return f < 0.5f ? 2f * f * f : -1f + (4f - 2f * f) * f;
                case Ease.InCubic: return f * f * f;
                case Ease.OutCubic: { float g = f - 1f; return g * g * g + 1f; }
                case Ease.InOutCubic: return f < 0.5f ? 4f * f * f * f : 1f + 4f * (f - 1f) * (f - 1f) * (f - 1f);
                case Ease.OutQuart: { float g = f - 1f; return 1f - g * g * g * g; }
                case Ease.InOutQuart: return f < 0.5f ? 8f * f * f * f * f : 1f - 8f * (f - 1f) * (f - 1f) * (f - 1f) * (f - 1f);
                case Ease.OutBack: { float g = f - 1f; return g * g * ((overshoot + 1f) * g + overshoot) + 1f; }
                // OutElastic ignores overshoot and uses a fixed period of 0.3. In DOTween, that
                // SetEase argument sets the amplitude of elastic eases.
                case Ease.OutElastic:
                    if (f <= 0f || f >= 1f) return f <= 0f ? 0f : 1f;
                    return (float)(Math.Pow(2, -10 * f) * Math.Sin((f - 0.075) * (2 * Math.PI) / 0.3) + 1);
                case Ease.OutBounce: return OutBounce(f);
                default: return f;
            }
        }

        private static float OutBounce(float f)
        {
            if (f < 1f / 2.75f) return 7.5625f * f * f;
            if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
            if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
            f -= 2.625f / 2.75f;
            return 7.5625f * f * f + 0.984375f;
        }
    }
}
