/*
 * Contract for an entity with a position and range, notified when others enter or leave.
 */
using UnityEngine;

public interface RangeEntity
{
	Vector3 position { get; }
	float range { get; }
	void OnEnterRange(RangeEntity other);
	void OnExitRange(RangeEntity other);
}
