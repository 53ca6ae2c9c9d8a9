/*
 * Whether a style's content is clamped or repeated.
 */
using UnityEngine;


public enum StyleWrap
{
	clamp,
	repeat
}
