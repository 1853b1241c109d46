// Stand-in for Unity's 2D physics and renderers. Physics stays plain: a Dynamic Rigidbody2D integrates the forces
// applied to it; there is no gravity and no collision detection (the host reports contacts through EngineHost).
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float mass = 1;
        public Vector2 velocity;
        public bool freezeRotation;
        public PhysicsMaterial2D sharedMaterial;
        Vector2 force;

        public void AddForce(Vector2 value, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                velocity = velocity + value * (1 / mass);
            }
            else
            {
                force = force + value;
            }
        }

        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity = velocity + force * (dt / mass);
                transform.position = transform.position + (Vector3)(velocity * dt);
            }
            force = Vector2.zero;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;

        public Collision2D(GameObject other, Vector2 point)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint2D { point = point } };
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // With no collision detection, a ray meets nothing.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return new RaycastHit2D();
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        /// <summary>
        /// Only the flag is set and nothing is emitted; the flag also stays true, while Unity's
        /// read-only isPlaying turns false once the system stops.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }
    }
}
