using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// AI driver. Its coroutines set steering and throttle, and GetInput reports them, zeroed while the
/// base class has that input disabled.
/// </summary>
public class AIInput : CarInput {
	
	private TrafficManager _trafficManager;
	private CarRoadNavigation _car;
	private CarRoadNavigation _playerCar;
	private SpeedLevelControl _speedLevelControl;
	
	private TrafficManager trafficManager { get { if (_trafficManager == null) _trafficManager = Utils.GetComponentWithTag<TrafficManager>("TrafficManager"); return _trafficManager; } }
	private CarRoadNavigation car { get { if (_car == null) _car = GetComponent<CarRoadNavigation>(); return _car; } }
	private CarRoadNavigation playerCar { get { if (_playerCar == null) _playerCar = Utils.GetComponentWithTag<CarRoadNavigation>("Player"); return _playerCar; } }
	private SpeedLevelControl speedLevelControl { get { if (_speedLevelControl == null) _speedLevelControl = Utils.GetComponentWithTag<SpeedLevelControl>(); return _speedLevelControl; } }
	
	public TurnIndicators blinkers;
	
	public bool useTrafficInsight { get; set; }
	public float closeToPlayerSpeed { get; set; }

	public float steeringEase = 0.5f;
	public float blinkerDelay = 0.4f;
	public float changeLaneAtETA = 1f;

	private float steering = 0.0f;
	private float throttle = 0.0f;
	private bool changingLane = false;
	private bool deadLockDetected = false;
	public float laneChangeChance = 0.2f;

	private float setFinalSpeedDist = 75.0f;

	private List<CarRoadNavigation> changeNextCars = new List<CarRoadNavigation>();
	private List<CarRoadNavigation> changePrevCars = new List<CarRoadNavigation>();
	
	public override InputValue GetInput() {
		return new InputValue((steeringEnabled) ? steering : 0.0f, (throttleEnabled) ? throttle : 0.0f);
	}

	/// <summary>
	/// Every coroutine is restarted here, so calling this again resets lane changing instead of
	/// stacking loops. StopAllCoroutines also ends ChangeLaneImpl, which is why changingLane, the
	/// lane claim and the blinkers are reset by hand.
	/// </summary>
	public override void ActivateInput() {
		
		blinkers.SwitchOff();
		changingLane = false;
		car.desiredLane = LanePosition.none;
		steering = 0.0f;
		
		StopAllCoroutines();
		StartCoroutine("WaitAndChangeLane");
		StartCoroutine("DriveToMiddleOfLane");
		StartCoroutine("SetFinalSpeed");

		if (useTrafficInsight) {
			StartCoroutine("CheckCarsAhead");
			StartCoroutine("CheckCarsBehind");
		}

		throttle = 1f;

		base.ActivateInput();
	}
	
	public override void DeactivateInput() {
		StopAllCoroutines();
		blinkers.SwitchOff();
		car.desiredLane = LanePosition.none;
		base.DeactivateInput();
	}

	// After a certain distance set the speed that we are aiming for to the user's speed.
	// Because the speed does not matter much far away, creating a more dynamic race
	// For close by, in the viscinity of the user, this will make the AI stay close to you.
	IEnumerator SetFinalSpeed() {
		while (true) {
			// Compared against the squared range to avoid a square root: 75 becomes 5625.
			float distSqr = Mathf.Abs((car.position - playerCar.position).sqrMagnitude);
			if (distSqr < setFinalSpeedDist * setFinalSpeedDist) {
				break;
			}
			yield return null;
		}
		// Runs once. After the player first comes within range, possibleSpeed stays at
		// closeToPlayerSpeed.
		car.speedControl.possibleSpeed = closeToPlayerSpeed;
	}
	
