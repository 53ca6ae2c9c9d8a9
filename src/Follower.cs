/*
 * After all Update calls each frame, copies the chosen parts of the target's transform onto this
 * object, then applies the world-up override and the world offset.
 */
using UnityEngine;

public class Follower : MonoBehaviour {
	
	public Transform followTransform;
	private Transform trans;
		
	public bool translate = true;
	public bool rotate = true;
	public bool scale = false;
	
	public bool forceWorldUp = false;
	
	public Vector3 worldOffset = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		trans = transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (followTransform) {
			if (translate) trans.position = followTransform.position;
			if (rotate) trans.rotation = followTransform.rotation;
			if (scale) trans.localScale = followTransform.localScale;
			if (forceWorldUp) trans.up = Vector3.up;
			// Added after the copy so the offset stays in world space whatever the target's
			// rotation.
			if (worldOffset != Vector3.zero) trans.position += worldOffset;
		}
	}
}
