/*
 * Moves a car along a chain of road segments each frame, keeping its place as a relative position
 * t on the current segment plus a sideways lane offset. Behave turns input and the SpeedControl
 * limit into roadSpeed and sidewaysSpeed. Move then integrates them in RecalculatePositions,
 * stepping to the next or previous segment when t leaves the 0 to 1 range and spawning segments
 * through RoadManager when the chain ends. Initialize must run before Move, since it sets
 * currentSegment and registers the car with WorldMover, and Retire removes that registration.
 */
using UnityEngine;

public class CarRoadNavigation : WorldObject
{

    /// <summary>
    /// Added to roadSpeed per second at full throttle; Start swaps in upgradedAccelerationSpeed for
    /// a speed-upgraded vehicle, and holding Boost uses boostAccelerationSpeed instead.
    /// </summary>
    public float accelerationSpeed = 2.0f;
    public float upgradedAccelerationSpeed = 20.0f;
    public float boostAccelerationSpeed = 20.0f;
    public float deccelerationSpeed = 1.0f;
    public float outOfFuelDecceleration = 0.25f;
    public float brakeSpeed = 1.0f;
    public float steeringSpeed = 40.0f;
    public float steeringAcceleration = 17.0f;
    public float steeringSpeedContribution = 0.02f;
    public float graphicSteeringRotation = 10f;
    public float graphicSteeringSpeed = 10f;
    public float sidewaysGraphicContribution = 1.5f;
    public float graphicSteeringContribution = 0.02f;
    public float collisionSpeedDecrease = 7;
    public float steerInCornerAmount = 0.05f;
    /// <summary>
    /// Initialize overwrites this with brakeSpeed, so the default applies only before Initialize.
    /// </summary>
    float brakeFriction = 20;

    [HideInInspector]
    public int rank = -1;

    RoadManager _roadManager;
    RoadManager roadManager
    {
        get { return _roadManager = _roadManager ?? Utils.GetComponentWithTag<RoadManager>("RoadManager"); }
    }

    TrafficManager _trafficManager;
    public TrafficManager trafficManager
    {
        get { return _trafficManager = _trafficManager ?? Utils.GetComponentWithTag<TrafficManager>("TrafficManager"); }
    }

    CarInput _carInput;
    public CarInput carInput
    {
        get { return _carInput = _carInput ?? GetComponent<CarInput>(); }
    }

    SpeedControl _speedControl;
    public SpeedControl speedControl { get { return _speedControl = _speedControl ?? GetComponent<SpeedControl>(); } }

    Collider _col;
    Collider col
    {
        get
        {
            if (_col == null)
                _col = GetComponentInChildren<Collider>();

            return _col;
            }
    }

    /// <summary>
    /// Positive offsets lie to the right of the heading, since RecalculatePositions builds the side
    /// vector as up cross forward.
    /// </summary>
    public float laneOffset { get; private set; }

    public Vector3 forward { get; private set; }

    public float distanceTravelled { get; private set; }

    public Vector3 centerPosition
    {
        get { return currentSegment.GetPosition(t); }
    }

    public InputValue input
    {
        get
        {
            // Read fresh on every access; an empty tank forces throttle to zero, so input then
            // neither accelerates nor brakes.
            var i = carInput.GetInput();

            if (fuel != null && fuel.tankEmpty)
                i.throttle = 0;

            return i;
        }
    }

    public float roadSpeed { get; set; }

    public Vector3 moveVector { get; private set; }

    public float sidewaysSpeed { get; set; }
    public float sidewaysCollisionSpeed { get; set; }

    public float segmentProgress
    {
        get
        {
            return t;
        }
    }

    public float totalProgress
    {
        get
        {
            if (currentSegment == null)
                return 0;

            // A car at t 0.25 on segment 3 reports 3.25.
            return currentSegment.segmentIndex + t;
        }
    }

    float _lenght;
    public float lenght
    {
        get
        {
            // Measured once from the collider's z extent and cached; a zero result is measured
            // again on the next read.
            if (_lenght == 0)
                _lenght = col.bounds.max.z - col.bounds.min.z;
            return _lenght;
        }
    }

    /// <summary>
    /// 0 at the start of currentSegment and 1 at its end.
    /// </summary>
    float t;

    public RoadSegment currentSegment { get; private set; }
    public CarCollision carCollision { get; private set; }

    LanePosition _currentLane;
    public LanePosition currentLane
    {
        get
        {
            return _currentLane;
        }
    }

