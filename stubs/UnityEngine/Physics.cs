// Stand-in for Unity's physics and camera rays (not Unity itself): axis-aligned box colliders,
// nearest-hit raycasts, a character controller that lands on what is below it, and trigger entry.
using System.Collections.Generic;
using System.Linq;
using StubHost;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new(transform.position, Vector3.zero);
        internal bool Solid => enabled && gameObject.activeInHierarchy && gameObject.InLoadedScene;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => new(transform.position, size);
    }

    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool isGrounded { get; private set; }

        public override Bounds bounds => new(transform.position, new Vector3(radius * 2, height, radius * 2));

        /// <summary>Moves freely sideways; moving down stops on the top of the highest solid collider below.</summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            var start = transform.position;
            var target = start + motion;
            isGrounded = false;
            if (motion.y <= 0f)
            {
                var bottomBefore = start.y - height / 2f;
                var bottomAfter = bottomBefore + motion.y;
                var footprint = new Bounds(target, new Vector3(radius * 2, 0f, radius * 2));
                var best = float.NegativeInfinity;
                foreach (var other in Physics.Colliders().Where(c => c != this && !c.isTrigger))
                {
                    var b = other.bounds;
                    if (b.max.y > bottomBefore + 0.05f || b.max.y < bottomAfter) continue;
                    if (footprint.max.x < b.min.x || footprint.min.x > b.max.x || footprint.max.z < b.min.z || footprint.min.z > b.max.z) continue;
                    best = Mathf.Max(best, b.max.y);
                }
                if (!float.IsNegativeInfinity(best))
                {
                    target.y += best - bottomAfter;
                    isGrounded = true;
                }
            }
            transform.position = target;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> Touching = new();

        internal static IEnumerable<Collider> Colliders() =>
            Engine.LiveGameObjects().SelectMany(go => go.components).OfType<Collider>().Where(c => c.Solid);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity);

        /// <summary>Nearest hit; a collider that holds the ray's origin is not hit, as in Unity.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            var ray = new Ray(origin, direction);
            hitInfo = default;
            var nearest = maxDistance;
            foreach (var c in Colliders())
            {
                var b = c.bounds;
                if (b.Contains(origin) || !b.IntersectRay(ray, out var distance) || distance > nearest) continue;
                nearest = distance;
                hitInfo = new RaycastHit { point = ray.GetPoint(distance), collider = c };
            }
            return hitInfo.collider != null;
        }

        /// <summary>Once a frame: a trigger that a character controller starts to overlap gets OnTriggerEnter.</summary>
        internal static void FireTriggers()
        {
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var mover in colliders.OfType<CharacterController>())
            foreach (var trigger in colliders.Where(c => c.isTrigger && c.gameObject != mover.gameObject))
            {
                if (!mover.bounds.Intersects(trigger.bounds)) continue;
                now.Add((mover, trigger));
                if (Touching.Contains((mover, trigger))) continue;
                foreach (var script in trigger.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Engine.Call(script, "OnTriggerEnter", mover);
            }
            Touching.Clear();
            Touching.UnionWith(now);
        }

        internal static void Clear() => Touching.Clear();
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>Perspective ray from the camera through a pixel, y up from the bottom.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var tanHalf = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2f) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2f);
            var aspect = Screen.width / (float)Screen.height;
            var x = (position.x / Screen.width * 2f - 1f) * tanHalf * aspect;
            var y = (position.y / Screen.height * 2f - 1f) * tanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }
}
