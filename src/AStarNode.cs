using UnityEngine;
using System.Collections.Generic;

//a node in a AStar network.
public interface AStarNode 
{
	List<AStarNode> neighbours { get; } //neighbouring nodes that we can go to
	bool CanMoveTo(AStarNode neighbour, AStarTraveller traveller); //if can move to neighbour with traveller
	/// <summary>
	/// comingFrom lets the cost depend on the previous node as well as the step itself.
	/// </summary>
	float DistanceTo(AStarNode neighbour, AStarNode comingFrom, AStarTraveller traveller); //get cost to move to neighbour with traveller from
	/// <summary>
	/// This is the heuristic, and the goal need not be adjacent.
	/// </summary>
	float EstimatedDistanceTo(AStarNode goal); //get estimated cost to move to target from here (not nec. a neighbour)
}

public interface AStarTraveller
{
	/// <summary>
	/// An int per traveller; CanMoveTo can check it when deciding if a move is allowed.
	/// </summary>
	int travelLayers { get; set; }
}
