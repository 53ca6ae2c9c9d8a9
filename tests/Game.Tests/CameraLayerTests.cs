/*
 * Two CameraFixedOffset scripts each follow their own object, at z 10 with fov 60 and at z 110
 * with fov 90. A CameraControl crossfades from the first to the second over 1 s with easeIn. The
 * asserts take 15 frames as half that time: z = 10 + 0.25 × 100 = 35 and fov = 60 + 0.25 × 30 =
 * 67.5. After 31 frames in all, the camera holds the second script's pose.
 */
using UnityEngine;
using UnityHost;
using Xunit;

public class CameraLayerTests
{
	/// <summary>
	/// The object is its own camera target.
	/// </summary>
	static CameraFixedOffset FixedCamera(Vector3 target, float fieldOfView)
	{
		GameObject go = new GameObject("Target");
		go.transform.position = target;
		CameraFixedOffset script = go.AddComponent<CameraFixedOffset>();
		script.camTarget = go.transform;
		script.fieldOfView = fieldOfView;
		return script;
	}

	[Fact]
	public void CrossFadeBlendsTheCameraFromOneScriptToTheNext()
	{
		Host.Reset();
		// Each script puts the camera at its target plus (-8, 3, 0).
		CameraFixedOffset a = FixedCamera(new Vector3(0f, 0f, 10f), 60f);
		CameraFixedOffset b = FixedCamera(new Vector3(0f, 0f, 110f), 90f);
		GameObject system = new GameObject("CameraSystem");
		Camera cam = system.AddComponent<Camera>();
		CameraControl control = system.AddComponent<CameraControl>();
		// No additive scripts, so only the main script and the fade move the camera.
		control.defaultAdditiveScripts = new AdditiveCameraScript[0];
		control.mainScript = a;
		Host.Step(3);
		Assert.Equal(10f, cam.transform.position.z, 0.001f);

		control.CrossFade(b, 1f, EasingType.easeIn);
		Vector3 pos = cam.transform.position, forward = cam.transform.forward, up = cam.transform.up;
		float fov = cam.fieldOfView;
		// Right after CrossFade, before any frame, the first layer still reports the first
		// script's pose.
		control.layers[0].GetPositionAndLookVector(ref pos, ref forward, ref up, ref fov);
		Assert.Equal(10f, pos.z, 0.001f);
		Assert.Equal(60f, fov, 0.001f);

		// Half the time with easeIn is a quarter of the way.
		Host.Step(15);
		Assert.Equal(35f, cam.transform.position.z, 0.01f);
		Assert.Equal(67.5f, cam.fieldOfView, 0.01f);

		// Sixteen more frames pass the end of the fade.
		Host.Step(16);
		Assert.Equal(-8f, cam.transform.position.x, 0.001f);
		Assert.Equal(3f, cam.transform.position.y, 0.001f);
		Assert.Equal(110f, cam.transform.position.z, 0.001f);
		Assert.Equal(90f, cam.fieldOfView, 0.001f);
	}
}
