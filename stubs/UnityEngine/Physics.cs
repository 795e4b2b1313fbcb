// Stand-in for the Unity engine, not Unity: colliders are boxes aligned to the world axes, rotation
// ignored; queries and triggers only, no physics solver.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 HalfSize => Vector3.zero;

        internal bool Overlaps(Collider other)
        {
            Vector3 d = Center - other.Center, a = HalfSize, b = other.HalfSize;
            return System.Math.Abs(d.x) < a.x + b.x && System.Math.Abs(d.y) < a.y + b.y && System.Math.Abs(d.z) < a.z + b.z;
        }

        internal bool Contains(Vector3 point)
        {
            Vector3 d = point - Center;
            return System.Math.Abs(d.x) < HalfSize.x && System.Math.Abs(d.y) < HalfSize.y && System.Math.Abs(d.z) < HalfSize.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override Vector3 Center => transform.position + center;
        internal override Vector3 HalfSize => size * 0.5f;
    }

    /// <summary>
    /// A box of its radius and height; Move moves the transform with no collision.
    /// </summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;

        internal override Vector3 Center => transform.position + center;
        internal override Vector3 HalfSize => new Vector3(radius, height * 0.5f, radius);

        public void Move(Vector3 motion) => transform.position += motion;
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in; Unity's RaycastHit also reports point, normal and
        /// distance.
        /// </summary>
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>Every layer but Ignore Raycast (2).</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>
        /// Nearest hit along the ray; colliders holding the origin, disabled ones and those on
        /// inactive objects are not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Active(layerMask))
            {
                if (c.Contains(origin)) continue;
                float? t = Enter(c, origin, dir);
                if (t.HasValue && t.Value <= best)
                {
                    best = t.Value;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        /// <summary>Colliders whose box comes within radius of the point, nearest first.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Active(~0).Select(c => (c, d: (Nearest(c, position) - position).magnitude))
                .Where(p => p.d <= radius).OrderBy(p => p.d).Select(p => p.c).ToArray();

        static IEnumerable<Collider> Active(int layerMask) =>
            Host.objects.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static Vector3 Nearest(Collider c, Vector3 p)
        {
            Vector3 min = c.Center - c.HalfSize, max = c.Center + c.HalfSize;
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        /// <summary>Distance along the ray to where it enters the box, or null.</summary>
        static float? Enter(Collider c, Vector3 o, Vector3 d)
        {
            Vector3 min = c.Center - c.HalfSize, max = c.Center + c.HalfSize;
            float near = 0f, far = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return null;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
                if (near > far) return null;
            }
            return near;
        }
    }
}
