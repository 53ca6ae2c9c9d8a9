/*
 * Detects overtakes by remembering, each frame, the car just ahead of the player. When a later
 * frame finds that same car as the one just behind the player, it plays that car's overtake sound
 * and, if a Score exists, registers the overtake. Initialize must supply the player before
 * StartGame starts the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OverTakes : MonoBehaviour {

	private TrafficManager _trafficManager;
	private Score _score;

	private TrafficManager trafficManager { get { if (_trafficManager == null) _trafficManager = Utils.GetComponentWithTag<TrafficManager>(); return _trafficManager;  } }
	private Score score { get { if (_score == null) _score = Utils.GetComponentWithTag<Score>(); return _score; } }

	private CarRoadNavigation player;
	private CarRoadNavigation carAhead;
	
	public void Initialize(CarRoadNavigation player) {
		this.player = player;
	}
	
	public void StartGame() {
		StartCoroutine("DetectOvertakes");
	}
	
	public void StopGame() {
		StopCoroutine("DetectOvertakes");
	}
	
	private IEnumerator DetectOvertakes() {
		while (true) {
			
			if (carAhead != null) {
				CarRoadNavigation prev = trafficManager.GetPreviousCar(player);
				if (prev != null && prev == carAhead) {
					OverTake(prev);
				}
			}
			
			carAhead = trafficManager.GetNextCar(player);
			
			yield return null;
		}
	}
	
	private void OverTake(CarRoadNavigation car) {
		car.PlayOvertakeSound();

		if (score != null) {
			score.RegisterOverTake(car);
		}
	}
	
}
