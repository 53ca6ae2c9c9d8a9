/*
 * Lane slots where none is -1, so left, center and right are 0, 1 and 2.
 */
using UnityEngine;

public enum LanePosition
{
	none = -1,
	left,
	center,
	right
}
