using UnityEngine;
using UnityHost;
using Xunit;

public class CurveTests
{
	// A straight piece along +z whose control points bunch towards the end, so time runs unevenly.
	static CurveObject UnevenStraight(GameObject go)
	{
		CurveObject c = go.AddComponent<CurveObject>();
		c.origin = Vector3.zero;
		c.originControl = new Vector3(0f, 0f, 25f);
		c.destinationControl = new Vector3(0f, 0f, 28f);
		c.destination = new Vector3(0f, 0f, 30f);
		return c;
	}

	[Fact]
	public void RoadSegmentPlacesByDistanceAlongItsCurve()
	{
		Host.Reset();
		GameObject go = new GameObject("Segment");
		UnevenStraight(go);
		RoadSegment segment = go.AddComponent<RoadSegment>();

		segment.beginPoint = new Vector3(5f, 0f, 100f);

		Assert.Equal(30f, segment.curveLength, 0.001f);
		Assert.Equal(130f, segment.endPoint.z, 0.001f);
		// Half the length is 15 m in, though time 0.5 of this curve is at 23.6 m.
		Vector3 half = segment.GetPosition(0.5f);
		Assert.Equal(5f, half.x, 0.001f);
		Assert.Equal(115f, half.z, 0.01f);
	}

	[Fact]
	public void LengthOfABendIsItsArcLength()
	{
		// The usual cubic for a quarter circle of radius 10: length 10 * pi / 2.
		float k = 10f * 0.5522848f;
		Curve bend = new BezierCurve(Vector3.zero, new Vector3(0f, 0f, k), new Vector3(10f - k, 0f, 10f), new Vector3(10f, 0f, 10f));

		Assert.InRange(bend.length, 15.70f, 15.72f);
		// A quarter of the length is 22.5 degrees around from the start.
		Vector3 p = bend.Evaluate(bend.Reparameterize(0.25f, 5));
		Assert.Equal(10f - 10f * 0.9238795f, p.x, 0.01f);
		Assert.Equal(10f * 0.3826834f, p.z, 0.01f);
	}

	[Fact]
	public void ClosestPointIsFoundFromBesideTheCurve()
	{
		Curve curve = new BezierCurve(Vector3.zero, new Vector3(0f, 0f, 10f), new Vector3(10f, 0f, 20f), new Vector3(10f, 0f, 30f));
		Vector3 onCurve = curve.Evaluate(0.3f);
		Vector3 side = Vector3.Cross(Vector3.up, curve.Derivative(0.3f)).normalized;
		Vector3 beside = onCurve + side * 2f;

		float time, binaryTime;
		Vector3 found = curve.ClosestPointOnCurve(beside, 10, out time);
		curve.ClosestPointOnCurveBinary(beside, 20, out binaryTime);

		Assert.Equal(0.3f, time, 0.001f);
		Assert.Equal(0f, (found - onCurve).magnitude, 0.01f);
		Assert.Equal(0.3f, binaryTime, 0.001f);
	}

	[Fact]
	public void FlippedRunsTheSameCurveBackwards()
	{
		Curve curve = new BezierCurve(Vector3.zero, new Vector3(0f, 0f, 10f), new Vector3(10f, 0f, 20f), new Vector3(10f, 0f, 30f));
		Curve flipped = curve.Flipped();

		Assert.Equal(curve.curveDestination, flipped.curveOrigin);
		Assert.Equal(curve.curveOrigin, flipped.curveDestination);
		Assert.Equal(curve.length, flipped.length, 0.001f);
		Assert.Equal(0f, (flipped.Evaluate(0.2f) - curve.Evaluate(0.8f)).magnitude, 0.001f);
	}
}
