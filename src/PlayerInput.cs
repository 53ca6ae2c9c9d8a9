/*
 * Builds the player's steering from device tilt plus the Steering axis, and holds throttle at
 * full; steering is zero unless the game is playing. Holding Boost or touching the screen turns
 * boost on, provided throttle is enabled and the game is not paused. Boost shrinks steering to
 * boostSteeringFactor, and after release steering eases back to full over half a second. A
 * background loop plays a tire squeal when steering changes sharply.
 */
using UnityEngine;
using System.Collections;

public class PlayerInput : CarInput {
	
	private Game _game;
	private Game game { get { if (_game == null) _game = Utils.GetComponentWithTag<Game>(); return _game; } }
	
	public float gyroDeadZone = 0.02f;
	public float gyroSensitivity = 3.0f;
	
	public float keyboardSensitivity = 0.75f;
	
	private Boost boost;
	
	private float steering = 0f;

	public float boostSteeringFactor = 0.05f;
	
	private Timer boostEaseTimer;

	public string[] sound_squeel = new string[] { "tiresqueeck" };
	private float squeelThreshold = 0.5f;

	void Awake() {
		boost = GetComponent<Boost>();
		StartCoroutine(CheckSqueel());
	}
	
	public override InputValue GetInput() {
		
		bool boosting = false;
		if (boost != null && !game.paused) {
			boosting = (GetKeyboardBoost() || GetTouchBoost()) && throttleEnabled;
			
			boost.input = boosting;
		}
		
		steering = Mathf.Clamp(GetGyroSteering() + GetKeyboardStreering(), -1f, 1f) * (game.playing ? 1f : 0f);
		
		float throttle = 1f;
		
		if (boosting) {
			steering *= boostSteeringFactor;
			boostEaseTimer = new Timer(0.5f);
		} else {
			steering *= Mathf.Lerp(boostSteeringFactor, 1f, boostEaseTimer.progress);
		}
		
		return new InputValue((steeringEnabled) ? steering : 0.0f, (throttleEnabled) ? throttle : 0.0f);
	}

	IEnumerator CheckSqueel() {
		while (true) {
			float angle = steering;
			yield return new WaitForSeconds(0.1f);
			
			// A change of more than 0.5 within 0.1 s, such as from 0.3 to -0.3, triggers the
			// squeal.
			if (Mathf.Abs(angle - steering) > squeelThreshold) {
				PlaySqueel();
			}
		}
	}

	void PlaySqueel() {
		var clip = ManagedAudio.GetClip(Utils.PickRandom<string>(sound_squeel));
		if (clip != null) {
			clip.PlayOnce();
		}
	}

	private float GetGyroSteering() {
		float x = 0f;
		
		x = -Input.acceleration.y;
		// Tilt below the dead zone counts as none; the rest is scaled, so 0.1 becomes 0.3.
		if (Mathf.Abs(x) < gyroDeadZone) {
			x = 0f;
		}
		
		x *= gyroSensitivity;
		
		return x;
	}
	
	private float GetKeyboardStreering() {
		return Input.GetAxis("Steering") * keyboardSensitivity;
	}
	
	private bool GetKeyboardBoost() {
		return Input.GetButton("Boost");
	}
	
	private bool GetTouchBoost() {
		return Input.touchCount > 0;
	}
	
}
