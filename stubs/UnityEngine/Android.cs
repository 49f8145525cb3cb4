// Stand-in for the Android device's side of Unity's Java bridge: a plain device that answers the calls
// for its installed packages, whose names the host sets (none unless set).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<string> InstalledPackages = new List<string>();

        readonly object value; // what the Java object stands for: a list of package names, one name, or nothing

        internal AndroidJavaObject(object value)
        {
            this.value = value;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result = methodName switch
            {
                "getPackageManager" => new AndroidJavaObject(null),
                "getInstalledPackages" => new AndroidJavaObject(InstalledPackages.ToList()),
                "size" => ((List<string>)value).Count,
                "get" => new AndroidJavaObject(((List<string>)value)[(int)args[0]]),
                _ => throw new ArgumentException("No such method on the device: " + methodName)
            };
            return (T)result;
        }

        public T Get<T>(string fieldName)
        {
            return fieldName == "packageName" ? (T)value : throw new ArgumentException("No such field on the device: " + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject(null) : throw new ArgumentException("No such field on the device: " + fieldName);
        }
    }
}
