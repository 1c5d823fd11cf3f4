// Stand-in for the game engine (not the engine itself): plain box physics. Bodies fall under
// gravity and move by velocity, stop at solid boxes, sleep when still in contact, and send
// collision and trigger messages to both sides. Every collider is a box.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has ForceMode2D.Force. This stub has only Impulse, and AddForce ignores the mode
    /// anyway.
    /// </summary>
    public enum ForceMode2D { Impulse }

    /// <summary>
    /// Unity's constraints can also freeze single axes or rotation alone. Here there are only None
    /// and FreezeAll, and FreezeAll just makes Step skip the body.
    /// </summary>
    public enum RigidbodyConstraints2D { None, FreezeAll }

    public class Rigidbody2D : Component
    {
        Vector2 v;
        bool sleeping;
        public RigidbodyConstraints2D constraints;

        /// <summary>A new velocity other than zero wakes the body.</summary>
        public Vector2 velocity
        {
            get => v;
            set
            {
                v = value;
                sleeping &= value.magnitude == 0;
            }
        }

        public void Sleep()
        {
            v = Vector2.zero;
            sleeping = true;
        }

        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
        public bool IsAwake() => !sleeping;

        /// <summary>An impulse, on a body of unit mass.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            v = v + force;
            sleeping = false;
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        internal Vector2 min => new Vector2(center.x - extents.x, center.y - extents.y);
        internal Vector2 max => new Vector2(center.x + extents.x, center.y + extents.y);

        internal bool Overlaps(Bounds o, float margin) =>
            min.x < o.max.x + margin && o.min.x < max.x + margin && min.y < o.max.y + margin && o.min.y < max.y + margin;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        public Bounds bounds => new Bounds { center = transform.position + (Vector3)offset, extents = (Vector3)(size / 2) };

        public bool OverlapPoint(Vector2 point) => bounds.Overlaps(new Bounds { center = point }, 0);

        internal Rigidbody2D body => GetComponent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        const float Skin = 0.001f;

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add((layer1, layer2));
            ignoredLayers.Add((layer2, layer1));
        }

        /// <summary>Every enabled collider that the segment from origin meets, the one it starts in
        /// too.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            direction.Normalize();
            // Unity sorts its hits by distance and gives each a point, normal and distance. Here
            // the hits come in scene order and hold only the collider.
            return Colliders().Where(c => Meets(c.bounds, origin, direction, distance))
                .Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        static bool Meets(Bounds b, Vector2 origin, Vector2 direction, float distance)
        {
            float enter = 0, exit = distance;
            float[] o = { origin.x, origin.y }, d = { direction.x, direction.y };
            float[] lo = { b.min.x, b.min.y }, hi = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-6f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit;
        }

        static IEnumerable<Collider2D> Colliders() =>
            Host.Active().SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled);

        /// <summary>
        /// Besides the pairs given to IgnoreLayerCollision, Unity also applies the project's layer
        /// collision matrix, which this stub does not have.
        /// </summary>
        static bool Meet(Collider2D a, Collider2D b) =>
            a.gameObject != b.gameObject && !ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

        internal static void Reset()
        {
            ignoredLayers.Clear();
            touching.Clear();
        }

        /// <summary>One fixed step: moves the awake bodies, then sends the messages of the contacts
        /// that begin, go on or end.</summary>
        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Colliders().ToList();
            foreach (Rigidbody2D body in colliders.Select(c => c.body).Where(b => b != null).Distinct().ToList())
            {
                if (body.IsSleeping() || body.constraints == RigidbodyConstraints2D.FreezeAll)
                {
                    continue;
                }
                Collider2D own = colliders.FirstOrDefault(c => c.gameObject == body.gameObject && !c.isTrigger);
                List<Collider2D> solids = colliders.Where(c => own != null && !c.isTrigger && Meet(own, c)).ToList();
                body.velocity = body.velocity + gravity * dt;
                Vector2 v = body.velocity;
                bool hitX = Move(body, own, solids, new Vector2(v.x * dt, 0));
                bool hitY = Move(body, own, solids, new Vector2(0, v.y * dt));
                body.velocity = new Vector2(hitX ? 0 : v.x, hitY ? 0 : v.y);
                if ((hitX || hitY) && body.velocity.magnitude < 0.1f)
                {
                    body.Sleep();
                }
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in colliders)
            {
                foreach (Collider2D b in colliders.Where(b => a.id < b.id && Meet(a, b) && (a.body != null || b.body != null)))
                {
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (a.bounds.Overlaps(b.bounds, trigger ? -Skin : Skin))
                    {
                        now.Add((a, b));
                        string message = trigger ? "OnTrigger" : "OnCollision";
                        message += touching.Contains((a, b)) ? "Stay2D" : "Enter2D";
                        Send(a, b, message, trigger);
                    }
                }
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)))
            {
                bool trigger = a.isTrigger || b.isTrigger;
                Send(a, b, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger);
            }
            touching = now;
        }

        static void Send(Collider2D a, Collider2D b, string message, bool trigger)
        {
            // Unity's Collision2D also carries contacts, colliders and relative velocity. Here it
            // names only the other object.
            Host.Send(a.gameObject, message, trigger ? b : new Collision2D { gameObject = b.gameObject });
            Host.Send(b.gameObject, message, trigger ? a : new Collision2D { gameObject = a.gameObject });
        }

        /// <summary>Moves the body by delta along one axis and stops it at the surface of the first
        /// solid box that it would enter. Says whether it was stopped.</summary>
        static bool Move(Rigidbody2D body, Collider2D own, List<Collider2D> solids, Vector2 delta)
        {
            Transform t = body.transform;
            t.position = t.position + (Vector3)delta;
            if (own == null)
            {
                return false;
            }
            foreach (Collider2D solid in solids)
            {
                Bounds mine = own.bounds, other = solid.bounds;
                if (!mine.Overlaps(other, -Skin))
                {
                    continue;
                }
                Vector3 p = t.position;
                if (delta.x > 0)
                {
                    p.x -= mine.max.x - other.min.x;
                }
                else if (delta.x < 0)
                {
                    p.x += other.max.x - mine.min.x;
                }
                else if (delta.y > 0)
                {
                    p.y -= mine.max.y - other.min.y;
                }
                else
                {
                    p.y += other.max.y - mine.min.y;
                }
                t.position = p;
                return true;
            }
            return false;
        }
    }
}