    LanePosition _desiredLane = LanePosition.none;
    public LanePosition desiredLane
    {
        get { return _desiredLane; }
        set { _desiredLane = value; }
    }

    Player player;

    public Fuel fuel { get; private set; }

    public Boost boost { get; private set; }

    public CollisionSound collisionSound { get; private set; }

    OverTakes overTakes;

    bool isPlayer
    {
        get { return player != null; }
    }

    protected override void Start()
    {
        this.fuel = GetComponent<Fuel>();
        this.player = GetComponent<Player>();
        this.collisionSound = GetComponent<CollisionSound>();
        this.boost = GetComponent<Boost>();

        if (VehicleSelection.selectedVehicle != null && VehicleSelection.selectedVehicle.speedUpgraded)
            accelerationSpeed = upgradedAccelerationSpeed;
    }

    public void Initialize(RoadSegment currentSegment, float relPos, LanePosition lane, float roadSpeed, float desiredSpeed)
    {
        Initialize(currentSegment, relPos, lane, false, roadSpeed, desiredSpeed);
    }

    public void Initialize(RoadSegment currentSegment, float relPos, LanePosition lane, bool useOpposingLanePos, float roadSpeed, float desiredSpeed)
    {
        this.currentSegment = currentSegment;
        this.t = relPos;
        this.roadSpeed = roadSpeed;

        // The speed limit starts at desiredSpeed, while roadSpeed starts at its own argument.
        speedControl.desiredSpeed = desiredSpeed;
        speedControl.possibleSpeed = desiredSpeed;
        if (useOpposingLanePos)
            this.laneOffset = RoadLanes.GetLaneCenterForOpposingLane(lane);
        else
            this.laneOffset = RoadLanes.GetLaneCenterForLane(lane);
        sidewaysSpeed = 0;

        brakeFriction = brakeSpeed;

        carCollision = GetComponent<CarCollision>();

        WorldMover.instance.Register(this);

        overTakes = GetComponent<OverTakes>();
        if (overTakes != null)
            overTakes.Initialize(this);
        // Move runs once now so position and heading match the given segment and lane before input
        // and collisions are switched on.
        Move();
        WorldMove(Vector3.zero);
        carInput.ActivateInput();
        if (carCollision != null)
            carCollision.Activate();
    }

    public void PlayOvertakeSound()
    {
        var clip = ManagedAudio.GetClip(Utils.PickRandom(sound_overtake));
        if(clip != null)
            clip.PlayOnce(gameObject);
    }

    public void Reset()
    {
        // Only distance and attached components are reset; segment, position and roadSpeed stay
        // until the next Initialize.
        distanceTravelled = 0;
        if (player!=null)
            player.Reset();
        if (overTakes != null)
            overTakes.StopGame();
        if (fuel != null)
            fuel.Reset();
    }

    public void StartGame()
    {
        if (overTakes != null)
            overTakes.StartGame();
    }

    public override void Behave()
    {
        DoAcceleration();
        DoSteering();
    }

    public string[] sound_overtake;
    public bool steerInCorner;

    void DoAcceleration()
    {
        // Throttle adds speed only below the SpeedControl limit; negative throttle is left to the
        // brake step below.
        if (roadSpeed < speedControl.speed)
        {
            if (input.throttle >= 0)
                roadSpeed += input.throttle
                    * ((boost != null && boost.input) ? boostAccelerationSpeed : accelerationSpeed)
                    * Time.deltaTime;
        }

        // Above the limit speed eases toward it: at deccelerationSpeed 1 and 0.02 s frames the
        // excess shrinks 2 percent per frame; an empty tank uses outOfFuelDecceleration instead.
        if (roadSpeed > speedControl.speed)
            roadSpeed = Mathf.Lerp(roadSpeed, speedControl.speed, Time.deltaTime * ((fuel != null && fuel.tankEmpty) ? outOfFuelDecceleration : deccelerationSpeed));

        // Negative throttle brakes: throttle -1 with brakeSpeed 1 at 0.02 s frames removes 0.02
        // per frame, and only while roadSpeed is above zero.
        if (input.throttle <= 0 && roadSpeed > 0)
            roadSpeed += brakeFriction * Time.deltaTime * input.throttle;
    }
    
    public void SetLaneOffset(float value)
    {
        laneOffset = value;
    }

