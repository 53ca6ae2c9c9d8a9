/*
 * Runs oncoming traffic from a pool of car instances. Cars are initialised with negative speeds,
 * placed at random gaps beyond the furthest active car, and recycled once the player has passed
 * them. Start builds the pool after the RoadManager is ready. StartCars fills the road and starts
 * ManageCars, which replaces each car that drops behind the player with a new one further ahead.
 * WaitUntilReady lets other code wait for the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One prefab and how many instances of it to pool; TrafficManager uses it too.
/// </summary>
[System.Serializable]
public class CarSpawnSet
{
	public GameObject prefab;
	public int count;
}

public class OpposingTrafficManager : MonoBehaviour
{
	RoadManager _roadManager;
	RoadManager roadManager
	{
		get
		{
			if(_roadManager == null)
			{
				_roadManager = Utils.GetComponentWithTag<RoadManager>();
			}

			return _roadManager;
		}
	}

	public CarSpawnSet[] cars;

	CarRoadNavigation playerCar;

	List<CarRoadNavigation> pool = new List<CarRoadNavigation>();
	/// <summary>
	/// Active cars in spawn order; new cars are normally placed beyond the last entry, so that
	/// entry is the furthest ahead.
	/// </summary>
	List<CarRoadNavigation> carsOnRoad = new List<CarRoadNavigation>();

	CarRoadNavigation firstCar
	{
		get
		{
			CarRoadNavigation first = carsOnRoad[0];
			if(first == null)
			{
				throw new System.Exception("You tried to get the first car of the 'carsOnRoad' of the 'OpposingTraffic' but there are no cars on the road");
			}
			return first;
		}
	}

	CarRoadNavigation lastCar
	{
		get
		{
			CarRoadNavigation last = carsOnRoad[carsOnRoad.Count - 1];
			if(last == null)
			{
				throw new System.Exception("You tried to get the last car of the 'carsOnRoad' of the 'OpposingTraffic' but there are no cars on the road");
			}
			return last;
		} 

	}

	Transform activeParent;
	Transform inactiveParent;

	public float trafficSpeed = 50f;
	public float minDistanceBetweenCars = 75f;
	public float maxDistanceBetweenCars = 100f;
	public int numCarsOnRoad = 5;

	bool initialized;

	IEnumerator Start()
	{
		activeParent = Utils.CreateHolderGameobject("Active", this.transform);
		inactiveParent = Utils.CreateHolderGameobject("Inactive", this.transform);

		// Waits for the road plus one more frame before looking up the player and instantiating
		// the pool.
		yield return roadManager.WaitUntilReady();
		yield return null;

		playerCar = Utils.GetComponentWithTag<CarRoadNavigation>("Player");
		FillPool();

		initialized = true;
	}

	void FillPool()
	{
		foreach(CarSpawnSet cs in cars)
		{
			for(int i = 0; i < cs.count; i++)
			{
				GameObject go = (GameObject)Instantiate(cs.prefab, new Vector3(-1000f, -1000f, -1000f), Quaternion.identity);
				go.name = i + "_" + go.name;
				CarRoadNavigation nav = go.GetComponentInChildren<CarRoadNavigation>();
				GiveToPool(nav);
			}
		}
	}

	/// <summary>
	/// A car on the road is removed and its Retire is called, and a fresh one is simply added; the
	/// Contains check keeps the pool free of duplicates. Either way the car is parked at (-1000,
	/// -1000, -1000) under the inactive holder.
	/// </summary>
	void GiveToPool(CarRoadNavigation car)
	{
		if(car == null)
		{
			throw new System.Exception("The car you tried to give to the pool was 'NULL', this is not exceptable.");
		}

		if(carsOnRoad.Contains(car))
		{
			carsOnRoad.Remove(car);

			car.Retire();
		}

		if(!pool.Contains(car))
		    pool.Add(car);

		// to storage
		car.transform.parent = inactiveParent;
		car.transform.position = new Vector3(-1000f, -1000f, -1000f);
	}

	CarRoadNavigation GetFromPool()
	{
		if(pool.Count <= 0)
		{
			throw new System.Exception("You tied to get a car from the 'OpposingTraffic' pool but the pool was empty");
		}

		CarRoadNavigation pick = Utils.PickRandom(pool);
		pool.Remove(pick);

		carsOnRoad.Add(pick);

		pick.transform.parent = activeParent;

		return pick;
	}

	/// <summary>
	/// The first car goes at the end of the first segment, and each further one a random
	/// minDistanceBetweenCars to maxDistanceBetweenCars beyond the previous.
	/// </summary>
	public void StartCars()
	{
		StartCoroutine("ManageCars");
		SpawnCar(roadManager.firstSegment, 1f);
		for(int i = 0; i < numCarsOnRoad - 1; i++)
		{
			SpawnCar();
		}
	}

	void SpawnCar()
	{
		if(carsOnRoad.Count < 1)
		{
			SpawnCar(roadManager.lastSegment, 1f);
			return;
		}
	
		SpawnCar(Random.Range(minDistanceBetweenCars, maxDistanceBetweenCars));
	}

	void SpawnCar(float distToLastCar)
	{
		// Walks forward from the last car, turning world distance into segment progress and
		// spawning segments where the road ends. Example: last car at 0.6 on a 100-long segment
		// with distance 80 uses 40 to finish that segment, then 40 of a 50-long segment gives
		// progress 0.8.
		RoadSegment segment = lastCar.currentSegment;
		float segmentProg = 0;
		float prog = lastCar.segmentProgress;
		float distanceLeft = distToLastCar;
			
		while(distanceLeft > 0)
		{
			float dif = 1f - prog;
			float curveDist = segment.curveLength * dif;
			if(curveDist > distanceLeft)
			{
				curveDist = distanceLeft;
			}
			distanceLeft -= curveDist;
			segmentProg = prog + curveDist / segment.curveLength;
			prog = 0;
			if(distanceLeft > 0)
			{
				RoadSegment newSeg = segment.nextSegment;
				if(newSeg == null)
				{
					newSeg = roadManager.SpawnSegment(segment);
				}
				segment = newSeg;
			}
		}
		
		SpawnCar(segment, segmentProg);
	}

	void SpawnCar(RoadSegment segment, float progress)
	{
		CarRoadNavigation spawnedCar = GetFromPool();
		// Lane is random, and unlike TrafficManager both speed arguments are negative.
		spawnedCar.Initialize(segment, progress, RoadLanes.GetRandomLane(), true, -trafficSpeed, -trafficSpeed);	
	}

	public void RemoveCars(float afterSeconds)
	{
		StopCoroutine("WaitAndRemoveCars");
		StartCoroutine("WaitAndRemoveCars", afterSeconds);
	}

	IEnumerator WaitAndRemoveCars(float time)
	{
		yield return new WaitForSeconds(time);
		StopCoroutine("ManageCars");
		
		// Iterates backwards because GiveToPool removes entries from carsOnRoad.
		for(int i = carsOnRoad.Count - 1; i >= 0; i--)
		{
			CarRoadNavigation car = carsOnRoad[i];
			GiveToPool(car);
		}
	}

	IEnumerator ManageCars()
	{
		while(true)
		{
			if(playerCar == null)
			{
				yield return null;
				continue;
			}

			// Cars more than 0.1 progress behind the player are replaced. The new car is spawned
			// first, which needs a car in the pool, then the old one is returned. Going backwards
			// never reaches the newly appended car and survives the removal.
			for(int i = carsOnRoad.Count - 1; i >= 0; i--)
			{
				CarRoadNavigation car = carsOnRoad[i];
				float progDif = car.totalProgress - playerCar.totalProgress;

				if(progDif < -0.1f)
				{
					if(pool.Count <= 0)
					{
						throw new System.Exception("We have run of the cars in the 'OpposingTraffic' pool, add more cars to the pool or reduce the amount of active cars");
					}

					SpawnCar();
					GiveToPool(car);
				}
			}

			yield return null;
		}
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
}
