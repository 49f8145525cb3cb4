// Stand-in for the Unity engine's player loop and scene loading, and the one entry for the host (example/):
// it makes the assets, registers its scene builders and drives the frames. No physics, no drawing.
using System.Collections;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator body, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        internal static readonly List<(GameObject target, float due)> destroys = new List<(GameObject, float)>();
        internal static bool loaded;
        internal static int activeScene;
        static readonly List<MonoBehaviour> started = new List<MonoBehaviour>();
        static Action[] builders;
        static int frameCount;
        static bool inFrame;
        static int? sceneToLoad;

        // A new run of the game: the objects made by makeAssets are assets, then scene 0 loads
        public static void Launch(Action makeAssets, params Action[] sceneBuilders)
        {
            loaded = false;
            makeAssets();
            builders = sceneBuilders;
            LoadScene(0);
        }

        // Asked during a frame, the load happens at its end
        internal static void LoadScene(int index)
        {
            if (inFrame)
            {
                sceneToLoad = index;
                return;
            }
            foreach (GameObject g in scene)
            {
                g.Die();
            }
            scene.Clear();
            pending.Clear();
            started.Clear();
            routines.Clear();
            destroys.Clear();
            loaded = true;
            activeScene = index;
            builders[index]();
        }

        public static void Frame()
        {
            inFrame = true;
            Time.time = ++frameCount * Time.deltaTime;

            MonoBehaviour[] added = pending.ToArray();
            pending.Clear();
            foreach (MonoBehaviour behaviour in added)
            {
                // Here Awake waits for the next frame and runs just before Start. Unity calls
                // Awake as soon as the component is added.
                behaviour.Call("Awake");
            }
            foreach (MonoBehaviour behaviour in added)
            {
                behaviour.Call("Start");
            }
            started.AddRange(added);
            started.RemoveAll(behaviour => !behaviour);
            foreach (MonoBehaviour behaviour in started.ToArray())
            {
                if (behaviour && behaviour.gameObject.activeSelf)
                {
                    behaviour.Call("Update");
                }
            }

            routines.RemoveAll(routine => !routine.owner);
            foreach (var routine in routines.ToArray())
            {
                if (Due(routine.due))
                {
                    routines.Remove(routine);
                    Resume(routine.owner, routine.body);
                }
            }

            // Only velocity moves a body here. Unity's physics also adds gravity and collisions.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }

            foreach (var destroy in destroys.ToArray())
            {
                if (Due(destroy.due))
                {
                    destroys.Remove(destroy);
                    destroy.target.transform.parent = null;
                    destroy.target.Die();
                }
            }
            scene.RemoveAll(g => g.destroyed);

            inFrame = false;
            if (sceneToLoad.HasValue)
            {
                int index = sceneToLoad.Value;
                sceneToLoad = null;
                LoadScene(index);
            }
        }

        // After WaitForSeconds(t) the routine goes on t seconds later, after anything else the next frame
        internal static void Resume(MonoBehaviour owner, IEnumerator body)
        {
            if (body.MoveNext())
            {
                float wait = body.Current is WaitForSeconds w ? w.seconds : Time.deltaTime / 2;
                routines.Add((owner, body, Time.time + wait));
            }
        }

        static bool Due(float due)
        {
            return due <= Time.time + 0.0001f;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Host.LoadScene(sceneBuildIndex);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Host.activeScene };
        }
    }
}
