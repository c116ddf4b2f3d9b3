// Stand-in for DOTween (Demigiant): the DOTween entry point, the value tweener and the hidden runner that plays
// every tween on the stand-in engine's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenRunner runner;

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Create(getter, setter, endValue, duration, Lerp.Vector2, null);

        /// <summary>A tween with no target: calls setter with values from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Create(() => startValue, setter, endValue, duration, Lerp.Float, null);
        }

        internal static ValueTweener<T> Create<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, object target)
        {
            ValueTweener<T> t = new ValueTweener<T>(getter, setter, endValue, lerp);
            t.duration = Math.Max(0f, duration);
            t.target = target;
            Add(t);
            return t;
        }

        private static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }

        private static void EnsureRunner()
        {
            if (runner != null) return;
            // a missing runner means a fresh engine (or the first tween): tweens of an earlier run are dropped
            tweens.Clear();
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenRunner>();
        }

        internal static void KillTween(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            tweens.Remove(t);
            (t as Sequence)?.KillChildren();
            Tween.Fire(t.onKill);
        }

        internal static IEnumerable<Tween> Playing => tweens;

        /// <summary>Advances every root tween by dt seconds (the runner calls this each frame).</summary>
        internal static void Tick(float dt)
        {
            Tween[] current = tweens.ToArray();
            foreach (Tween t in current)
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    // target destroyed: dropped, as DOTween's safe mode does
                    KillTween(t);
                    continue;
                }
                try
                {
                    t.Step(dt);
                }
                catch (Exception e)
                {
                    // as DOTween's safe mode: a tween whose target is gone is killed, the others play on
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e.Message);
                    KillTween(t);
                }
            }
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }
    }

    /// <summary>Tweens one value through a getter/setter; the start value is read when the tween starts.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T startValue;
        private T endValue;
        internal VectorOptions options;
        internal Func<T, T> adjustEnd;                  // e.g. shortest rotation: end value from the start value
        internal Func<T, float, T> punch;               // punch/shake: offset from start for an eased fraction

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        internal override void Begin()
        {
            startValue = getter();
            if (adjustEnd != null) endValue = adjustEnd(startValue);
        }

        internal override void ApplyAt(float pos, int loop)
        {
            float f;
            if (punch != null)
            {
                f = duration <= 0f ? 1f : pos / duration;
                setter(punch(startValue, f));
                return;
            }
            bool backward = loopType == LoopType.Yoyo && loop % 2 == 1;
            f = EasedFraction(backward ? duration - pos : pos);
            if (loopType == LoopType.Incremental) f += loop;
            T value = lerp(startValue, endValue, f);
            if (options.axisConstraint != AxisConstraint.None) value = Constrain(value);
            setter(value);
        }

        private T Constrain(T value)
        {
            // only the constrained axis moves; the other axes keep what the target holds now
            object current = getter();
            object v = value;
            AxisConstraint a = options.axisConstraint;
            if (v is Vector3 v3 && current is Vector3 c3)
            {
                if (a == AxisConstraint.X) c3.x = v3.x;
                else if (a == AxisConstraint.Y) c3.y = v3.y;
                else c3.z = v3.z;
                return (T)(object)c3;
            }
            if (v is Vector2 v2 && current is Vector2 c2)
            {
                if (a == AxisConstraint.X) c2.x = v2.x;
                else c2.y = v2.y;
                return (T)(object)c2;
            }
            return value;
        }
    }

    internal static class Lerp
    {
        internal static readonly Func<float, float, float, float> Float = (a, b, t) => a + (b - a) * t;

        internal static readonly Func<Vector2, Vector2, float, Vector2> Vector2 =
            (a, b, t) => new UnityEngine.Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);

        internal static readonly Func<Vector3, Vector3, float, Vector3> Vector3 =
            (a, b, t) => new UnityEngine.Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

        internal static readonly Func<Color, Color, float, Color> Color =
            (a, b, t) => new UnityEngine.Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of a vector tween: which single axis it moves (None: all).</summary>
    public struct VectorOptions
    {
        public AxisConstraint axisConstraint;
    }
}
