/*
 * Chase camera that sits behind a followed car at a fixed world height and looks at a point above
 * the car's center. Distance, height and look offset can be blended over time by one named
 * coroutine, and can be returned to their values from Awake. Once level setup finishes, Start
 * applies quality-dependent overrides, including the clip planes of the camera found through the
 * tagged camera system.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraFollowCar : CameraScript
{
	[Serializable]
	public class CameraSetting
	{
		public QualityPreset quality;
		public bool usePlayerLook;
		public float followDistance = 5f;
		public float cameraHeight = 5f;
		public float heightOffset = 2f;
		public float nearClipPlane = 10f;
		public float farClipPlane = 300f;
	}

	private struct CamFadeSetting
	{
		public float followDistance;
		public float cameraHeight;
		public float heightOffset;
		public float time;

		public CamFadeSetting(float followDistance, float cameraHeight, float heightOffset, float time)
		{
			this.followDistance = followDistance;
			this.cameraHeight = cameraHeight;
			this.heightOffset = heightOffset;
			this.time = time;
		}
	}

	private Quality _quality;
	private CameraControl _control;
	public float followDistance = 5f;
	public float cameraHeight = 5f;
	public float heightOffset = 2f;
	public float steeringLook = 1f;
	private float orgFollowDistance;
	private float orgCameraHeight;
	private float orgHeightOffset;
	public bool lookToPlayer;
	public CameraSetting[] overrideSettings;
	private float yawRot;

	private Quality quality
	{
		get
		{
			if (_quality == null)
			{
				_quality = Utils.GetComponentWithTag<Quality>();
			}
			return _quality;
		}
	}

	private CameraControl control
	{
		get
		{
			if (_control == null)
			{
				_control = Utils.GetComponentWithTag<CameraControl>("CameraSystem");
			}
			return _control;
		}
	}

	public CarRoadNavigation carToFollow { set; get; }

	private void Awake()
	{
		// Captured before any fade or quality override changes the fields, so
		// FadeCamSettingsToOriginal returns to the inspector values.
		orgFollowDistance = followDistance;
		orgCameraHeight = cameraHeight;
		orgHeightOffset = heightOffset;
	}

	public Coroutine FadeCamSettings(float followDistance, float cameraHeight, float heightOffset, float time)
	{
		// Stopping by name first keeps a single fade driving the fields, and a new fade starts
		// from wherever the previous one left them.
		StopCoroutine("DoFade");
		return StartCoroutine("DoFade", new CamFadeSetting(followDistance, cameraHeight, heightOffset, time));
	}

	public Coroutine FadeCamSettingsToOriginal(float time)
	{
		return FadeCamSettings(orgFollowDistance, orgCameraHeight, orgHeightOffset, time);
	}

	private IEnumerator DoFade(CamFadeSetting settings)
	{
		Timer t = new Timer(settings.time);
		// Each frame lerps from these start values by the timer's progress, then snaps to the
		// targets so the final values are exact.
		float startFollowDistance = followDistance;
		float startCameraHeight = cameraHeight;
		float startHeightOffset = heightOffset;
		while (t)
		{
			followDistance = Mathf.Lerp(startFollowDistance, settings.followDistance, t.progress);
			cameraHeight = Mathf.Lerp(startCameraHeight, settings.cameraHeight, t.progress);
			heightOffset = Mathf.Lerp(startHeightOffset, settings.heightOffset, t.progress);
			yield return null;
		}
		followDistance = settings.followDistance;
		cameraHeight = settings.cameraHeight;
		heightOffset = settings.heightOffset;
	}

	private IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
		QualityPreset setting = quality.quality;
		// Every entry matching the current preset is applied, so with duplicates the last one
		// wins; with no match the inspector values stay.
		foreach (CameraSetting camSettings in overrideSettings)
		{
			if (camSettings.quality == setting)
			{
				followDistance = camSettings.followDistance;
				cameraHeight = camSettings.cameraHeight;
				heightOffset = camSettings.heightOffset;
				Camera affectedCamera = control.affectedCamera;
				affectedCamera.nearClipPlane = camSettings.nearClipPlane;
				affectedCamera.farClipPlane = camSettings.farClipPlane;
				lookToPlayer = camSettings.usePlayerLook;
			}
		}
	}

	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		// With no car assigned, pos, forward and up keep whatever the caller passed in.
		if (!(carToFollow == null))
		{
			Vector3 centerPosition = carToFollow.centerPosition;
			pos = centerPosition - Utils.FlattenY(carToFollow.forward.normalized) * followDistance;
			// Overwriting y makes cameraHeight an absolute world height rather than one relative
			// to the car.
			pos.y = cameraHeight;
			Vector3 lookTarget = centerPosition + Vector3.up * heightOffset;
			if (lookToPlayer)
			{
				// Only x is blended toward the car's position, clamped by Lerp: 0 keeps the
				// center, 1 uses the car's x, and 0.5 gives the midpoint.
				lookTarget.x = Mathf.Lerp(lookTarget.x, carToFollow.position.x, steeringLook);
			}
			forward = lookTarget - pos;
			up = Vector3.up;
		}
	}
}
