/*
 * Quality presets ordered from Low (0) up to Ultra (3).
 */
using UnityEngine;



public enum QualityPreset
{
	Low,
	Medium,
	High,
	Ultra
}
