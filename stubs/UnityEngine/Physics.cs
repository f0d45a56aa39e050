// Part of the UnityEngine stand-in (a plain headless stand-in for the engine, written from the game's callers): raycasts against collider bounds, layers and their collision matrix.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) : this() { this.center = center; this.size = size; }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds other)
        {
            Vector3 a0 = min, a1 = max, b0 = other.min, b1 = other.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }

        /// <summary>Distance along the ray to where it enters the box; false if it starts inside or misses.</summary>
        internal bool IntersectRay(Ray ray, out float distance)
        {
            double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                double oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                double l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (di == 0)
                {
                    if (oi < l || oi > h) { distance = 0; return false; }
                    continue;
                }
                double t0 = (l - oi) / di, t1 = (h - oi) / di;
                enter = Math.Max(enter, Math.Min(t0, t1));
                exit = Math.Min(exit, Math.Max(t0, t1));
            }
            distance = (float)enter;
            return enter >= 0 && enter <= exit;
        }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance) : this()
        {
            this.collider = collider; this.point = point; this.distance = distance;
        }

        public Collider collider { get; private set; }
        public Vector3 point { get; private set; }
        public float distance { get; private set; }
    }

    public static class Physics
    {
        // Unity's layer collision matrix: bit b of ignored[a] set when layers a and b don't meet.
        private static readonly int[] ignored = new int[32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
            else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
        }

        internal static bool Ignores(int layer1, int layer2) { return (ignored[layer1] & (1 << layer2)) != 0; }

        public static bool Raycast(Ray ray, float distance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, distance, layerMask);
        }

        /// <summary>The nearest enabled collider on a live object of a masked layer, by its world bounds.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            foreach (var col in Engine.colliders)
            {
                float d;
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0 || !col.gameObject.activeInHierarchy) continue;
                if (!col.bounds.IntersectRay(ray, out d) || d > distance || (hit && d >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit(col, ray.GetPoint(d), d);
                hit = true;
            }
            return hit;
        }
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water",
            null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>The layer's index, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }

        /// <summary>Host: registers a layer of the project's settings.</summary>
        public static void SetLayerName(int layer, string layerName) { names[layer] = layerName; }
    }
}
