// Stand-in for UnityEngine.RaycastHit: what a cast found.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        /// <summary>
        /// Unity prefers an attached Rigidbody's transform; this stub always uses the collider's.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }
}
