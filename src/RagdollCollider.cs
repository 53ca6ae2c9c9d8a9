using UnityEngine;

/// <summary>
/// One limb of a ragdoll, with the rigidbody that RagdollColliderManager pushes.
/// </summary>
public class RagdollCollider : MonoBehaviour {
}
