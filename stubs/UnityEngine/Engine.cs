// Stand-in for the Unity 4 engine (UnityEngine): the frame loop, the script lifecycle, coroutines,
// Invoke, destruction and scene loading. Host is what the start (player/) and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>What the start and the tests use to run the engine: the scene list, frames and input.</summary>
    public static class Host
    {
        /// <summary>Fixed length of one frame in seconds, before Time.timeScale.</summary>
        public const float FrameStep = 1f / 30f;

        /// <summary>The build's scene list: each scene's name and the root prefabs (Resources paths) it is made of.</summary>
        public static List<KeyValuePair<string, string[]>> Scenes = new List<KeyValuePair<string, string[]>>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>Clears every object, PlayerPrefs cache, static engine state and the input, then loads scene 0.</summary>
        public static void Boot(string dataPath)
        {
            Engine.Reset();
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Reload();
            Application.LoadLevel(0);
            Engine.ProcessLoad();
        }

        public static void Frame() { Engine.Frame(); }

        /// <summary>Runs frames for that much time at time scale 1 (frames still run while the game is paused).</summary>
        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        /// <summary>Sends OnApplicationPause or OnApplicationQuit to every object, as the device does.</summary>
        public static void SendToAll(string message, object value = null)
        {
            foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy).ToList())
                Messages.Send(go, message, value, value != null, SendMessageOptions.DontRequireReceiver);
        }

        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static IEnumerable<GameObject> AllObjects() { return Engine.AllObjects(); }
    }

    internal static class Engine
    {
        static List<GameObject> roots = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Invocation> invokes = new List<Invocation>();
        static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static string pendingLoad;
        static bool pendingAdditive;
        internal static int frameCount;

        class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public float time;
            public float repeat;
        }

        internal static void Reset()
        {
            foreach (GameObject go in roots.ToList()) DestroyNow(go, false);
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingLoad = null;
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Resources.Reset();
            Serializer.Reset();
            Application.OpenedURLs.Clear();
            Host.QuitRequested = false;
            Application.loadedLevel = -1;
            Application.loadedLevelName = "";
        }

        internal static void Register(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
        internal static void Unroot(GameObject go) { roots.Remove(go); }
        internal static List<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToList(); }

        /// <summary>Every object of the scene, parents before children, as a list taken now.</summary>
        internal static IEnumerable<GameObject> AllObjects() { return Collect(false); }

        /// <summary>The objects active in the hierarchy, parents before children.</summary>
        internal static List<GameObject> ActiveObjects() { return Collect(true); }

        static List<GameObject> Collect(bool activeOnly)
        {
            var list = new List<GameObject>();
            foreach (GameObject r in Roots()) Collect(r.transform, activeOnly, list);
            return list;
        }

        static void Collect(Transform t, bool activeOnly, List<GameObject> list)
        {
            if (activeOnly && !t.gameObject.activeSelf) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.children) Collect(c, activeOnly, list);
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            return go.components.OfType<MonoBehaviour>().ToList();
        }

        // ---- Lifecycle ----

        internal static void Call(Object target, string method)
        {
            MethodInfo m = Messages.Find(target.GetType(), method, false);
            if (m == null) return;
            Invoke(target, m, null);
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void AwakeComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (!mb.awakened)
            {
                mb.awakened = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed)
                Call(mb, "OnEnable");
        }

        /// <summary>Awake (once) and OnEnable for every script of an object tree that has become active.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants(false).ToList())
            {
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (!t.gameObject.activeInHierarchy) break;
                    if (c.destroyed) continue;
                    if (c is MonoBehaviour) AwakeComponent(c); else c.Activated();
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform t in ActiveSelfTree(go.transform).ToList())
            {
                foreach (MonoBehaviour mb in Behaviours(t.gameObject))
                {
                    coroutines.RemoveAll(c => c.owner == mb);
                    if (mb.awakened && mb.enabled && !mb.destroyed) Call(mb, "OnDisable");
                }
            }
        }

        static IEnumerable<Transform> ActiveSelfTree(Transform t)
        {
            yield return t;
            foreach (Transform c in t.children.ToList())
                if (c.gameObject.activeSelf)
                    foreach (Transform d in ActiveSelfTree(c)) yield return d;
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (!mb.awakened) { AwakeComponent(mb); return; }
            Call(mb, enabled ? "OnEnable" : "OnDisable");
        }

        // ---- Destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is GameObject && ((GameObject)obj).isAsset) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj, bool callScripts = true)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<Transform> tree = go.transform.SelfAndDescendants(true).ToList();
                if (callScripts)
                {
                    foreach (Transform t in tree)
                    {
                        bool active = t.gameObject.activeInHierarchy;
                        foreach (MonoBehaviour mb in Behaviours(t.gameObject))
                        {
                            if (mb.destroyed || !mb.awakened) continue;
                            if (active && mb.enabled) Call(mb, "OnDisable");
                            Call(mb, "OnDestroy");
                        }
                    }
                }
                if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
                roots.Remove(go);
                foreach (Transform t in tree)
                {
                    t.gameObject.destroyed = true;
                    foreach (Component c in t.gameObject.components) Forget(c);
                }
                return;
            }
            Component comp = obj as Component;
            // A Transform is skipped silently here, whereas Unity refuses to destroy a Transform
            // and logs an error.
            if (comp is Transform) return;
            if (callScripts && comp is MonoBehaviour && ((MonoBehaviour)comp).awakened)
            {
                MonoBehaviour mb = (MonoBehaviour)comp;
                if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            comp.gameObject.components.Remove(comp);
            Forget(comp);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            coroutines.RemoveAll(x => x.owner == c);
            invokes.RemoveAll(x => x.owner == c);
        }

        // ---- Coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    c.stack.Clear();
                }
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        coroutines.Remove(c);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                c.waitFor = y;
                c.waitFrame = frameCount;
                if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                object w = c.waitFor;
                bool ready;
                // WaitForFixedUpdate falls to the last branch and resumes on the next frame like a
                // null yield; Unity resumes it after the next physics step.
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= c.waitUntil;
                else if (w is Coroutine) ready = ((Coroutine)w).done;
                else ready = c.waitFrame < frameCount;
                if (ready) Step(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, name = name, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name) { invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name)); }
        internal static bool IsInvoking(MonoBehaviour owner, string name) { return invokes.Any(i => i.owner == owner && (name == null || i.name == name)); }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => Time.time >= i.time).OrderBy(i => i.time).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                Call(i.owner, i.name);
            }
        }

        // ---- The frame ----

        static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in ActiveObjects())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) list.Add((MonoBehaviour)c);
            return list;
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void Frame()
        {
            frameCount++;
            // Time moves by the same fixed step every frame, whereas Unity's deltaTime follows the
            // real length of each frame.
            Time.Advance(Host.FrameStep);
            Input.BeginFrame();
            for (int pass = 0; pass < 10; pass++)
            {
                var starting = Running().Where(m => !m.started).ToList();
                if (starting.Count == 0) break;
                foreach (MonoBehaviour mb in starting)
                {
                    if (!Runs(mb) || mb.started) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            // As in Unity, new scripts start before the physics step that may send them triggers.
            Physics.Step();
            List<MonoBehaviour> running = Running();
            foreach (MonoBehaviour mb in running)
                if (mb.started && Runs(mb)) Call(mb, "Update");
            RunCoroutines(false);
            RunInvokes();
            Animation.StepAll();
            foreach (MonoBehaviour mb in running)
                if (mb.started && Runs(mb)) Call(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                if (!d.Key.destroyed) DestroyNow(d.Key);
            }
            ProcessLoad();
        }

        internal static void RequestLoad(string scene, bool additive)
        {
            pendingLoad = scene;
            pendingAdditive = additive;
        }

        internal static void ProcessLoad()
        {
            while (pendingLoad != null)
            {
                string name = pendingLoad;
                bool additive = pendingAdditive;
                pendingLoad = null;
                int index = Host.Scenes.FindIndex(s => s.Key == name);
                if (index < 0)
                {
                    Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                    return;
                }
                if (!additive)
                {
                    foreach (GameObject go in Roots().Where(r => !r.keepOnLoad)) DestroyNow(go);
                    destroyQueue.Clear();
                    Application.loadedLevel = index;
                    Application.loadedLevelName = name;
                    Time.timeSinceLevelLoad = 0;
                }
                var made = new List<GameObject>();
                foreach (string path in Host.Scenes[index].Value)
                {
                    GameObject prefab = Resources.Load(path) as GameObject;
                    if (prefab == null) { Debug.LogError("Scene " + name + ": no prefab " + path); continue; }
                    made.Add(Serializer.Clone(prefab, false));
                }
                foreach (GameObject go in made)
                    if (go.activeInHierarchy) Activate(go);
                if (!additive)
                    foreach (GameObject go in AllObjects().Where(g => g.activeInHierarchy).ToList())
                        Messages.Send(go, "OnLevelWasLoaded", index, true, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>SendMessage: finds a method by name on every script of an object, private and inherited ones too.</summary>
    internal static class Messages
    {
        static Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (cache.TryGetValue(key, out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
                if (found.Length > 0) break;
            }
            cache[key] = found;
            return found;
        }

        internal static MethodInfo Find(Type type, string name, bool hasArg)
        {
            MethodInfo[] c = Candidates(type, name);
            return (hasArg ? c.FirstOrDefault(m => m.GetParameters().Length == 1) : null) ?? c.FirstOrDefault(m => m.GetParameters().Length == 0) ?? c.FirstOrDefault();
        }

        internal static bool Send(GameObject go, string name, object value, bool hasArg, SendMessageOptions options)
        {
            bool any = false;
            if (go == null) return false;
            Component[] comps = go.components.ToArray();
            foreach (Component c in comps)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = Find(mb.GetType(), name, hasArg);
                if (m == null) continue;
                any = true;
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    if (value != null && !pt.IsInstanceOfType(value))
                    {
                        Debug.LogError("SendMessage " + name + ": " + value.GetType().Name + " does not fit " + pt.Name);
                        continue;
                    }
                    args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                object r = Engine.Invoke(mb, m, args);
                if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }
    }
}
