// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): the game imports the namespace and uses nothing from it.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>The 2D camera component (the game imports the namespace; nothing in it is used).</summary>
    public class ProCamera2D : MonoBehaviour
    {
    }
}
