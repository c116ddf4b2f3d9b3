// Stand-in for Unity coroutines (Unity engine): Coroutine, yield instructions, AsyncOperation, the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal object m_wait;
        internal int m_resumeFrame;
        internal float m_resumeTime;
        internal bool m_done;
        internal Coroutine m_nestedIn;     // started by `yield return someIEnumerator` inside that coroutine
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_isDone;
        Action<AsyncOperation> m_completed;
        public bool isDone => m_isDone;
        public event Action<AsyncOperation> completed
        {
            add { if (m_isDone) value?.Invoke(this); else m_completed += value; }
            remove { m_completed -= value; }
        }
        internal void Complete()
        {
            if (m_isDone) return;
            m_isDone = true;
            var c = m_completed; m_completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
        // Completes on the next frame (as a device would), or once `seconds` of engine time have passed, after `before` runs.
        internal void CompleteNextFrame(Action before = null, float seconds = 0)
        {
            int frame = Time.frameCount;
            // realtimeSinceStartup moves by the frame step in this stub, so `seconds` counts
            // simulated time and not the wall clock Unity uses; the first check can pass no sooner
            // than the next frame.
            float due = Time.realtimeSinceStartup + seconds;
            Engine.AddPoller(() => { if (Time.frameCount == frame || Time.realtimeSinceStartup < due) return false; before?.Invoke(); Complete(); return true; });
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if ((object)mb == null || mb.m_destroyed || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb?.m_gameObject?.m_name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = mb, m_routine = routine };
            s_all.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.m_done) return;
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.m_done) return;                       // stopped from inside its own step
            if (!more) { Finish(c); return; }
            var y = c.m_routine.Current;
            c.m_wait = y;
            c.m_resumeFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w:
                    c.m_resumeTime = Time.time + w.m_Seconds;
                    break;
                case CustomYieldInstruction _:
                    break;
                case IEnumerator nested:
                    var child = new Coroutine { m_owner = c.m_owner, m_routine = nested, m_nestedIn = c };
                    c.m_wait = child;
                    child.m_waiters.Add(c);
                    s_all.Add(child);
                    Step(child);
                    break;
                case Coroutine other:
                    if (other.m_done) c.m_wait = null; else other.m_waiters.Add(c);
                    break;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_all.Remove(c);
            foreach (var w in c.m_waiters.ToList())
                if (!w.m_done && w.m_wait == c) Step(w);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.m_wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case Coroutine _: return false;
            }
            if (endOfFrame || Time.frameCount < c.m_resumeFrame) return false;
            switch (c.m_wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_resumeTime;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (var c in s_all.ToList())
            {
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed) { Stop(c); continue; }
                bool ready;
                try { ready = Ready(c, endOfFrame); } catch (Exception e) { Debug.LogException(e); Stop(c); continue; }
                if (ready) Step(c);
            }
        }

        static void Stop(Coroutine c)
        {
            c.m_done = true;
            s_all.Remove(c);
            if (c.m_wait is Coroutine child && child.m_nestedIn == c) Stop(child);
        }

        internal static void Stop(MonoBehaviour mb, IEnumerator routine, Coroutine coroutine, string name)
        {
            foreach (var c in s_all.ToList())
                if (c.m_owner == (object)mb && c.m_nestedIn == null &&
                    ((routine != null && c.m_routine == routine) || (coroutine != null && c == coroutine) || (name != null && c.m_methodName == name)))
                    Stop(c);
        }
        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (var c in s_all.ToList()) if (c.m_owner == (object)mb) Stop(c);
        }
        internal static void Clear() => s_all.Clear();
    }
}
