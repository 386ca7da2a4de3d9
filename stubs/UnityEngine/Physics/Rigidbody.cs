// Stand-in for UnityEngine.Rigidbody, RigidbodyConstraints and Collision. Nothing is simulated; a Rigidbody
// marks which colliders take part in trigger and collision messages (see Physics.StepTriggers).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive: the other side of the contact.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        /// <summary>The other collider's Rigidbody object, or its own object when it has none.</summary>
        public GameObject gameObject { get; internal set; }
    }
}
