using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of reusable copies of a prefab. Store parks an object (a GameObject is deactivated); Get
/// hands back a parked object (active again), or a new copy of the prefab when none is parked.
/// </summary>
public class ObjectPool<T> where T : Object
{
    private readonly T _prefab;
    private readonly Stack<T> _pooledObjects = new Stack<T>();

    public ObjectPool(T prefab)
    {
        _prefab = prefab;
    }

    public void Store(T pooledObject)
    {
        if (pooledObject == null)
        {
            return;
        }
        GameObject go = pooledObject as GameObject;
        if (go != null)
        {
            go.SetActive(false);
        }
        _pooledObjects.Push(pooledObject);
    }

    public T Get()
    {
        while (_pooledObjects.Count > 0)
        {
            T pooledObject = _pooledObjects.Pop();
            // Objects destroyed while parked are skipped.
            if (pooledObject != null)
            {
                GameObject go = pooledObject as GameObject;
                if (go != null)
                {
                    go.SetActive(true);
                }
                return pooledObject;
            }
        }
        return _prefab != null ? Object.Instantiate(_prefab) : null;
    }
}
