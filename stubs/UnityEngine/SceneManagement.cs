// Stand-in for UnityEngine.SceneManagement (Unity engine): the game only imports it; one scene, always active.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = "Main" };
    }
}
