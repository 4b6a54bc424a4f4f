// Stand-in for the Unity engine: colliders, Rigidbody and geometric physics queries. Nothing is simulated:
// rays, sphere overlaps and trigger overlaps are answered from the colliders' shapes (boxes axis-aligned).
// Each shape is a convex core (point, segment or box) grown by a radius.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        internal bool IsLive
        {
            get { return enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal abstract Vector3 CoreCenter { get; }
        internal abstract float Radius { get; }
        internal abstract float BoundingRadius { get; }
        internal abstract Vector3 CoreClosest(Vector3 p);

        internal float Distance(Vector3 p)
        {
            return (p - CoreClosest(p)).magnitude - Radius;
        }

        internal static float MaxAbs(Vector3 s)
        {
            return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3 pa = a.CoreCenter, pb = b.CoreClosest(pa);
            for (int i = 0; i < 30; i++)
            {
                pa = a.CoreClosest(pb);
                pb = b.CoreClosest(pa);
            }
            return (pa - pb).magnitude <= a.Radius + b.Radius + 1e-4f;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = ray.direction.normalized;
            float t;
            if (!IsLive || dir == Vector3.zero || !Physics.RayHits(this, ray.origin, dir, maxDistance, out t)) return false;
            Vector3 p = ray.origin + dir * t;
            hitInfo = new RaycastHit { point = p, distance = t, collider = this, normal = Normal(p) };
            return true;
        }

        internal virtual Vector3 Normal(Vector3 point)
        {
            return (point - CoreClosest(point)).normalized;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 CoreCenter { get { return transform.TransformPoint(center); } }
        internal override float Radius { get { return radius * MaxAbs(transform.lossyScale); } }
        internal override float BoundingRadius { get { return Radius; } }

        internal override Vector3 CoreClosest(Vector3 p)
        {
            return CoreCenter;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        float HalfSegment
        {
            get { return Math.Max(0f, height * Math.Abs(transform.lossyScale.y) / 2f - Radius); }
        }

        internal override Vector3 CoreCenter { get { return transform.TransformPoint(center); } }

        internal override float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                s.y = 0;
                return radius * MaxAbs(s);
            }
        }

        internal override float BoundingRadius { get { return HalfSegment + Radius; } }

        internal override Vector3 CoreClosest(Vector3 p)
        {
            // The segment always runs along the local Y axis. Unity's CapsuleCollider can also lie
            // along X or Z through its direction property, which this stub lacks.
            Vector3 c = CoreCenter, axis = transform.rotation * Vector3.up;
            float h = HalfSegment;
            return c + axis * Mathf.Clamp(Vector3.Dot(p - c, axis), -h, h);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 Extents
        {
            get
            {
                Vector3 e = Vector3.Scale(transform.lossyScale, size) / 2f;
                return new Vector3(Math.Abs(e.x), Math.Abs(e.y), Math.Abs(e.z));
            }
        }

        internal override Vector3 CoreCenter { get { return transform.TransformPoint(center); } }
        internal override float Radius { get { return 0f; } }
        internal override float BoundingRadius { get { return Extents.magnitude; } }

        internal override Vector3 CoreClosest(Vector3 p)
        {
            Vector3 c = CoreCenter, e = Extents;
            return new Vector3(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y), Mathf.Clamp(p.z, c.z - e.z, c.z + e.z));
        }

        internal override Vector3 Normal(Vector3 point)
        {
            Vector3 d = point - CoreCenter, e = Extents;
            float nx = e.x > 0 ? Math.Abs(d.x) / e.x : 0, ny = e.y > 0 ? Math.Abs(d.y) / e.y : 0, nz = e.z > 0 ? Math.Abs(d.z) / e.z : 0;
            if (nx >= ny && nx >= nz) return new Vector3(Math.Sign(d.x), 0, 0);
            if (ny >= nz) return new Vector3(0, Math.Sign(d.y), 0);
            return new Vector3(0, 0, Math.Sign(d.z));
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public float drag { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once, whereas Unity applies MovePosition during the next
            // physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force)
        {
            // Mass plays no part: the force acts as an acceleration over one fixed step. Unity's
            // default force mode also divides by the body's mass.
            velocity += force * Time.fixedDeltaTime;
        }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            // The direction is kept as given, unlike Unity's Ray, which stores it normalized.
            // Collider.Raycast normalizes it before use, but code reading direction sees the raw
            // value, such as the unnormalized direction from ScreenPointToRay.
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider == null ? null : collider.attachedRigidbody; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        internal static IEnumerable<Collider> LiveColliders(int layerMask)
        {
            foreach (GameObject go in EngineDriver.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.IsLive) yield return c;
                }
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in LiveColliders(layerMask))
            {
                RaycastHit hit;
                if (!c.Raycast(new Ray(origin, direction), out hit, maxDistance)) continue;
                if (found && hit.distance >= hitInfo.distance) continue;
                hitInfo = hit;
                found = true;
            }
            return found;
        }

        // The distance to a convex shape along a ray is convex: a ternary search finds its lowest point,
        // then a bisection finds where the ray first reaches the surface.
        internal static bool RayHits(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out float t)
        {
            t = 0;
            if (c.Distance(origin) <= 0f) return false;
            Vector3 center = c.CoreCenter;
            float along = Vector3.Dot(center - origin, dir);
            if ((origin + dir * along - center).magnitude > c.BoundingRadius + 1e-3f) return false;
            float lo = 0, hi = Math.Min(maxDistance, Math.Max(0f, along) + c.BoundingRadius + 1f);
            for (int i = 0; i < 100; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (c.Distance(origin + dir * m1) <= c.Distance(origin + dir * m2)) hi = m2;
                else lo = m1;
            }
            float tMin = (lo + hi) / 2f;
            if (c.Distance(origin + dir * tMin) > 1e-4f) return false;
            lo = 0;
            hi = tMin;
            for (int i = 0; i < 60; i++)
            {
                float m = (lo + hi) / 2f;
                if (c.Distance(origin + dir * m) <= 1e-4f) hi = m;
                else lo = m;
            }
            t = hi;
            return t <= maxDistance;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in LiveColliders(layerMask))
            {
                if (c.Distance(position) <= radius) list.Add(c);
            }
            return list.ToArray();
        }
    }
}
