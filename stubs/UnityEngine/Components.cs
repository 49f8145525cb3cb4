// Stand-in for the Unity engine's components and assets that the game uses: nothing is drawn, the console stands in for the speaker.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    // Host.Frame moves its object by velocity times deltaTime
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    // Made by the host with the object hit
    public class Collision
    {
        public GameObject gameObject;
    }

    public class ParticleSystem : Component
    {
        float stopsAt;

        public void Play()
        {
            stopsAt = Time.time + 1f;
        }

        public bool IsAlive()
        {
            return Time.time < stopsAt;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume;
        public float pitch;
        public bool loop;

        public void Play()
        {
            Console.WriteLine("Sound: " + clip.name);
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HideInInspectorAttribute : Attribute
    {
    }
}
