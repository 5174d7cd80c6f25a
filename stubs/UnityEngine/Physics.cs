// Stands in for the Unity engine (headless, deterministic): box colliders and raycasts against them (axis-aligned boxes).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only point and distance are filled here; Unity's hit also reports the collider, normal and
    /// transform.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    /// <summary>
    /// Collider derives from Component here, so it has no enabled flag and only the object's active
    /// state filters it. In Unity a disabled collider is not hit.
    /// </summary>
    public class Collider : Component
    {
        internal virtual Bounds WorldBounds() { return default(Bounds); }

        // Rays starting inside the box do not hit it (as in Unity's 3D physics).
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!gameObject.activeInHierarchy || !WorldBounds().IntersectRay(ray, out float d) || d < 0 || d > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() { return Physics.Box(transform, Vector3.zero, size); }
    }

    public class Collider2D : Behaviour
    {
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return default(Bounds); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }

        internal override Bounds WorldBounds() { return Physics.Box(transform, offset, size); }
    }

    public class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray, maxDistance, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return Cast(ray, maxDistance, layerMask, out RaycastHit hitInfo);
        }

        // The nearest hit on an active collider in the mask.
        static bool Cast(Ray ray, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            foreach (GameObject go in Runtime.objects)
            {
                if (go.destroyed || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && col.Raycast(ray, out RaycastHit h, maxDistance) && (!hit || h.distance < hitInfo.distance))
                    {
                        hitInfo = h;
                        hit = true;
                    }
            }
            return hit;
        }

        // The axis-aligned world box of a collider (the transform's rotation is ignored).
        internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            return new Bounds(t.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
        }
    }

    public class Physics2D
    {
        // The nearest active 2D box along the ray (one the ray starts in is hit at distance 0).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var ray = new Ray(origin, direction);
            RaycastHit2D best = default(RaycastHit2D);
            foreach (GameObject go in Runtime.objects)
            {
                if (go.destroyed || !go.activeInHierarchy || (Physics.DefaultRaycastLayers & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                {
                    if (!(c is Collider2D col) || !col.enabled) continue;
                    Bounds b = col.bounds;
                    var flat = new Bounds(new Vector3(b.center.x, b.center.y, 0), new Vector3(b.size.x, b.size.y, 1));
                    if (!flat.IntersectRay(ray, out float d)) continue;
                    d = Math.Max(d, 0);
                    if (best.collider == null || d < best.distance) best = new RaycastHit2D { distance = d, collider = col };
                }
            }
            return best;
        }
    }
}
