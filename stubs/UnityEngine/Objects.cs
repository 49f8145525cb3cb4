// Stand-in for the Unity engine's objects: Object, GameObject, Component, MonoBehaviour and Transform.
// Not the engine: only what the game's scripts and the host (example/) call, run by Host.
using System.Collections;
using System.Reflection;

#pragma warning disable 660, 661

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // The object goes at the end of the frame that is t seconds ahead
        public static void Destroy(GameObject obj, float t = 0f)
        {
            Host.destroys.Add((obj, Time.time + t));
        }

        // Clones the original's GameObject with its children and returns the clone's counterpart of the original
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
        {
            // The clone keeps the original's name. Unity's Instantiate appends "(Clone)" to it.
            GameObject copy = original.gameObject.Clone();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)copy.components[original.gameObject.components.IndexOf(original)];
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            // Only each object's own activeSelf is checked, so a child of an inactive parent is
            // still found. Unity leaves out objects that are inactive in the hierarchy.
            return Host.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        // A destroyed object compares equal to null and converts to false
        static bool Alive(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            return Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly bool asset = !Host.loaded; // made before the first load: a prefab, no messages, outlasts loads
        bool active = true;

        public string tag;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            if (!asset)
            {
                Host.scene.Add(this);
            }
            transform = AddComponent<Transform>();
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        public static GameObject Find(string name)
        {
            return Host.scene.FirstOrDefault(g => g.active && g.name == name);
        }

        // Calls that method, private ones too, on each MonoBehaviour of the object
        public void SendMessage(string methodName, object value)
        {
            // No receiver means nothing happens here. Unity's SendMessage logs an error by default
            // when no component has the method.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Call(methodName, value);
            }
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && !asset)
            {
                Host.pending.Add(behaviour);
            }
            return component;
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components.Skip(1))
            {
                copy.Attach((Component)component.Copy());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone().transform.parent = copy.transform;
            }
            return copy;
        }

        // The object goes with its components and children
        internal void Die()
        {
            destroyed = true;
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Die();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        // Runs at once up to its first yield; Host goes on with it when it is due
        public void StartCoroutine(IEnumerator routine)
        {
            // Returns nothing, where Unity's StartCoroutine returns a Coroutine.
            Host.Resume(this, routine);
        }

        internal void Call(string methodName, params object[] args)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }
    }

    // Rotations hold Euler angles; nothing passes from parent to child
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position;
        public Quaternion rotation;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string childName)
        {
            return children.FirstOrDefault(child => child.name == childName);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = Quaternion.Euler(rotation.eulerAngles + new Vector3(xAngle, yAngle, zAngle));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForFixedUpdate
    {
    }
}
