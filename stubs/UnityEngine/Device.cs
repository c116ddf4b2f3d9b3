// Stand-in for UnityEngine device/media parts (Unity engine): Android bridge, Input, audio, animation, particles, IMGUI; plain holders that log and return defaults,
// except that an enabled Animator plays its clip's events (the prefab's data) as Unity's animation events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public string className { get; }
        /// <summary>
        /// No Java object is made and no JNI call happens, unlike Unity on Android; each call only
        /// logs, records to DeviceLog and reaches any handler registered for the class.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("AndroidJavaObject: new " + className); }
        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject: " + className + "." + methodName + "()"); DeviceLog.Call(className, methodName, args); }
        /// <summary>
        /// Gives default or a blank AndroidJavaObject, never the Java method's result.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { Debug.Log("AndroidJavaObject: " + className + "." + methodName + "() -> default"); DeviceLog.Call(className, methodName, args); return Ret<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJavaClass: " + className + "." + methodName + "()"); DeviceLog.Call(className, methodName, args); StaticHandler(className)?.Invoke(methodName, args); }
        // Native modules that answer static calls on their Java class (registered by their stand-ins, e.g.
        // stubs/SytezoQuestCentre); a class with none registered only logs.
        static readonly Dictionary<string, Action<string, object[]>> s_staticHandlers = new Dictionary<string, Action<string, object[]>>();
        static Action<string, object[]> StaticHandler(string name) { lock (s_staticHandlers) return s_staticHandlers.TryGetValue(name, out var h) ? h : null; }
        public static void RegisterStaticHandler(string javaClass, Action<string, object[]> handler) { lock (s_staticHandlers) s_staticHandlers[javaClass] = StaticHandler(javaClass) + handler; }
        public static void UnregisterStaticHandler(string javaClass, Action<string, object[]> handler) { lock (s_staticHandlers) { var h = StaticHandler(javaClass) - handler; if (h == null) s_staticHandlers.Remove(javaClass); else s_staticHandlers[javaClass] = h; } }
        // Native modules that answer static calls with a value (registered by their stand-ins, e.g. stubs/UnityUtilities);
        // a null answer, or a class with none registered, gives the default.
        static readonly Dictionary<string, Func<string, object[], object>> s_valueHandlers = new Dictionary<string, Func<string, object[], object>>();
        public static void RegisterStaticValueHandler(string javaClass, Func<string, object[], object> handler) { lock (s_valueHandlers) s_valueHandlers[javaClass] = handler; }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            Func<string, object[], object> handler;
            lock (s_valueHandlers) s_valueHandlers.TryGetValue(className, out handler);
            DeviceLog.Call(className, methodName, args);
            if (handler?.Invoke(methodName, args) is T answer) { Debug.Log("AndroidJavaClass: " + className + "." + methodName + "() -> " + answer); return answer; }
            Debug.Log("AndroidJavaClass: " + className + "." + methodName + "() -> default");
            return Ret<T>(methodName);
        }
        /// <summary>
        /// No Java field is read; the answer is the same default Ret gives.
        /// </summary>
        public T GetStatic<T>(string fieldName) { Debug.Log("AndroidJavaClass: " + className + "." + fieldName + " -> default"); return Ret<T>(fieldName); }
        // A Java object asked for is a blank one of that name (the device always has it); other values are defaults.
        T Ret<T>(string member) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default;
        /// <summary>
        /// Releases nothing, where Unity frees its reference to the Java object.
        /// </summary>
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, Mouse0 = 323, Mouse1 = 324 }

    // No touches, keys or mouse on a headless device.
    public static class Input
    {
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => Vector3.zero;
        public static bool anyKey => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public sealed class AudioSource : Behaviour
    {
        public bool mute { get; set; }
        /// <summary>
        /// Plays nothing and ignores the clip and mute, unlike Unity, which plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // An event of a clip: at its time, SendMessage(functionName) to the components of the animated object.
    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        // The events of the clip it plays (art aside, the clip is this data on the prefab's Animator); the clip plays once
        // from its start while the Animator is enabled on an active object, and again from its start once re-enabled.
        [SerializeField] AnimationEvent[] m_clipEvents = new AnimationEvent[0];
        float m_clipTime = -1;
        internal void Advance(float deltaTime)
        {
            if (!isActiveAndEnabled) { m_clipTime = -1; return; }
            float from = m_clipTime;
            m_clipTime = from < 0 ? 0 : from + deltaTime;
            foreach (var e in m_clipEvents.Where(e => e.time > from && e.time <= m_clipTime).OrderBy(e => e.time).ToList())
                if (isActiveAndEnabled) gameObject.SendMessage(e.functionName, null);
        }
        public static int StringToHash(string name) => name == null ? 0 : StableHash(name);
        static int StableHash(string s) { unchecked { int h = (int)2166136261; foreach (char c in s) h = (h ^ c) * 16777619; return h; } }
        /// <summary>
        /// Triggers and Play change nothing here, whereas Unity's Animator sets the parameter or
        /// switches state.
        /// </summary>
        public void SetTrigger(string name) { }
        public void SetTrigger(int id) { }
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();
        public void AddClip(AnimationClip clip, string newName) { m_clips[newName] = clip; }
        /// <summary>
        /// True when a clip of that name was added, but nothing plays.
        /// </summary>
        public bool Play(string animation) => m_clips.ContainsKey(animation);
        public System.Collections.IEnumerator GetEnumerator() => m_clips.Values.GetEnumerator();
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) { this.color = color; gradient = null; colorMin = colorMax = color; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; colorMin = colorMax = Color.white; }
            public MinMaxGradient(Color min, Color max) { color = max; gradient = null; colorMin = min; colorMax = max; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public class MainModule
        {
            public MinMaxGradient startColor { get; set; } = new MinMaxGradient(Color.white);
            public bool playOnAwake { get; set; } = true;
            public float simulationSpeed { get; set; } = 1;
        }
        public class EmissionModule
        {
            public MinMaxCurve rateOverTime { get; set; } = 10;
        }
        public class ShapeModule
        {
            public float arc { get; set; } = 360;
            public Vector3 scale { get; set; } = Vector3.one;
            public Vector3 position { get; set; }
        }
        readonly MainModule m_main = new MainModule();
        readonly EmissionModule m_emission = new EmissionModule();
        readonly ShapeModule m_shape = new ShapeModule();
        public MainModule main => m_main;
        public EmissionModule emission => m_emission;
        public ShapeModule shape => m_shape;
        public bool isPlaying { get; private set; }
        public float playbackSpeed { get => m_main.simulationSpeed; set => m_main.simulationSpeed = value; }
        public bool playOnAwake { get => m_main.playOnAwake; set => m_main.playOnAwake = value; }
        public void Play() => Play(true);
        /// <summary>
        /// Only sets isPlaying, which never turns false again; withChildren is ignored and no
        /// particles are emitted.
        /// </summary>
        public void Play(bool withChildren) { isPlaying = true; }
        public void Clear() { }
    }

    // IMGUI: nothing is drawn; buttons are never pressed.
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }
    public static class GUILayout
    {
        static readonly GUILayoutOption s_option = new GUILayoutOption();
        /// <summary>
        /// Sizes are ignored; every call gives the same shared option.
        /// </summary>
        public static GUILayoutOption Width(float width) => s_option;
        public static GUILayoutOption Height(float height) => s_option;
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static string TextArea(string text, params GUILayoutOption[] options) => text;
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        // Nothing is granted on a headless device; a request is denied at once.
        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks)
        {
            Debug.Log("Permission.RequestUserPermission: " + permission + " (denied)");
            callbacks?.RaiseDenied(permission);
        }
    }
    public class PermissionCallbacks : AndroidJavaProxy
    {
        public event Action<string> PermissionGranted;
        public event Action<string> PermissionDenied;
        public event Action<string> PermissionDeniedAndDontAskAgain;
        public PermissionCallbacks() : base("com.unity3d.player.IPermissionRequestCallbacks") { }
        internal void RaiseDenied(string p) => PermissionDenied?.Invoke(p);
    }
}

namespace UnityEngine.CrashReportHandler
{
    public static class CrashReportHandler
    {
        static readonly Dictionary<string, string> s_meta = new Dictionary<string, string>();
        /// <summary>
        /// Kept only in memory, whereas Unity attaches it to crash reports.
        /// </summary>
        public static void SetUserMetadata(string key, string value) { if (value == null) s_meta.Remove(key); else s_meta[key] = value; }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
