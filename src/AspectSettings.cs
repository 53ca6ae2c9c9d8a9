/*
 * Serializable scaling settings read by Aspect; dpiFactor is hidden from the Inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class AspectSettings {
	public AspectType aspectType;
	public float scalePercentage = 1f;
	[HideInInspector]
	public float dpiFactor = 1f;
}
