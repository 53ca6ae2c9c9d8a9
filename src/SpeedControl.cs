/*
 * Base speed model: actual speed is possibleSpeed scaled by the car's current throttle input, and
 * both speeds are plain overridable properties.
 */
using UnityEngine;

public class SpeedControl : MonoBehaviour {
	
	private CarRoadNavigation _car;
	protected CarRoadNavigation car { get { if (_car == null) _car = GetComponent<CarRoadNavigation>(); return _car; } }
	
	public virtual float desiredSpeed { get; set; }
	public virtual float possibleSpeed { get; set; }
	public virtual float speed {
		get {
			return possibleSpeed * car.input.throttle;
		}
	}
}
