// Stand-in for DOTween (Demigiant): the uGUI module shortcuts (DOTweenModuleUI) and the TextMeshPro shortcut the game uses.
using System;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        private static Tweener Vector2Tween(DG.Tweening.Core.DOGetter<Vector2> getter, DG.Tweening.Core.DOSetter<Vector2> setter,
            Vector2 endValue, float duration, object target, AxisConstraint axis = AxisConstraint.None)
        {
            ValueTweener<Vector2> t = DOTween.Create(getter, setter, endValue, duration, Lerp.Vector2, target);
            t.options.axisConstraint = axis;
            return t;
        }

        private static Tweener AlphaTween(DG.Tweening.Core.DOGetter<Color> getter, DG.Tweening.Core.DOSetter<Color> setter,
            float endAlpha, float duration, object target)
        {
            // only the alpha moves; the colour's other channels keep what the target holds when it is set
            return DOTween.Create(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endAlpha, duration, Lerp.Float, target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Create(() => target.alpha, x => target.alpha = x, endValue, duration, Lerp.Float, target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => AlphaTween(() => target.color, x => target.color = x, endValue, duration, target);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.Create(() => target.color, x => target.color = x, endValue, duration, Lerp.Color, target);

        public static Tweener DOFade(this Outline target, float endValue, float duration)
            => AlphaTween(() => target.effectColor, x => target.effectColor = x, endValue, duration, target);

        public static Tweener DOColor(this Outline target, Color endValue, float duration)
            => DOTween.Create(() => target.effectColor, x => target.effectColor = x, endValue, duration, Lerp.Color, target);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => DOTween.Create(() => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration, Lerp.Float, target);

        /// <summary>
        /// The snapping argument is ignored here and in every other shortcut below that takes it.
        /// In DOTween, true rounds each tweened value to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vector2Tween(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, target);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Vector2Tween(() => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(endValue, 0f), duration, target, AxisConstraint.X);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Vector2Tween(() => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(0f, endValue), duration, target, AxisConstraint.Y);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vector2Tween(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, target);

        public static Tweener DOPivot(this RectTransform target, Vector2 endValue, float duration)
            => Vector2Tween(() => target.pivot, x => target.pivot = x, endValue, duration, target);

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vector2Tween(() => target.anchorMin, x => target.anchorMin = x, endValue, duration, target);

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vector2Tween(() => target.anchorMax, x => target.anchorMax = x, endValue, duration, target);

        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false)
            => Vector2Tween(() => target.normalizedPosition, x => target.normalizedPosition = x, endValue, duration, target);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
            => DOTween.Create(() => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue, duration, Lerp.Float, target);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOScale(this TMP_Text target, float endValue, float duration)
            => target.transform.DOScale(endValue, duration);
    }
}
