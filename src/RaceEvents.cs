/// <summary>
/// Contains events related to the status of the game.
/// </summary>
public static class RaceEvents
{
	/// <summary>
	/// Delegate for recieving a general event callback.
	/// </summary>
	/// <param name="eventType">The type of event.</param>
	/// <param name="timeStamp">The time at which the event occured.</param>
	public delegate void GeneralEventHandler(EventType eventType, float timeStamp);

	/// <summary>
	/// Delegate for recieving a boost state callback.
	/// </summary>
	/// <param name="start">True if boost was started, false otherwise.</param>
	/// <param name="timeStamp">The time at which the speed changed.</param>
	public delegate void BoostHandler(bool start, float timeStamp);

	/// <summary>
	/// Delegate for recieving a collision state callback.
	/// </summary>
	/// <param name="collisionType">The type of collision that occured.</param>
	/// <param name="collisionObject">The object the player collided with (if any).</param>
	/// <param name="timeStamp">The time at which the collision occured.</param>
	public delegate void CollisionHandler(CollisionType collisionType, UnityEngine.GameObject collisionObject, float timeStamp);
	
	/// <summary>
	/// Delegate for recieving a side switch callback.
	/// </summary>
	/// <param name="prevLane">The vehicle's lane before the switch.</param>
	/// <param name="newLane">The vehicle's new lane after the switch.</param>
	/// <param name="timeStamp">The time at which the switch occured.</param>
	public delegate void LaneSwitchHandler(int prevLane, int newLane, float timeStamp);

	/// <summary>
	/// Delegate for recieving an overtake callback.
	/// </summary>
	/// <param name="overtakenVehicle">The vehicle that was overtaken.</param>
	/// <param name="timeStamp">The time at which the vehicle was overtaken.</param>
	public delegate void OvertakeHandler(UnityEngine.GameObject overtakenVehicle, float timeStamp);

	/// <summary>
	/// Contains the types of collisions that a vehicle can endure.
	/// </summary>
	public enum CollisionType
	{
		/// <summary>
		/// Collision with another opponent vehicle.
		/// </summary>
		OPPONENT_VEHICLE = 0,
		/// <summary>
		/// Collision with either a guard rail or a prop.
		/// </summary>
		ENVIRONMENT,
		/// <summary>
		/// Collision with a fuel pick up object.
		/// </summary>
		FUEL_PICKUP
	}
	
	/// <summary>
	/// Contains the types of events that can occur during a game.
	/// </summary>
	public enum EventType
	{
		/// <summary>
		/// The game has started.
		/// </summary>
		GAME_START = 0,
		/// <summary>
		/// The player has reached the max number of possible collisions.
		/// </summary>
		MAX_COLLISIONS_REACHED,
		/// <summary>
		/// The player has run out of fuel.
		/// </summary>
		OUT_OF_FUEL,
		/// <summary>
		/// The game has ended.
		/// </summary>
		GAME_ENDED,
		/// <summary>
		/// The user has switched levels while the game was playing.
		/// </summary>
		GAME_RESTART,
		/// <summary>
		/// The player has elected to restart the current level.
		/// </summary>
		GAME_RESET,
		/// <summary>
		/// The player has elected to quit the current level.
		/// </summary>
		GAME_QUIT
	}

	/// <summary>
	/// Called during a general status update.
	/// </summary>
	public static event GeneralEventHandler onGeneralEvent;

	/// <summary>
	/// Called when the boost status has changed.
	/// </summary>
	public static event BoostHandler onBoostChange;

	/// <summary>
	/// Called when a collision event occurs.
	/// </summary>
	public static event CollisionHandler onPlayerCollision;

	/// <summary>
	/// Called when the player switches sides.
	/// </summary>
	public static event LaneSwitchHandler onLaneSwitched;

	/// <summary>
	/// Called when an opponent vehicle is overtaken.
	/// </summary>
	public static event OvertakeHandler onVehicleOvertaken;

	/// <summary>
	/// Broadcasts a <see cref="GeneralEventHandler"/> event.
	/// </summary>
	/// <param name="eventType">The type of event that occured.</param>
	public static void GeneralStateChanged(EventType eventType)
	{
		if(onGeneralEvent != null)
		{
			// The timestamp is Time.time taken when the event is broadcast, so it is affected by
			// time scale.
			onGeneralEvent(eventType, UnityEngine.Time.time);
		}
	}

	/// <summary>
	/// Broadcasts a <see cref="OvertakeHandler"/> event.
	/// </summary>
	/// <param name="vehicle">The vehicle that was overtaken.</param>
	public static void VehicleOvertaken(UnityEngine.GameObject vehicle)
	{
		if(onVehicleOvertaken != null)
		{
			// Does nothing when no handler is subscribed.
			onVehicleOvertaken(vehicle, UnityEngine.Time.time);
		}
	}

	/// <summary>
	/// Broadcasts a <see cref="LaneSwitchHandler"/> event.
	/// </summary>
	/// <param name="prevLane">The lane that was vacated.</param>
	/// <param name="newLane">The new lane.</param>
	public static void LaneSwitched(int prevLane, int newLane)
	{
		if(onLaneSwitched != null)
		{
			// Lane numbers are passed through as given, with no check on their range.
			onLaneSwitched(prevLane, newLane, UnityEngine.Time.time);
		}
	}

	/// <summary>
	/// Broadcasts a <see cref="BoostHandler"/> event.
	/// </summary>
	/// <param name="usingBoost">True if the speed has been increased, false otherwise.</param>
	public static void BoostStatusChanged(bool usingBoost)
	{
		if(onBoostChange != null)
		{
			// Does nothing when no handler is subscribed.
			onBoostChange(usingBoost, UnityEngine.Time.time);
		}
	}

	/// <summary>
	/// Broadcasts a <see cref="CollisionHandler"/> event.
	/// </summary>
	/// <param name="type">The type of collision.</param>
	/// <param name="collisionObject">The object the player collided with.</param>
	public static void PlayerCollided(CollisionType type, UnityEngine.GameObject collisionObject)
	{
		if(onPlayerCollision != null)
		{
			// collisionObject may be null, for example for collisions that involve no object.
			onPlayerCollision(type, collisionObject, UnityEngine.Time.time);
		}
	}
}
