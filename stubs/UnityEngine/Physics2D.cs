// Stand-in for the Unity engine, not the real engine: plain 2D physics. Colliders are axis-aligned
// boxes; bodies fall with gravity and are pushed out of static solid boxes; overlap queries and
// trigger enter/stay/exit messages work on the same boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        internal Vector2? moveTarget;

        public Vector2 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector2 target) => moveTarget = target;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
            => velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Vector2 size = Vector2.one;

        /// <summary>
        /// Bounds here use size and offset as given and ignore the transform's scale and rotation;
        /// Unity's collider bounds include both.
        /// </summary>
        public Bounds bounds => new Bounds((Vector2)transform.position + offset, size);
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D { }
    public class CompositeCollider2D : Collider2D { }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const int AllLayers = ~0;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Live() => Host.Objects().SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        static bool Overlap(Bounds a, Bounds b, float slack = 0)
            => a.min.x < b.max.x - slack && b.min.x < a.max.x - slack && a.min.y < b.max.y - slack && b.min.y < a.max.y - slack;

        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Live();
            Dictionary<Collider2D, Rigidbody2D> bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            // Only solid colliders with no Rigidbody2D act as walls, so two bodies never collide
            // with each other here, while in Unity two solid dynamic bodies push each other apart.
            List<Collider2D> ground = colliders.Where(c => !c.isTrigger && bodies[c] == null).ToList();
            foreach (Rigidbody2D body in Host.Objects().SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList())
            {
                body.velocity += gravity * body.gravityScale * dt;
                Vector2 target = body.moveTarget ?? body.position + body.velocity * dt;
                body.moveTarget = null;
                body.position = target;
                foreach (Collider2D own in body.GetComponentsInChildren<Collider2D>().Where(c => c.enabled && !c.isTrigger))
                    foreach (Collider2D wall in ground) PushOut(body, own, wall);
            }

            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = bodies[a], rb = bodies[b];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (Overlap(a.bounds, b.bounds)) now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            foreach ((Collider2D a, Collider2D b) in now)
                Notify(a, b, touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach ((Collider2D a, Collider2D b) in touching.ToList())
                if (!now.Contains((a, b))) Notify(a, b, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Notify(Collider2D a, Collider2D b, string message)
        {
            if (!a.gameObject.destroyed) Engine.SendToObject(a.gameObject, message, b);
            if (!b.gameObject.destroyed) Engine.SendToObject(b.gameObject, message, a);
        }

        static void PushOut(Rigidbody2D body, Collider2D own, Collider2D wall)
        {
            Bounds a = own.bounds, b = wall.bounds;
            if (!Overlap(a, b)) return;
            float right = b.max.x - a.min.x, left = a.max.x - b.min.x, up = b.max.y - a.min.y, down = a.max.y - b.min.y;
            float x = Mathf.Min(right, left), y = Mathf.Min(up, down);
            if (x < y)
            {
                body.position += new Vector2(right < left ? right : -left, 0);
                body.velocity = new Vector2(0, body.velocity.y);
            }
            else
            {
                body.position += new Vector2(0, up < down ? up : -down);
                body.velocity = new Vector2(body.velocity.x, 0);
            }
        }

        static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        static float BoxDistance(Bounds b, Vector2 p)
        {
            float dx = Mathf.Max(Mathf.Max(b.min.x - p.x, 0), p.x - b.max.x);
            float dy = Mathf.Max(Mathf.Max(b.min.y - p.y, 0), p.y - b.max.y);
            return (float)System.Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The default mask here takes every layer; Unity's default for these queries leaves out
        /// the Ignore Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
            => Live().Where(c => InMask(c, layerMask) && BoxDistance(c.bounds, point) <= radius).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers)
            => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        /// <summary>
        /// The angle argument is ignored, so the box never turns; Unity rotates the box by that
        /// many degrees.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = AllLayers)
            => Live().Where(c => InMask(c, layerMask) && Overlap(c.bounds, new Bounds(point, size))).ToArray();
    }
}
