// Stand-in for Unity's 2D physics, boxes only, and the 3D types that scripts name; not Unity itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float gravityScale = 1;
        public bool isKinematic;
        RigidbodyConstraints2D frozen;

        /// <summary>FreezeAll stops the body where it is; a velocity given while frozen moves it once it is free.</summary>
        public RigidbodyConstraints2D constraints
        {
            get => frozen;
            set
            {
                if (value == RigidbodyConstraints2D.FreezeAll) velocity = Vector2.zero;
                frozen = value;
            }
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// Mass is ignored in this stub, so any force changes velocity by force times the fixed
        /// step; Unity's AddForce divides by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal Vector2 Min => (Vector2)transform.position + offset - size / 2;
        internal Vector2 Max => (Vector2)transform.position + offset + size / 2;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct Ray2D
    {
        public Vector2 origin, direction;
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
    }

    public class HingeJoint2D : Behaviour
    {
        public JointMotor2D motor { get; set; }
    }

    public class Collider : Component { }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider?.gameObject;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Skin = 0.001f;
        static Dictionary<(BoxCollider2D, BoxCollider2D), bool> touching = new Dictionary<(BoxCollider2D, BoxCollider2D), bool>();

        static List<BoxCollider2D> Boxes() => Lifecycle.components.OfType<BoxCollider2D>()
            .Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();

        /// <summary>The nearest box on the masked layers that the ray meets within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // A miss here returns the given distance with no collider, unlike Unity, whose missed
            // hit has distance 0.
            var best = new RaycastHit2D { distance = distance };
            Vector2 d = direction.normalized;
            foreach (BoxCollider2D box in Boxes().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                float near = 0, far = distance;
                if (!Slab(origin.x, d.x, box.Min.x, box.Max.x, ref near, ref far) || !Slab(origin.y, d.y, box.Min.y, box.Max.y, ref near, ref far)) continue;
                if (near <= best.distance) best = new RaycastHit2D { collider = box, distance = near };
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Mathf.Abs(d) < 1e-6f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            near = System.Math.Max(near, System.Math.Min(a, b));
            far = System.Math.Min(far, System.Math.Max(a, b));
            return near <= far;
        }

        internal static void Reset() => touching.Clear();

        /// <summary>Moves the dynamic bodies, then resolves and reports every pair of boxes that touch.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D rb in Lifecycle.components.OfType<Rigidbody2D>().Where(r => !r.destroyed && r.gameObject.activeInHierarchy).ToList())
            {
                if (rb.isKinematic || rb.constraints == RigidbodyConstraints2D.FreezeAll) continue;
                rb.velocity += gravity * rb.gravityScale * dt;
                rb.velocity *= 1 / (1 + rb.drag * dt);
                rb.position += rb.velocity * dt;
            }

            var now = new Dictionary<(BoxCollider2D, BoxCollider2D), bool>();
            List<BoxCollider2D> boxes = Boxes();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    Rigidbody2D ra = a.attachedRigidbody, rbB = b.attachedRigidbody;
                    if (ra == rbB) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool aMoves = ra != null && !ra.isKinematic, bMoves = rbB != null && !rbB.isKinematic;
                    if (trigger ? ra == null && rbB == null : !aMoves && !bMoves) continue;
                    float overlapX = System.Math.Min(a.Max.x, b.Max.x) - System.Math.Max(a.Min.x, b.Min.x);
                    float overlapY = System.Math.Min(a.Max.y, b.Max.y) - System.Math.Max(a.Min.y, b.Min.y);
                    if (overlapX < -Skin || overlapY < -Skin || System.Math.Max(overlapX, overlapY) <= Skin) continue;
                    if (trigger && (overlapX <= 0 || overlapY <= 0)) continue;
                    now[(a, b)] = trigger;
                    bool entered = !touching.ContainsKey((a, b));
                    if (trigger)
                    {
                        string message = entered ? "OnTriggerEnter2D" : "OnTriggerStay2D";
                        Send(a, message, b);
                        Send(b, message, a);
                        continue;
                    }
                    Vector2 relative = (ra != null ? ra.velocity : Vector2.zero) - (rbB != null ? rbB.velocity : Vector2.zero);
                    // the normal points from b toward a, along the shallower axis
                    Vector2 centerA = (a.Min + a.Max) / 2, centerB = (b.Min + b.Max) / 2;
                    Vector2 normal = overlapX < overlapY ? new Vector2(centerA.x > centerB.x ? 1 : -1, 0) : new Vector2(0, centerA.y > centerB.y ? 1 : -1);
                    float depth = System.Math.Max(0, overlapX < overlapY ? overlapX : overlapY);
                    if (aMoves) Push(ra, normal, depth);
                    else Push(rbB, -normal, depth);
                    var point = new Vector2((System.Math.Max(a.Min.x, b.Min.x) + System.Math.Min(a.Max.x, b.Max.x)) / 2,
                        (System.Math.Max(a.Min.y, b.Min.y) + System.Math.Min(a.Max.y, b.Max.y)) / 2);
                    string collisionMessage = entered ? "OnCollisionEnter2D" : "OnCollisionStay2D";
                    Send(a, collisionMessage, new Collision2D { collider = b, relativeVelocity = relative, contacts = new[] { new ContactPoint2D { point = point, normal = normal } } });
                    Send(b, collisionMessage, new Collision2D { collider = a, relativeVelocity = -relative, contacts = new[] { new ContactPoint2D { point = point, normal = -normal } } });
                }
            }
            foreach (var pair in touching.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                (BoxCollider2D a, BoxCollider2D b) = pair.Key;
                if (a.destroyed || b.destroyed) continue;
                if (pair.Value)
                {
                    Send(a, "OnTriggerExit2D", b);
                    Send(b, "OnTriggerExit2D", a);
                }
                else
                {
                    Send(a, "OnCollisionExit2D", new Collision2D { collider = b, contacts = new ContactPoint2D[0] });
                    Send(b, "OnCollisionExit2D", new Collision2D { collider = a, contacts = new ContactPoint2D[0] });
                }
            }
            touching = now;
        }

        static void Push(Rigidbody2D rb, Vector2 normal, float depth)
        {
            rb.position += normal * depth;
            float into = Vector2.Dot(rb.velocity, normal);
            if (into < 0) rb.velocity -= normal * into;
        }

        /// <summary>A message goes to the collider's object and to its body's object.</summary>
        static void Send(Collider2D receiver, string message, object argument)
        {
            receiver.gameObject.SendMessage(message, argument);
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject) body.gameObject.SendMessage(message, argument);
        }
    }
}
