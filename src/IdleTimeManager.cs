/*
 * Runs one-shot callbacks after a span of idle time. Each callback is stored against an absolute
 * deadline on a shared unscaled clock, and FixedUpdate advances that clock and invokes and removes
 * callbacks that are past their deadline. Any key or touch raises OnScreenTouched and resets the
 * clock to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IdleTimeManager : MonoBehaviour
{
    private static readonly Dictionary<Action, float> _idleEvents = new();
    
    private readonly List<Action> _executedEvents = new();
    
    private static float _totalTime = 0.0f;
    
    public static Action OnScreenTouched;
    
    private static void RaiseOnScreenTouched()
    {
        OnScreenTouched?.Invoke();
    }
    
    public static void RegisterForCallback(Action idleEvent, float duration)
    {
        if (!_idleEvents.ContainsKey(idleEvent))
        {
            // Registering the same delegate again replaces its deadline. Deadlines are not rebased
            // when the clock resets: registered for 10 at clock 4, the deadline is 14, and after a
            // touch the callback fires once the clock passes 14 again.
            _idleEvents.Add(idleEvent, duration + _totalTime);
        }
        else
        {
            _idleEvents[idleEvent] = duration + _totalTime;
        }
    }

    public static void UnregisterEvent(Action idleEvent)
    {
        if (_idleEvents.ContainsKey(idleEvent))
        {
            _idleEvents.Remove(idleEvent);
        }
    }

    private void FixedUpdate()
    {
        _totalTime += Time.unscaledDeltaTime;
        if (_idleEvents != null && _idleEvents.Count > 0)
        {
            foreach (var eventKV in _idleEvents)
            {
                if (eventKV.Value < _totalTime)
                {
                    eventKV.Key.Invoke();
                    _executedEvents.Add(eventKV.Key);
                }
            }

            // Removal waits until after the loop because changing a Dictionary while enumerating
            // it throws.
            if (_executedEvents != null && _executedEvents.Count > 0)
            {
                foreach (var executedEvent in _executedEvents)
                {
                    _idleEvents.Remove(executedEvent);
                }
                _executedEvents.Clear();
            }
        }
        
        
        if (Input.anyKey || Input.touchCount > 0)
        {
            RaiseOnScreenTouched();
            _totalTime = 0;
        }
    }

    
}
