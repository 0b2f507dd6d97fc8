// Stand-in for the Unity engine: 2D physics without simulation. Bodies keep their velocity,
// colliders their shape; contacts are delivered by the host or a test through Engine.Contact,
// which puts a moving body where it touches the other (unless a trigger) and sends
// OnCollisionEnter2D or OnTriggerEnter2D to both objects as Unity would.
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public float mass { get; set; } = 1f;

        /// <summary>
        /// A force over one fixed step changes the velocity by force / mass * step.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force * (Time.fixedDeltaTime / mass);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>
        /// Radius of the shape's bounding circle in world units.
        /// </summary>
        internal virtual float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return 0.5f * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }

        internal Vector2 WorldCenter => transform.TransformPoint(offset);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return 0.5f * Mathf.Max(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)); }
        }
    }

    public sealed class PolygonCollider2D : Collider2D { }

    public struct ContactPoint2D { }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public class Physics2D
    {
        public static bool autoSimulation { get; set; } = true;

        /// <summary>
        /// The colliders whose bounding circles reach within radius of point.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.isActiveAndEnabled && (c.WorldCenter - point).magnitude <= radius + c.WorldRadius)
                .ToArray();
    }

    public static partial class Engine
    {
        /// <summary>
        /// Delivers a contact between two objects, as the physics engine would: OnTriggerEnter2D when
        /// either collider is a trigger, else OnCollisionEnter2D, to both objects.
        /// </summary>
        public static void Contact(GameObject a, GameObject b)
        {
            Collider2D ca = a.GetComponentInChildren<Collider2D>(), cb = b.GetComponentInChildren<Collider2D>();
            if ((ca != null && ca.isTrigger) || (cb != null && cb.isTrigger))
            {
                a.SendMessage("OnTriggerEnter2D", cb, SendMessageOptions.DontRequireReceiver);
                if (b) b.SendMessage("OnTriggerEnter2D", ca, SendMessageOptions.DontRequireReceiver);
                return;
            }
            Rigidbody2D ra = a.GetComponent<Rigidbody2D>(), rb = b.GetComponent<Rigidbody2D>();
            // The moving body is put where it touches the other one before the messages go.
            if (ca != null && cb != null && ra != null && ra.bodyType == RigidbodyType2D.Dynamic) PutTouching(a, ca, b, cb);
            else if (ca != null && cb != null && rb != null && rb.bodyType == RigidbodyType2D.Dynamic) PutTouching(b, cb, a, ca);
            a.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b, contacts = new[] { new ContactPoint2D() } }, SendMessageOptions.DontRequireReceiver);
            if (b) b.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a, contacts = new[] { new ContactPoint2D() } }, SendMessageOptions.DontRequireReceiver);
        }

        private static void PutTouching(GameObject mover, Collider2D cm, GameObject other, Collider2D co)
        {
            Vector2 at = other.transform.position, from = (Vector2)mover.transform.position - at;
            mover.transform.position = at + from.normalized * (cm.WorldRadius + co.WorldRadius);
        }
    }
}
