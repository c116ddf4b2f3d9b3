// Stand-in for the Firebase Unity SDK (Google): FirebaseApp, its options and the dependency check, and
// Firebase.Extensions.ContinueWithOnMainThread (continuations run on the engine's loop).
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther,
    }

    public sealed class AppOptions
    {
        public Uri DatabaseUrl { get; set; }
    }

    public sealed class FirebaseApp
    {
        private static FirebaseApp defaultInstance;

        private FirebaseApp()
        {
        }

        public static FirebaseApp DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseApp()); }
        }

        public AppOptions Options { get; } = new AppOptions();

        /// <summary>Everything the SDK needs is in this process, so the check answers Available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>
        /// Runs the continuation on the main thread, in the engine's first frame after the task has finished (the next
        /// frame for a task that has already finished).
        /// </summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            var runner = SdkLoop.Runner;
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => runner.Post(() => Run(() => continuation(t), done)), TaskContinuationOptions.ExecuteSynchronously);
            return done.Task;
        }

        public static Task<TResult> ContinueWithOnMainThread<T, TResult>(this Task<T> task, Func<Task<T>, TResult> continuation)
        {
            var runner = SdkLoop.Runner;
            var done = new TaskCompletionSource<TResult>();
            task.ContinueWith(t => runner.Post(() =>
            {
                try
                {
                    done.SetResult(continuation(t));
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }), TaskContinuationOptions.ExecuteSynchronously);
            return done.Task;
        }

        private static void Run(Action action, TaskCompletionSource<bool> done)
        {
            try
            {
                action();
                done.SetResult(true);
            }
            catch (Exception e)
            {
                done.SetException(e);
            }
        }
    }
}
