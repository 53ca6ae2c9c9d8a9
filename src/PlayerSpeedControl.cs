/*
 * Player speed is throttle times the desired speed plus a boost bonus converted from boostPower.
 * The bonus is dropped while desired speed is zero, so boosting cannot move a stopped car.
 */
using UnityEngine;

public class PlayerSpeedControl : SpeedControl {
	
	public float boostPower = 20.0f;
	
	private float _boost;
	private float boost {
		get {
			if (possibleSpeed == 0f) {
				return 0f;
			}
			
			return _boost;
		}
		set {
			_boost = value;
		}
	}
	
	private bool _boosting;
	public bool boosting {
		get { return _boosting; }
		set { _boosting = value; boost = (_boosting) ? Speedometer.MphToMps(boostPower) : 0.0f;  }
	}
	
	public override float possibleSpeed {
		get {
			return base.desiredSpeed;
		}
	}
	
	public override float speed {
		get {
			return car.input.throttle * (boost + possibleSpeed);
		}
	}
	
}
