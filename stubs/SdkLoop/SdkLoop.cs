// Stand-in helper shared by the SDK stand-ins (Firebase, ads, ...): a hidden DontDestroyOnLoad runner whose Update runs
// the SDKs' main-thread callbacks and timers, as the native SDKs' own dispatchers would on a device.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class SdkLoop : MonoBehaviour
{
    private static SdkLoop current;

    private readonly object gate = new object();
    private readonly List<Action> posted = new List<Action>();
    private readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();

    private static bool madeBefore;

    /// <summary>Raised on the main thread when a runner is made again after Engine.Reset destroyed the earlier one.</summary>
    internal static event Action Restarted;

    /// <summary>The live runner; made on first use and again after Engine.Reset destroyed it. Main thread only.</summary>
    internal static SdkLoop Runner
    {
        get
        {
            if (current == null)
            {
                var go = new GameObject("SdkLoop") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                current = go.AddComponent<SdkLoop>();
                if (madeBefore)
                {
                    Restarted?.Invoke();
                }

                madeBefore = true;
            }

            return current;
        }
    }

    /// <summary>Runs the action on the main thread in the runner's next Update. Safe from any thread once the runner exists.</summary>
    internal void Post(Action action)
    {
        lock (gate)
        {
            posted.Add(action);
        }
    }

    /// <summary>Runs the action on the main thread once the given simulated seconds have passed.</summary>
    internal void After(float seconds, Action action)
    {
        timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
    }

    private void Update()
    {
        List<Action> due;
        lock (gate)
        {
            due = new List<Action>(posted);
            posted.Clear();
        }

        for (int index = 0; index < timers.Count; index++)
        {
            if (timers[index].Key <= Time.time)
            {
                due.Add(timers[index].Value);
                timers.RemoveAt(index--);
            }
        }

        foreach (Action action in due)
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
}
