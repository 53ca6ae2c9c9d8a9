/*
 * Abstract base for components adjusting a camera offset in place.
 */
using UnityEngine;

public abstract class AdditiveCameraScript : MonoBehaviour
{
	public abstract void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up);
}
