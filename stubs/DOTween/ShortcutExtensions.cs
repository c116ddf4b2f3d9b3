// Stand-in for DOTween (Demigiant): the Transform and Component shortcuts (DOMove, DOScale, DORotate, DOPunch*...).
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener Vector3Tween(DG.Tweening.Core.DOGetter<Vector3> getter, DG.Tweening.Core.DOSetter<Vector3> setter,
            Vector3 endValue, float duration, object target, AxisConstraint axis = AxisConstraint.None)
        {
            ValueTweener<Vector3> t = DOTween.Create(getter, setter, endValue, duration, Lerp.Vector3, target);
            t.options.axisConstraint = axis;
            return t;
        }

        /// <summary>
        /// The snapping argument is ignored in every shortcut of this class that takes it. In
        /// DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vector3Tween(() => target.position, x => target.position = x, endValue, duration, target);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Vector3Tween(() => target.position, x => target.position = x, new Vector3(endValue, 0f, 0f), duration, target, AxisConstraint.X);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Vector3Tween(() => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration, target, AxisConstraint.Y);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vector3Tween(() => target.localPosition, x => target.localPosition = x, endValue, duration, target);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Vector3Tween(() => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0f, 0f), duration, target, AxisConstraint.X);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Vector3Tween(() => target.localPosition, x => target.localPosition = x, new Vector3(0f, endValue, 0f), duration, target, AxisConstraint.Y);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Vector3Tween(() => target.localScale, x => target.localScale = x, endValue, duration, target);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => Vector3Tween(() => target.localScale, x => target.localScale = x, new Vector3(endValue, endValue, endValue), duration, target);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Vector3Tween(() => target.localScale, x => target.localScale = x, new Vector3(endValue, 0f, 0f), duration, target, AxisConstraint.X);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Vector3Tween(() => target.localScale, x => target.localScale = x, new Vector3(0f, endValue, 0f), duration, target, AxisConstraint.Y);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => RotateTween(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, mode, target);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => RotateTween(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, mode, target);

        private static Tweener RotateTween(DG.Tweening.Core.DOGetter<Vector3> getter, DG.Tweening.Core.DOSetter<Vector3> setter,
            Vector3 endValue, float duration, RotateMode mode, object target)
        {
            ValueTweener<Vector3> t = DOTween.Create(getter, setter, endValue, duration, Lerp.Vector3, target);
            if (mode == RotateMode.Fast)
            {
                // the shortest way: each angle ends within 180 degrees of where it starts
                t.adjustEnd = start => new Vector3(Nearest(start.x, endValue.x), Nearest(start.y, endValue.y), Nearest(start.z, endValue.z));
            }
            return t;
        }

        private static float Nearest(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return from + d;
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => PunchTween(() => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity, target);

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => PunchTween(() => target.localEulerAngles, x => target.localEulerAngles = x, punch, duration, vibrato, elasticity, target);

        private static Tweener PunchTween(DG.Tweening.Core.DOGetter<Vector3> getter, DG.Tweening.Core.DOSetter<Vector3> setter,
            Vector3 punch, float duration, int vibrato, float elasticity, object target)
        {
            ValueTweener<Vector3> t = DOTween.Create(getter, setter, getter(), duration, Lerp.Vector3, target);
            // a damped oscillation around the start value: out by punch, back past the start by elasticity, ending at the start
            t.punch = (start, f) =>
            {
                if (f >= 1f) return start;
                float wave = (float)Math.Sin(f * Math.PI * Math.Max(1, vibrato));
                float amount = wave * (1f - f);
                if (wave < 0f) amount *= Mathf.Clamp01(elasticity);
                return new Vector3(start.x + punch.x * amount, start.y + punch.y * amount, start.z + punch.z * amount);
            };
            t.ease = Ease.Linear;
            return t;
        }

        /// <summary>Plays the paused tweens whose target is this component; returns how many.</summary>
        public static int DOPlay(this Component target)
        {
            int n = 0;
            foreach (Tween t in DOTween.Playing)
            {
                if (ReferenceEquals(t.target, target) && t.active && !t.isPlaying)
                {
                    t.isPlaying = true;
                    Tween.Fire(t.onPlay);
                    n++;
                }
            }
            return n;
        }
    }
}
