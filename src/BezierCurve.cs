using UnityEngine;

/// <summary>
/// A cubic Bezier curve from origin to destination, shaped by two control points. Time runs 0..1
/// along the curve but not at even speed; Reparameterize turns a share of the length into time.
/// </summary>
public class BezierCurve : Curve
{
	/// <summary>
	/// Samples of the first, coarse pass of the closest point searches.
	/// </summary>
	private const int searchSamples = 16;
	/// <summary>
	/// Pieces of the arc length integral, each taken with 5-point Gauss-Legendre.
	/// </summary>
	private const int lengthPieces = 4;
	private static readonly float[] gaussPoints = { 0f, -0.5384693f, 0.5384693f, -0.9061798f, 0.9061798f };
	private static readonly float[] gaussWeights = { 0.5688889f, 0.4786287f, 0.4786287f, 0.2369269f, 0.2369269f };

	private Vector3 p0, p1, p2, p3;
	private float _length;

	public BezierCurve(Vector3 origin, Vector3 originControl, Vector3 destinationControl, Vector3 destination)
	{
		p0 = origin;
		p1 = originControl;
		p2 = destinationControl;
		p3 = destination;
		_length = ArcLength(1f);
	}

	public float length
	{
		get { return _length; }
	}

	public Vector3 curveOrigin
	{
		get { return p0; }
	}

	public Vector3 curveDestination
	{
		get { return p3; }
	}

	public Vector3 Evaluate(float time)
	{
		float u = 1f - time;
		return u * u * u * p0 + 3f * u * u * time * p1 + 3f * u * time * time * p2 + time * time * time * p3;
	}

	/// <summary>
	/// Not normalized: its length is the speed in metres per unit of time.
	/// </summary>
	public Vector3 Derivative(float time)
	{
		float u = 1f - time;
		return 3f * u * u * (p1 - p0) + 6f * u * time * (p2 - p1) + 3f * time * time * (p3 - p2);
	}

	private Vector3 SecondDerivative(float time)
	{
		return 6f * (1f - time) * (p2 - 2f * p1 + p0) + 6f * time * (p3 - 2f * p2 + p1);
	}

	/// <summary>
	/// Length from the origin to the time.
	/// </summary>
	private float ArcLength(float time)
	{
		float sum = 0f;
		float piece = time / lengthPieces;
		for (int i = 0; i < lengthPieces; i++)
		{
			float middle = piece * (i + 0.5f);
			for (int j = 0; j < gaussPoints.Length; j++)
			{
				sum += gaussWeights[j] * Derivative(middle + gaussPoints[j] * piece * 0.5f).magnitude;
			}
		}
		return sum * piece * 0.5f;
	}

	/// <summary>
	/// Time at a distance from the origin, by Newton's method from the guess of even speed.
	/// </summary>
	private float TimeAtLength(float distance, int iterations)
	{
		if (_length <= 0f) return 0f;
		float time = Mathf.Clamp01(distance / _length);
		for (int i = 0; i < iterations; i++)
		{
			float speed = Derivative(time).magnitude;
			if (speed == 0f) break;
			time = Mathf.Clamp01(time - (ArcLength(time) - distance) / speed);
		}
		return time;
	}

	/// <summary>
	/// time is a share 0..1 of the length, clamped to that range.
	/// </summary>
	public float Reparameterize(float time, int iterations)
	{
		return TimeAtLength(Mathf.Clamp01(time) * _length, iterations);
	}

	/// <summary>
	/// Stops at either end of the curve, leaving in distance what could not be moved (0 when all
	/// of it was).
	/// </summary>
	public Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time)
	{
		float target = ArcLength(currentTime) + distance;
		if (target > _length)
		{
			distance = target - _length;
			time = 1f;
		}
		else if (target < 0f)
		{
			distance = target;
			time = 0f;
		}
		else
		{
			distance = 0f;
			time = TimeAtLength(target, iterations);
		}
		return Evaluate(time);
	}

	/// <summary>
	/// Nearest of a few samples, then Newton's method on the distance's slope.
	/// </summary>
	public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
	{
		time = ClosestSample(v);
		for (int i = 0; i < iterations; i++)
		{
			Vector3 offset = Evaluate(time) - v;
			Vector3 d = Derivative(time);
			float slope = Vector3.Dot(offset, d);
			float curvature = Vector3.Dot(d, d) + Vector3.Dot(offset, SecondDerivative(time));
			if (curvature <= 0f) break;
			time = Mathf.Clamp01(time - slope / curvature);
		}
		return Evaluate(time);
	}

	/// <summary>
	/// Nearest of a few samples, then a search that halves its step each iteration.
	/// </summary>
	public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
	{
		time = ClosestSample(v);
		float step = 1f / searchSamples;
		for (int i = 0; i < iterations; i++)
		{
			step *= 0.5f;
			float before = Mathf.Clamp01(time - step);
			float after = Mathf.Clamp01(time + step);
			float best = (Evaluate(time) - v).sqrMagnitude;
			float beforeDistance = (Evaluate(before) - v).sqrMagnitude;
			float afterDistance = (Evaluate(after) - v).sqrMagnitude;
			if (beforeDistance < best && beforeDistance <= afterDistance)
			{
				time = before;
			}
			else if (afterDistance < best)
			{
				time = after;
			}
		}
		return Evaluate(time);
	}

	private float ClosestSample(Vector3 v)
	{
		float bestTime = 0f;
		float best = float.MaxValue;
		for (int i = 0; i <= searchSamples; i++)
		{
			float time = (float)i / searchSamples;
			float distance = (Evaluate(time) - v).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				bestTime = time;
			}
		}
		return bestTime;
	}

	/// <summary>
	/// Box around iterations + 1 points spread evenly over time, the two ends included.
	/// </summary>
	public Bounds Boundingbox(int iterations)
	{
		iterations = Mathf.Max(iterations, 1);
		Vector3 min = p0;
		Vector3 max = p0;
		for (int i = 1; i <= iterations; i++)
		{
			Vector3 p = Evaluate((float)i / iterations);
			min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	public Curve Flipped()
	{
		return new BezierCurve(p3, p2, p1, p0);
	}

	/// <summary>
	/// Marks density + 1 points spread evenly over time, in the curve's own space.
	/// </summary>
	public void DrawGizmos(int density)
	{
		density = Mathf.Max(density, 1);
		for (int i = 0; i <= density; i++)
		{
			Gizmos.DrawWireSphere(Evaluate((float)i / density), 0.25f);
		}
	}
}