    void DoSteering()
    {
        // Steering builds up over several frames, easing toward input times steeringSpeed at a
        // rate set by steeringAcceleration.
        float steeringDirection = input.steering * steeringSpeed;
        sidewaysSpeed = Mathf.Lerp(sidewaysSpeed, steeringDirection, Time.deltaTime * steeringAcceleration);
        
        // A collision impulse adds on top and decays: at collisionSpeedDecrease 7 and 0.02 s
        // frames, 10 becomes 8.6 the next frame.
        sidewaysSpeed += sidewaysCollisionSpeed;
        sidewaysCollisionSpeed = Mathf.Lerp(sidewaysCollisionSpeed, 0, Time.deltaTime * collisionSpeedDecrease);
    }

    public override void Move()
    {
        Vector3 centerPosition = RecalculatePositions();
        moveVector = centerPosition - position;
        position += moveVector;
        distanceTravelled += roadSpeed * Time.deltaTime;
        // Must follow RecalculatePositions, which resets rotation with LookRotation; the graphic
        // yaw is applied on top of the road heading.
        DoSteeringRotation();
    }

    void DoSteeringRotation()
    {
        // The target yaw grows with both sideways and road speed, and the yaw is applied only
        // while moving forward.
        float tSpeed = sidewaysSpeed * sidewaysGraphicContribution * (roadSpeed * graphicSteeringContribution);

        graphicSteeringRotation += (tSpeed - graphicSteeringRotation)
            * Time.deltaTime * graphicSteeringSpeed;

        if (roadSpeed > 0)
            trans.Rotate(trans.up, graphicSteeringRotation);
    }

    Vector3 RecalculatePositions()
    {
        // At roadSpeed 20, 0.1 s and curveLength 10, t grows by 0.2.
        t += roadSpeed * Time.deltaTime / currentSegment.curveLength;

        // From t 0.9 that step gives 1.1; the 0.1 left over is 1 unit of this segment, which on a
        // next segment 20 long gives t 0.05.
        if (t > 1f)
        {
            t -= 1;
            float overshoot = currentSegment.curveLength * t;

            RoadSegment newSegment = currentSegment.nextSegment;
            if (newSegment == null)
            {
                // An inactive last segment returns zero without advancing; a failed spawn retires
                // the car through TrafficManager.
                if (!currentSegment.isActive)
                    return Vector3.zero;

                newSegment = roadManager.SpawnSegment(currentSegment);

                if (newSegment == null)
                {
                    trafficManager.Retire(this);
                    return Vector3.zero;
                }
            }

            t = overshoot / newSegment.curveLength;
            currentSegment = newSegment;
        }
        else if (t < 0 && roadSpeed < 0)
        {
            float overshoot = Mathf.Abs(currentSegment.curveLength * t);

            RoadSegment newSegment = currentSegment.previousSegment;
            if (newSegment == null)
            {
                t = 0;
            }
            else
            {
                t = 1 - (overshoot / newSegment.curveLength);
                currentSegment = newSegment;
            }
        }

        // With steerInCorner the heading is sampled steerInCornerAmount ahead, so with 0.05 a car
        // at t 0.98 reads the next segment at 0.03.
        float targetT = t + steerInCornerAmount;
        RoadSegment targetSegment = currentSegment;
        if (steerInCorner && targetT > 1)
        {
            RoadSegment nextSegment = targetSegment.nextSegment;
            if (nextSegment != null)
            {
                targetT -= 1;
                targetSegment = nextSegment;
            }
        }

        Vector3 segmentForward = targetSegment.GetForward(steerInCorner ? targetT : t);

        // Reversing flips the heading so the car faces its direction of motion.
        forward = roadSpeed < 0 ? (segmentForward * -1) : segmentForward;

        trans.rotation = Quaternion.LookRotation(forward, Vector3.up);
        // sidewaysSpeed 40 at roadSpeed 50 and 0.02 s frames moves the offset by 0.8; at zero road
        // speed the lane cannot change.
        laneOffset += sidewaysSpeed * (roadSpeed * steeringSpeedContribution) * Time.deltaTime;
        Vector3 sideOffset = Vector3.Cross(Vector3.up, forward).normalized * laneOffset;
        _currentLane = RoadLanes.GetLaneForPosition(laneOffset);
        return this.centerPosition + sideOffset;
    }

    public void Retire()
    {
        if (carCollision != null)
            carCollision.Deactivate();
        WorldMover.instance.UnRegister(this);
    }
}
