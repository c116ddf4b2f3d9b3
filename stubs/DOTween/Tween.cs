// Stand-in for DOTween (Demigiant): Tween, Tweener and Sequence, played on the stand-in engine's simulated time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// Only two modes exist here. DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8 }

    /// <summary>
    /// Only these eases exist here. DOTween's Ease also has Unset, the missing In and Out forms,
    /// the Flash eases and internal values, so numeric casts do not match it.
    /// </summary>
    public enum Ease
    {
        Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        OutQuart, InOutQuart, OutElastic, OutBack, OutBounce
    }

    /// <summary>A tween or sequence. Time runs from 0 (after the delay) to duration*loops.</summary>
    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal AnimationCurve easeCurve;
        internal float overshoot = EaseManager.DefaultOvershoot;
        internal object target;

        internal TweenCallback onStart, onPlay, onUpdate, onComplete, onKill;

        internal Sequence sequenceParent;
        internal bool active = true;      // false once killed
        internal bool isPlaying = true;   // tweens play automatically
        internal bool started;
        internal bool isComplete;
        internal float elapsed;           // root tweens: time since creation, delay included
        internal int completedLoops;

        // nested in a sequence: last clamped local time rendered
        internal float nestedLast = -1f;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal float NestedLength => delay + FullDuration;

        /// <summary>Called once when the tween first starts (after its delay): tweeners read their start value.</summary>
        internal abstract void Begin();

        /// <summary>Puts the target at position pos (0..duration) of loop number loop.</summary>
        internal abstract void ApplyAt(float pos, int loop);

        internal float EasedFraction(float pos)
        {
            float f = duration <= 0f ? 1f : pos / duration;
            if (easeCurve != null) return easeCurve.Evaluate(f);
            return EaseManager.Evaluate(ease, f, overshoot);
        }

        /// <summary>Renders the tween at time t after its delay (t &gt;= 0), firing the callbacks it crosses.</summary>
        internal void Render(float t)
        {
            if (!started)
            {
                started = true;
                Begin();
                Fire(onPlay);
                Fire(onStart);
                if (!active) return;
            }
            float full = FullDuration;
            bool done = t >= full;
            int loop;
            float pos;
            if (done)
            {
                loop = loops < 1 ? 0 : loops - 1;
                pos = duration;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                pos = 0f;
            }
            else
            {
                loop = (int)(t / duration);
                pos = t - loop * duration;
            }
            if (loop > completedLoops)
            {
                // finish the loop that was running before moving into the new one
                ApplyAt(duration, completedLoops);
                completedLoops = loop;
            }
            ApplyAt(pos, loop);
            Fire(onUpdate);
            if (done && !isComplete && active)
            {
                isComplete = true;
                Fire(onComplete);
            }
        }

        /// <summary>Advances a tween that is not inside a sequence.</summary>
        internal void Step(float dt)
        {
            if (!active || !isPlaying || sequenceParent != null) return;
            elapsed += dt;
            if (elapsed < delay) return;
            Render(elapsed - delay);
            if (isComplete && active) DOTween.KillTween(this);
        }

        /// <summary>Renders a tween inside a sequence at its local time l (time since its insertion point).</summary>
        internal void RenderNested(float l)
        {
            if (!started && l < delay) return;
            float c = Math.Max(0f, Math.Min(l - delay, FullDuration));
            if (c == nestedLast) return;
            nestedLast = c;
            Render(c);
        }

        internal void ResetForLoop()
        {
            isComplete = false;
            completedLoops = 0;
            nestedLast = -1f;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        internal void GotoEnd()
        {
            if (!active || loops < 0) return;
            if (sequenceParent != null) return;
            elapsed = delay + FullDuration;
            Render(FullDuration);
        }
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
        protected Tweener()
        {
            ease = Ease.OutQuad;
        }
    }

    /// <summary>A timeline of tweens and callbacks at fixed positions.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
            public int firedLoop = -1;
            public int order;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsertTime;
        private int lastLoop = -1;
        private int nextOrder;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        private bool Locked => started || !active;

        internal void AddTween(float position, Tween t)
        {
            // A tween with infinite loops keeps them here, so the sequence's duration becomes
            // infinite. DOTween turns infinite loops on a nested tween into one loop when it is
            // inserted.
            if (Locked || t == null || !t.active || t.sequenceParent != null) return;
            t.sequenceParent = this;
            t.isPlaying = true;
            items.Add(new Item { position = position, tween = t, order = nextOrder++ });
            lastInsertTime = position;
            duration = Math.Max(duration, position + t.NestedLength);
        }

        internal void AddCallback(float position, TweenCallback callback)
        {
            if (Locked) return;
            items.Add(new Item { position = position, callback = callback, order = nextOrder++ });
            lastInsertTime = position;
            duration = Math.Max(duration, position);
        }

        internal void DoAppend(Tween t) => AddTween(duration, t);

        internal void DoJoin(Tween t) => AddTween(lastInsertTime, t);

        internal void DoAppendInterval(float interval)
        {
            if (Locked) return;
            lastInsertTime = duration;
            duration += interval;
        }

        internal void DoPrependInterval(float interval)
        {
            if (Locked) return;
            Shift(interval);
        }

        private void Shift(float by)
        {
            foreach (Item item in items) item.position += by;
            duration += by;
        }

        internal override void Begin()
        {
            items.Sort((a, b) => a.position != b.position ? a.position.CompareTo(b.position) : a.order.CompareTo(b.order));
        }

        internal override void ApplyAt(float pos, int loop)
        {
            if (loop != lastLoop)
            {
                if (lastLoop >= 0)
                {
                    // a new loop: rewind the children, latest first, so the earliest start values win
                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        Tween t = items[i].tween;
                        if (t != null && t.started && t.active) t.ApplyAt(0f, 0);
                    }
                }
                foreach (Item item in items)
                {
                    item.tween?.ResetForLoop();
                }
                lastLoop = loop;
            }
            bool backward = loopType == LoopType.Yoyo && loop % 2 == 1;
            float p = duration <= 0f ? 0f : EasedFraction(pos) * duration;
            if (backward) p = duration - p;
            if (!backward)
            {
                for (int i = 0; i < items.Count; i++) RenderItem(items[i], p, loop, true);
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--) RenderItem(items[i], p, loop, false);
            }
        }

        private void RenderItem(Item item, float p, int loop, bool forward)
        {
            if (!active) return;
            if (item.callback != null)
            {
                if (forward && p >= item.position && item.firedLoop != loop)
                {
                    item.firedLoop = loop;
                    Fire(item.callback);
                }
                return;
            }
            if (item.tween.active) item.tween.RenderNested(p - item.position);
        }

        internal void KillChildren()
        {
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.active) DOTween.KillTween(item.tween);
            }
        }
    }
}
