// Stand-in for the Unity engine, not the engine: 2D bodies, circle colliders, ray casts and triggers,
// plainly (no gravity, no collision response).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Circle-only physics. It gives moving bodies with force and drag, ray and overlap queries
    /// over enabled circles, and one-shot trigger entry messages.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal Vector2 center { get { return (Vector2)transform.position + offset; } }
    }

    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyConstraints2D { None, FreezePositionY = 2 }

    // Mass 1: a force changes the velocity over the next physics step, an impulse at once; drag slows it.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public RigidbodyConstraints2D constraints;
        internal Vector2 force;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force;
            }
            else
            {
                this.force += force;
            }
        }

        public void AddRelativeForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { AddForce(transform.rotation * force, mode); }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<CircleCollider2D> Colliders(int layerMask)
        {
            return Engine.All<CircleCollider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);
        }

        // The nearest collider on the ray; one the ray starts in is hit where it starts.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            Vector2 d = direction.normalized;
            foreach (CircleCollider2D c in Colliders(layerMask))
            {
                Vector2 m = origin - c.center;
                float b = Vector2.Dot(m, d);
                float outside = Vector2.Dot(m, m) - c.radius * c.radius;
                float discriminant = b * b - outside;
                float t = System.Math.Max(0, -b - (float)System.Math.Sqrt(System.Math.Max(0, discriminant)));
                if (discriminant >= 0 && (outside <= 0 || b < 0) && t <= distance && (hit.collider == null || t < (hit.point - origin).magnitude))
                {
                    hit = new RaycastHit2D { collider = c, point = origin + d * t };
                }
            }
            return hit;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            // Unity's default mask for this query leaves out the Ignore Raycast layer; here -1
            // includes every layer.
            return Colliders(layerMask).Where(c => Vector2.Distance(c.center, point) <= radius + c.radius).ToArray();
        }

        // Moves the bodies, then sends OnTriggerEnter2D to both sides of each new overlap with a trigger.
        internal static void Step()
        {
            foreach (Rigidbody2D body in Engine.All<Rigidbody2D>())
            {
                body.velocity = (body.velocity + body.force * Time.fixedDeltaTime) * (1 / (1 + body.drag * Time.fixedDeltaTime));
                body.force = Vector2.zero;
                if (body.constraints == RigidbodyConstraints2D.FreezePositionY)
                {
                    body.velocity.y = 0;
                }
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
            }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            CircleCollider2D[] colliders = Colliders(-1).ToArray();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    // Unity sends trigger messages only when one of the pair has a Rigidbody2D,
                    // and also sends stay and exit messages; here any overlapping pair with a
                    // trigger gets only the entry message.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && Vector2.Distance(a.center, b.center) < a.radius + b.radius
                        && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Send(a, b);
                        Send(b, a);
                    }
                }
            }
            touching = now;
        }

        static void Send(Collider2D to, Collider2D other)
        {
            foreach (MonoBehaviour script in to.GetComponents<MonoBehaviour>())
            {
                Engine.Call(script, "OnTriggerEnter2D", other);
            }
        }
    }
}
