// Stand-in for UnityEngine.SceneManagement (Unity engine): the game only imports it; a marker type so the `using` resolves.
namespace UnityEngine.SceneManagement
{
    public struct Scene { }
}
