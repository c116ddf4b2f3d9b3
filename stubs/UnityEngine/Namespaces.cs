// Stand-in for UnityEngine sub-namespaces the game only imports (Unity engine): a small marker type in each so the `using` resolves.
namespace UnityEngine.Experimental.GlobalIllumination { internal enum LightMode { Realtime = 0, Mixed = 1, Baked = 2, Unknown = 3 } }
namespace UnityEngine.Playables { internal enum PlayState { Paused = 0, Playing = 1 } }
namespace UnityEngine.PlayerLoop { internal struct Update { } }
namespace UnityEngine.Profiling { internal static class Profiler { } }
namespace UnityEngine.Rendering { internal enum ShadowCastingMode { Off = 0, On = 1 } }
namespace UnityEngine.SocialPlatforms { internal enum TimeScope { Today = 0, Week = 1, AllTime = 2 } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal static class GameCenterPlatform { } }
namespace UnityEngine.Assertions.Must { internal static class MustExtensions { } }
