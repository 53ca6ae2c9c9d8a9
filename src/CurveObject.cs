using UnityEngine;

/// <summary>
/// Holds the curve of a road segment or a camera path. The control points are offsets from the
/// object's transform.position; the default is a straight piece 30 metres along +z.
/// </summary>
public class CurveObject : MonoBehaviour
{
	public Vector3 origin = Vector3.zero;
	public Vector3 originControl = new Vector3(0f, 0f, 10f);
	public Vector3 destinationControl = new Vector3(0f, 0f, 20f);
	public Vector3 destination = new Vector3(0f, 0f, 30f);

	private Curve _curve;

	/// <summary>
	/// Made from the control points on first use; later changes to them are not seen.
	/// </summary>
	public Curve curve
	{
		get
		{
			if (_curve == null)
			{
				_curve = new BezierCurve(origin, originControl, destinationControl, destination);
			}
			return _curve;
		}
	}
}
