// Stand-in for Unity's physics: colliders as world-space boxes, Rigidbody flags (nothing is simulated), Physics.Raycast.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // The world box the collider occupies; false when it has none.
        internal virtual bool Box(out Bounds box) { box = default; return false; }

        // Empty when the collider is disabled or its object inactive, as Unity documents.
        public Bounds bounds => enabled && gameObject.activeInHierarchy && Box(out Bounds b) ? b : default;

        internal override string Describe() => (enabled ? "enabled" : "disabled") + ", bounds " + bounds.center + " size " + bounds.size;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override bool Box(out Bounds box) { box = WorldBox.Of(transform, new Bounds(center, size)); return true; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override bool Box(out Bounds box)
        {
            box = sharedMesh == null ? default : WorldBox.Of(transform, sharedMesh.bounds);
            return sharedMesh != null;
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        // Nearest enabled collider on an active object in the mask; a ray starting inside a box does not hit it.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Box(out Bounds box)) continue;
                if (Enter(ray, box, out float d, out Vector3 n) && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
            }
            return hitInfo.collider != null;
        }

        // Slab test: distance along the ray where it enters the box, and the face's normal there.
        static bool Enter(Ray ray, Bounds box, out float near, out Vector3 normal)
        {
            Vector3 o = ray.origin, d = ray.direction, min = box.min, max = box.max;
            float far = float.PositiveInfinity;
            int axis = -1;
            near = float.NegativeInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
            }
            if (axis < 0 || near > far || near < 0f) return false;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }
    }
}
