using UnityEngine;

/// <summary>
/// A camera script that moves to its target over a set time.
/// </summary>
public abstract class TargetedCameraScript : CameraScript
{
	/// <summary>
	/// Seconds the move takes.
	/// </summary>
	public float duration = 3f;
}
