// Stand-in for the Unity engine's value types and its Random: Vector3, Quaternion (holding Euler angles) and Color.
namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Quaternion
    {
        Vector3 euler;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public Vector3 eulerAngles
        {
            get { return euler; }
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion { euler = euler };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red
        {
            get { return new Color(1f, 0f, 0f, 1f); }
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        // The top is left out
        public static int Range(int min, int max)
        {
            return source.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // This never returns max, as NextDouble stays below 1. Unity's float Range can return
            // max.
            return min + (float)source.NextDouble() * (max - min);
        }

        // Picks hue, saturation and value in their ranges and turns them into RGB
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            float hue = Range(hueMin, hueMax) * 6f;
            float saturation = Range(saturationMin, saturationMax);
            float value = Range(valueMin, valueMax);

            float Channel(float n)
            {
                float k = (n + hue) % 6f;
                return value - value * saturation * Math.Max(0f, Math.Min(k, Math.Min(4f - k, 1f)));
            }

            return new Color(Channel(5f), Channel(3f), Channel(1f), 1f);
        }
    }
}
