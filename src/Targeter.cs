/*
 * Contract for receiving the Eyes of a newly acquired target.
 */
using UnityEngine;

public interface Targeter
{
	void OnTargetAcquired(Eyes target);
}
