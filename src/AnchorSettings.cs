/*
 * Serializable anchor choice: a pivot type and a normalized anchor point, centered by default.
 */
using UnityEngine;
using System;

[Serializable]
public class AnchorSettings {
	public PivotType anchorType = PivotType.fixedAlign;
	public Vector2 anchorPoint = new Vector2(0.5f, 0.5f);
}
