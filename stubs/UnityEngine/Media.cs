// Stand-in for the Unity 4 engine (UnityEngine): cameras, renderers, materials, sound, particles,
// legacy animation with events, and GUI. Art is a name only: nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>Maps world to screen with a plain orthographic projection along the camera's own axes.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);
        [NonSerialized] float aspectValue = -1;

        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float aspect { get { return aspectValue > 0 ? aspectValue : (float)Screen.width / Screen.height; } set { aspectValue = value; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        static IEnumerable<Camera> Live() { return Engine.ActiveObjects().SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled); }

        [NonSerialized] static Camera cachedMain;

        public static Camera main
        {
            get
            {
                if (cachedMain == null || !cachedMain.enabled || !cachedMain.gameObject.activeInHierarchy || cachedMain.tag != "MainCamera")
                    cachedMain = Live().FirstOrDefault(c => c.tag == "MainCamera");
                return cachedMain;
            }
        }
        /// <summary>
        /// In Unity, current is the camera that is rendering at that moment and is null outside
        /// rendering; this stub always gives main.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Live().ToArray(); } }

        /// <summary>
        /// Unity projects with a perspective when orthographic is false; this stub always uses the
        /// orthographic formula below and ignores fieldOfView, so with size 5 and aspect 2 a point
        /// 10 units to the camera's right maps to viewport x 0.5 + 10 / 20 = 1.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / (2 * orthographicSize * aspect) + 0.5f, l.y / (2 * orthographicSize) + 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 l = new Vector3((v.x - 0.5f) * 2 * orthographicSize * aspect, (v.y - 0.5f) * 2 * orthographicSize, v.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Ray ViewportPointToRay(Vector3 v) { return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, -farClipPlane / 2)), transform.forward); }
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
    }

    public class Texture : Object
    {
        public int width = 64;
        public int height = 64;
    }


    public class Shader : Object
    {
        public static Shader Find(string name) { return (Shader)Serializer.NamedAsset(name, typeof(Shader)); }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;
        public int renderQueue = 2000;
        public Shader shader;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            renderQueue = source.renderQueue;
            shader = source.shader;
        }

        /// <summary>
        /// Unity stores the value as a property of the material's shader; this stub keeps nothing.
        /// </summary>
        public void SetFloat(string property, float value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        // Like Unity, the first read of material(s) gives this renderer its own copies.
        [NonSerialized] bool ownMaterials;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }

        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    ownMaterials = true;
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; ownMaterials = true; }
        }

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { sharedMaterial = value; ownMaterials = true; }
        }

    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class TextMesh : Component
    {
        public string text = "";
        public TextAnchor anchor;
        public FontStyle fontStyle;
        public Color color = Color.white;
        public int fontSize;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] float startedAt = -1;

        public bool isPlaying { get { return startedAt >= 0 && (loop || Time.time - startedAt < duration); } }
        public void Play() { startedAt = Time.time; }
        /// <summary>
        /// Unity also plays child systems when withChildren is true; this stub ignores the argument
        /// and plays only this system, and Stop below does the same.
        /// </summary>
        public void Play(bool withChildren) { Play(); }
        public void Stop() { startedAt = -1; }
        public void Stop(bool withChildren) { Stop(); }
        public void Clear() { }
        internal override void Activated() { if (playOnAwake) Play(); }
    }

    public class LightmapData { }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    /// <summary>Plays for its clip's length in real time (sound ignores timeScale).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] float startedAt = -1;

        public bool isPlaying
        {
            get { return startedAt >= 0 && clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length); }
        }

        public float time { get { return isPlaying ? (Time.realtimeSinceStartup - startedAt) % clip.length : 0; } }

        public void Play() { startedAt = Time.realtimeSinceStartup; }
        /// <summary>
        /// Unity starts after the given delay in samples; this stub ignores delay and starts at
        /// once.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { startedAt = -1; }
        /// <summary>
        /// Unity's Pause keeps the position for a later resume; this stub stops outright, so a
        /// later Play starts from zero.
        /// </summary>
        public void Pause() { startedAt = -1; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        internal override void Activated() { if (playOnAwake && enabled) Play(); }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public WrapMode wrapMode;
        public AnimationEvent[] events = new AnimationEvent[0];

    }

    public class AnimationState
    {
        internal float lastTime = -1e-6f;
        internal Animation owner;

        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed = 1;
        public int layer;
        public bool enabled { get; set; }
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
    }

    /// <summary>Legacy animation: clips with a length and events; an event is sent as a message when its time passes.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] List<AnimationState> states;

        List<AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new List<AnimationState>();
                    foreach (AnimationClip c in clips.Concat(new[] { clip }))
                        if (c != null && !states.Any(s => s.name == c.name)) states.Add(new AnimationState { clip = c, name = c.name, owner = this, wrapMode = c.wrapMode });
                }
                return states;
            }
        }

        public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return States.ToList().GetEnumerator(); }
        public bool isPlaying { get { return States.Any(s => s.enabled); } }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(PlayMode mode) { return Play(); }

        /// <summary>
        /// Unity's StopSameLayer stops only states on the same layer; this stub ignores mode and
        /// layer and stops every other playing state.
        /// </summary>
        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[name];
            if (s == null) return false;
            foreach (AnimationState o in States)
                if (o != s && o.enabled) { o.enabled = false; o.time = 0; }
            if (!s.enabled)
            {
                s.time = 0;
                s.lastTime = -1e-6f;
                s.enabled = true;
            }
            return true;
        }

        /// <summary>
        /// Unity blends over fadeLength; these overloads switch at once, as Play does, and ignore
        /// fade and mode.
        /// </summary>
        public bool CrossFade(string name) { return Play(name); }
        public bool CrossFade(string name, float fadeLength) { return Play(name); }
        public bool CrossFade(string name, float fadeLength, PlayMode mode) { return Play(name); }
        public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
        public void Rewind() { foreach (AnimationState s in States) s.time = 0; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
        public void Sample() { }

        internal override void Activated() { if (playAutomatically && clip != null) Play(); }

        /// <summary>Advances every playing clip by the scaled frame time and sends the events it passes.</summary>
        internal static void StepAll()
        {
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (!go.activeInHierarchy || !go.components.Exists(c => c is Animation)) continue;
                foreach (Animation a in go.components.OfType<Animation>().ToList())
                    if (a.enabled && !a.destroyed) a.Step(Time.deltaTime);
            }
        }

        void Step(float dt)
        {
            foreach (AnimationState s in States.ToList())
            {
                if (!s.enabled) continue;
                float from = s.time < s.lastTime ? s.time - 1e-6f : s.lastTime;
                float to = s.time + dt * s.speed;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                float len = s.length;
                // PingPong here wraps forward like Loop, while Unity plays the clip backward on
                // every other pass.
                if ((mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0 && to > len)
                {
                    Fire(s, from, len);
                    to -= len * (float)Math.Floor(to / len);
                    from = -1e-6f;
                }
                else if (to >= len && mode != WrapMode.ClampForever)
                {
                    Fire(s, from, len);
                    s.enabled = false;
                    s.time = 0;
                    s.lastTime = -1e-6f;
                    continue;
                }
                else if (to >= len) to = len;
                s.time = to;
                Fire(s, from, to);
                s.lastTime = to;
            }
        }

        void Fire(AnimationState s, float from, float to)
        {
            foreach (AnimationEvent e in s.clip.events.Where(e => e.time > from && e.time <= to).ToList())
            {
                if (destroyed || !gameObject.activeInHierarchy) return;
                foreach (MonoBehaviour mb in gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    MethodInfo m = Messages.Find(mb.GetType(), e.functionName, true);
                    if (m == null || mb.destroyed) continue;
                    object[] args = null;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1)
                    {
                        Type pt = ps[0].ParameterType;
                        args = new object[] { pt == typeof(float) ? e.floatParameter : pt == typeof(int) ? e.intParameter : pt == typeof(string) ? e.stringParameter : pt == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter };
                    }
                    object r = Engine.Invoke(mb, m, args);
                    if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
                }
            }
        }
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle box = new GUIStyle();
    }

    public class GUILayoutOption { }

    /// <summary>Immediate-mode GUI: draws nothing and no button is ever pressed.</summary>
    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static bool Button(Rect r, string text) { return false; }
        public static void Box(Rect r, string text) { }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static void Space(float pixels) { }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
    }
}
