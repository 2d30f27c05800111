// Stand-in for the Unity 4 engine (UnityEngine): time, input, application and scenes, screen,
// PlayerPrefs, Debug, Resources and the attributes scripts carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>Simulated time: every frame is Host.FrameStep seconds, scaled by timeScale.</summary>
    public static class Time
    {
        public static float timeScale = 1;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get { return Engine.frameCount; } }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = deltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public float deltaTime { get; internal set; }
        public int tapCount { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Home = 278, Menu = 319 }

    /// <summary>Touches and keys set by the start for the next frame.</summary>
    public static class Input
    {
        static List<Touch> touchList = new List<Touch>();
        static Queue<Action> pending = new Queue<Action>();
        static HashSet<KeyCode> downNow = new HashSet<KeyCode>();
        static Dictionary<int, Vector2> held = new Dictionary<int, Vector2>();

        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static bool GetKeyDown(KeyCode key) { return downNow.Contains(key); }

        /// <summary>Queues a key press for one frame.</summary>
        public static void QueueKey(KeyCode key) { pending.Enqueue(() => downNow.Add(key)); pending.Enqueue(null); }

        /// <summary>Queues one touch phase of a finger for the next frame (with endFrame false, the next touch queued shares that frame); Moved and Ended take the delta from the last position.</summary>
        public static void QueueTouch(int finger, TouchPhase phase, Vector2 position, bool endFrame = true)
        {
            pending.Enqueue(() =>
            {
                Vector2 last;
                Vector2 delta = held.TryGetValue(finger, out last) ? position - last : Vector2.zero;
                touchList.Add(new Touch { fingerId = finger, phase = phase, position = position, deltaPosition = delta, tapCount = 1, deltaTime = Time.deltaTime });
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) held.Remove(finger); else held[finger] = position;
            });
            if (endFrame) pending.Enqueue(null);
        }


        internal static void BeginFrame()
        {
            touchList.Clear();
            downNow.Clear();
            while (pending.Count > 0)
            {
                Action a = pending.Dequeue();
                if (a == null) break;
                a();
            }
            foreach (var h in held)
                if (!touchList.Any(t => t.fingerId == h.Key))
                    touchList.Add(new Touch { fingerId = h.Key, phase = TouchPhase.Stationary, position = h.Value, tapCount = 1 });
        }

        internal static void Reset()
        {
            touchList.Clear();
            pending.Clear();
            downNow.Clear();
            held.Clear();
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath = ".";
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability = NetworkReachability.NotReachable;

        /// <summary>Every address given to OpenURL, in order; the start prints each one.</summary>
        public static List<string> OpenedURLs = new List<string>();

        public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index >= 0 && index < Host.Scenes.Count ? Host.Scenes[index].Key : index.ToString(), false); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }


    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    /// <summary>Kept in a file under Application.persistentDataPath; written by Save and on quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reload()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                else values[key] = v;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static T Get<T>(string key, T defaultValue) { object v; return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static void DeleteAll() { values.Clear(); }
    }


    public static class Debug
    {
        /// <summary>Every error and exception logged, in order, for the start and the tests to read.</summary>
        public static List<string> Errors = new List<string>();

        /// <summary>When set, plain logs are printed too.</summary>
        public static bool Verbose;


        public static void Log(object message) { if (Verbose) Console.Error.WriteLine("[log] " + message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { if (Verbose) Console.Error.WriteLine("[warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Errors.Add(Convert.ToString(message)); Console.Error.WriteLine("[error] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Errors.Add(e.ToString()); Console.Error.WriteLine("[exception] " + e); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void Break() { }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public override string ToString() { return text; }
    }

    /// <summary>Loads src/Resources files: a .prefab file is a GameObject tree, any other file a TextAsset. Each is loaded once.</summary>
    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void Reset() { cache.Clear(); }

        public static Object Load(string path)
        {
            Object o;
            if (cache.TryGetValue(path, out o)) return o;
            string full = Path.Combine(Serializer.ResourcesRoot, path);
            string dir = Path.GetDirectoryName(full);
            if (File.Exists(full + ".prefab"))
                return Serializer.LoadPrefab(path, full + ".prefab", root => cache[path] = root);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            o = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            cache[path] = o;
            return o;
        }

        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            if (o == null || type.IsInstanceOfType(o)) return o;
            GameObject go = o as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
    }
}
