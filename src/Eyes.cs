using UnityEngine;

//entity that can see (so enemies can target them)
//this interface has a viewcone that simple entities implement
//this is separated from the vision so implementers can ultra-specify
//any vision system they want
public interface Eyes
{
	Vector3 position { get; }    //position of eyes (cone will project from here)
	Vector3 forward { get; }     //direction eyes are in
	float viewRange { get; }     //range to see at
	float viewAngle { get; }     //field of view
	LayerMask layerMask { get; } //layers that can be seen
	/// <summary>
	/// When false, other eyes should not detect these.
	/// </summary>
	bool isActive { get; set; }  //if these eyes are able to be seen
	/// <summary>
	/// The root object lets a hit on a child collider map back to its owner.
	/// </summary>
	GameObject objectRoot { get; } //the root object of these eyes
	//on entering another object's view cone
	void OnEnterView(Eyes other);
	//on leaving another object's view cone
	void OnExitView(Eyes other);
}
