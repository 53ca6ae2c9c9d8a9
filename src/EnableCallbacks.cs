using UnityEngine;

/// <summary>
/// For objects that need to follow a host MonoBehaviour's enable and disable calls.
/// </summary>
public interface EnableCallbacks
{
	void OnEnable();   //monobehavior OnEnable was called
	void OnDisable();  //monobehavior OnDisable was called
}
