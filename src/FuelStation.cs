/*
 * A pickup that refills a car's fuel tank, raises a fuel-pickup event and registers the pickup
 * with the tagged Score. Cars without fuel are ignored.
 */
using UnityEngine;

public class FuelStation : Pickup {
	Score _score;
	Score score {
		get {
			if(_score == null) {
				_score = Utils.GetComponentWithTag<Score>();
			}
			return _score;
		}
	}
	
	public override void Use(CarRoadNavigation car) {
		if(car.fuel == null) {
			return;
		}
		
		car.fuel.FillTank();
		RaceEvents.PlayerCollided(RaceEvents.CollisionType.FUEL_PICKUP, this.gameObject);
		score.RegisterFuelPickup(transform.position);
	}
}
