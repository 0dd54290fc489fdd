// Stand-in for the Unity engine: the UI components, the scene manager and the event system's namespace.

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() => active;

        /// <summary>Destroys the objects of the old scene and names the new one.</summary>
        public static void LoadScene(string sceneName)
        {
            Host.DestroyAll();
            active.name = sceneName;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}
