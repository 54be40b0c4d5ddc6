// Stand-in for UnityEngine's application services: Debug, Application, PlayerPrefs, Screen, Handheld, Resources, inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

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
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
    }

    public enum RuntimePlatform { WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        static string persistent = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set { persistent = value; }
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        static bool TryGet(string key, JsonValueKind kind, out JsonElement e) { return Values.TryGetValue(key, out e) && e.ValueKind == kind; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { JsonElement e; int i; return TryGet(key, JsonValueKind.Number, out e) && e.TryGetInt32(out i) ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { JsonElement e; return TryGet(key, JsonValueKind.Number, out e) ? e.GetSingle() : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { JsonElement e; return TryGet(key, JsonValueKind.String, out e) ? e.GetString() : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Handheld { public static void Vibrate() { Debug.Log("Handheld.Vibrate"); } }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.objects.Cast<Object>().Concat(Engine.Components(false)).OfType<T>().ToArray();
        }
    }

    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }
}
