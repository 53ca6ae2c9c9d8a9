/*
 * Subclasses SpeedControl without adding or overriding anything, so it behaves exactly like its
 * base class.
 */
using UnityEngine;

public class AISpeedControl : SpeedControl
{
}
