/*
 * Moves the camera along a curve over the inherited duration once OnStartMoving fires, easing the
 * progress and looking along the curve's horizontal tangent.
 */
using UnityEngine;
using System.Collections;

public class CameraFollowSpline : TargetedCameraScript
{
	public CurveObject curve;
	private float time;
	public EasingType easingType = EasingType.easeInOut;

	private IEnumerator Start()
	{
		// Stays disabled until the level is ready, so Unity skips its update callbacks meanwhile.
		base.enabled = false;
		yield return LevelInitialization.WaitUntilReady();
		base.enabled = true;
	}

	public override void OnStartMoving()
	{
		base.OnStartMoving();
		StartCoroutine("FollowSpline");
	}

	public override void OnStopMoving()
	{
		base.OnStopMoving();
		StopCoroutine("FollowSpline");
	}

	private IEnumerator FollowSpline()
	{
		// Restarting resets progress to the curve's start, and the loop writes eased progress each
		// frame before ending pinned at 1.
		time = 0f;
		Timer timer = new Timer(duration);
		while (timer)
		{
			float ease = timer.progress;
			switch (easingType)
			{
			case EasingType.none:
				ease = timer.progress;
				break;
			case EasingType.easeIn:
				ease = EasingFunction.easeIn.Ease(timer.progress);
				break;
			case EasingType.easeOut:
				ease = EasingFunction.easeOut.Ease(timer.progress);
				break;
			case EasingType.easeInOut:
				ease = EasingFunction.easeInOut.Ease(timer.progress);
				break;
			case EasingType.easeInOutMild:
				ease = EasingFunction.easeInOutMild.Ease(timer.progress);
				break;
			}
			time = ease;
			yield return null;
		}
		time = 1f;
	}

	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		// Progress is mapped through Reparameterize before evaluating, and the tangent is
		// flattened so the view stays level.
		float u = curve.curve.Reparameterize(time, 100);
		pos = curve.curve.Evaluate(u);
		forward = curve.curve.Derivative(u);
		forward = Utils.FlattenY(forward);
		up = Vector3.up;
	}
}
