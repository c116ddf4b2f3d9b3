// Stand-in for DOTween (Demigiant): TweenSettingsExtensions (chained settings, callbacks, sequence building) and
// TweenExtensions (control and queries of a running tween).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && !t.started) { t.ease = ease; t.easeCurve = null; }
            return t;
        }

        /// <summary>overshoot: how far OutBack goes past the end (DOTween's default is 1.70158).</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null && !t.started) { t.ease = ease; t.easeCurve = null; t.overshoot = overshoot; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && !t.started) t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started && t.sequenceParent == null) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.started && t.sequenceParent == null) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started && t.sequenceParent == null)
            {
                t.SetLoops(loops);
                t.loopType = loopType;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onPlay = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.DoAppend(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s?.DoJoin(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s?.AddTween(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s?.DoAppendInterval(interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s?.DoPrependInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s?.AddCallback(s.duration, callback);
            return s;
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            s?.AddCallback(0f, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s?.AddCallback(atPosition, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (t.sequenceParent != null) return;
            if (complete) t.GotoEnd();
            DOTween.KillTween(t);
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying && !t.isComplete;

        /// <summary>
        /// Both waits return a CustomYieldInstruction that is polled each frame. DOTween's
        /// WaitForCompletion and WaitForKill return a YieldInstruction by default.
        /// </summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t, false);

        public static CustomYieldInstruction WaitForKill(this Tween t) => new TweenWait(t, true);

        private sealed class TweenWait : CustomYieldInstruction
        {
            private readonly Tween tween;
            private readonly bool untilKilled;

            public TweenWait(Tween tween, bool untilKilled)
            {
                this.tween = tween;
                this.untilKilled = untilKilled;
            }

            public override bool keepWaiting =>
                tween != null && tween.active && (untilKilled || !tween.isComplete);
        }
    }
}
