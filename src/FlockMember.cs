//this interface allows FlockController
//to control FlockMembers
//flockcontroller will move flockmembers
//and will activate/deactivate members
//based on game state/their position

using UnityEngine;

/// <summary>
/// A member is moved by the controller through queue and repulse forces. Its own desiredVelocity is
/// read each frame.
/// </summary>
public interface FlockMember
{
	Vector3 desiredVelocity { get; }       //how fast we want to move this frame/fixedupdate
	Vector3 position { get; }              //our position
	/// <summary>
	/// Other members outside this distance get no repulse or queue force from this one.
	/// </summary>
	float influenceRange { get; }          //how far we influence other entities
	bool isActive { get; }                 //if required to controller (should we update, etc.)
	/// <summary>
	/// Set to true to ask the controller to drop this member.
	/// </summary>
	bool removeFromFlock { get; set; }     //tell controller to remove from flock
	void ApplyQueueForce(Vector3 force);   //apply a queue force
	void ApplyRepulseForce(Vector3 force); //apply a repulse force
}
