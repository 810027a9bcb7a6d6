// Stand-in for the Unity engine's Debug (errors to stderr, logs dropped), Application (runs as on an
// Android device; OpenURL and Quit are recorded in StandIn), SystemInfo, QualitySettings, and
// AndroidJavaClass/AndroidJavaObject (no Android here: the calls the game makes are answered from this machine).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {

        public static void Log(object message) { }
        public static void Log(object message, Object context) { }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(StandIn.PersistentDataPath);
                return StandIn.PersistentDataPath;
            }
        }

        // The game runs as on its device, not in the editor.
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        public static void OpenURL(string url) { StandIn.OpenedUrls.Add(url); }
        public static void Quit() { StandIn.QuitCalled = true; }

        // Nothing is rendered: the capture is a blank PNG of the screen's size.
        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int k = Math.Max(1, superSize);
            Texture2D tex = new Texture2D(Screen.width * k, Screen.height * k);
            tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, tex.EncodeToPNG());
        }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get { return 4096; } }
    }

    // No Android here: calls answer what this machine would (the locale's country), a fresh object
    // holds zeros, and everything else answers an empty value instead of throwing.
    public class AndroidJavaObject : IDisposable
    {
        internal string mClassName;

        public AndroidJavaObject(string className, params object[] args) { mClassName = className; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { return Empty<T>("java.lang.Object"); }
        public T GetStatic<T>(string fieldName) { return Empty<T>("java.lang.Object"); }
        public void Dispose() { }

        T Answer<T>(string method)
        {
            if (mClassName == "java.util.Locale")
            {
                if (method == "getDefault")
                    return Empty<T>("java.util.Locale");
                if (method == "getISO3Country" && typeof(T) == typeof(string))
                    return (T)(object)StandIn.MachineCountry();
            }
            return Empty<T>("java.lang.Object");
        }

        static T Empty<T>(string className)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)"";
            if (typeof(T) == typeof(AndroidJavaClass))
                return (T)(object)new AndroidJavaClass(className);
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(className);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
