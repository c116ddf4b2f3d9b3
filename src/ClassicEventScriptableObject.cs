/*
 * Exposes the asset's serialized event contexts as a static dictionary keyed by EventId, filled
 * from the loaded asset the first time it is read, or again if it is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClassicEventScriptableObject : ScriptableObject
{
    private static Dictionary<string, ClassicEventContext> _classicEvents;

    public static Dictionary<string, ClassicEventContext> ClassicEventsList
    {
        get
        {
            if (_classicEvents == null || _classicEvents.Count == 0)
            {
                _classicEvents = new Dictionary<string, ClassicEventContext>();
                ClassicEventScriptableObject data = WordOnAssetLoader.instance.ClassicEventScriptableObjectData;
                foreach (ClassicEventContext e in data.EventContexts)
                {
                    // Add throws if two contexts share an EventId, and any entries added before
                    // the throw stay cached.
                    _classicEvents.Add(e.EventId, e);
                }
            }

            return _classicEvents;
        }
    }

    [SerializeField]
    private List<ClassicEventContext> EventContexts;
}
