/*
 * Defines the steering and throttle pair read each frame and the base input source; ActivateInput
 * and DeactivateInput switch both channels together, and subclasses can consult those flags when
 * building their InputValue.
 */
using UnityEngine;

public struct InputValue {
	public float steering;
	public float throttle;
	
	public InputValue(float steering, float throttle) {
		this.steering = steering;
		this.throttle = throttle;
	}
};

public abstract class CarInput : MonoBehaviour {

	public bool steeringEnabled { get; private set; }
	public bool throttleEnabled { get; private set; }
	
	public abstract InputValue GetInput();

	public virtual void ActivateInput() {
		steeringEnabled = true;
		throttleEnabled = true;
	}
	
	public virtual void DeactivateInput() {
		steeringEnabled = false;
		throttleEnabled = false;
	}
	
}
