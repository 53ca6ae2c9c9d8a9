/*
 * Contract for a state script that reports which AIState it implements and is notified on entering
 * and exiting that state.
 */
using UnityEngine;

public interface AIStateScript
{
	AIState implementsState { get; }
	void Enter();
	void Exit();
}
