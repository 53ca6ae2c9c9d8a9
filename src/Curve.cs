using UnityEngine;

public interface Curve
{
	/// <summary>
	/// Used to turn a distance along the curve into a time parameter.
	/// </summary>
	float length { get; }
	Vector3 Evaluate(float time);
	Vector3 Derivative(float time);
	/// <summary>
	/// More iterations give a closer arc-length mapping but cost more.
	/// </summary>
	float Reparameterize(float time, int iterations);
	/// <summary>
	/// Moves a distance along the curve from currentTime; distance is passed by ref and time comes
	/// back as an out value.
	/// </summary>
	Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time);
	Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time);
	/// <summary>
	/// The same result as ClosestPointOnCurve, found with a binary search over time.
	/// </summary>
	Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time);
	Bounds Boundingbox(int iterations);
	Curve Flipped(); //get a curve that is the inverse of this one (A to B; B to A)
	Vector3 curveOrigin { get; }
	Vector3 curveDestination { get; }
	void DrawGizmos(int density);
}
