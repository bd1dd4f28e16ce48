// Stand-in for Unity's 3D physics (Collider, BoxCollider, SphereCollider, Rigidbody, Collision, LayerMask, Physics): axis-aligned boxes and spheres moved at each fixed step, with trigger/collision messages, layers, Raycast and SphereCast.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's 3D physics with axis-aligned shapes. Each fixed step gathers the live box
    /// and sphere colliders and moves every awake non-kinematic body in sub-steps. It pushes each
    /// body out of solid overlaps and queues enter and stay events, which are sent as messages only
    /// after all bodies have moved. Shared static state holds the per-layer ignore table, the set
    /// of touching collider pairs and the name-to-layer table. Raycast and SphereCast test the same
    /// gathered shapes and keep the nearest hit within the given distance.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public sealed class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        private bool m_Sleeping;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; m_Sleeping = false; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Read-only in this stub; Unity's Rigidbody.position also has a setter.
        /// </summary>
        public Vector3 position
        {
            get { return transform.position; }
        }

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Only stored, as are maxAngularVelocity and collisionDetectionMode: the step never
        /// rotates a body, unlike Unity, which integrates angular velocity.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        internal bool sleeping
        {
            get { return m_Sleeping; }
        }

        internal Vector3 rawVelocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public void Sleep()
        {
            m_Sleeping = true;
            m_Velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
        }
    }

    public struct ContactPoint
    {
        private Vector3 m_Point;

        internal ContactPoint(Vector3 point)
        {
            m_Point = point;
        }

        public Vector3 point
        {
            get { return m_Point; }
        }
    }

    public class Collision
    {
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();

        static LayerMask()
        {
            BuiltIns();
        }

        // Unity's built-in layers; any other name takes the next free user layer (8..31) on first use.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
            {
                return -1;
            }
            int layer;
            if (s_Layers.TryGetValue(layerName, out layer))
            {
                return layer;
            }
            // Unity instead returns -1 for any name not defined in the project's layer settings;
            // here a new name takes the number after the highest in use, starting at 8.
            int next = 8;
            foreach (int used in s_Layers.Values)
            {
                if (used >= next)
                {
                    next = used + 1;
                }
            }
            if (next > 31)
            {
                return -1;
            }
            s_Layers[layerName] = next;
            return next;
        }

        internal static void ResetLayers()
        {
            BuiltIns();
            Physics.ResetIgnoredLayers();
        }

        private static void BuiltIns()
        {
            s_Layers.Clear();
            s_Layers["Default"] = 0;
            s_Layers["TransparentFX"] = 1;
            s_Layers["Ignore Raycast"] = 2;
            s_Layers["Water"] = 4;
            s_Layers["UI"] = 5;
        }
    }

    public class Physics
    {
        private const float Skin = 0.01f;
        private const float TouchTolerance = 1e-5f;
        private const int IgnoreRaycastLayer = 2;

        private static readonly bool[,] s_Ignored = new bool[32, 32];
        private static readonly HashSet<Pair> s_Touching = new HashSet<Pair>(new PairComparer());

        /// <summary>
        /// Get-only in this stub; Unity lets Physics.gravity be set.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                return;
            }
            s_Ignored[layer1, layer2] = ignore;
            s_Ignored[layer2, layer1] = ignore;
        }

        internal static void ResetIgnoredLayers()
        {
            System.Array.Clear(s_Ignored, 0, s_Ignored.Length);
            s_Touching.Clear();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 o = ray.origin;
            Vector3 d = ray.direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Entry e in Gather().Values)
            {
                if (!CastLayer(e.col, layerMask))
                {
                    continue;
                }
                float t;
                Vector3 n;
                if (!RayShape(o, d, e.shape, out t, out n) || t > best)
                {
                    continue;
                }
                best = t;
                found = true;
                hitInfo = new RaycastHit { point = o + d * t, normal = n, distance = t };
            }
            return found;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Entry e in Gather().Values)
            {
                if (!CastLayer(e.col, layerMask))
                {
                    continue;
                }
                float t;
                Vector3 n;
                Vector3 p;
                if (!SweepSphere(origin, radius, d, best, e.shape, out t, out n, out p) || t > best)
                {
                    continue;
                }
                best = t;
                found = true;
                hitInfo = new RaycastHit { point = p, normal = n, distance = t };
            }
            return found;
        }

        // One fixed step: gravity, moves in sub-steps, new overlaps (enter, and stay for the touch itself), push-out and bounce, then touching pairs (stay).
        internal static void Step(float dt)
        {
            Dictionary<Collider, Entry> entries = Gather();
            List<Entry> all = new List<Entry>(entries.Values);
            List<Pending> events = new List<Pending>();
            HashSet<Pair> entered = new HashSet<Pair>(new PairComparer());

            foreach (Object obj in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                Rigidbody body = obj as Rigidbody;
                if (body == null || body.isKinematic || body.sleeping)
                {
                    continue;
                }
                if (body.useGravity)
                {
                    body.rawVelocity = body.rawVelocity + gravity * dt;
                }
                body.rawVelocity = Free(body, body.rawVelocity);
                List<Entry> own = new List<Entry>();
                foreach (Entry e in all)
                {
                    if (ReferenceEquals(e.body, body))
                    {
                        own.Add(e);
                    }
                }
                Transform bt = body.transform;
                if (own.Count == 0)
                {
                    bt.position = bt.position + body.rawVelocity * dt;
                    continue;
                }
                float minSize = float.MaxValue;
                foreach (Entry e in own)
                {
                    minSize = System.MathF.Min(minSize, e.shape.MinSize());
                }
                float maxMove = System.MathF.Max(minSize * 0.5f, 1e-4f);
                float travel = body.rawVelocity.magnitude * dt;
                int count = (int)System.MathF.Ceiling(travel / maxMove);
                count = System.Math.Clamp(count, 1, 4096);
                float h = dt / count;
                for (int i = 0; i < count; i++)
                {
                    bt.position = bt.position + body.rawVelocity * h;
                    Refresh(own);
                    Contacts(body, own, all, events, entered);
                }
            }

            foreach (Pair pair in new List<Pair>(s_Touching))
            {
                Entry a;
                Entry b;
                if (!entries.TryGetValue(pair.a, out a) || !entries.TryGetValue(pair.b, out b) || ReferenceEquals(a.body, b.body) && a.body != null || Ignored(a.col, b.col))
                {
                    s_Touching.Remove(pair);
                    continue;
                }
                Refresh(a);
                Refresh(b);
                Vector3 n;
                Vector3 p;
                float pen = Penetration(a.shape, b.shape, out n, out p);
                if (pen < -Skin)
                {
                    s_Touching.Remove(pair);
                    continue;
                }
                if (entered.Contains(pair) || a.col.isTrigger || b.col.isTrigger)
                {
                    continue;
                }
                events.Add(new Pending { stay = true, a = a, b = b, point = p, va = Velocity(a.body), vb = Velocity(b.body) });
            }

            foreach (Pending ev in events)
            {
                Dispatch(ev);
            }
        }

        private static void Contacts(Rigidbody body, List<Entry> own, List<Entry> all, List<Pending> events, HashSet<Pair> entered)
        {
            foreach (Entry s in own)
            {
                foreach (Entry o in all)
                {
                    if (ReferenceEquals(o.body, body) || Ignored(s.col, o.col))
                    {
                        continue;
                    }
                    Vector3 n;
                    Vector3 p;
                    float pen = Penetration(s.shape, o.shape, out n, out p);
                    if (pen < -TouchTolerance)
                    {
                        continue;
                    }
                    bool trigger = s.col.isTrigger || o.col.isTrigger;
                    Pair key = new Pair(s.col, o.col);
                    if (!s_Touching.Contains(key))
                    {
                        s_Touching.Add(key);
                        entered.Add(key);
                        events.Add(new Pending { trigger = trigger, a = s, b = o, point = p, va = Velocity(s.body), vb = Velocity(o.body) });
                        if (!trigger)
                        {
                            events.Add(new Pending { stay = true, a = s, b = o, point = p, va = Velocity(s.body), vb = Velocity(o.body) });
                        }
                    }
                    if (trigger)
                    {
                        continue;
                    }
                    if (pen > 0f)
                    {
                        Transform bt = body.transform;
                        bt.position = bt.position + Free(body, n * pen);
                        Refresh(own);
                    }
                    Vector3 v = body.rawVelocity;
                    float into = Vector3.Dot(v, n);
                    if (into < 0f)
                    {
                        // The velocity is mirrored about the contact normal, a fully elastic
                        // bounce; with Unity's default material, which has no bounciness, the part
                        // along the normal would be removed instead.
                        body.rawVelocity = Free(body, v - n * (2f * into));
                    }
                }
            }
        }

        private static void Dispatch(Pending ev)
        {
            // Triggers get only OnTriggerEnter, and no exit message of any kind is ever sent;
            // Unity also sends OnTriggerStay, OnTriggerExit and OnCollisionExit.
            if (ev.trigger)
            {
                Send(ev.a, "OnTriggerEnter", ev.b.col);
                Send(ev.b, "OnTriggerEnter", ev.a.col);
                return;
            }
            string message = ev.stay ? "OnCollisionStay" : "OnCollisionEnter";
            Send(ev.a, message, MakeCollision(ev.b, ev.point, ev.vb - ev.va));
            Send(ev.b, message, MakeCollision(ev.a, ev.point, ev.va - ev.vb));
        }

        private static Collision MakeCollision(Entry other, Vector3 point, Vector3 relative)
        {
            Collision c = new Collision();
            c.contacts = new ContactPoint[] { new ContactPoint(point) };
            c.rigidbody = other.body;
            c.gameObject = other.body != null ? other.body.gameObject : other.col.gameObject;
            c.relativeVelocity = relative;
            return c;
        }

        // Messages go to the collider's object and, if another, to the object of the body it belongs to.
        private static void Send(Entry receiver, string message, object arg)
        {
            if (receiver.col == null)
            {
                return;
            }
            GameObject go = receiver.col.gameObject;
            if (go != null)
            {
                Host.SendMessage(go, message, arg);
            }
            if (receiver.body != null)
            {
                GameObject bodyGo = receiver.body.gameObject;
                if (bodyGo != null && !ReferenceEquals(bodyGo, go))
                {
                    Host.SendMessage(bodyGo, message, arg);
                }
            }
        }

        // Drops the parts of a move on the axes the body's constraints freeze.
        private static Vector3 Free(Rigidbody body, Vector3 v)
        {
            RigidbodyConstraints c = body.constraints;
            return new Vector3(
                (c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x,
                (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y,
                (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
        }

        private static Vector3 Velocity(Rigidbody body)
        {
            return body != null ? body.rawVelocity : Vector3.zero;
        }

        private static bool Ignored(Collider a, Collider b)
        {
            int la = a.gameObject.layer;
            int lb = b.gameObject.layer;
            if (la < 0 || la > 31 || lb < 0 || lb > 31)
            {
                return false;
            }
            return s_Ignored[la, lb];
        }

        private static bool CastLayer(Collider col, int layerMask)
        {
            int layer = col.gameObject.layer;
            // Layer 2 is skipped whatever the mask holds; in Unity an explicit mask that includes
            // it still hits that layer.
            if (layer < 0 || layer > 31 || layer == IgnoreRaycastLayer)
            {
                return false;
            }
            return (layerMask & (1 << layer)) != 0;
        }

        // Live, enabled colliders of active objects, each with the body it belongs to and its world shape.
        private static Dictionary<Collider, Entry> Gather()
        {
            Dictionary<Collider, Entry> result = new Dictionary<Collider, Entry>(ReferenceEqualityComparer.Instance);
            foreach (Object obj in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider col = obj as Collider;
                if (col == null || !(col is BoxCollider || col is SphereCollider))
                {
                    continue;
                }
                GameObject go = col.gameObject;
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                Entry e = new Entry { col = col, body = AttachedBody(col) };
                Refresh(e);
                result[col] = e;
            }
            return result;
        }

        private static Rigidbody AttachedBody(Collider col)
        {
            for (Transform t = col.transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    return rb;
                }
            }
            return null;
        }

        private static void Refresh(List<Entry> entries)
        {
            foreach (Entry e in entries)
            {
                Refresh(e);
            }
        }

        /// <summary>
        /// Boxes stay axis-aligned, and the centre offset is not turned either: the transform's
        /// rotation is ignored, unlike Unity, which turns box colliders with their object.
        /// </summary>
        private static void Refresh(Entry e)
        {
            Transform t = e.col.transform;
            Vector3 scale = t.localScale;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                scale = Mul(scale, p.localScale);
            }
            Shape s = new Shape();
            s.c = t.position + Mul(e.col.center, scale);
            SphereCollider sphere = e.col as SphereCollider;
            if (sphere != null)
            {
                s.sphere = true;
                s.r = sphere.radius * System.MathF.Max(System.MathF.Abs(scale.x), System.MathF.Max(System.MathF.Abs(scale.y), System.MathF.Abs(scale.z)));
            }
            else
            {
                Vector3 size = Mul(((BoxCollider)e.col).size, scale);
                s.h = new Vector3(System.MathF.Abs(size.x) * 0.5f, System.MathF.Abs(size.y) * 0.5f, System.MathF.Abs(size.z) * 0.5f);
            }
            e.shape = s;
        }

        private static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
        }

        private static Vector3 Axis(int axis, float sign)
        {
            return new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
        }

        private static Vector3 ClosestOnBox(Vector3 p, Shape box)
        {
            return new Vector3(
                System.Math.Clamp(p.x, box.c.x - box.h.x, box.c.x + box.h.x),
                System.Math.Clamp(p.y, box.c.y - box.h.y, box.c.y + box.h.y),
                System.Math.Clamp(p.z, box.c.z - box.h.z, box.c.z + box.h.z));
        }

        // Signed overlap depth of s into o (negative: the gap between them), the normal from o toward s and a contact point.
        private static float Penetration(Shape s, Shape o, out Vector3 normal, out Vector3 point)
        {
            if (s.sphere && o.sphere)
            {
                Vector3 d = s.c - o.c;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : Vector3.up;
                point = o.c + normal * o.r;
                return s.r + o.r - dist;
            }
            if (s.sphere)
            {
                return SphereBox(s, o, out normal, out point);
            }
            if (o.sphere)
            {
                float pen = SphereBox(o, s, out normal, out point);
                normal = -normal;
                point = ClosestOnBox(o.c, s);
                return pen;
            }
            float best = float.MaxValue;
            int bestAxis = 0;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Get(s.h, i) + Get(o.h, i) - System.MathF.Abs(Get(s.c, i) - Get(o.c, i));
                if (overlap < best)
                {
                    best = overlap;
                    bestAxis = i;
                }
            }
            float sign = Get(s.c, bestAxis) - Get(o.c, bestAxis) >= 0f ? 1f : -1f;
            normal = Axis(bestAxis, sign);
            float[] mid = new float[3];
            for (int i = 0; i < 3; i++)
            {
                float lo = System.MathF.Max(Get(s.c, i) - Get(s.h, i), Get(o.c, i) - Get(o.h, i));
                float hi = System.MathF.Min(Get(s.c, i) + Get(s.h, i), Get(o.c, i) + Get(o.h, i));
                mid[i] = (lo + hi) * 0.5f;
            }
            mid[bestAxis] = Get(o.c, bestAxis) + sign * Get(o.h, bestAxis);
            point = new Vector3(mid[0], mid[1], mid[2]);
            return best;
        }

        // Sphere s against box o: depth, normal from the box toward the sphere, point on the box.
        private static float SphereBox(Shape s, Shape o, out Vector3 normal, out Vector3 point)
        {
            Vector3 p = ClosestOnBox(s.c, o);
            Vector3 d = s.c - p;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = d / dist;
                point = p;
                return s.r - dist;
            }
            float best = float.MaxValue;
            int axis = 0;
            float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float up = Get(o.c, i) + Get(o.h, i) - Get(s.c, i);
                float down = Get(s.c, i) - (Get(o.c, i) - Get(o.h, i));
                if (up < best)
                {
                    best = up;
                    axis = i;
                    sign = 1f;
                }
                if (down < best)
                {
                    best = down;
                    axis = i;
                    sign = -1f;
                }
            }
            normal = Axis(axis, sign);
            point = s.c + normal * best;
            return s.r + best;
        }

        // Ray (unit direction) against a shape, from outside only: entry distance and surface normal.
        private static bool RayShape(Vector3 o, Vector3 d, Shape s, out float t, out Vector3 normal)
        {
            normal = Vector3.zero;
            t = 0f;
            if (s.sphere)
            {
                if (!RaySphere(o, d, s.c, s.r, out t))
                {
                    return false;
                }
                normal = (o + d * t - s.c).normalized;
                return true;
            }
            float exit;
            int axis;
            if (!RayBox(o, d, s.c, s.h, out t, out exit, out axis) || t < 0f)
            {
                return false;
            }
            normal = Axis(axis, Get(d, axis) > 0f ? -1f : 1f);
            return true;
        }

        private static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f)
            {
                return false;
            }
            float b = Vector3.Dot(m, d);
            if (b > 0f)
            {
                return false;
            }
            float disc = b * b - cc;
            if (disc < 0f)
            {
                return false;
            }
            t = -b - System.MathF.Sqrt(disc);
            return true;
        }

        // Slab test: entry and exit distances along the ray and the axis of the entry face.
        private static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Vector3 h, out float enter, out float exit, out int axis)
        {
            enter = float.MinValue;
            exit = float.MaxValue;
            axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i);
                float di = Get(d, i);
                float lo = Get(c, i) - Get(h, i);
                float hi = Get(c, i) + Get(h, i);
                if (System.MathF.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oi) / di;
                float t2 = (hi - oi) / di;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = System.MathF.Min(exit, t2);
                if (enter > exit)
                {
                    return false;
                }
            }
            return exit >= 0f;
        }

        // A sphere of radius r swept from o along unit d: first touch of the shape (not one it starts in).
        private static bool SweepSphere(Vector3 o, float r, Vector3 d, float maxDistance, Shape s, out float t, out Vector3 normal, out Vector3 point)
        {
            normal = Vector3.zero;
            point = Vector3.zero;
            if (s.sphere)
            {
                if (!RaySphere(o, d, s.c, s.r + r, out t))
                {
                    return false;
                }
                normal = (o + d * t - s.c).normalized;
                point = s.c + normal * s.r;
                return true;
            }
            t = 0f;
            if ((o - ClosestOnBox(o, s)).magnitude <= r)
            {
                return false;
            }
            Vector3 grown = new Vector3(s.h.x + r, s.h.y + r, s.h.z + r);
            float enter;
            float exit;
            int axis;
            if (!RayBox(o, d, s.c, grown, out enter, out exit, out axis))
            {
                return false;
            }
            t = System.MathF.Max(enter, 0f);
            float limit = System.MathF.Min(exit, maxDistance);
            for (int i = 0; i < 100 && t <= limit; i++)
            {
                Vector3 at = o + d * t;
                Vector3 q = ClosestOnBox(at, s);
                float gap = (at - q).magnitude - r;
                if (gap < 1e-4f)
                {
                    normal = (at - q).normalized;
                    point = q;
                    return true;
                }
                t += gap;
            }
            return false;
        }

        private struct Shape
        {
            public bool sphere;
            public Vector3 c;
            public Vector3 h;
            public float r;

            public float MinSize()
            {
                if (sphere)
                {
                    return 2f * r;
                }
                return 2f * System.MathF.Min(h.x, System.MathF.Min(h.y, h.z));
            }
        }

        private sealed class Entry
        {
            public Collider col;
            public Rigidbody body;
            public Shape shape;
        }

        private sealed class Pending
        {
            public bool trigger;
            public bool stay;
            public Entry a;
            public Entry b;
            public Vector3 point;
            public Vector3 va;
            public Vector3 vb;
        }

        private struct Pair
        {
            public Collider a;
            public Collider b;

            public Pair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }
        }

        private sealed class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y)
            {
                return ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b) || ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a);
            }

            public int GetHashCode(Pair p)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.a) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.b);
            }
        }
    }
}
