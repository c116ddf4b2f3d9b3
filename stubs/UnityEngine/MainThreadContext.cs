// Stand-in for Unity's main-thread SynchronizationContext (Unity engine): work posted to the main thread
// (e.g. a BackgroundWorker's completion) runs on a later frame, on the thread that runs the frames.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        static readonly MainThreadContext s_instance = new MainThreadContext();
        readonly ConcurrentQueue<(SendOrPostCallback, object)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));

        // Unity's context is the main thread's from the start, before the first scene loads: work the scene's
        // Awake methods post (an await's continuation) runs on a later frame, after every scene object woke.
        // Each frame also installs it first on the frames' thread, so what the frame's scripts await goes on here.
        internal static void Install()
        {
            if (Current != s_instance) SetSynchronizationContext(s_instance);
        }

        // Called by each frame on the frames' thread: runs what was posted before this pass.
        internal static void RunPosted()
        {
            int count = s_instance._posted.Count;
            for (int i = 0; i < count && s_instance._posted.TryDequeue(out var work); i++)
            {
                try { work.Item1(work.Item2); } catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }
}
