// Stand-in for Unity's engine (UnityEngine), not the engine itself: plain 2D physics with
// axis-aligned boxes, gravity, resting on solids and trigger messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            // Boxes here ignore the transform's scale and rotation, which Unity applies to a
            // collider's shape.
            return Mathf.Abs(a.x - b.x) < (size.x + other.size.x) / 2 && Mathf.Abs(a.y - b.y) < (size.y + other.size.y) / 2;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        public void AddForce(Vector2 force)
        {
            // Velocity changes at once and mass is ignored, whereas Unity divides by mass and
            // applies the force during the next physics step.
            velocity = new Vector2(velocity.x + force.x * Time.fixedDeltaTime, velocity.y + force.y * Time.fixedDeltaTime);
        }
    }

    public static class Physics2D
    {
        static HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        static Collider2D[] Colliders() =>
            PlayerLoop.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled).ToArray();

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = Colliders();
            var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            foreach (var body in PlayerLoop.Live().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>()).Where(r => r != null).ToArray())
            {
                body.velocity = new Vector2(body.velocity.x, body.velocity.y - 9.81f * body.gravityScale * dt);
                Collider2D box = body.GetComponent<Collider2D>();
                float bottom = box == null ? 0 : body.transform.position.y - box.size.y / 2;
                body.transform.position += (Vector3)(body.velocity * dt);
                if (box == null)
                    continue;
                // comes to rest on top of a solid it was above before this step
                foreach (var solid in colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject && box.Overlaps(c)))
                {
                    float top = solid.transform.position.y + solid.size.y / 2;
                    if (body.velocity.y <= 0 && bottom >= top - 0.05f)
                    {
                        Vector3 p = body.transform.position;
                        body.transform.position = new Vector3(p.x, top + box.size.y / 2, p.z);
                        body.velocity = new Vector2(body.velocity.x, 0);
                    }
                }
                foreach (var trigger in colliders.Where(c => c.isTrigger && c.gameObject != body.gameObject && box.Overlaps(c)))
                    now.Add(new KeyValuePair<Collider2D, Collider2D>(box, trigger));
            }
            foreach (var pair in now)
            {
                if (!touching.Contains(pair))
                    Tell(pair, "OnTriggerEnter2D");
                Tell(pair, "OnTriggerStay2D");
            }
            // Pairs that stop overlapping are dropped with no OnTriggerExit2D, which Unity would
            // send.
            touching = now;
        }

        static void Tell(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            foreach (var b in pair.Key.gameObject.components.OfType<MonoBehaviour>().ToArray())
                b.Send(message, pair.Value);
            foreach (var b in pair.Value.gameObject.components.OfType<MonoBehaviour>().ToArray())
                b.Send(message, pair.Key);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return Colliders().FirstOrDefault(c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    return false;
                Vector3 p = c.transform.position;
                float dx = point.x - System.Math.Max(p.x - c.size.x / 2, System.Math.Min(point.x, p.x + c.size.x / 2));
                float dy = point.y - System.Math.Max(p.y - c.size.y / 2, System.Math.Min(point.y, p.y + c.size.y / 2));
                return dx * dx + dy * dy <= radius * radius;
            });
        }
    }
}
