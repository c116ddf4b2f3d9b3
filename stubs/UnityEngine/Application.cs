// Stand-in for UnityEngine.Application / Screen / SystemInfo (Unity engine): paths, platform, quit, OpenURL, device facts.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string s_persistent, s_streaming;

        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity's read-only path, this is a folder under the system temp directory.
                // It is created on every read and can be reassigned.
                if (s_persistent == null) s_persistent = Path.Combine(Path.GetTempPath(), "game-persistent");
                Directory.CreateDirectory(s_persistent);
                return s_persistent;
            }
            set => s_persistent = value;
        }
        public static string streamingAssetsPath
        {
            get => s_streaming ??= FindStreamingAssets();
            set => s_streaming = value;
        }
        public static string dataPath => AppContext.BaseDirectory;

        static string FindStreamingAssets()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    var p = Path.Combine(d.FullName, "StreamingAssets");
                    if (Directory.Exists(p)) return p;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        }

        public static string version { get; set; } = "1.0.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        public static event Action quitting;

        /// <summary>
        /// Logs the URL and passes it to DeviceLog instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); DeviceLog.OpenUrl(url); }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit(" + exitCode + ")");
            quitting?.Invoke();
            Engine.Quit();
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public static class SystemInfo
    {
        static string s_id;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id != null) return s_id;
                // Unlike Unity, the ID is a random GUID kept in a device-id file under
                // persistentDataPath. It stays the same until that file is removed or Reset clears
                // the cache.
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(file)) s_id = File.ReadAllText(file).Trim();
                else { s_id = Guid.NewGuid().ToString("N"); File.WriteAllText(file, s_id); }
                return s_id;
            }
        }
        public static string deviceModel => "Headless Device";
        public static string deviceName => "headless";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 11 / API-30";
        public static int systemMemorySize => 4096;
        internal static void Reset() { s_id = null; }
    }
}
