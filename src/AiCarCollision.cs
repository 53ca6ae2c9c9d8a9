/*
 * Handles collisions for non-player cars. A trigger contact stores the other non-player car, and
 * each CheckCollision applies a single equal-and-opposite push between the two cars, then clamps
 * the car to the road edges with a sideways bounce. Only the most recent contact since the last
 * check is kept, and that check consumes it.
 */
using UnityEngine;

[RequireComponent(typeof(CarRoadNavigation))]
public class AiCarCollision : CarCollision {
    private const float carCollisionImpact = 8f;

    private CarRoadNavigation car;
    private CarRoadNavigation collidee;

    private Game _game;
    private Game game {
        get {
            if (_game == null) {
                _game = Utils.GetComponentWithTag<Game>();
            }
            return _game;
        }
    }

	void Awake () {
        car = GetComponent<CarRoadNavigation>();
	}

    void OnTriggerEnter(Collider other) {
        CarRoadNavigation col = other.GetComponent<CarRoadNavigation>();
        
        // Contacts with game.playerCar are ignored here, and a later contact overwrites an earlier
        // one before the next check.
        if (col != null && col != game.playerCar) {
            collidee = col;
        }
    }

    public override void CheckCollision() {
        CheckCollisionWithCar();
        CheckCollisionWithWall();
    }

    private void CheckCollisionWithWall() {
        float collisionPoint = car.laneOffset;
        // The road spans plus or minus half of roadWidth around the centre. For example, with
        // width 10 the range is -5 to 5, and an offset of -6 is clamped to -5 and given sideways
        // speed +1, which points back inward.
        float roadLeft = -(RoadLanes.roadWidth / 2.0f);
        float roadRight = (RoadLanes.roadWidth / 2.0f);

        if (collisionPoint <= roadLeft) {
            car.SetLaneOffset(roadLeft);
            car.sidewaysCollisionSpeed = 1f;
        }
        else if (collisionPoint >= roadRight) {
            car.SetLaneOffset(roadRight);
            car.sidewaysCollisionSpeed = -1f;
        }
    }

    private void CheckCollisionWithCar() {
        if (collidee != null) {
            DoCarCollision();
        }

        // Cleared on every check, so one trigger contact produces exactly one push.
        collidee = null;
    }

    private void DoCarCollision() {
        // The direction points from the other car to this one and is projected onto this car's
        // right and forward axes. For example, with the other car directly to the left, the right
        // component is +1, so this car gains +8 sideways and the other car loses 8.
        Vector3 collisionDir = (car.position - collidee.position).normalized;

        // the sixze of the collision in sideway and forward direction of car's 
        // coordinate system
        float collisionDirKartRight = Vector3.Dot(collisionDir, transform.right);
        float collisionDirKartFwd = Vector3.Dot(collisionDir, transform.forward);

        // Speeds are shared half half.
        float speedDiffX = collisionDirKartRight * carCollisionImpact;
        car.sidewaysCollisionSpeed += speedDiffX;
        collidee.sidewaysCollisionSpeed -= speedDiffX;

        float speedDiffY = collisionDirKartFwd * 5.0f;
        car.roadSpeed += speedDiffY;
        collidee.roadSpeed -= speedDiffY;
    }

    public override void Deactivate() {
        this.collider.enabled = false;
    }

    public override void Activate() {
        this.collider.enabled = true;
    }
}
