/*
 * Gathers ragdoll collisions registered within one frame and pushes two parts upward when they
 * strike the same collider from roughly opposite sides. Each call to RegisterCollision compares
 * the new collision with those already stored for the current frame before storing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollColliderManager : MonoBehaviour
{
	/// <summary>
	/// Starts at -10, so the first registration always clears the list and records the current
	/// frame.
	/// </summary>
	private int frame = -10;
	
	private List<RagCollision> hits = new List<RagCollision>();
	
	public void RegisterCollision (RagdollCollider rag, Collision col)
	{
		if (this.frame != Time.frameCount)
		{
			this.hits.Clear ();
			this.frame = Time.frameCount;
		}
		
		RagCollision rg = new RagCollision (rag, col);
		// Runs before the Add, so a collision is never compared with itself.
		CheckFor (rg);
		this.hits.Add (rg);
	}
	
	private void CheckFor (RagCollision rg)
	{
		foreach (RagCollision rgc in this.hits)
		{
			if (rgc.collision.collider == rg.collision.collider)
			{
				foreach (ContactPoint cp in rgc.collision.contacts)
				{
					foreach (ContactPoint cp2 in rg.collision.contacts)
					{
						// A dot product below -0.5 means the normals are more than 120 degrees
						// apart; the force is added once per matching contact pair, so several
						// pairs stack.
						if (Vector3.Dot (cp.normal.normalized, cp2.normal.normalized) < -0.5f)
						{
							rg.ragdoll.rigidbody.AddForce (Vector3.up * 130f);
							
							rgc.ragdoll.rigidbody.AddForce (Vector3.up * 130f);
						}
					}
				}
			}
		}
	}
	
	internal struct RagCollision
	{
		public RagdollCollider ragdoll;
		public Collision collision;
		
		public RagCollision (RagdollCollider rag, Collision col)
		{
			ragdoll = rag;
			collision = col;
		}
	}
}
