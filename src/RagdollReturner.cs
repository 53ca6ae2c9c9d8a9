/*
 * Plain holder for a reference to a ragdoll GameObject.
 */
using UnityEngine;

public class RagdollReturner
{
	public GameObject ragdoll;
}
