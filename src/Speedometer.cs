/*
 * Converts the car's road speed to display units and sends it to the HUD after each frame, both as
 * a rounded number and as a fraction of maxSpeedOnAnalogDial.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CarRoadNavigation))]
public class Speedometer : MonoBehaviour {

	HUD _hud;
	CarRoadNavigation _car;
	
	HUD hud { get { if (_hud == null) _hud = Utils.GetComponentWithTag<HUD>(); return _hud; } }
	CarRoadNavigation car { get { if (_car == null) _car = GetComponent<CarRoadNavigation>(); return _car; } }

	public float maxSpeedOnAnalogDial = 400.0f;
	
	float speed {
		get {
			return MpsToMph(car.roadSpeed);
		}
	}
	
	void Start() {
		StartCoroutine(UpdateHUD());
	}
	
	public static float MpsToMph(float speed) {
		// Both conversions carry a factor of two, so 10 m/s reads as about 11.2 and MphToMps(11.2)
		// gives back about 10.
		return speed * 2.2369363f / 2f;
	}
	
	public static float MphToMps(float speed) {
		return speed * 0.44704f * 2f;
	}
	
	private IEnumerator UpdateHUD() {
		while (true) {
			yield return null;
			
			hud.UpdateNumber("speed_digital", Mathf.RoundToInt(speed));
			hud.UpdateDail("speed_analog", speed / maxSpeedOnAnalogDial);
		}
	}
	
}
