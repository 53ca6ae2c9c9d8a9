using UnityEngine;

/// <summary>
/// A pathfinding agent that knows which navigation polygon and mesh it is on.
/// </summary>
public interface Navigator : AStarTraveller
{
	string objectName { get; } //the name of the gameobject
	NavigationPolygon currentPolygon { get; set; } //the polygon this navigator is active on
	NavigationMesh currentMesh { get; set; } //the mesh script currently within
	/// <summary>
	/// currentMesh can change as the navigator moves; ownerMesh keeps the mesh it started on.
	/// </summary>
	NavigationMesh ownerMesh { get; set; }   //the original mesh
	Vector3 position { get; set; } //the position of the navigator
	bool isActive { get; set; }    //if we are even enabled or not
	/// <summary>
	/// Whether pathfinding can target it right now, which is separate from isActive.
	/// </summary>
	bool isReachable { get; set; } //if we are able to be reached with pathfind right now
	/// <summary>
	/// When true, the entity is placed on the merged mesh.
	/// </summary>
	bool forceOnMesh { get; }      //if a certain game entity is FORCED onto the merged mesh
	GameObject connectedGameObject { get; }  //the gameobject this navigator is representing
	Transform connectedTransform { get; }    //the transform of the connectedgameobject
}
