using UnityEngine;

/// <summary>
/// Base of the scripts a CameraLayer drives the camera with. The ref arguments come in as the
/// camera's current pose and go out as the pose the script wants.
/// </summary>
public abstract class CameraScript : MonoBehaviour
{
	public abstract void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up);

	/// <summary>
	/// Leaves fov unchanged unless overridden.
	/// </summary>
	public virtual void GetFieldOfView(ref float fov)
	{
	}

	/// <summary>
	/// Called by the layer when it starts fading to or cuts to this script.
	/// </summary>
	public virtual void OnStartMoving()
	{
	}

	/// <summary>
	/// Called by the layer once this script is no longer shown.
	/// </summary>
	public virtual void OnStopMoving()
	{
	}
}
