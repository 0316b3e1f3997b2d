// Stand-in for the Unity 4 engine (UnityEngine): Collider (a box around its object) and Physics' ray casts against the active colliders.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        public Bounds bounds
        {
            get
            {
                var scale = this.transform.localScale;
                // Rotation and parent scale are ignored and the box stays axis aligned, whereas
                // Unity's bounds enclose the collider as rotated and scaled in world space.
                return new Bounds(this.transform.position + this.center, new Vector3(this.size.x * scale.x, this.size.y * scale.y, this.size.z * scale.z));
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return this.collider.transform; }
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity)
        {
            hitInfo = RaycastAll(origin, direction, distance).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity)
        {
            var ray = new Ray(origin, direction);
            return Object.FindObjectsOfType<Collider>()
                .Select(c => new { collider = c, hit = c.bounds.IntersectRay(ray, out var d), d })
                .Where(h => h.hit && h.d <= distance)
                .Select(h => new RaycastHit { point = ray.origin + ray.direction * h.d, distance = h.d, collider = h.collider })
                .ToArray();
        }
    }
}
