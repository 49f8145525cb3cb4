// Stand-in for the Unity engine's static services: Time, Input, Application, Screen, Debug and PlayerPrefs.
// The host (example/) sets the input and the platform; the console stands in for the log and the browser.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return 1f / 60f; }
        }

        public static float time { get; internal set; }
    }

    public static class Input
    {
        // Set by the host
        public static bool MouseButtonHeld;
        public static int touchCount;

        public static bool GetMouseButton(int button)
        {
            return button == 0 && MouseButtonHeld;
        }
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        OSXPlayer,
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        // Set by the host
        public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;
        public static bool isEditor = true;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }
    }

    // Kept in memory
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }
}
