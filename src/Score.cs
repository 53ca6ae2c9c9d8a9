/*
 * Keeps the run's score as distance travelled times pointsForMeter, plus bonus totals for
 * overtakes, refuels, cleared traffic and close calls. It pushes the score to the HUD every
 * hudUpdateInterval seconds. Initialize must come first, since distance points read the player.
 * Stop freezes the total into cachedScore and ends the HUD loop, and Reset clears the bonuses and
 * restarts the loop. Overtakes made while boosting build a streak that raises their bonus and
 * picks a rising sound.
 */
using UnityEngine;
using System.Collections;


public class Score : MonoBehaviour {
	private HUD hud {
		get {
			if (_hud == null) {
				_hud = Utils.GetComponentWithTag<HUD>();
			}
			return _hud;
		}
	}
	private HUD _hud = null;

	/// <summary>
	/// While stopped, this returns the value frozen by Stop, so later distance no longer counts.
	/// </summary>
	public int score {
		get {
			if (!initialized)
				return cachedScore;
			
			return (
				distancePoints+
				overtakePoints+
				fuelStationPoints+
				trafficClearedPoints+
				fuelCloseCallPoints
			);
		}
	}
	

	private int distancePoints {
		get {
			// Truncates toward zero, e.g. 123.9 m at 1 point per meter gives 123.
			return (int)(player.distanceTravelled*pointsForMeter);
		}
	}

	private int overtakePoints=0;
	private int fuelStationPoints=0;
	private int fuelCloseCallPoints=0;
	private int trafficClearedPoints=0;

	// OVERTAKING
	public string[] sound_overtakeScore = new string[] { "score" };
	public string[] sound_overtakeScoreBoost = new string[] { "score_boost" };
	public int pointsForMeter = 1;
	public int pointsForOverTake = 100;
	public int pointsForBoostOvertake = 10;
	public int maxPointsForBoostOvertake = 600;
	private int boostOvertakes = 0;

	public int pointsForRefuel = 1500;
	public int pointsForClearingTraffic = 1000;
	public int pointsForCloseCall = 2000;

	public float hudUpdateInterval = 0.1f;

	private CarRoadNavigation player;
	private Boost boost;

	private bool initialized=false;

	private int cachedScore;

	public void Initialize(CarRoadNavigation player) {
		this.player = player;
		boost = player.GetComponent<Boost>();
		initialized = true;
		StartCoroutine(UpdateHUD());
	}

	/// <summary>
	/// The HUD loop sees initialized false on its next pass and ends.
	/// </summary>
	public void Stop () {
		cachedScore = score;
		initialized = false;
	}

	public void Reset () {
		initialized = true;
		overtakePoints = 0;
		fuelStationPoints = 0;
		fuelCloseCallPoints = 0;
		boostOvertakes = 0;
		trafficClearedPoints = 0;
		StartCoroutine(UpdateHUD());
	}

	public void ResetBoostPoints () {
		boostOvertakes = 0;
	}
	
	public void RegisterFuelPickup(Vector3 position) {
		var screenPos = Camera.main.WorldToScreenPoint(position);
		
		// Screen y counts up from the bottom, so it is flipped for the floater. The x position
		// moves 2 pixels left while on screen and 2 pixels right past the right edge.
		hud.ShowFloater(
			"score_floater", 
			new Vector2(
				screenPos.x < Screen.width ? screenPos.x - 2 : screenPos.x + 2, 
				Screen.height-screenPos.y), 
			pointsForRefuel
		);

		fuelStationPoints += pointsForRefuel;
	}

	public void RegisterTrafficCleared () {
		trafficClearedPoints += pointsForClearingTraffic;
		hud.ShowFloater("score_floater", new Vector2(Screen.width/2, Screen.height/2), pointsForClearingTraffic);		
	}

	public void RegisterCloseCall () {
		fuelCloseCallPoints += pointsForCloseCall;
		hud.ShowFloater("score_floater", new Vector2(Screen.width/2, Screen.height/2), pointsForCloseCall);
	}
	
	public void RegisterOverTake(CarRoadNavigation car) {
		if (!initialized)
			return;

		RaceEvents.VehicleOvertaken(car.gameObject);
		
		float boostDuration = boost.GetBoostDuration();
		// A boost that has run for over one second counts as a boosted pass.
		bool passedWithBoost = boostDuration > 1.0f;

		if (boost.input && passedWithBoost)
			boostOvertakes++;
		else
			boostOvertakes = 0;

		// A shorter duration than at the last overtake means a new boost has started, so the
		// streak restarts even if it was just counted.
		if (boostDuration < lastBoostDuration)
			boostOvertakes = 0;
		
		lastBoostDuration = boostDuration;
		
		int points = pointsForOverTake;
		// For example, the 5th boosted pass in a row earns 100 + 5*10 = 150. From the 60th on, the
		// bonus caps at 600, for a total of 700.
		points += passedWithBoost ? Mathf.Clamp(boostOvertakes * pointsForBoostOvertake, 0, maxPointsForBoostOvertake) : 0;
		overtakePoints += points;

		string soundScore = string.Empty;
		if (passedWithBoost) {
			// The streak count picks the boost sound, capped at the last entry; an empty list
			// leaves the sound name empty.
			int i = Mathf.Min(boostOvertakes, sound_overtakeScoreBoost.Length - 1);
			if (i >= 0)
				soundScore = sound_overtakeScoreBoost[i];
		} else
			soundScore = Utils.PickRandom(sound_overtakeScore);
		
		ManagedClip clip = ManagedAudio.GetClip(soundScore);
		if (clip != null)
			clip.PlayOnce();

		var screenPos = Camera.main.WorldToScreenPoint(car.position);
		hud.ShowFloater(
			"score_floater", 
			new Vector2(screenPos.x, Screen.height-screenPos.y), 
			points
		);
	}

	private IEnumerator UpdateHUD () {
		while (initialized) {
			hud.UpdateNumber("score", score);
			yield return new WaitForSeconds(hudUpdateInterval);
		}
	}

	/// <summary>
	/// Writes the score at once, for example after Stop has ended the periodic loop.
	/// </summary>
	public void ManualHUDUpdate () {
		hud.UpdateNumber("score", score);
	}

	/// <summary>
	/// The boost duration seen at the previous overtake, compared against the current one to spot a
	/// new boost.
	/// </summary>
	private float lastBoostDuration = 0;
}
