using UnityEngine;

/// <summary>
/// Plain asset wrapper that holds a serialized array of strings.
/// </summary>
public class StringListScriptableObject : ScriptableObject
{
    public string[] arr;
}
