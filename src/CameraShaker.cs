using UnityEngine;

/*
 * Shakes the camera up and down on a hit; the shake dies away over its duration
 */
public class CameraShaker : AdditiveCameraScript
{
	public float amplitude = 0.3f;
	public float duration = 0.6f;
	public float speed = 50.0f;

	private float magnitude = 0.0f;
	/// <summary>
	/// The default value reads as finished, so there is no offset before the first shake.
	/// </summary>
	private Timer shakeTime;

	/// <summary>
	/// A new shake replaces a running one.
	/// </summary>
	public void Shake(float magnitude)
	{
		this.magnitude = magnitude;
		shakeTime = new Timer(duration);
	}

	public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up)
	{
		// The amplitude falls linearly from amplitude*magnitude to 0.
		float fade = 1f - shakeTime.progress;
		offset += up * (Mathf.Sin(shakeTime.time * speed) * amplitude * magnitude * fade);
	}
}
