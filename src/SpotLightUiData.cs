using UnityEngine;

/// <summary>
/// Where the tutorial spotlight goes and how large it is for one tutorial step.
/// </summary>
public struct SpotLightUiData
{
    public Vector3 Position;
    public Vector3 Scale;
}
