// Stand-in for the Unity player loop (Unity engine): scene registry, lifecycle messages by name, frames, Time, destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Frame advances the clocks by this step, however much wall-clock time has passed.
        /// </summary>
        public static float FrameStep = 1f / 30f;

        static readonly List<Transform> s_roots = new List<Transform>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<Func<bool>> s_pollers = new List<Func<bool>>();
        static bool s_quit;   // true once Application.Quit was called; Run/RunUntil stop then

        public static void Frame()
        {
            MainThreadContext.Install();
            // Start before the first Update; then OnApplicationPause(false), which Unity sends each behaviour as it starts
            foreach (var mb in AllBehaviours())
                if (!mb.m_started && mb.m_awoken && mb.isActiveAndEnabled)
                {
                    mb.m_started = true;
                    if (Messages.Call(mb, "Start") is IEnumerator r) mb.StartCoroutine(r);
                    Messages.Call(mb, "OnApplicationPause", false);
                }
            // No FixedUpdate or OnGUI is ever sent; Unity calls FixedUpdate on its fixed timestep
            // and OnGUI for IMGUI.
            foreach (var mb in AllBehaviours()) if (mb.m_started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            foreach (var a in AllGameObjects().SelectMany(g => g.m_components.OfType<Animator>()).ToList()) a.Advance(Time.deltaTime);
            MainThreadContext.RunPosted();
            Invokes.Run();
            for (int i = 0; i < s_pollers.Count; i++)
            {
                bool finished;
                try { finished = s_pollers[i](); } catch (Exception e) { Debug.LogException(e); finished = true; }
                if (finished) s_pollers.RemoveAt(i--);
            }
            Coroutines.Run(false);
            foreach (var mb in AllBehaviours()) if (mb.m_started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");
            Coroutines.Run(true);
            ProcessDestroys();
            Time.Advance(FrameStep);
        }

        // The calling thread becomes the player's main thread (before a scene loads, as in Unity).
        public static void UseMainThread() => MainThreadContext.Install();

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !s_quit; i++) Frame();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                if (s_quit) return false;
                Frame();
            }
            return done();
        }

        public static void Reset()
        {
            foreach (var r in s_roots.ToList()) DestroyNow(r.m_gameObject);
            s_roots.Clear();
            s_destroyQueue.Clear();
            s_pollers.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            PlayerPrefs.ResetCache();
            AssetBundle.ResetAll();
            SystemInfo.Reset();
            s_quit = false;
        }

        // OnApplicationPause(bool) to every live behaviour, as the device would send it.
        public static void SendApplicationPause(bool paused) { foreach (var mb in AllBehaviours()) Messages.Call(mb, "OnApplicationPause", paused); }

        internal static void Quit()
        {
            if (s_quit) return;
            // Only OnApplicationQuit is sent and every object stays alive, whereas the Unity
            // player goes on to disable and destroy them as it shuts down.
            foreach (var mb in AllBehaviours()) Messages.Call(mb, "OnApplicationQuit");
            s_quit = true;
        }

        // ---- registry ----
        internal static void Register(GameObject go) { s_roots.Add(go.transform); }
        internal static void AddRoot(GameObject go) { if (!go.m_isAsset && !go.m_destroyed && !s_roots.Contains(go.transform)) s_roots.Add(go.transform); }
        internal static void RemoveRoot(GameObject go) { s_roots.Remove(go.transform); }
        internal static List<Transform> RootTransforms() => s_roots;
        internal static IEnumerable<GameObject> Roots() => s_roots.Select(t => t.m_gameObject).ToList();
        internal static IEnumerable<GameObject> AllGameObjects() => Roots().SelectMany(g => g.SelfAndDescendants(true)).Where(g => !g.m_destroyed);
        internal static List<MonoBehaviour> AllBehaviours() => AllGameObjects().SelectMany(g => g.m_components.OfType<MonoBehaviour>()).Where(m => !m.m_destroyed).ToList();
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in AllGameObjects().ToList())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.m_components.ToList()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static void AddPoller(Func<bool> finishedWhenTrue) => s_pollers.Add(finishedWhenTrue);
        internal static void After(float seconds, Action action) => Invokes.AddAction(action, seconds);

        // ---- lifecycle ----
        static void AwakeOne(MonoBehaviour mb)
        {
            if (mb.m_awoken || mb.m_destroyed) return;
            mb.m_awoken = true;
            Messages.Call(mb, "Awake");
        }
        static void EnableOne(MonoBehaviour mb)
        {
            if (mb.m_onEnabled || mb.m_destroyed || !mb.m_enabled || !mb.m_gameObject.activeInHierarchy) return;
            mb.m_onEnabled = true;
            Messages.Call(mb, "OnEnable");
        }
        static void DisableOne(MonoBehaviour mb)
        {
            if (!mb.m_onEnabled) return;
            mb.m_onEnabled = false;
            Messages.Call(mb, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Canvas && c.transform.m_parent == null) ((RectTransform)c.transform).sizeDelta = new Vector2(Screen.width, Screen.height);   // a root canvas covers the screen
            if (c is MonoBehaviour mb && c.m_gameObject.activeInHierarchy) { AwakeOne(mb); EnableOne(mb); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.m_gameObject == null || !b.m_gameObject.activeInHierarchy) return;
            if (b.m_enabled) { AwakeOne(mb); EnableOne(mb); } else DisableOne(mb);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now)
            {
                foreach (var g in go.SelfAndDescendants(false).ToList())
                    foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToList())
                    {
                        if (!g.activeInHierarchy) break;
                        AwakeOne(mb); EnableOne(mb);
                    }
            }
            else
            {
                foreach (var g in go.SelfAndDescendants(true).ToList())
                    foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToList())
                    {
                        DisableOne(mb);
                        Coroutines.StopAll(mb);
                    }
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj)
        {
            if (obj is GameObject g) g.m_pendingDestroy = true;
            if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }
        static void ProcessDestroys()
        {
            while (s_destroyQueue.Count > 0)
            {
                var batch = s_destroyQueue.ToList();
                s_destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            DisableOne(mb);
            if (mb.m_awoken) Messages.Call(mb, "OnDestroy");
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb, null);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = go.SelfAndDescendants(true).ToList();
                    foreach (var g in all) foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToList()) DisableOne(mb);
                    foreach (var g in all)
                    {
                        foreach (var c in g.m_components.ToList())
                        {
                            if (c is MonoBehaviour mb) EndBehaviour(mb);
                            c.m_destroyed = true;
                        }
                        g.m_destroyed = true;
                    }
                    var t = go.transform;
                    if (t.m_parent != null) t.m_parent.m_children.Remove(t); else s_roots.Remove(t);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour b) EndBehaviour(b);
                    comp.m_destroyed = true;
                    comp.m_gameObject?.m_components.Remove(comp);
                    break;
                default:
                    Messages.Call(obj, "OnDisable");
                    Messages.Call(obj, "OnDestroy");
                    obj.m_destroyed = true;
                    break;
            }
        }
    }

    // Finds and calls engine messages (Awake, Start, Update, ...) by name, as Unity does, whatever their visibility.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
            s_cache[key] = m;
            return m;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            return m == null ? null : Invoke(target, m, args);
        }

        // SendMessage: a method of that name taking the value, or taking nothing.
        internal static bool Send(object target, string name, object value)
        {
            var m = Find(target.GetType(), name, 1);
            if (m != null) { Invoke(target, m, new[] { value }); return true; }
            m = Find(target.GetType(), name, 0);
            if (m != null) { Invoke(target, m, new object[0]); return true; }
            return false;
        }

        internal static IEnumerator CallForEnumerator(object target, string name, object value)
        {
            var m = value != null ? Find(target.GetType(), name, 1) ?? Find(target.GetType(), name, 0) : Find(target.GetType(), name, 0) ?? Find(target.GetType(), name, 1);
            if (m == null) return null;
            var args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
            return Invoke(target, m, args) as IEnumerator;
        }
    }

    // Invoke / InvokeRepeating by method name, and engine timers, on simulated (scaled) time.
    internal static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string method; public Action action; public float due; public float repeat; public bool cancelled; }
        static readonly List<Entry> s_entries = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (Messages.Find(mb.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            s_entries.Add(new Entry { owner = mb, method = method, due = Time.time + Math.Max(0, time), repeat = repeat });
        }
        internal static void AddAction(Action action, float time) => s_entries.Add(new Entry { action = action, due = Time.time + time, repeat = -1 });
        internal static void Cancel(MonoBehaviour mb, string method)
        {
            foreach (var e in s_entries) if (e.owner == (object)mb && (method == null || e.method == method)) e.cancelled = true;
            s_entries.RemoveAll(e => e.cancelled);
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method) => s_entries.Any(e => !e.cancelled && e.owner == (object)mb && (method == null || e.method == method));
        internal static void Clear() => s_entries.Clear();

        internal static void Run()
        {
            float now = Time.time;
            foreach (var e in s_entries.ToList())
            {
                if (e.cancelled || e.due > now) continue;
                if (e.action != null) { e.cancelled = true; try { e.action(); } catch (Exception ex) { Debug.LogException(ex); } continue; }
                if (e.owner.m_destroyed) { e.cancelled = true; continue; }
                if (e.repeat > 0) e.due += e.repeat; else e.cancelled = true;
                Messages.Call(e.owner, e.method);
            }
            s_entries.RemoveAll(e => e.cancelled);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Moves by the frame step in Advance, not by real elapsed time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// A fixed step times timeScale, whereas Unity measures each frame's actual duration.
        /// </summary>
        public static float deltaTime => Engine.FrameStep * timeScale;
        public static float unscaledDeltaTime => Engine.FrameStep;

        internal static void Advance(float step)
        {
            frameCount++;
            time += step * timeScale;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
        internal static void Reset() { time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; }
    }
}
