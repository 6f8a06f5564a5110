// Part of the engine stand-in: 2D physics components and the trail renderer; they hold their values, nothing is simulated.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] float m_GravityScale = 1;
        [SerializeField] bool m_Simulated = true;

        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        // The sums of what was added; there is no step that would apply them.
        public Vector2 totalForce { get; set; }
        public float totalTorque { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // The mode is ignored: Force and Impulse add the same amount to the running sum. In
            // Unity, an impulse changes velocity at once, while a force acts over the physics
            // step.
            totalForce += force;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            totalTorque += torque;
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    public sealed class TrailRenderer : Component
    {
        public void Clear()
        {
        }
    }
}
