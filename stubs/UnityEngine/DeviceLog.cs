// Stand-in for the Android device outside the game (Unity engine's Java bridge and Application.OpenURL): keeps, in
// order, every Java call the game makes with its arguments and every URL it opens, so what the device was asked to
// show (share sheet, speech, store page, gallery) can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class JavaCall
    {
        public string ClassName { get; }
        public string Method { get; }
        public object[] Args { get; }
        public JavaCall(string className, string method, object[] args) { ClassName = className; Method = method; Args = args ?? new object[0]; }
    }

    public static class DeviceLog
    {
        static readonly List<JavaCall> s_calls = new List<JavaCall>();
        static readonly List<string> s_urls = new List<string>();

        public static IReadOnlyList<JavaCall> Calls { get { lock (s_calls) return s_calls.ToArray(); } }
        public static IReadOnlyList<string> OpenedUrls { get { lock (s_urls) return s_urls.ToArray(); } }

        internal static void Call(string className, string method, object[] args) { lock (s_calls) s_calls.Add(new JavaCall(className, method, args)); }
        internal static void OpenUrl(string url) { lock (s_urls) s_urls.Add(url); }
    }
}
