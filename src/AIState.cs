/*
 * States an AI can be in, from asleep through dead and disabled.
 */
using UnityEngine;

public enum AIState
{
	asleep,
	idle,
	hostile,
	dead,
	leash,
	disabled,
}
