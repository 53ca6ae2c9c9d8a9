/*
 * Pivot modes: none, a fixed alignment or a free alignment.
 */
using UnityEngine;



public enum PivotType
{
	none,
	fixedAlign,
	freeAlign
}
