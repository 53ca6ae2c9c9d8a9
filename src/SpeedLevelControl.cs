/*
 * Raises the player's speed in levels as distance is covered. Every frame while the game is
 * playing and heavy traffic is off, it counts the distance since the last level-up. Each time that
 * passes a speed-scaled threshold, it fires nextLevel, then sets the desired speed to the start
 * speed plus one increment per level. Initalize wires the HUD message and sound handlers to
 * nextLevel and starts the loop.
 */
using UnityEngine;
using System;
using System.Collections;

public class SpeedLevelControl : MonoBehaviour {
	private HUD _hud=null;
	private HUD hud {
		get {
			if (_hud==null)
				_hud = Utils.GetComponentWithTag<HUD>();
			return _hud;
		}
	}

	private Game _game=null;
	private Game game {
		get {
			if (_game==null)
				_game = Utils.GetComponentWithTag<Game>();
			return _game;
		}
	}

	private HeavyTraffic _heavyTraffic=null;
	private HeavyTraffic heavyTraffic {
		get {
			if (_heavyTraffic==null)
				_heavyTraffic = Utils.GetComponentWithTag<HeavyTraffic>();
			return _heavyTraffic;
		}
	}

	private Music _music=null;
	private Music music {
		get {
			if (_music==null)
				_music = Utils.GetComponentWithTag<Music>();
			return _music;
		}
	}

	public int currentSpeedLevel {get; private set;}

	public string sound_nextLevel = "speedup";
	public float speedIncrement = 5f;
	public float upgradedSpeedIncrement = 10f;
	public float playerMaxSpeed = 120f;
	public float incrementDistance = 1000f;

	private float distanceThisLevel = 0;

	private CarRoadNavigation player;

	public void Initalize(CarRoadNavigation player) {
		this.player = player;
		// An upgraded vehicle gains upgradedSpeedIncrement per level instead.
		if (VehicleSelection.selectedVehicle != null && VehicleSelection.selectedVehicle.speedUpgraded)
			speedIncrement = upgradedSpeedIncrement;
		StartCoroutine(ManagePlayerSpeed());
		nextLevel += ShowInHUD;
		nextLevel += PlayNextLevelSound;
	}

	public void Reset () {
		distanceThisLevel = 0;
		currentSpeedLevel = 0;
	}
	
	private IEnumerator ManagePlayerSpeed () {
		while (true) {
			// While paused by game over, a restart or heavy traffic, the level baseline follows the
			// player so that distance is not counted later.
			if (game.gameover || !game.playing || heavyTraffic.heavyTrafficActive) {
				distanceThisLevel = player.distanceTravelled;
				yield return null;
				continue;
			}
			
			float distanceSinceLevelUp = player.distanceTravelled - distanceThisLevel;

			// The threshold grows with speed: at 1000 m and a desired speed 1.5 times the start
			// speed, a level takes 1500 m.
			float incDist = incrementDistance * (player.speedControl.desiredSpeed / Speedometer.MphToMps(game.playerStartSpeed));

			// Levels gained are the whole thresholds passed, e.g. 1600 m over a 1500 m threshold
			// adds one. A negative distance can lower the level, but never below zero.
			int speedLevel = Mathf.Clamp(currentSpeedLevel + (int)Mathf.Floor(distanceSinceLevelUp / incDist), 0, int.MaxValue);
			if (speedLevel > currentSpeedLevel) {
				currentSpeedLevel = speedLevel;

				// Handlers run with the new level, but before the desired speed is raised.
				nextLevel.Invoke();

				// The speed is capped in mph before conversion: a start of 60 with 5 per level
				// gives 70 at level 2, and never more than playerMaxSpeed.
				player.speedControl.desiredSpeed = Speedometer.MphToMps(Mathf.Clamp(
					game.playerStartSpeed+currentSpeedLevel*speedIncrement, 
					0, 
					playerMaxSpeed
				));
				
				distanceThisLevel = player.distanceTravelled;
			}
			currentSpeedLevel = speedLevel;
			yield return null;
		}
	}

	public System.Action nextLevel;

	private void PlayNextLevelSound () {
		music.Pause();
		ManagedClip clip = ManagedAudio.GetClip(sound_nextLevel);
		if (clip != null) {
			clip.PlayOnce();

			// Restarting the wait means that after back-to-back level-ups, the music resumes one
			// second before the latest clip ends.
			StopCoroutine("ResumeMusic");
			StartCoroutine("ResumeMusic", clip.clip.length-1.0f);
		}
	}

	private IEnumerator ResumeMusic (float seconds) {
		yield return new WaitForSeconds(seconds);
		music.Unpause();
	}

	private void ShowInHUD () {
		hud.DisplayMessage("speedup", true);
	}
}
