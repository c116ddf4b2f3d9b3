using UnityEngine;

/// <summary>
/// Root of every screen the screen managers show. WellaLor.BaseScreen derives from it, so a
/// screen can be held as a PSScreenBase and tested for its concrete kind.
/// </summary>
public abstract class PSScreenBase : MonoBehaviour
{
}
