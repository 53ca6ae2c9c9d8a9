using UnityEngine;

public class Player : MonoBehaviour {
	
	Game _game;
	Game game {
		get {
			if(_game == null) {
				_game = Utils.GetComponentWithTag<Game>();
			}
			return _game;
		}
	}
	
	HUD _hud;
	HUD hud {
		get {
			if(_hud == null) {
				_hud = Utils.GetComponentWithTag<HUD>();
			}
			return _hud;
		}
	}
	
	public int _startingLives = 3;
	
	public int startingLives { get { return _startingLives; } }

	public int editorLives = 3;
	
	public bool alive { get { return lives > 0; } }
	
	int _lives;
	public int lives {
		get {
			return _lives;
		}
		
		private set {
			_lives = value;
			// Clamped at zero, so extra TakeLife calls never push lives below zero.
			if(_lives < 0) {
				_lives = 0;
			}
			
			// Every change, including the one in Start, goes to the HUD, so the HUD must already
			// exist when Start runs.
			hud.UpdateLives(_lives);
		}
	}
	
	void Start() {

		// An upgraded strength on the selected vehicle gives one extra life, e.g. 3 + 1 = 4.
		int vehicleMod = VehicleSelection.selectedVehicle != null && VehicleSelection.selectedVehicle.strengthUpgraded ? 1 : 0;
		lives = startingLives + vehicleMod;
	}

	public void Reset() {
		Start();
	}
	
	public void TakeLife() {
		
		//If this is the very last life, trigger an event before taking it!
		//This allows objects to react to the max number of collisions and set themselves in some kind of rescue mode
		if(lives <= 1) {
			RaceEvents.GeneralStateChanged(RaceEvents.EventType.MAX_COLLISIONS_REACHED);
		}
		
		lives--;
	}
	
	public void GiveLife() {
		lives++;
	}
}
