// Stand-in for Unity's 2D physics (UnityEngine): box colliders, rigidbodies that fall and land on static colliders, and the queries (no solver).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    #region Queries

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // No contacts are solved here (the host sends them) and a query has no collider of its own, so a pair has nothing to leave out.
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
        }

        // A zero direction tests the origin point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, Vector2.zero, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // angle is ignored, so the swept box is always axis-aligned, while Unity rotates the
            // box by angle degrees before casting.
            return Cast(origin, size, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // As in BoxCast, angle is ignored and the box stays axis-aligned.
            return Cast(origin, size, direction, distance, layerMask).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).Where(c =>
            {
                Bounds b = c.bounds;
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x);
                float dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();
        }

        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        // The box (of the given size, centred on origin) swept along direction for distance, nearest hits first.
        private static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
        {
            float length = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);
            Vector2 dir = length > 0 ? new Vector2(direction.x / length, direction.y / length) : Vector2.zero;
            if (length == 0) distance = 0;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float enter = 0, exit = distance;
                if (Slab(origin.x, dir.x, b.min.x - size.x / 2, b.max.x + size.x / 2, ref enter, ref exit)
                    && Slab(origin.y, dir.y, b.min.y - size.y / 2, b.max.y + size.y / 2, ref enter, ref exit))
                    hits.Add(new RaycastHit2D(c, enter));
            }
            return hits.OrderBy(h => h.distance);
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (dir == 0) return origin >= min && origin <= max;
            float a = (min - origin) / dir, b = (max - origin) / dir;
            if (a > b) { float t = a; a = b; b = t; }
            if (a > enter) enter = a;
            if (b < exit) exit = b;
            return enter <= exit;
        }
    }

    public struct RaycastHit2D
    {
        private Collider2D _collider;
        private float _distance;

        internal RaycastHit2D(Collider2D collider, float distance)
        {
            _collider = collider; _distance = distance;
        }

        public Collider2D collider { get { return _collider; } }
        public float distance { get { return _distance; } }
        public Rigidbody2D rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }

        // The body's transform when the collider belongs to one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null) return body.transform;
                return _collider != null ? _collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit._collider != null;
        }
    }

    #endregion

    #region Colliders

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        // The world box (axis-aligned); a bare collider is a point.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                Vector3 center = t.position + t.rotation * new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
                // Only the offset is turned by the rotation; the box keeps its unrotated width and
                // height, while Unity's bounds is the axis-aligned box enclosing the rotated
                // collider, so a rotated collider reads smaller here than in Unity.
                return new Bounds(center, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    // What the host sends with OnCollisionEnter2D: the collider that was hit.
    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; private set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    #endregion

    #region Bodies

    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyConstraints2D constraints;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void Sleep()
        {
            velocity = Vector2.zero;
        }

        // Each live body gains gravity and moves by its velocity over the step; moving down, it stops on the
        // top of a static collider (no body, not a trigger). No bounce, friction, side or body-to-body contacts.
        internal static void Simulate(float dt)
        {
            Collider2D[] statics = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && !c.isTrigger && c.attachedRigidbody == null).ToArray();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                RigidbodyConstraints2D frozen = body.constraints;
                if ((frozen & RigidbodyConstraints2D.FreezePosition) == RigidbodyConstraints2D.FreezePosition) continue;
                body.velocity = body.velocity + Physics2D.gravity * (body.gravityScale * dt);
                Vector3 p = body.transform.position;
                if ((frozen & RigidbodyConstraints2D.FreezePositionX) == 0) p.x += body.velocity.x * dt;
                body.transform.position = p;
                if ((frozen & RigidbodyConstraints2D.FreezePositionY) != 0) continue;
                float dy = body.velocity.y * dt;
                if (dy < 0 && body.Land(statics, ref dy))
                {
                    body.velocity.y = 0;
                }
                p.y += dy;
                body.transform.position = p;
            }
        }

        // Shortens a fall of dy to the highest static top that one of the body's solid colliders reaches.
        private bool Land(Collider2D[] statics, ref float dy)
        {
            bool landed = false;
            foreach (Collider2D own in GetComponentsInChildren<Collider2D>())
            {
                if (!own.enabled || own.isTrigger || own.attachedRigidbody != this) continue;
                Bounds b = own.bounds;
                foreach (Collider2D s in statics)
                {
                    Bounds top = s.bounds;
                    if (top.max.x <= b.min.x || top.min.x >= b.max.x) continue;
                    float fall = top.max.y - b.min.y;
                    if (fall <= 0.001f && fall >= dy)
                    {
                        dy = Mathf.Min(0f, fall);
                        landed = true;
                    }
                }
            }
            return landed;
        }
    }

    #endregion
}
