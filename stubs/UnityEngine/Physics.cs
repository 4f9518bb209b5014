// Stands in for Unity physics as src uses it (colliders, Rigidbody, Collision, Physics.OverlapSphere): colliders keep their shapes, and rays find them for the mouse messages; no simulation runs.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's four force modes are declared; these two values match Unity's.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1 }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Whether a world-space sphere touches this collider's shape.
        internal virtual bool Overlaps(Vector3 point, float radius) { return false; }

        // Where a ray enters this collider's shape (none for a ray that starts inside it).
        internal virtual bool Raycast(Ray ray, out float distance) { distance = 0f; return false; }

        // Where a ray enters a world-space sphere.
        internal static bool RaySphere(Ray ray, Vector3 centre, float radius, out float distance)
        {
            Vector3 d = ray.origin - centre;
            float b = Vector3.Dot(d, ray.direction), c = Vector3.Dot(d, d) - radius * radius;
            float disc = b * b - c;
            distance = -b - Mathf.Sqrt(Mathf.Max(0f, disc));
            return disc >= 0f && distance >= 0f;
        }

        internal Matrix4x4 LocalToWorld()
        {
            return Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        }

        internal static float Largest(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override bool Overlaps(Vector3 point, float radius)
        {
            Matrix4x4 m = LocalToWorld();
            Vector3 d = point - m.MultiplyPoint(m_Center);
            Vector3 closest = Vector3.zero;
            Vector3[] axes = { m.MultiplyVector(new Vector3(1, 0, 0)), m.MultiplyVector(new Vector3(0, 1, 0)), m.MultiplyVector(new Vector3(0, 0, 1)) };
            float[] half = { m_Size.x * 0.5f, m_Size.y * 0.5f, m_Size.z * 0.5f };
            for (int i = 0; i < 3; i++)
            {
                float length = axes[i].magnitude;
                if (length == 0f) continue;
                Vector3 axis = axes[i] / length;
                float extent = Mathf.Abs(half[i]) * length;
                closest += axis * Mathf.Clamp(Vector3.Dot(d, axis), -extent, extent);
            }
            return (d - closest).magnitude <= radius;
        }

        // The slabs of the box in its own space; t is the same along the world ray.
        internal override bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            Matrix4x4 toLocal = LocalToWorld().inverse;
            Vector3 lo = toLocal.MultiplyPoint(ray.origin) - m_Center, ld = toLocal.MultiplyVector(ray.direction);
            float[] o = { lo.x, lo.y, lo.z }, dir = { ld.x, ld.y, ld.z }, size = { m_Size.x, m_Size.y, m_Size.z };
            float near = float.MinValue, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(size[i]) * 0.5f;
                if (Mathf.Abs(dir[i]) < 1e-9f)
                {
                    if (Mathf.Abs(o[i]) > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / dir[i], t2 = (half - o[i]) / dir[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override bool Overlaps(Vector3 point, float radius)
        {
            Vector3 s = transform.lossyScale;
            float scaled = m_Radius * Largest(Largest(s.x, s.y), s.z);
            return Vector3.Distance(point, LocalToWorld().MultiplyPoint(m_Center)) <= scaled + radius;
        }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 s = transform.lossyScale;
            return RaySphere(ray, LocalToWorld().MultiplyPoint(m_Center), m_Radius * Largest(Largest(s.x, s.y), s.z), out distance);
        }
    }

    // Upright along its local y axis.
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Unlike Unity's CapsuleCollider, this one has no center or direction, so Overlaps and
        /// Raycast put its axis through the transform's position.
        /// </summary>
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        internal override bool Overlaps(Vector3 point, float radius)
        {
            Vector3 s = transform.lossyScale;
            Matrix4x4 m = LocalToWorld();
            float scaledRadius = m_Radius * Largest(s.x, s.z);
            float halfLine = Mathf.Max(0f, m_Height * 0.5f * Mathf.Abs(s.y) - scaledRadius);
            Vector3 c = transform.position;
            Vector3 up = m.MultiplyVector(new Vector3(0, 1, 0)).normalized;
            float along = Mathf.Clamp(Vector3.Dot(point - c, up), -halfLine, halfLine);
            return Vector3.Distance(point, c + up * along) <= scaledRadius + radius;
        }

        // Enters the sphere around the point of the axis nearest the ray.
        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 s = transform.lossyScale;
            float scaledRadius = m_Radius * Largest(s.x, s.z);
            float halfLine = Mathf.Max(0f, m_Height * 0.5f * Mathf.Abs(s.y) - scaledRadius);
            Vector3 c = transform.position;
            Vector3 up = LocalToWorld().MultiplyVector(new Vector3(0, 1, 0)).normalized;
            Vector3 w = ray.origin - c;
            float b = Vector3.Dot(ray.direction, up), denom = 1f - b * b;
            float along = denom > 1e-9f ? (b * Vector3.Dot(ray.direction, w) - Vector3.Dot(up, w)) / -denom : 0f;
            along = Mathf.Clamp(along, -halfLine, halfLine);
            return RaySphere(ray, c + up * along, scaledRadius, out distance);
        }
    }

    /// <summary>
    /// Empty, with none of the members of Unity's Collider2D.
    /// </summary>
    public class Collider2D : Behaviour
    {
    }

    public sealed class Rigidbody : Component
    {
        /// <summary>
        /// Empty: the arguments are ignored and nothing moves, where Unity adds the explosion's
        /// force to this body.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) { }
    }

    /// <summary>
    /// Empty, where Unity's Collision carries the contacts, the other collider and the relative
    /// velocity of a hit.
    /// </summary>
    public class Collision
    {
    }

    public static class Physics
    {
        // The enabled colliders of active objects in the loaded scenes that touch the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var hits = new List<Collider>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (!PlayerLoop.IsLive(go)) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.enabled && c.Overlaps(position, radius)) hits.Add(c);
            }
            return hits.ToArray();
        }
    }
}
