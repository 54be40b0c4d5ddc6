// Stand-in for UnityEngine's application services: Debug, Application, PlayerPrefs, Screen, Handheld, Resources, inspector attributes.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e)
        {
            var at = (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Trim().Length > 0)?.Trim();
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + (at == null ? "" : " " + at));
        }
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
    }

    public static class Application
    {
        static string persistent = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set { persistent = value; }
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always "1.0" here; Unity returns the version from the project's Player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    // The game only clears them (RootUI's clearPlayerPrefs): the file under persistentDataPath that holds them goes.
    public static class PlayerPrefs
    {
        public static void DeleteAll() { File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280x720 in this stub, while Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }

    public static class Handheld { public static void Vibrate() { Debug.Log("Handheld.Vibrate"); } }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.objects.Cast<Object>().Concat(Engine.Components(false)).OfType<T>().ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }
}
