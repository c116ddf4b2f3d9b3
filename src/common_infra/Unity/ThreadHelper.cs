using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace common_infra.Unity
{
    /// <summary>
    /// Runs actions on the Unity thread: actions queued from any thread run, in order, in the next
    /// Update of the one helper object that CreateInstance puts in the scene.
    /// </summary>
    public class ThreadHelper : MonoBehaviour
    {
        private static ThreadHelper _instance;
        private static int _mainThreadId = -1;
        private static readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();

        /// <summary>
        /// Creates the helper object once (kept across scene loads); the calling thread is taken as
        /// the Unity thread.
        /// </summary>
        public static void CreateInstance()
        {
            if (_instance != null)
            {
                return;
            }

            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            GameObject go = new GameObject("ThreadHelper");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<ThreadHelper>();
        }

        public static bool IsMainThread => _mainThreadId == Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// Queues the action for the next Update, never runs it inline.
        /// </summary>
        public static void ScheduleActionOnUnityThread(Action action)
        {
            if (action == null)
            {
                return;
            }

            _actions.Enqueue(action);
        }

        /// <summary>
        /// Runs the action now when called on the Unity thread, otherwise queues it for the next
        /// Update.
        /// </summary>
        public static void InvokeOnMainThread(Action action)
        {
            if (action == null)
            {
                return;
            }

            if (_instance != null && IsMainThread)
            {
                action();
                return;
            }

            _actions.Enqueue(action);
        }

        private void Update()
        {
            // Only the actions queued before this frame's pass run now; ones they queue wait for
            // the next frame.
            int count = _actions.Count;
            for (int i = 0; i < count && _actions.TryDequeue(out Action action); i++)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
