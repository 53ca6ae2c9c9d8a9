/*
 * Abstract contract for car collision handlers: a check step, plus activation and deactivation.
 */
using UnityEngine;

public abstract class CarCollision : MonoBehaviour {
	
    public abstract void CheckCollision();
    public abstract void Activate();
    public abstract void Deactivate();
}
