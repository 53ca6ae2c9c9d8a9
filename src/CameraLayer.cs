using UnityEngine;
using System.Collections;

/// <summary>
/// One blend layer of a CameraControl: it shows one script, or two while it cross-fades from the
/// one to the other. weight is the layer's share of the camera.
/// </summary>
public class CameraLayer
{
	public int layerNumber;
	/// <summary>
	/// 0..1. An empty layer has none: a fade to its first script raises it to 1, and a fade to no
	/// script lowers it to 0.
	/// </summary>
	public float weight = 0f;

	private CameraControl owner;
	private CameraScript current;
	/// <summary>
	/// The script being faded out; null when no fade runs.
	/// </summary>
	private CameraScript previous;
	/// <summary>
	/// Share of current against previous, 0..1.
	/// </summary>
	private float blend = 1f;
	/// <summary>
	/// Counts fades; a running fade stops when a newer one starts.
	/// </summary>
	private int fadeCount = 0;

	public CameraLayer(CameraControl owner, int layerNumber)
	{
		this.owner = owner;
		this.layerNumber = layerNumber;
	}

	/// <summary>
	/// Blends from the current script to the given one over duration seconds, eased by t. The new
	/// script starts moving now, the old one stops when the fade is done. A fade started during
	/// another first drops the script that was fading out.
	/// </summary>
	public Coroutine CrossFade(CameraScript script, float duration, EasingType t)
	{
		if (script != current)
		{
			EndFade();
			previous = current;
			current = script;
			blend = 0f;
			if (current != null) current.OnStartMoving();
		}
		fadeCount++;
		return owner.StartCoroutine(Fade(fadeCount, duration, EasingFunction.Create(t)));
	}

	/// <summary>
	/// Shows the script at once; the returned Coroutine is already done.
	/// </summary>
	public Coroutine HardCut(CameraScript script)
	{
		return CrossFade(script, 0f, EasingType.none);
	}

	private IEnumerator Fade(int fade, float duration, EasingFunction easing)
	{
		float startBlend = blend;
		float startWeight = weight;
		float endWeight = (current != null) ? 1f : 0f;
		Timer timer = new Timer(duration);
		while (fade == fadeCount)
		{
			// A null easing function is linear.
			float progress = (easing != null) ? easing.Ease(timer.progress) : timer.progress;
			blend = Mathf.Lerp(startBlend, 1f, progress);
			weight = Mathf.Lerp(startWeight, endWeight, progress);
			if (!timer)
			{
				EndFade();
				yield break;
			}
			yield return null;
		}
	}

	private void EndFade()
	{
		blend = 1f;
		if (previous != null)
		{
			previous.OnStopMoving();
		}
		previous = null;
	}

	/// <summary>
	/// The refs come in as the camera's pose and field of view and go out as the blend of the
	/// layer's scripts; an empty layer leaves them unchanged.
	/// </summary>
	public void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up, ref float fov)
	{
		// While fading to no script, the script fading out is shown alone and the weight fades it.
		CameraScript to = (current != null) ? current : previous;
		CameraScript from = (current != null) ? previous : null;

		Vector3 fromPos = pos;
		Vector3 fromForward = forward;
		Vector3 fromUp = up;
		float fromFov = fov;
		GetPose(from, ref fromPos, ref fromForward, ref fromUp, ref fromFov);
		GetPose(to, ref pos, ref forward, ref up, ref fov);

		if (from != null)
		{
			pos = Vector3.Lerp(fromPos, pos, blend);
			forward = Vector3.Lerp(fromForward, forward, blend);
			up = Vector3.Lerp(fromUp, up, blend);
			fov = Mathf.Lerp(fromFov, fov, blend);
		}
	}

	private static void GetPose(CameraScript script, ref Vector3 pos, ref Vector3 forward, ref Vector3 up, ref float fov)
	{
		if (script == null) return;
		script.GetPositionAndLookVector(ref pos, ref forward, ref up);
		script.GetFieldOfView(ref fov);
	}
}
