/*
 * Movement modes an AI can use: standing, walking or running.
 */
using UnityEngine;

public enum AIMoveType
{
	stand,
	walk,
	run,
}