	IEnumerator CheckCarsAhead() {
		
		List<CarRoadNavigation> nextCars = new List<CarRoadNavigation>();
		List<CarRoadNavigation> prevCars = new List<CarRoadNavigation>();

		// One list per lane index, 0 to 2. Cars whose current lane is outside that range are
		// skipped below.
		List<CarRoadNavigation>[] carsInLanes = new List<CarRoadNavigation>[3];
		for (int i = 0; i < carsInLanes.Length; i++) {
			carsInLanes[i] = new List<CarRoadNavigation>();
		}
		
		yield return null; // prevent startup deadlock
		
		while (useTrafficInsight) {

			// Half our length plus 15. For example, a car of length 4 checks 17 units ahead and
			// behind.
			float checkDistance = car.lenght / 2f + 15f;

			// Get all cars within distance
			trafficManager.GetNextCarsInRange(nextCars, car, checkDistance);
			trafficManager.GetPreviousCarsInRange(prevCars, car, checkDistance);

			// Merge next and previous cars together
			prevCars.AddRange(nextCars);

			// Remove the player from relevant cars, this is a different logic is performed
			if (prevCars.Contains(playerCar)) {
				prevCars.Remove(playerCar);
			}

			for (int i = 0; i < carsInLanes.Length; i++) {
				carsInLanes[i].Clear();
			}

			foreach (CarRoadNavigation otherCar in prevCars) {

				if ((int)otherCar.currentLane < 0 || (int)otherCar.currentLane > 2) {
					continue;
				}

				// Add cars to the list they are in
				carsInLanes[(int)otherCar.currentLane].Add(otherCar);

				// And also add them to the list if they are moving to another lane
				if (otherCar.desiredLane != LanePosition.none) {
					carsInLanes[(int)otherCar.desiredLane].Add(otherCar);
				}

			}

			// Loop over the cars per lane and see if trhere are cars in more than one lane
			int lanesBlocked = 0;
			foreach (List<CarRoadNavigation> lane in carsInLanes) {
				if (lane.Count > 0) {
					lanesBlocked++;
				}
			}

			// When there are multiple lanes with cars, this is a dead lock a situation
			// where we can't drive past another car. We need to think about our escape.
			deadLockDetected = lanesBlocked > 1;
			// Any two occupied lanes count as a deadlock, whichever lanes they are.
			if (deadLockDetected) {



				bool blockedInfront = false;
				bool blockedBehind = false;
				foreach (CarRoadNavigation otherCar in prevCars) {
					if (otherCar.totalProgress > car.totalProgress) {
						blockedInfront = true;
					} else {
						blockedBehind = true;
					}
				}

				// Cars only ahead means stop, and cars only behind means throttle 2 to pull away.
				// With cars on both sides the throttle is left as it was.
				if (blockedInfront && !blockedBehind) {
					throttle = 0f; // Stop
				} else if (blockedBehind && !blockedInfront) {
					throttle = 2f; // Vroom!
				}

				// The next-car check below is skipped while deadlocked, so it cannot overwrite the
				// throttle.
				yield return null; // Prevent infinite loop
				continue;
			}
			
			// Fetch the next car in the current lane
			float actualDistSqr = 0f;
			CarRoadNavigation nextCar = trafficManager.GetNextCarInLane(car, car.currentLane, checkDistance, out actualDistSqr);
			
			// If its slower than us
			if (nextCar != null && nextCar.roadSpeed < car.roadSpeed) {
				// Slow down untill we're at the same speed
				throttle = 0.2f;

				// And try to overtake
				if (!changingLane) {
					AttemptChangeLane();
				}
			} else {
				// Oterwise just drive normally
				throttle = 1f;
			}
			
			yield return null;
		}
	}

	// This is the driving logic for when there are cars behind us
	IEnumerator CheckCarsBehind() {
		yield return null; // Prevent loloop on start
		float normalSpeed = 0.0f;
		while (useTrafficInsight) {

			// While deadlocked this loop only yields, leaving throttle to CheckCarsAhead.
			if (deadLockDetected) {
				yield return null; // Prevent infinite loop
				continue;
			}

			// Get the car behind us
			float dangerDistance = car.lenght / 2f + 15f;
			float actualDistance = 0f;
			CarRoadNavigation otherCar = trafficManager.GetPreviousCarInLane(car, car.currentLane, dangerDistance, out actualDistance);
			
			if (otherCar != null && otherCar != playerCar) {
				// Give it something to lean against; the cruise speed is saved once, when the
				// leaning starts.
				if (normalSpeed == 0f)
					normalSpeed = car.speedControl.possibleSpeed;
				// Stay 5 faster than the car behind but 5 below the player. For example, a car
				// behind at 20 with the player at 30 gives 25.
				car.speedControl.possibleSpeed = Mathf.Clamp(otherCar.roadSpeed + 5f, 1f, playerCar.roadSpeed - 5f);
			} else if(normalSpeed != 0f) {
				car.speedControl.possibleSpeed = normalSpeed;
				normalSpeed = 0f;
			}
			
			yield return null;
		}
	}
	
