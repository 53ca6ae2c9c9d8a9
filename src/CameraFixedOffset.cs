/*
 * Places the camera at an offset from a target transform, blending between a near and a far offset
 * by distanceFraction, and aims it at a point raised above the target by a similarly blended
 * height.
 */
using UnityEngine;

public class CameraFixedOffset : TargetedCameraScript
{
	private float _distanceFraction;
	public float minHeighOffset;
	public Transform camTarget;
	public Vector3 minOffsetToTarget = new Vector3(-8f, 3f, 0f);
	public Vector3 maxOffsetToTarget = new Vector3(-20f, 8f, 0f);
	public float maxHeightOffset = 5f;
	public float fieldOfView = 60f;

	public float distanceFraction
	{
		get
		{
			return _distanceFraction;
		}
		set
		{
			_distanceFraction = value;
		}
	}

	/// <summary>
	/// Only the far end of both blends is replaced, so these values take full effect at
	/// distanceFraction 1.
	/// </summary>
	public void HardSetOffset(Vector3 offset, float heightOffset)
	{
		maxOffsetToTarget = offset;
		maxHeightOffset = heightOffset;
	}

	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		Vector3 position = camTarget.position;
		pos = position;
		forward = Vector3.zero;
		Vector3 offset = Vector3.Lerp(minOffsetToTarget, maxOffsetToTarget, distanceFraction);
		forward -= offset.x * camTarget.right;
		forward -= offset.y * Vector3.up;
		forward -= offset.z * camTarget.forward;
		// pos ends up as target plus offset along target right, world up and target forward; with
		// the default offsets, fraction 0.5 gives (-14, 5.5, 0), so 14 units to the left and 5.5
		// up.
		pos -= forward;
		position.y += Mathf.Lerp(minHeighOffset, maxHeightOffset, distanceFraction);
		forward = (position - pos).normalized;
		up = Vector3.up;
	}

	public override void GetFieldOfView(ref float fov)
	{
		fov = fieldOfView;
	}
}
