/*
 * Runs same-direction AI traffic from a fixed pool of car instances built once the RoadManager is
 * ready. StartCars spawns an initial batch ahead of the player and starts two coroutines. One
 * re-sorts carsOnRoad by totalProgress every frame and stores each car's index as its rank. The
 * other retires cars that fall behind the player and spawns replacements up to a cap. The
 * rank-based neighbour queries depend on that sorted order, and since WorldMover adds the player
 * to carsOnRoad, several loops skip it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrafficManager : MonoBehaviour 
{
	SpeedLevelControl _speedLevelControl;
	SpeedLevelControl speedLevelControl
	{
		get
		{
			if(_speedLevelControl == null)
			{
				_speedLevelControl = Utils.GetComponentWithTag<SpeedLevelControl>();
			}

			return _speedLevelControl;
		}
	}

	CarRoadNavigation playerCar;

	public CarSpawnSet[] spawnSets;
	/// <summary>
	/// Handed out in turn by FillCarPool; with eight entries the ninth pooled car gets black again.
	/// </summary>
	Color[] colors = new Color[] 
	{
		Color.black, Color.blue, Color.cyan, Color.green, Color.magenta, Color.red, Color.white, Color.yellow
	};
	Dictionary<CarRoadNavigation, Color> gizmoColors = new Dictionary<CarRoadNavigation, Color>();

	RoadManager roadManager;
	/// <summary>
	/// Working cap on active cars, reset from maxNumberOfActiveCars in Start and StartCars and
	/// checked by NextLevel and CullAndSpawn.
	/// </summary>
	int _maxNumberOfActiveCars;

	List<CarRoadNavigation> _carsOnRoad = new List<CarRoadNavigation>();
	public List<CarRoadNavigation> carsOnRoad
	{ 
		get
		{
			return _carsOnRoad;
		} 
		private set
		{
			_carsOnRoad = value;
		}
	}

	List<CarRoadNavigation> _carsInPool = new List<CarRoadNavigation>();
	public List<CarRoadNavigation> carsInPool
	{
		get
		{
			return _carsInPool;
		}
		private set
		{
			_carsInPool = value;
		}
	}

	Transform activeParent;
	Transform inactiveParent;

	public int numberOfActiveCars = 3;
	public int maxNumberOfActiveCars = 15;
	public float spawnDistance = 50f;
	/// <summary>
	/// Working gap between a new car and the furthest car; set from spawnDistance in StartCars and
	/// reduced by NextLevel.
	/// </summary>
	float _spawnDistance;
	#region individual spawns

	public float spawnDistanceFromPlayer = 200f;
	public float BeginSpawnDistance = 50f;

	public float startingCarSpeed = 25f;

	public float minCarSpeed = 20f;
	public float maxCarSpeed = 30f;

	#endregion

	public Vector3 carStorage = new Vector3(-5000f, -5000f, -5000f);

	int colorIndex;

	bool initialized;

	/// <summary>
	/// While true, the next spawn with a car ahead always adds the gap; it is set after a car goes
	/// in without one, so two such spawns in a row never both skip the gap.
	/// </summary>
	bool secondCarSpawned = true;
	/// <summary>
	/// Previous lane, passed to RoadLanes.GetRandomLane when choosing the next.
	/// </summary>
	LanePosition lastLane = LanePosition.center;

	IEnumerator Start()
	{
		activeParent = Utils.CreateHolderGameobject("Active", this.transform);
		inactiveParent = Utils.CreateHolderGameobject("Inactive", this.transform);

		roadManager = Utils.GetComponentWithTag<RoadManager>("RoadManager");

		yield return roadManager.WaitUntilReady();
		yield return null;

		_maxNumberOfActiveCars = maxNumberOfActiveCars;
		playerCar = Utils.GetComponentWithTag<CarRoadNavigation>("Player");
		FillCarPool();

		// From here on every level-up from SpeedLevelControl runs NextLevel.
		speedLevelControl.nextLevel += NextLevel;

		initialized = true;
	}

	public Coroutine WaitUntilReady()
	{
		return StartCoroutine(WaitUntilInitialzed());
	}

	IEnumerator WaitUntilInitialzed()
	{
		while(initialized == false)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Each level cuts the gap by 7 down to a floor of 15 (50, 43, 36, 29, 22, 15, 15) and adds one
	/// car if the road is below the cap.
	/// </summary>
	void NextLevel()
	{
		_spawnDistance -= 7f;
		if(_spawnDistance < 15f)
		{
			_spawnDistance = 15f;
		}

		_maxNumberOfActiveCars = Mathf.Clamp(_maxNumberOfActiveCars++,0,maxNumberOfActiveCars);
		if(carsOnRoad.Count < _maxNumberOfActiveCars)
		{
	    	SpawnCar (spawnDistanceFromPlayer, _spawnDistance, minCarSpeed, maxCarSpeed);
		}
	}

	/// <summary>
	/// Instantiates each set's prefab count times at carStorage and parks the cars under the
	/// inactive holder; the index prefix makes names distinct within a set.
	/// </summary>
	void FillCarPool()
	{
		foreach(CarSpawnSet carSet in spawnSets)
		{
			for(int i = 0; i < carSet.count; i++)
			{
				GameObject go = (GameObject)Instantiate(carSet.prefab, carStorage, Quaternion.identity);
				go.name = i + "_" + go.name;
				CarRoadNavigation nav = go.GetComponentInChildren<CarRoadNavigation>();
				gizmoColors.Add(nav, colors[colorIndex]);
				carsInPool.Add(nav);
				nav.transform.parent = inactiveParent;

				colorIndex++;
				colorIndex %= colors.Length;
			}
		}
	}

	/// <summary>
	/// Scales the desired speed of every AI car currently on the road; the player is skipped.
	/// </summary>
	public void ApplySpeedMutliplier(float multiplier)
	{
		foreach(CarRoadNavigation car in carsOnRoad)
		{
			if(car == playerCar)
				continue;

			car.speedControl.desiredSpeed *= multiplier;
		}
	}

	/// <summary>
	/// The coroutines are started by name so WaitAndRemoveCars can stop them with
	/// StopCoroutine(string).
	/// </summary>
	public void StartCars()
	{
		_maxNumberOfActiveCars = maxNumberOfActiveCars;

		_spawnDistance = spawnDistance;
		secondCarSpawned = true;
		SpawnCars(numberOfActiveCars);
		StartCoroutine("CullAndSpawn");
		StartCoroutine("ManageCarPositions");
	}

	/// <summary>
	/// Cancels any pending removal first, so only the latest delay takes effect.
	/// </summary>
	public void RemoveCars(float afterSeconds)
	{
		StopCoroutine("WaitAndRemoveCars");
		StartCoroutine("WaitAndRemoveCars", afterSeconds);
	}

	IEnumerator WaitAndRemoveCars(float time)
	{
		yield return new WaitForSeconds(time);
		StopCoroutine("CullAndSpawn");
		StopCoroutine("ManageCarPositions");

		// Backwards because Retire removes the car from carsOnRoad; the player stays on the road.
		for(int i = carsOnRoad.Count - 1; i >= 0; i--)
		{
			CarRoadNavigation car = carsOnRoad[i];
			if(car == playerCar)
				continue;
	
			Retire(car);
		}
	}

	void SpawnCars(int activeCars)
	{
		for(int i = 0; i < activeCars; i++)
		{
			SpawnCar(
				BeginSpawnDistance, 
				_spawnDistance, 
				minCarSpeed, 
				maxCarSpeed
		    );
		}
	}

	/// <summary>
	/// SpawnCar checks that the pool is not empty before calling this.
	/// </summary>
	CarRoadNavigation PickRandomFromPool()
	{
		CarRoadNavigation pick = Utils.PickRandom(carsInPool);
		carsInPool.Remove(pick);

		carsOnRoad.Add(pick);

		pick.transform.parent = activeParent;

		return pick;
	}

	/// <summary>
	/// Returns a car to the pool, parks it at carStorage and re-sorts so the remaining ranks match
	/// their indices again.
	/// </summary>
	public void Retire(CarRoadNavigation car)
	{
		carsOnRoad.Remove(car);
		carsInPool.Add(car);

		car.Retire();

		car.transform.parent = inactiveParent;
		car.transform.position = carStorage;

		SortCarList();
	}

	#region Individual Spawns

	/// <summary>
	/// No traffic insight, and since min and max are both trafficSpeed, the random pick and the
	/// second start speed both equal trafficSpeed exactly.
	/// </summary>
	public CarRoadNavigation SpawnAdditionalCar(float distToLastCar, float trafficSpeed)
	{
		return SpawnCar(spawnDistanceFromPlayer, distToLastCar, trafficSpeed, trafficSpeed, false, false);
	}

	#endregion

	CarRoadNavigation SpawnCar(float distFromPlayer, float distFromOtherCar, float minSpeed, float maxSpeed)
	{
		return SpawnCar(distFromPlayer, distFromOtherCar, minSpeed, maxSpeed, true, true);
	}
	
	/// <summary>
	/// Places a pooled car ahead of the player in three passes. It measures the road distance to
	/// the furthest car, adds a gap unless the new car goes beside it, then walks the road again to
	/// turn that distance into segment and progress. Returns null when the pool is empty.
	/// </summary>
	CarRoadNavigation SpawnCar(float distFromPlayer, float distFromOtherCar, float minSpeed, float maxSpeed, bool useTrafficInsight, bool useDifferentStartSpeed)
	{	
		if(carsInPool.Count <= 0)
		{
			// We may have added more active cars, ignore...
			return null;
		}

		CarRoadNavigation furthestCar = GetFurthestCar();
		
		float finalDist = 0f;
		float distUntilSpawn = 0f;
		float segmentProg = 0f;
		RoadSegment segment = playerCar.currentSegment;
		
    	///////////////////////
		// Outro
    	///////////////////////

		distUntilSpawn = furthestCar.totalProgress - playerCar.totalProgress;
		segmentProg = playerCar.segmentProgress;
		// The code treats one unit of totalProgress as one segment, scaling each part by that
		// segment's curveLength. Example: player at 0.5 on a 100-long segment with the furthest
		// car 0.8 ahead gives 50, then 0.3 of an 80-long segment gives 24, so finalDist is 74.
		while(distUntilSpawn > 0)
		{
			float dif = 1f - segmentProg;
			if(dif > distUntilSpawn) // we are nearly there
			{
				dif = distUntilSpawn;
			}
			distUntilSpawn -= dif;
			finalDist += segment.curveLength * dif;
			segmentProg = 0;
			if(distUntilSpawn > 0)
			{
				segment = segment.nextSegment;
			}
		}
		
    	///////////////////////
		// Intro
    	///////////////////////

		CarRoadNavigation spawnedNav = PickRandomFromPool();
		LanePosition pickedLane = RoadLanes.GetRandomLane(lastLane);
		lastLane = pickedLane;

		// finalDist is 0 when the furthest car is the player or not ahead of it, and then no gap
		// is added.
		if(finalDist > 0)
		{
			if(pickedLane == furthestCar.currentLane
			   || pickedLane == furthestCar.desiredLane
			   || secondCarSpawned 
			   || Random.value < 0.5f)
			{
				// The gap is centre to centre, so half of each car's length is added to
				// distFromOtherCar.
				finalDist += furthestCar.lenght / 2f + spawnedNav.lenght / 2f + distFromOtherCar;
				secondCarSpawned = false;
			}
			else
            {
				secondCarSpawned = true;
            }

		}
		// Never closer than distFromPlayer; a 74 result with distFromPlayer 200 becomes 200.
		finalDist = finalDist > distFromPlayer ? finalDist : distFromPlayer;

    	///////////////////////
		// Actual Spawn
    	///////////////////////


		segment = playerCar.currentSegment;
		segmentProg = playerCar.segmentProgress;
		float finalProg = 0f;
	    
		// The reverse conversion, spawning road where it ends. Example: 250 from progress 0.5 on
		// 100-long segments takes 50, 100, then 100, ending at progress 1 of the third segment.
		while(finalDist > 0)
		{
			float dif = 1f - segmentProg;
			float curveDist = segment.curveLength * dif;
			if(curveDist > finalDist) // we are nearly there
			{
				curveDist = finalDist;
			}
			finalDist -= curveDist;
			finalProg = segmentProg + curveDist / segment.curveLength;
			segmentProg = 0;
			if(finalDist > 0)
			{
				RoadSegment newSeg = segment.nextSegment;
				if(newSeg == null)
				{
					newSeg = roadManager.SpawnSegment(segment);
				}

				segment = newSeg;
			}
		}
		
		// SPAWN
		float usedMinSpeed = Random.Range(minSpeed, maxSpeed);	
		AIInput inp = spawnedNav.carInput as AIInput;
		inp.useTrafficInsight = useTrafficInsight;
		inp.closeToPlayerSpeed = usedMinSpeed;
		
		// With useDifferentStartSpeed the last argument is startingCarSpeed, otherwise the random
		// speed picked above.
		spawnedNav.Initialize(
			segment, 
			finalProg,
			pickedLane,
			startingCarSpeed,
			useDifferentStartSpeed ? startingCarSpeed : usedMinSpeed 
		);
		
		// Re-sorting gives the new car a rank matching its place before any neighbour query runs.
		SortCarList();
		return spawnedNav;
	}

	IEnumerator ManageCarPositions()
	{
		while(true)
		{
			SortCarList();
			yield return null;
		}
	}

	/// <summary>
	/// Ascending by totalProgress: index 0 is the rearmost car, the last index the furthest ahead,
	/// and rank mirrors the index.
	/// </summary>
	void SortCarList()
	{
		carsOnRoad.Sort(new SortCars());
		for(int i = 0; i < carsOnRoad.Count; i++)
		{
			CarRoadNavigation car = carsOnRoad[i];
			car.rank = i;
		}
	}

	/// <summary>
	/// With no cars the player is the reference, which makes the measured gap in SpawnCar zero.
	/// </summary>
	CarRoadNavigation GetFurthestCar()
	{
		if(carsOnRoad.Count == 0)
		{
			return playerCar;
		}
		return carsOnRoad[carsOnRoad.Count - 1];
	}

	public CarRoadNavigation GetNextCar(CarRoadNavigation car)
	{
		int rankIndex = car.rank;
		// Returns null for the last index: the front-most car has no next car.
		if(rankIndex >= carsOnRoad.Count - 1 || rankIndex < 0)
		{
			return null;
		}
	
		rankIndex++;
		return carsOnRoad[rankIndex];	
	}

	/// <summary>
	/// Returns null for rank 0 and for any rank outside the list.
	/// </summary>
	public CarRoadNavigation GetPreviousCar(CarRoadNavigation car)
	{
		int rankIndex = car.rank;
		if(rankIndex <= 0 || rankIndex >= carsOnRoad.Count)
		{
			return null;
		}
		
		rankIndex--;
		return carsOnRoad[rankIndex];	
	}

	/// <summary>
	/// Collects every car ahead in rank order within distance, comparing squared values, and unlike
	/// the lane queries keeps scanning past cars out of range. The list is cleared first, so a null
	/// car or the front car leaves it empty.
	/// </summary>
	public void GetNextCarsInRange(List<CarRoadNavigation> list, CarRoadNavigation car, float distance)
	{
		list.Clear();
		if(car == null)
		{
			return;
		} 
		int rankIndex = car.rank;
		if(rankIndex == (carsOnRoad.Count - 1) || rankIndex < 0)
		{
			return;
		}
		
		rankIndex++;
		for(int j = rankIndex; j < carsOnRoad.Count; j++)
		{
			CarRoadNavigation nav = carsOnRoad[j];
			float sqrDist = Vector3.SqrMagnitude(car.position - nav.position);
			if(sqrDist < Mathf.Pow(distance, 2))
			{
				list.Add(nav);
			}
		}
	}

	/// <summary>
	/// Same as GetNextCarsInRange but scanning toward the rear from rank minus one.
	/// </summary>
	public void GetPreviousCarsInRange(List<CarRoadNavigation> list, CarRoadNavigation car, float distance)
	{
		list.Clear();
		if(car == null)
		{
			return;
		} 
		int rankIndex = car.rank;
		if(rankIndex <= 0)
		{
			return;
		}
		
		rankIndex--;
		// The last index is never checked.
		for(int j = rankIndex; j >= 0; j--)
		{
			if(j < 0 || j >= carsOnRoad.Count - 1)
				continue;
			
			CarRoadNavigation nav = carsOnRoad[j];
			float sqrDist = Vector3.SqrMagnitude(car.position - nav.position);
			if(sqrDist < Mathf.Pow(distance, 2))
			{
				list.Add(nav);
			}
		}
	}

	/// <summary>
	/// Relies on ascending order, so the first car past totalProgress is the nearest one ahead.
	/// </summary>
	public CarRoadNavigation GetNextCarFromPosition(float totalProgress)
	{
		foreach(CarRoadNavigation car in carsOnRoad)
		{
			if(car.totalProgress > totalProgress)
			{
				return car;
			}
		}
		return null;
	}

	/// <summary>
	/// Scans from the front, so the first match is the nearest car behind totalProgress.
	/// </summary>
	public CarRoadNavigation GetPreviousCarFromPosition(float totalProgress)
	{
		for(int i = carsOnRoad.Count - 1; i >= 0; i--)
		{
			CarRoadNavigation car = carsOnRoad[i];
			if(car.totalProgress < totalProgress)
			{
				return car;
			}
		}
		return null;
	}

	public CarRoadNavigation GetNextCarInLane(CarRoadNavigation car, LanePosition lane)
	{
		return GetNextCarInLane(car, lane, 0f);
    }

	public CarRoadNavigation GetNextCarInLane(CarRoadNavigation car, LanePosition lane, float distance)
    {
        float throwaway;
        return GetNextCarInLane(car, lane, distance, out throwaway);
    }

	/// <summary>
	/// Returns the first car ahead whose currentLane matches. With a positive distance that car
	/// must also be in range, or null is returned without searching further. actualDistanceSqr
	/// holds its squared distance only in that case and is -1 otherwise.
	/// </summary>
	public CarRoadNavigation GetNextCarInLane(CarRoadNavigation car, LanePosition lane, float distance, out float actualDistanceSqr)
	{
        actualDistanceSqr = -1f;

		int rankIndex = car.rank;
		if(rankIndex == carsOnRoad.Count - 1 || rankIndex < 0)
		{
			return null;
		}
		
		rankIndex++;
		for(int j = rankIndex; j < carsOnRoad.Count; j++)
		{
			CarRoadNavigation nav = carsOnRoad[j];
			if(nav.currentLane == lane)
			{
				if(distance > 0)
				{
					float sqrDist = Vector3.SqrMagnitude(car.position - nav.position);
					if(sqrDist < distance * distance)
					{
                        actualDistanceSqr = sqrDist;
						return nav;
					}
					return null;
				}
				return nav;
			}
		}
		return null;
	}

    public CarRoadNavigation GetPreviousCarInLane(CarRoadNavigation car, LanePosition lane)
    {
        return GetPreviousCarInLane(car, lane, 0f);
    }

    public CarRoadNavigation GetPreviousCarInLane(CarRoadNavigation car, LanePosition lane, float distance)
    {
        float throwaway;
        return GetPreviousCarInLane(car, lane, distance, out throwaway);
    }

	/// <summary>
	/// Rear-facing mirror of GetNextCarInLane, with the same distance rule and -1 default.
	/// </summary>
	public CarRoadNavigation GetPreviousCarInLane(CarRoadNavigation car, LanePosition lane, float distance, out float actualDistanceSqr)
	{
        actualDistanceSqr = -1f;

		int rankIndex = car.rank;
		if(rankIndex <= 0)
		{
			return null;
		}
		
		rankIndex--;
		for(int j = rankIndex; j >= 0; j--)
		{
			if(j < 0 || j >= carsOnRoad.Count - 1)
				continue;
			
			CarRoadNavigation nav = carsOnRoad[j];
			if(nav.currentLane == lane)
			{
				if(distance > 0)
				{
					float sqrDist = Vector3.SqrMagnitude(car.position - nav.position);
					if(sqrDist < distance * distance)
					{
                        actualDistanceSqr = sqrDist;
						return nav;
					}
					return null;
				}
				return nav;
			}
		}
		return null;
	}

	/// <summary>
	/// Each frame retires cars more than 0.2 progress behind the player and refills the road.
	/// Retirees are gathered first because Retire and SpawnCar change carsOnRoad, which a foreach
	/// over it forbids.
	/// </summary>
	IEnumerator CullAndSpawn()
	{
		while(true)
		{
			if(playerCar == null)
			{
				yield return null;
				continue;
			}

			List<CarRoadNavigation> retirees = new List<CarRoadNavigation>();

			foreach(CarRoadNavigation car in carsOnRoad)
			{
				float progDif = car.totalProgress - playerCar.totalProgress;

				if(progDif < -0.2f)
				{
					retirees.Add(car);
				}
			}

			if(retirees.Count > 0)
            {
				foreach(CarRoadNavigation car in retirees)
				{
					bool available = carsInPool.Count > 0;
					if(available == true)
					{
						// With a car in the pool, the replacement spawns before the retire, and
						// Count - 1 discounts the retiree; with cap 15 and 15 cars, 14 < 15, so
						// one spawns.
						if(carsOnRoad.Count - 1 < _maxNumberOfActiveCars)
						{
							SpawnCar(
						    	spawnDistanceFromPlayer, 
						    	_spawnDistance, 
						    	minCarSpeed, 
						    	maxCarSpeed
						    );
						}
					}

					Retire(car);

					// With an empty pool, Retire has just freed a car, so the spawn comes after it
					// and the plain count applies.
					if(available == false)
		        	{
						if(carsOnRoad.Count < _maxNumberOfActiveCars)
			        	{
							SpawnCar(
							    spawnDistanceFromPlayer, 
							    _spawnDistance, 
							    minCarSpeed, 
							    maxCarSpeed
							);
			        	}
			        }
				}
            }

			yield return null;
		}
	}

	/// <summary>
	/// Equal progress compares as 0, so List.Sort leaves the order of such cars unfixed.
	/// </summary>
	class SortCars : IComparer<CarRoadNavigation> 
	{
		public int Compare(CarRoadNavigation lhs, CarRoadNavigation rhs)
		{
			if(lhs.totalProgress != rhs.totalProgress)
			{
				if(lhs.totalProgress > rhs.totalProgress)
					return 1;
				return -1;
			}
			return 0;
		}
	}
}
