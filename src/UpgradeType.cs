/*
 * Upgrade categories: speed, handling, strength and fuel, or none.
 */
using UnityEngine;

public enum UpgradeType
{
	NONE,
	SPEED,
	HANDLING,
	STRENGTH,
	FUEL,
}
