/*
 * Runs the per-frame step for registered objects in a fixed order. Every object behaves, then
 * player and AI collisions are checked, then every object moves, then all are shifted by the
 * opposite of the player's moveVector. Nothing runs until RegisterPlayer sets the player, nor
 * while the game-over camera is active. Awake stores the latest instance in a static property.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldMover : MonoBehaviour
{
	Game _game;
	Game game
	{
		get
		{
			if(_game == null)
			{
				_game = Utils.GetComponentWithTag<Game>();
			}
			return _game;
		}
	}

	public static WorldMover instance
	{
		get;
		private set;
	}

	void Awake()
	{
		instance = this;
	}

	CarRoadNavigation player;
	CarCollision playerCollision;

	List<WorldObject> worldObjects = new List<WorldObject>();
	List<CarCollision> aiColliders = new List<CarCollision>();

	void Update()
	{
		if(player == null)
		{
			return;
		}
		if(game.gameOverCamActive)
		{
			return;
		}

		// A reverse loop still visits every remaining object if one unregisters itself during its
		// call.
		for(int i = worldObjects.Count - 1; i >= 0; i--)
		{
			worldObjects[i].Behave();
		}

		if(playerCollision != null)
		{
			playerCollision.CheckCollision();
		}

		foreach(CarCollision coll in aiColliders)
		{
			coll.CheckCollision();
		}

		for(int i = worldObjects.Count - 1; i >= 0; i--)
		{
			worldObjects[i].Move();
		}

		Vector3 move = player.moveVector;
		for(int i = worldObjects.Count - 1; i >= 0; i--)
		{
			worldObjects[i].WorldMove(-move);
		}
	}

	/// <summary>
	/// Also adds the player to TrafficManager's carsOnRoad, so it is sorted and ranked with the
	/// traffic.
	/// </summary>
	public void RegisterPlayer(CarRoadNavigation player)
	{
		this.player = player;
		playerCollision = player.gameObject.GetComponent<CarCollision>();
		
		TrafficManager tm = Utils.GetComponentWithTag<TrafficManager>();
		tm.carsOnRoad.Add(player);
	}

	public void Register(WorldObject wob)
	{
		if(!worldObjects.Contains(wob))
		{
			worldObjects.Add(wob);
		}
	}

	/// <summary>
	/// A car's collision is tracked as well, and the Contains checks keep both lists free of
	/// duplicates.
	/// </summary>
	public void Register(CarRoadNavigation car)
	{
		if(!worldObjects.Contains(car))
		{
			worldObjects.Add(car);

			if(car.carCollision != null && !aiColliders.Contains(car.carCollision))
			{
				aiColliders.Add(car.carCollision);
			}
		}
	}

	public void Unregister(WorldObject wob)
	{
		if(worldObjects.Contains(wob))
		{	
			worldObjects.Remove(wob);
		}
	}

	public void UnRegister(CarRoadNavigation car)
	{
		if(worldObjects.Contains(car))
		{	
			worldObjects.Remove(car);
			
			if(car.carCollision != null && aiColliders.Contains(car.carCollision))
			{
				aiColliders.Remove(car.carCollision);
			}
		}
	}
}
