/*
 * Turns the player car's collisions into gameplay effects. CheckCollision first handles a car that
 * entered the trigger since the last call, then keeps the car inside the road's collision width.
 * Each hit disables boost, resets boost points, shakes the camera and plays a collision sound.
 * When the player is not invulnerable, a hit also raises a race event and costs a life, and if the
 * player survives it starts a flashing invulnerable period. A game restart cancels that period and
 * shows the renderers again.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CarRoadNavigation))]
public class PlayerCarCollision : CarCollision {
	
	CameraShaker _shaker;
	Score _score;
	
	CameraShaker shaker { get { if (_shaker == null) _shaker = Utils.GetComponentWithTag<CameraShaker>("CameraSystem"); return _shaker; } }
	Score score { get { if (_score == null) _score = Utils.GetComponentWithTag<Score>(); return _score; } }

	public bool invulnerable { get; private set; }
	public float outOfControlTime = 1.0f;
	public float invulnerableTime = 3.0f;
	
	private CarRoadNavigation car;
	private CarRoadNavigation collidee;
	private Boost boost;
	
	private Player player;
	
	void Start() {
		boost = GetComponent<Boost>();
		player = GetComponent<Player>();
		car = GetComponent<CarRoadNavigation>();
		
		RaceEvents.onGeneralEvent += OnGeneralEvent;
	}

	void OnGeneralEvent(RaceEvents.EventType e, float timeStamp) {
		if (e == RaceEvents.EventType.GAME_RESTART) {
			StopAllCoroutines();
			invulnerable = false;
			SetRendererState(true);
		}
	}

	void OnDestroy() {
		RaceEvents.onGeneralEvent -= OnGeneralEvent;
	}
	
	void OnTriggerEnter(Collider other) {
		var navigation = other.GetComponent<CarRoadNavigation>();
		if (navigation != null) {
			// Only the most recent car to enter is remembered until CheckCollisionWithCar consumes
			// it.
			collidee = navigation;
		}
	}

	public override void CheckCollision() {
		CheckCollisionWithCar();
		
		CheckCollisionWithWall();
	}
	
	private void CheckCollisionWithWall() {
		float pos = car.laneOffset;
		float minPos = -(RoadLanes.collisionWidth / 2f);
		float maxPos = RoadLanes.collisionWidth / 2f;
		
		// Clamps the offset to the edge it crossed and pushes the car back inward: positive
		// sideways speed at the negative edge, negative at the positive edge.
		if (pos <= minPos) {
			car.SetLaneOffset(minPos);
			car.sidewaysCollisionSpeed = 2f;
			Collide(null);
		} else if (pos >= maxPos) {
			car.SetLaneOffset(maxPos);
			car.sidewaysCollisionSpeed = -2f;
			Collide(null);
		}
	}
	
	private void Collide(CarRoadNavigation target) {
		
		// Invulnerability suppresses only the event and the life loss; boost, score reset, shake
		// and sound still happen.
		if (!invulnerable) {
			RaceEvents.PlayerCollided(target == null ? RaceEvents.CollisionType.ENVIRONMENT : RaceEvents.CollisionType.OPPONENT_VEHICLE, target == null ? null : target.gameObject);
		}
		
		if (boost != null) {
			boost.DisableBoost(invulnerableTime);
		}

		score.ResetBoostPoints();
		shaker.Shake(1.0f);
		
		if (!invulnerable) {
			TakeLife();
			
			if (player.alive) {
				StartCoroutine(Invunerable());
			}
		}
		
		var soundHandle = (target == null) ? car.collisionSound : target.collisionSound;

		if (soundHandle != null) {
			soundHandle.OnCollision();
		}

	}
	
	private void CheckCollisionWithCar() {
		
		if (collidee != null && !invulnerable) {
			DoCarCollision();
		}
		
		// Clearing the car even when it was ignored means a car touched during invulnerability is
		// never handled later.
		collidee = null;
	}
	
	private void DoCarCollision() {
		
		// The player keeps a fifth of its road speed, e.g. 30 drops to 6.
		car.roadSpeed *= 0.2f;
		
		// The push follows the player's right axis: a car exactly beside gives the full 15
		// sideways, a car straight ahead gives about 0, and the other car gets the opposite push.
		Vector3 sideDir = (car.position - collidee.position).normalized;
		float sideDirLocal = Vector3.Dot(sideDir, transform.right);
		float sideSpeed = sideDirLocal * 15f;
		
		car.sidewaysCollisionSpeed += sideSpeed;
		collidee.sidewaysCollisionSpeed -= sideSpeed;
		
		collidee.speedControl.desiredSpeed = 0.0f;
		
		Collide(collidee);
	}
	
	private void TakeLife() {
		if (player != null) {
			player.TakeLife();
		}
	}
	
	private IEnumerator Invunerable() {
		invulnerable = true;
		// The flag stays set until the flashing routine finishes, about invulnerableTime later.
		yield return StartCoroutine(FlashRenderers(invulnerableTime, 0.1f));
		invulnerable = false;
	}
	
	private IEnumerator FlashRenderers(float time, float interval) {
		Timer t = new Timer(time);
		
		int stage = 0;
		
		while (t) {
			// Stage 0 hides and 1 shows, so the renderers start hidden, toggle every interval, and
			// are shown again at the end.
			SetRendererState(Convert.ToBoolean(stage));
			yield return new WaitForSeconds(interval);
			
			stage = (stage + 1) % 2;
		}
		
		SetRendererState(true);
	}
	
	private void SetRendererState(bool state) {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			r.enabled = state;
		}
	}
	
	public override void Deactivate() {
		collider.enabled = false;
	}
	
	public override void Activate() {
		collider.enabled = true;
	}
	
}
