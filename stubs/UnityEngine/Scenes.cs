// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.EventSystems, not the engine
// itself: a scene is what its registered builder made (see Host).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly List<GameObject> objects;

        internal Scene(string name)
        {
            this.name = name;
            objects = new List<GameObject>();
        }

        public string name { get; }

        public GameObject[] GetRootGameObjects() => objects.Where(o => o.transform.parent == null).ToArray();
    }

    // The load happens at the end of the frame.
    public static class SceneManager
    {
        internal static string next;

        public static void LoadScene(string sceneName) => next = sceneName;
        public static Scene GetActiveScene() => Host.scene;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
