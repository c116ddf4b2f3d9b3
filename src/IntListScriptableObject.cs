/*
 * Unity asset that stores a serialized integer array set in the inspector.
 */
using UnityEngine;

public class IntListScriptableObject : ScriptableObject
{
    public int[] arr;
}
