/*
 * Drives one camera's position, heading, up vector and field of view every LateUpdate. It blends
 * numbered layers of camera scripts, then adds position offsets from additive scripts. CrossFade
 * and HardCut create a layer the first time its number is used, and the blend walks layers from
 * the highest number to the lowest. Higher layers therefore claim weight first, and once the total
 * weight reaches 1 the lower layers are skipped. Start registers the default additive scripts and
 * cuts to mainScript before blending is allowed to run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CameraControl : MonoBehaviour
{
	public Camera affectedCamera;
	
	public CameraScript mainScript;

	public AdditiveCameraScript[] defaultAdditiveScripts;
	
	public List<CameraLayer> layers = new List<CameraLayer>(4);
	/// <summary>
	/// Maps a layer number to its layer and must hold the same entries as layers; CreateLayer and
	/// RemoveLayer update both together.
	/// </summary>
	private Dictionary<int, CameraLayer> layerIndex = new Dictionary<int, CameraLayer>(4);
	
	private List<AdditiveCameraScript> additiveCameraScripts = new List<AdditiveCameraScript>(2);
	
	private void Awake()
	{
		// Falls back to the Camera component on this GameObject when none is assigned in the
		// inspector.
		if (this.affectedCamera == null) this.affectedCamera = this.camera;
	}
	
	private IEnumerator Start()
	{
		foreach (AdditiveCameraScript script in this.defaultAdditiveScripts)
		{
			AddAdditiveCamera(script);
		}

		if (this.mainScript != null)
		{
			HardCut(this.mainScript);
		}

		// Turning the component off stops LateUpdate from blending while this coroutine keeps
		// running through the wait.
		this.enabled = false;
		yield return LevelInitialization.WaitUntilReady();	// wait until loading's done
		this.enabled = true;
		
		yield break;
	}
	
	public void AddAdditiveCamera(AdditiveCameraScript c)
	{
		this.additiveCameraScripts.Add(c);
	}
	
	public void RemoveAdditiveCamera(AdditiveCameraScript c)
	{
		this.additiveCameraScripts.Remove(c);
	}
	
	// layer of 0 means this is the 'default' layer
	
	public Coroutine CrossFade(CameraScript script, float duration, int layer, EasingType t)
	{
		CameraLayer l;
		if (!this.layerIndex.TryGetValue(layer, out l))
		{
			l = CreateLayer(layer);
		}
		return l.CrossFade(script, duration, t);
	}
	
	public Coroutine CrossFade(CameraScript script, float duration)
	{
		return CrossFade(script, duration, 0, EasingType.none);
	}
	
	public Coroutine CrossFade(CameraScript script, float duration, int layer)
	{
		return CrossFade(script, duration, layer, EasingType.none);
	}
	
	public Coroutine CrossFade(CameraScript script, float duration, EasingType t)
	{
		return CrossFade(script, duration, 0, t);
	}
	
	public Coroutine HardCut(CameraScript script, int layer)
	{
		CameraLayer l;
		if (!this.layerIndex.TryGetValue(layer, out l))
		{
			l = CreateLayer(layer);
		}
		return l.HardCut(script);
	}
	
	public Coroutine HardCut(CameraScript script)
	{
		return HardCut(script, 0);
	}
	
	private static int CompareCameraLayers(CameraLayer a, CameraLayer b)
	{
		// Compares b to a, so the sort puts layers in descending order of layerNumber.
		return b.layerNumber.CompareTo(a.layerNumber);
	}
	
	// create a new layer with the given number
	private CameraLayer CreateLayer(int i)
	{
		CameraLayer result = new CameraLayer(this, i);
		this.layers.Add(result);
		// Dictionary.Add throws on a duplicate key; callers reach this only after TryGetValue has
		// failed for that number.
		this.layerIndex.Add(i, result);
		// keep layers sorted
		this.layers.Sort(CompareCameraLayers);
		return result;
	}
	
	// remove an existing layer
	public void RemoveLayer(int i)
	{
		// Removing a number that has no layer does nothing.
		if (this.layerIndex.ContainsKey(i))
		{
			CameraLayer c = this.layerIndex[i];
			this.layerIndex.Remove(i);
			this.layers.Remove(c);
		}
	}
	
	private void LateUpdate()
	{
		Vector3 position = this.affectedCamera.transform.position;
		Vector3 heading = this.affectedCamera.transform.forward;
		Vector3 up = this.affectedCamera.transform.up;
		
		Vector3 weightedPosition = Vector3.zero;
		Vector3 weightedHeading = Vector3.zero;
		Vector3 weightedUp = Vector3.zero;
		float weightedFOV = this.affectedCamera.fieldOfView;
		
		float totalFOV = 0;
		float activeWeight = 0;
				
		foreach (CameraLayer l in this.layers)
		{
			Vector3 srcPosition = position;
			Vector3 srcHeading = heading;
			Vector3 srcUp = up;
			// weightedFOV is not changed inside this loop, so every layer starts from the camera's
			// current pose and FOV.
			float srcFOV = weightedFOV;
			// Caps each layer at the weight still unclaimed below 1. For example, with
			// activeWeight 0.7 and a layer weight of 0.5, Min gives -0.2, so the layer gets 0.3
			// and the loop then stops at 1. Negative weights clamp to 0.
			float adjustedWeight = Mathf.Clamp01(l.weight + Mathf.Min(1.0f - (activeWeight + l.weight), 0));
			
			if (adjustedWeight > 0)
			{
				activeWeight += adjustedWeight;
				l.GetPositionAndLookVector(ref srcPosition, ref srcHeading, ref srcUp, ref srcFOV);
				weightedPosition += srcPosition * adjustedWeight;
				weightedHeading += srcHeading * (adjustedWeight);
				weightedUp += srcUp * (adjustedWeight);
				totalFOV += srcFOV * (adjustedWeight);
			}
			
			if (activeWeight >= 1) break;
		}
		
		// The sums are already weighted, so the current pose only fills the weight left over. With
		// activeWeight 0 the camera keeps its current pose.
		position = position * (1 - activeWeight) + weightedPosition;
		heading = heading * (1 - activeWeight) + weightedHeading;
		up = up * (1 - activeWeight) + weightedUp;
		weightedFOV = weightedFOV * (1 - activeWeight) + totalFOV;

		Vector3 totalDelta = Vector3.zero;
		foreach (AdditiveCameraScript script in this.additiveCameraScripts)
		{
			// totalDelta is passed by ref, so each script adds to the running sum using the
			// blended heading and up.
			script.GetPositionOffset(ref totalDelta, heading, up);
		}

		position = position + totalDelta;
		
		this.affectedCamera.transform.position = position;
		// A zero heading, such as when opposite weighted headings cancel out, keeps the previous
		// rotation.
		if (heading.magnitude != 0) this.affectedCamera.transform.rotation = Quaternion.LookRotation(heading, up);
		
		this.affectedCamera.fieldOfView = weightedFOV;
	}
}
