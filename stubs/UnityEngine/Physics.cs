// Stand-in for Unity's physics: colliders as oriented boxes, rigidbodies with gravity and landing, contacts, ray casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;

        // The Rigidbody on this object or the nearest parent: colliders of child objects belong to it.
        internal Rigidbody Body()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var rb = t.GetComponent<Rigidbody>();
                if (rb != null) return rb;
            }
            return null;
        }

        internal Box WorldBox()
        {
            Matrix4x4 m = Physics.WorldMatrix(transform);
            Vector3 s = LocalSize * 0.5f;
            return new Box(m.MultiplyPoint3x4(LocalCenter), m.MultiplyVector(new Vector3(s.x, 0, 0)),
                m.MultiplyVector(new Vector3(0, s.y, 0)), m.MultiplyVector(new Vector3(0, 0, s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal int direction = 1;
        internal override Vector3 LocalCenter => center;

        // The capsule's bounding box: its height along `direction` (never below the diameter), the diameter across.
        internal override Vector3 LocalSize
        {
            get
            {
                // Unity collides and casts rays against the rounded capsule itself, so the corners
                // of this box touch and block where a real capsule would not.
                float d = 2 * radius, h = Math.Max(height, d);
                return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
            }
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public RigidbodyConstraints constraints;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Collider thisCollider { get; internal set; }
    }

    public class Collision
    {
        internal Collision() { }
        public GameObject gameObject { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
    }

    // An oriented box: centre, three half-axis vectors and the half-size of its axis-aligned bounds, in world space.
    internal struct Box
    {
        internal Vector3 c, e;
        internal Vector3[] a;

        internal Box(Vector3 c, Vector3 ax, Vector3 ay, Vector3 az)
        {
            this.c = c;
            a = new[] { ax, ay, az };
            e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }

        internal float Radius(Vector3 axis) =>
            Math.Abs(Vector3.Dot(a[0], axis)) + Math.Abs(Vector3.Dot(a[1], axis)) + Math.Abs(Vector3.Dot(a[2], axis));

        internal float Bottom => c.y - e.y;
        internal float Top => c.y + e.y;

        internal Vector3 Closest(Vector3 p)
        {
            Vector3 q = c, d = p - c;
            foreach (Vector3 ai in a)
            {
                float l = Vector3.Dot(ai, ai);
                if (l > 1e-12f) q += ai * Mathf.Clamp(Vector3.Dot(d, ai) / l, -1f, 1f);
            }
            return q;
        }

        // Separating-axis test; boxes closer than `slack` still count (a resting body touches its ground).
        internal bool Overlaps(Box o, float slack = 1e-3f)
        {
            Vector3 d = o.c - c;
            if (Math.Abs(d.x) > e.x + o.e.x + slack || Math.Abs(d.y) > e.y + o.e.y + slack || Math.Abs(d.z) > e.z + o.e.z + slack)
                return false;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? a[i] : i < 6 ? o.a[i - 3] : Vector3.Cross(a[(i - 6) / 3], o.a[(i - 6) % 3]);
                float len = axis.magnitude;
                if (len < 1e-6f) continue;
                axis = axis / len;
                if (Math.Abs(Vector3.Dot(d, axis)) > Radius(axis) + o.Radius(axis) + slack) return false;
            }
            return true;
        }

        // Slab test: distance along the unit direction to the box, or -1 if missed or started inside.
        internal float Ray(Vector3 origin, Vector3 dir)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            foreach (Vector3 ai in a)
            {
                float e = ai.magnitude;
                if (e < 1e-9f) return -1;
                Vector3 u = ai / e;
                float o = Vector3.Dot(origin - c, u), dd = Vector3.Dot(dir, u);
                if (Math.Abs(dd) < 1e-9f)
                {
                    if (Math.Abs(o) > e) return -1;
                    continue;
                }
                float t1 = (-e - o) / dd, t2 = (e - o) / dd;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            return tmin <= tmax && tmin >= -1e-4f ? Math.Max(tmin, 0f) : -1;
        }
    }

    public static class Physics
    {
        const float Gravity = -9.81f, StepUp = 0.02f;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // World matrices, cached while one step computes its boxes (parents are shared by many colliders).
        static Dictionary<Transform, Matrix4x4> matrices;

        internal static Matrix4x4 WorldMatrix(Transform t)
        {
            if (matrices != null && matrices.TryGetValue(t, out Matrix4x4 m)) return m;
            m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);
            if (t.parent != null) m = Affine(WorldMatrix(t.parent), m);
            if (matrices != null) matrices[t] = m;
            return m;
        }

        // a * b for affine matrices (bottom row 0 0 0 1), written out for speed.
        static Matrix4x4 Affine(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4
        {
            m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20, m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21,
            m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22, m03 = a.m00 * b.m03 + a.m01 * b.m13 + a.m02 * b.m23 + a.m03,
            m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20, m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21,
            m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22, m13 = a.m10 * b.m03 + a.m11 * b.m13 + a.m12 * b.m23 + a.m13,
            m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20, m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21,
            m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22, m23 = a.m20 * b.m03 + a.m21 * b.m13 + a.m22 * b.m23 + a.m23,
            m33 = 1,
        };

        static bool InPlay(Collider c, out Rigidbody body)
        {
            body = c.Body();
            return c.enabled && (body == null || body.detectCollisions);
        }

        // Called by the engine each frame before Update: moves the bodies, then sends the contacts that began.
        internal static void Simulate(float dt)
        {
            // Unity runs its physics step in the fixed-timestep loop, zero or more times per
            // frame. Here it runs once per frame with that frame's delta. Only the enter messages
            // are ever sent: OnCollisionStay, OnCollisionExit, OnTriggerStay and OnTriggerExit
            // never come, unlike in Unity.
            var colliders = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (Collider c in Host.Active<Collider>())
                if (InPlay(c, out Rigidbody b)) { colliders.Add(c); bodies.Add(b); }
            var boxes = new Box[colliders.Count];
            matrices = new Dictionary<Transform, Matrix4x4>();
            for (int i = 0; i < colliders.Count; i++) boxes[i] = colliders[i].WorldBox();
            matrices = null;

            foreach (Rigidbody rb in Host.Active<Rigidbody>()) Move(rb, dt, colliders, bodies, boxes);

            var now = new HashSet<(Collider, Collider)>();
            var enters = new List<(int, int)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (j == i || bodies[j] == bodies[i] || (bodies[j] != null && j < i) || !boxes[i].Overlaps(boxes[j])) continue;
                    var pair = (colliders[i], colliders[j]);
                    now.Add(pair);
                    if (!touching.Contains(pair) && !touching.Contains((colliders[j], colliders[i]))) enters.Add((i, j));
                }
            }
            touching = now;
            foreach (var (i, j) in enters)
            {
                Collider a = colliders[i], b = colliders[j];
                if (a == null || b == null) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    SendTo(a, "OnTriggerEnter", b);
                    SendTo(b, "OnTriggerEnter", a);
                }
                else
                {
                    SendTo(a, "OnCollisionEnter", Hit(a, b, boxes[j].Closest(boxes[i].c)));
                    SendTo(b, "OnCollisionEnter", Hit(b, a, boxes[i].Closest(boxes[j].c)));
                }
            }
        }

        static Collision Hit(Collider self, Collider other, Vector3 point)
        {
            Rigidbody body = other.Body();
            return new Collision
            {
                gameObject = body != null ? body.gameObject : other.gameObject,
                contacts = new[] { new ContactPoint { point = point, thisCollider = self } },
            };
        }

        // The message goes to the collider's object and, for a child of a compound body, to the body's object too.
        static void SendTo(Collider c, string message, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            c.gameObject.Send(message, arg);
            Rigidbody body = c.Body();
            if (body != null && body.gameObject != c.gameObject) body.gameObject.Send(message, arg);
        }

        static void Shift(Rigidbody rb, Vector3 by, List<Rigidbody> bodies, Box[] boxes)
        {
            rb.transform.position += by;
            for (int i = 0; i < boxes.Length; i++) if (bodies[i] == rb) boxes[i].c += by;
        }

        // Gravity and velocity move the body (frozen axes stay); falling onto a non-trigger collider lands on its top.
        static void Move(Rigidbody rb, float dt, List<Collider> colliders, List<Rigidbody> bodies, Box[] boxes)
        {
            // Unlike Unity, nothing pushes a body out of another sideways or from below, and
            // bodies never rotate, bounce or slow from drag. The only response to a contact is a
            // falling step that lands on a top.
            Vector3 v = rb.velocity;
            if (rb.useGravity) v.y += Gravity * dt;
            RigidbodyConstraints k = rb.constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            Vector3 step = v * dt;
            if (step != Vector3.zero) Shift(rb, step, bodies, boxes);

            if (step.y < 0 && rb.detectCollisions)
            {
                float lift = float.NegativeInfinity;
                for (int i = 0; i < boxes.Length; i++)
                {
                    if (bodies[i] != rb || colliders[i].isTrigger) continue;
                    float bottom = boxes[i].Bottom;
                    for (int j = 0; j < boxes.Length; j++)
                    {
                        if (bodies[j] == rb || colliders[j].isTrigger) continue;
                        float top = boxes[j].Top;
                        // Only a top that was at or below the body's bottom before this step holds it up.
                        if (top < bottom - 1e-5f || top > bottom - step.y + StepUp || top - bottom <= lift) continue;
                        Box moved = boxes[i];
                        moved.c.y += top - bottom;
                        if (moved.Overlaps(boxes[j])) lift = top - bottom;
                    }
                }
                if (lift > float.NegativeInfinity)
                {
                    if (lift > 0) Shift(rb, new Vector3(0, lift, 0), bodies, boxes);
                    v.y = 0;
                }
            }
            rb.velocity = v;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            return Raycast(origin, direction, out RaycastHit _, distance, layerMask);
        }

        // Enabled non-trigger colliders on the mask's layers; the nearest hit wins.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = float.PositiveInfinity;
            foreach (Collider c in Host.Active<Collider>())
            {
                // Trigger colliders are skipped here. Unity's ray casts hit triggers unless the
                // queriesHitTriggers setting is turned off, and it is on by default.
                if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.WorldBox().Ray(origin, dir);
                if (t < 0 || t > distance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { point = origin + dir * t };
            }
            return best <= distance;
        }
    }
}
