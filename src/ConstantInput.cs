/*
 * Always reports straight steering and full throttle, whatever the enable flags say.
 */
using UnityEngine;

public class ConstantInput : CarInput {
	
	public override InputValue GetInput() {
		return new InputValue(0.0f, 1.0f);
	}
	
}