	// Wait for the user to come close and then change lane
	IEnumerator WaitAndChangeLane() {
		
		yield return null; // otherwise lot of deadlocks!
		
		while (true) {
			
			while (playerCar == null) {
				yield return null;
			}
			
			float speedDif = Mathf.Abs(car.roadSpeed - playerCar.roadSpeed);
			float distDif = Vector3.Distance(car.position, playerCar.position);
			
			// Equal speeds give a zero divisor. Float division then yields infinity (or NaN at
			// zero distance), the check fails, and the loop keeps waiting.
			float eta = distDif / speedDif;
			
			if (eta <= changeLaneAtETA) {
				// increase change lane chance with every level.
				if (UnityEngine.Random.value < Mathf.Clamp(laneChangeChance + speedLevelControl.currentSpeedLevel * 0.1f, 0f, 0.8f))
				{
					// Yielding the returned Coroutine waits for the change to finish. A null
					// return only skips a frame, and either way this is the single attempt per
					// activation.
					yield return(AttemptChangeLane());
				}
				yield break;
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns null if a change is already running or the target lane is taken within range.
	/// Otherwise it returns the running ChangeLaneImpl.
	/// </summary>
	Coroutine AttemptChangeLane() {
		
		if (changingLane) {
			return null;
		}
		
		LanePosition pos = car.currentLane;
		int curr = (int)pos;
		
		// Left or right at random, flipped at the outer lanes so the target stays within 0 to
		// numberOfLanes - 1.
		int change = (UnityEngine.Random.value <= 0.5f) ? -1 : 1;
		if (change == -1 && curr == 0) {
			change = 1;
		} else if (change == 1 && curr == RoadLanes.numberOfLanes - 1) {
			change = -1;
		}
		
		int newPos = (int)pos + change;
		LanePosition desiredPosition = (LanePosition)newPos;
		
		// Check if we have space for it
		trafficManager.GetNextCarsInRange(changeNextCars, car, car.lenght / 2f + 15f);
		trafficManager.GetPreviousCarsInRange(changePrevCars, car, car.lenght / 2f + 15f);
		changeNextCars.AddRange(changePrevCars);
		
		if (changeNextCars.Contains(playerCar)) {
			changeNextCars.Remove(playerCar);
		}

		if (changeNextCars.Count > 0) {
			
			foreach (CarRoadNavigation c in changeNextCars) {
				if (c.currentLane == desiredPosition || c.desiredLane == desiredPosition) {
					// there is someone waiting or there already
					return null;
				}
			}
		}
		
		// Make the change
		car.desiredLane = desiredPosition;
		blinkers.SwitchOn(change);
		return StartCoroutine("ChangeLaneImpl", desiredPosition);
	}
	
	IEnumerator ChangeLaneImpl(LanePosition desiredLanePos) {
		
		// StartCoroutine runs this synchronously up to the first yield, so the flag is already
		// true when AttemptChangeLane returns.
		changingLane = true;
		
		yield return new WaitForSeconds(blinkerDelay);
		
		float desiredOffset = RoadLanes.GetLaneCenterForLane(desiredLanePos);
		
		// Steer toward the target until within 2 units, then ease out below.
		while (!Utils.ApproximatelyEqual(car.laneOffset, desiredOffset, 2f)) {
			
			steering = Mathf.Lerp(steering, Mathf.Sign(desiredOffset - car.laneOffset), Time.deltaTime * steeringEase);
			
			yield return null;
		}
		
		float remainingDist = car.laneOffset - desiredOffset;
		float sidewaysSpeed = car.sidewaysSpeed * steering;
		
		blinkers.SwitchOff();
		
		// Time to cover the rest at half the current sideways speed while steering ramps to zero.
		// For example, 1 unit left at speed 4 gives 0.5 s.
		float remainingTime = Mathf.Abs(remainingDist / (sidewaysSpeed * 0.5f));
		
		Timer timer = new Timer(remainingTime);
		float curSteer = steering;
		while (timer) {
			steering = Mathf.Lerp(curSteer, 0.0f, timer.progress);
			// Sideways speed decays each frame and is zeroed once progress reaches 1.
			car.sidewaysSpeed *= (1f - timer.progress);
			yield return null;
		}
		
		steering = 0.0f;
		
		changingLane = false;
		// Releases the lane claim made in AttemptChangeLane.
		car.desiredLane = LanePosition.none;
	}
	
	/// <summary>
	/// Keeps the car centred with a 0.3 dead zone. It pauses during lane changes so the two
	/// routines don't fight over steering.
	/// </summary>
	IEnumerator DriveToMiddleOfLane() {
		while (true) {
			if (changingLane) {
				yield return null;
				continue;
			}
			
			float laneOffset = car.laneOffset;
			float desiOffset = RoadLanes.GetLaneCenterForLane(car.currentLane);
			float dif = desiOffset - laneOffset;
			
			if (Mathf.Abs(dif) > 0.3f) {
				if (dif > 0f) {
					steering = Mathf.Lerp(steering, 1f, Time.deltaTime * 2f);
				} else {
					steering = Mathf.Lerp(steering, -1f, Time.deltaTime * 2f);
				}
			} else {
				steering = Mathf.Lerp(steering, 0f, Time.deltaTime * 2f);
			}
			
			yield return null;
		}
	}
	
}
