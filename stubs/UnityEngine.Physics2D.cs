// Stand-in for the Unity engine's 2D physics (UnityEngine: Collider2D, BoxCollider2D, CircleCollider2D, Physics2D,
// RaycastHit2D): world-scaled boxes and circles with z ignored, trigger enter/exit on each fixed step, and the
// point query the scripts make with Raycast(point, Vector2.zero).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        internal Vector2 center
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(m_Offset.x * scale.x, m_Offset.y * scale.y);
            }
        }

        internal abstract bool Contains(Vector2 point);
        internal abstract Vector2 HalfExtents { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Vector2 HalfExtents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(Math.Abs(m_Size.x * scale.x) / 2, Math.Abs(m_Size.y * scale.y) / 2);
            }
        }

        /// <summary>
        /// Rotation is ignored here: the offset is only scaled and the box stays axis-aligned,
        /// whereas Unity rotates both the offset and the box with the transform.
        /// </summary>
        internal override bool Contains(Vector2 point)
        {
            Vector2 c = center, h = HalfExtents;
            return Math.Abs(point.x - c.x) <= h.x && Math.Abs(point.y - c.y) <= h.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal float worldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return m_Radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            }
        }

        internal override Vector2 HalfExtents => new Vector2(worldRadius, worldRadius);
        internal override bool Contains(Vector2 point) => Vector2.Distance(point, center) <= worldRadius;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> pairs = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Live() => Host.objects
            .Where(o => o.inScene && o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider2D>())
            .Where(c => c.enabled)
            .ToList();

        /// <summary>
        /// The direction is ignored in this stub and only the origin point is tested, while Unity
        /// casts along the given direction.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D front = null;
            foreach (Collider2D c in Live())
                if (c.gameObject.layer != 2 && c.Contains(origin) && (front == null || c.transform.position.z < front.transform.position.z))
                    front = c;
            return new RaycastHit2D { collider = front, point = origin };
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
                return Vector2.Distance(ca.center, cb.center) < ca.worldRadius + cb.worldRadius;
            CircleCollider2D circle = a as CircleCollider2D ?? b as CircleCollider2D;
            BoxCollider2D box = a as BoxCollider2D ?? b as BoxCollider2D;
            if (circle != null && box != null)
            {
                Vector2 c = circle.center, bc = box.center, h = box.HalfExtents;
                float nx = Math.Max(bc.x - h.x, Math.Min(c.x, bc.x + h.x)), ny = Math.Max(bc.y - h.y, Math.Min(c.y, bc.y + h.y));
                return Vector2.Distance(c, new Vector2(nx, ny)) < circle.worldRadius;
            }
            Vector2 ac = a.center, bc2 = b.center, ah = a.HalfExtents, bh = b.HalfExtents;
            return Math.Abs(ac.x - bc2.x) < ah.x + bh.x && Math.Abs(ac.y - bc2.y) < ah.y + bh.y;
        }

        // One fixed step's trigger detection: new overlaps send OnTriggerEnter2D, ended ones OnTriggerExit2D.
        internal static void Step()
        {
            List<Collider2D> live = Live();
            HashSet<Collider2D> alive = new HashSet<Collider2D>(live);
            foreach ((Collider2D a, Collider2D b) in pairs.ToList())
            {
                if (a.destroyed || b.destroyed || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
                    pairs.Remove((a, b));
                else if (!alive.Contains(a) || !alive.Contains(b) || !Overlap(a, b))
                {
                    pairs.Remove((a, b));
                    Send(a, b, "OnTriggerExit2D");
                }
            }
            // Every overlapping pair of colliders on different objects gets trigger messages here,
            // with no isTrigger or Rigidbody2D check; Unity sends OnTriggerEnter2D only when one
            // collider is a trigger and a Rigidbody2D is involved, and sends collision messages
            // otherwise.
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || pairs.Contains((a, b)) || pairs.Contains((b, a)) || !Overlap(a, b)) continue;
                    pairs.Add((a, b));
                    Send(a, b, "OnTriggerEnter2D");
                }
        }

        static void Send(Collider2D a, Collider2D b, string message)
        {
            foreach (Behaviour behaviour in a.gameObject.components.OfType<Behaviour>().ToList())
                if (!a.destroyed && !b.destroyed) Host.Send(behaviour, message, b);
            foreach (Behaviour behaviour in b.gameObject.components.OfType<Behaviour>().ToList())
                if (!a.destroyed && !b.destroyed) Host.Send(behaviour, message, a);
        }
    }
}
