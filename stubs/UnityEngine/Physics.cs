// Stand-in for Unity's 2D and 3D physics components: colliders and rigidbodies as data, overlap queries from their shapes, trigger messages when 3D colliders start or stop touching; no simulation of motion.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 velocity;
        public float gravityScale = 1f, mass = 1f, angularVelocity;
        public bool simulated = true, freezeRotation;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        /// <summary>
        /// Sets the position at once, where Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual bool Contains(Vector2 world) => false;
        public bool OverlapPoint(Vector2 point) => Contains(point);
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool Contains(Vector2 world)
        {
            var l = (Vector2)transform.InverseTransformPoint(new Vector3(world.x, world.y, transform.position.z)) - offset;
            return Mathf.Abs(l.x) <= size.x / 2f && Mathf.Abs(l.y) <= size.y / 2f;
        }
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool Contains(Vector2 world)
        {
            var s = transform.lossyScale; var c = (Vector2)transform.TransformPoint(offset);
            return Vector2.Distance(c, world) <= radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
    }
    public class Collision2D { public Collider2D collider, otherCollider; public GameObject gameObject => collider?.gameObject; public Transform transform => collider?.transform; }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> Live(int mask) => Object.FindObjectsOfType<Collider2D>().Where(c => ((1 << c.gameObject.layer) & mask) != 0);
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1) => Live(layerMask).Where(c => c.Contains(point)).ToArray();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1) => OverlapPointAll(point, layerMask).FirstOrDefault();
        /// <summary>
        /// A collider counts when it holds the centre or its transform lies within radius. Unity
        /// tests the circle against the collider's whole shape.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Live(layerMask).Where(c => c.Contains(point) || Vector2.Distance(c.transform.position, point) <= radius).ToArray();
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>
        /// Rotation is ignored here, while Unity's bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds { get { var b = LocalBounds; return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale)); } }
    }
    public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; internal override Bounds LocalBounds => new Bounds(center, size); }
    public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f); }
    public class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
    public static class Physics
    {
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        // as Unity's physics after each fixed step: OnTriggerEnter/OnTriggerExit to the behaviours of both objects when a trigger starts or stops touching another collider
        internal static void SendTriggers()
        {
            // Pairs are found without any Rigidbody, whereas Unity sends trigger messages only
            // when at least one of the two has one.
            var all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && Touch(all[i], all[j])) now.Add((all[i], all[j]));
            foreach (var p in now) if (!s_Touching.Contains(p)) { Send(p.Item1, "OnTriggerEnter", p.Item2); Send(p.Item2, "OnTriggerEnter", p.Item1); }
            foreach (var p in s_Touching) if (!now.Contains(p)) { Send(p.Item1, "OnTriggerExit", p.Item2); Send(p.Item2, "OnTriggerExit", p.Item1); }
            s_Touching = now;
        }
        // a collider enabled again is a new shape to the physics: what it touches starts touching it again
        internal static void Rejoin(Collider collider) => s_Touching.RemoveWhere(p => p.Item1 == collider || p.Item2 == collider);
        static void Send(Collider c, string message, Collider other)
        {
            if (Object.Alive(c)) foreach (var b in c.gameObject.GetComponents<MonoBehaviour>()) PlayerLoopRunner.CallByName(b, message, other);
        }
        static bool Touch(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                float r = Radius(sa) + Radius(sb);
                return (sa.bounds.center - sb.bounds.center).sqrMagnitude <= r * r;
            }
            if (b is SphereCollider) (a, b) = (b, a);
            var box = b.bounds;
            if (a is SphereCollider sphere)
            {
                var c = sphere.bounds.center; var q = Vector3.Max(box.min, Vector3.Min(c, box.max));
                return (q - c).sqrMagnitude <= Radius(sphere) * Radius(sphere);
            }
            var ab = a.bounds;
            return ab.min.x <= box.max.x && ab.max.x >= box.min.x && ab.min.y <= box.max.y && ab.max.y >= box.min.y && ab.min.z <= box.max.z && ab.max.z >= box.min.z;
        }
        /// <summary>
        /// Only the x scale counts here. Unity scales a sphere by the largest axis.
        /// </summary>
        static float Radius(SphereCollider s) => s.radius * Mathf.Abs(s.transform.lossyScale.x);

        // colliders whose bounds come within radius of the centre
        public static Collider[] OverlapSphere(Vector3 center, float radius, int layerMask = -1) =>
            Object.FindObjectsOfType<Collider>().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0).Where(c =>
            {
                var b = c.bounds; var q = Vector3.Max(b.min, Vector3.Min(center, b.max));
                return (q - center).sqrMagnitude <= radius * radius;
            }).ToArray();
    }
}
