// Stand-in for the Unity 4 engine (UnityEngine): colliders with simple shapes, trigger messages found
// each frame, raycasts and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's physics with world-space shapes only: each collider reports an axis-aligned
    /// box or a sphere. Step checks live triggers against candidate colliders, keeps the touching
    /// pairs between calls and sends enter and exit messages when a pair changes. Raycasts test
    /// each live collider and keep the nearest hit.
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "GUI", "Hero", "Cell", "Enemy", "Trap", "Wall", "IngameCameraStuff", "HeroAttack", "EnemyAttack" };

        public int value;

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return transform.GetComponentInParent<Rigidbody>(); } }

        internal bool Live { get { return !destroyed && enabled && gameObject != null && gameObject.activeInHierarchy; } }

        // World-space shape: an axis-aligned box (min, max), or a sphere when radius is set.
        internal virtual void Shape(out Vector3 min, out Vector3 max, out float radius) { min = max = transform.position; radius = 0; }

        internal static void Box(Transform t, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            Quaternion r = t.rotation;
            Vector3 ls = t.lossyScale;
            Vector3 c = t.position + r * Vector3.Scale(ls, center);
            Vector3 s = Vector3.Scale(size, ls) / 2;
            // A rotated box becomes the axis-aligned box that encloses it, so trigger overlaps and
            // raycasts on a rotated BoxCollider are looser than in Unity, which tests the oriented
            // box.
            Vector3 x = r * new Vector3(s.x, 0, 0), y = r * new Vector3(0, s.y, 0), z = r * new Vector3(0, 0, s.z);
            Vector3 ext = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            min = c - ext;
            max = c + ext;
        }

        internal static float MaxScale(Transform t) { Vector3 s = t.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }

        public bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            Vector3 min, max;
            float radius, d;
            Shape(out min, out max, out radius);
            if (radius > 0) d = Physics.RaySphere(ray, (min + max) / 2, radius);
            else d = Physics.RayBox(ray, min, max);
            if (d < 0 || d > distance) return false;
            hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Shape(out Vector3 min, out Vector3 max, out float radius)
        {
            radius = 0;
            Box(transform, center, size, out min, out max);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void Shape(out Vector3 min, out Vector3 max, out float r)
        {
            min = max = transform.TransformPoint(center);
            r = radius * MaxScale(transform);
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        [NonSerialized] bool sleeping;

        /// <summary>
        /// Nothing in this stub sets sleeping to true, so IsSleeping always returns false, whereas
        /// Unity puts a resting body to sleep.
        /// </summary>
        public bool IsSleeping() { return sleeping; }
        public void WakeUp() { sleeping = false; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        // The project's layer collision matrix, as pairs of layers that never touch: HeroAttack and
        // Hero (a hero's attack sees no heroes), EnemyAttack and Enemy.
        static readonly int[] ignoredLayers = { 15, 9, 16, 11 };

        static bool Ignored(int a, int b)
        {
            for (int k = 0; k < ignoredLayers.Length; k += 2)
                if (ignoredLayers[k] == a && ignoredLayers[k + 1] == b || ignoredLayers[k] == b && ignoredLayers[k + 1] == a) return true;
            return false;
        }

        internal static void Reset() { touching.Clear(); }

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.ActiveObjects())
                foreach (Component c in go.components)
                    if (c is Collider && ((Collider)c).enabled) list.Add((Collider)c);
            return list;
        }

        struct Shape
        {
            public Vector3 min, max;
            public float radius;
        }

        static Shape ShapeOf(Collider c)
        {
            Shape sh;
            c.Shape(out sh.min, out sh.max, out sh.radius);
            return sh;
        }

        static bool Overlap(Shape a, Shape b)
        {
            if (a.radius > 0 && b.radius > 0) return (a.min - b.min).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            if (a.radius > 0) return SphereBox(a.min, a.radius, b.min, b.max);
            if (b.radius > 0) return SphereBox(b.min, b.radius, a.min, a.max);
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
        }

        static bool SphereBox(Vector3 c, float r, Vector3 min, Vector3 max)
        {
            Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
            return (p - c).sqrMagnitude <= r * r;
        }

        static void Notify(Collider self, Collider other, string message)
        {
            Messages.Send(self.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
                Messages.Send(rb.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Finds trigger overlaps and sends OnTriggerEnter and OnTriggerExit to both sides (the game has no OnTriggerStay).</summary>
        internal static void Step()
        {
            List<Collider> all = Live();
            Shape[] shapes = all.Select(ShapeOf).ToArray();
            // As in Unity, a pair sends trigger messages only when one side has a Rigidbody, and
            // colliders of one Rigidbody never touch each other.
            Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            int[] withBody = Enumerable.Range(0, all.Count).Where(k => bodies[k] != null).ToArray();
            var now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                // Only pairs with at least one trigger are checked, so this stub sends no
                // OnCollisionEnter or other collision messages between solid colliders, which
                // Unity does send.
                if (!all[i].isTrigger) continue;
                foreach (int j in bodies[i] == null ? withBody : Enumerable.Range(0, all.Count))
                {
                    if (i == j || all[j].isTrigger && all[j].id < all[i].id || bodies[i] != null && bodies[i] == bodies[j] || Ignored(all[i].gameObject.layer, all[j].gameObject.layer)) continue;
                    if (Overlap(shapes[i], shapes[j])) now.Add(Tuple.Create(all[i], all[j]));
                }
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                touching.Remove(pair);
                if (!pair.Item1.Live || !pair.Item2.Live) continue;
                Notify(pair.Item1, pair.Item2, "OnTriggerExit");
                Notify(pair.Item2, pair.Item1, "OnTriggerExit");
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                touching.Add(pair);
                if (!pair.Item1.Live || !pair.Item2.Live) continue;
                Notify(pair.Item1, pair.Item2, "OnTriggerEnter");
                Notify(pair.Item2, pair.Item1, "OnTriggerEnter");
            }
        }

        internal static float RayBox(Ray ray, Vector3 min, Vector3 max)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < min[i] || o > max[i]) return -1;
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            // A ray whose origin is inside a box hits it at distance 0, and inside a sphere it
            // hits at the exit point RaySphere finds; Unity's raycasts skip colliders that contain
            // the origin.
            if (tmax < Math.Max(tmin, 0)) return -1;
            return Math.Max(tmin, 0);
        }

        internal static float RaySphere(Ray ray, Vector3 c, float r)
        {
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0) t = -b + (float)Math.Sqrt(disc);
            return t < 0 ? -1 : t;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Live())
            {
                RaycastHit h;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out h, distance)) hits.Add(h);
            }
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] all = RaycastAll(ray, distance, layerMask);
            hit = all.OrderBy(h => h.distance).FirstOrDefault();
            return all.Length > 0;
        }

        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(start, end - start), out hit, (end - start).magnitude, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask);
        }
    }
}
