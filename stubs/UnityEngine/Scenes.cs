// Stand-in of the Unity engine for this project: UI parts and scenes.
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }

    public class Image : Behaviour { }

    public class Toggle : Behaviour { public bool isOn; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        private static string active;

        public static Scene GetActiveScene() => new Scene { name = active };

        // Destroys the scene's objects and builds the named scene with the host's builder.
        public static void LoadScene(string sceneName)
        {
            foreach (var go in GameObject.all.ToList())
                Object.Destroy(go);
            active = sceneName;
            Host.Scenes[sceneName]();
        }
    }
}
