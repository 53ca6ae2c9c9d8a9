using System;
using System.Collections;
using UnityEngine;

// consistently generates new traffic until player drove X meters
public class HeavyTraffic : MonoBehaviour
{
    /// <summary>
    /// Distance in meters between the end of one wave and the start of the next.
    /// </summary>
    public float meterInterval = 1500;

    public float minCarDistance = 10;
    public float maxCarDistance = 25;
    public float carDistanceLevelDecrease = 5;
    public float distanceToOtherCars = 50;

    public float trafficSpeed = 30;
    public float maxOtherTrafficSpeed = 15;
    /// <summary>
    /// The names are swapped: the min value is larger. Random.Range still returns a value between
    /// 15 and 20.
    /// </summary>
    public float minOtherTrafficSpeed = 20;

    public float playerSpeed = 35;
    public float maxPlayerSpeed = 60;
    public float playerSpeedIncrease = 5;

    public int cars = 20;

    private Game _game;
    private HUD _hud;
    private TrafficManager _trafficManager;
    private SpeedLevelControl _level;
    private Score _score;

    private Game game
    {
        get { return _game == null ? _game = Utils.GetComponentWithTag<Game>() : _game; }
    }

    private HUD hud
    {
        get { return _hud == null ? _hud = Utils.GetComponentWithTag<HUD>() : _hud; }
    }

    private TrafficManager trafficManager
    {
        get { return _trafficManager == null ? _trafficManager = Utils.GetComponentWithTag<TrafficManager>() : _trafficManager; }
    }

    private SpeedLevelControl level
    {
        get { return _level == null ? _level = Utils.GetComponentWithTag<SpeedLevelControl>() : _level; }
    }

    private Score score
    {
        get { return _score == null ? _score = Utils.GetComponentWithTag<Score>() : _score; }
    }

    public float distanceBetweenCars
    {
        // Gap shrinks as the level rises, never below minCarDistance; defaults give 25 at level 0,
        // 15 at level 2 and 10 from level 3.
        get { return Mathf.Max(minCarDistance, maxCarDistance - carDistanceLevelDecrease * level.currentSpeedLevel); }
    }

    public bool heavyTrafficActive { get; private set; }

    private float lastDistance, cachedPlayerSpeed;

    private void Start()
    {
       RaceEvents.onGeneralEvent += GameOver;

        StartCoroutine(CheckDistance());
    }

    private void OnDestroy()
    {
        RaceEvents.onGeneralEvent -= GameOver;
    }

    private IEnumerator CheckDistance()
    {
        while (true)
        {
            // wait for player to exist and have a position travelled
            if (game.playerCar == null || heavyTrafficActive || game.gameover)
            {
                // Distance is not checked during a wave or a game over, so waves never overlap.
                yield return null;
                continue;
            }

            // generate heavy traffic after x meters
            if (game.playerCar.distanceTravelled - lastDistance > meterInterval)
            {
                // Started by name so GameOver can stop it with StopCoroutine.
                StartCoroutine("DoHeavyTrafic");
                lastDistance = game.playerCar.distanceTravelled;
            }

            // check next frame
            yield return null;
        }
    }

    // if player gets destroyed, reset this class
    private void GameOver(RaceEvents.EventType type, float timestamp)
    {
        if (type == RaceEvents.EventType.MAX_COLLISIONS_REACHED || type == RaceEvents.EventType.OUT_OF_FUEL)
        {
            StopCoroutine("DoHeavyTrafic");
            // Distances start again from 0 after ResetAll, so the next wave comes one full
            // interval after the restart.
            lastDistance = 0f;
            heavyTrafficActive = false;
            cachedPlayerSpeed = 0;
        }
    }

    // start additional traffic
    private IEnumerator DoHeavyTrafic()
    {
        heavyTrafficActive = true;

        // create first car
        CarRoadNavigation firstCar = trafficManager.SpawnAdditionalCar(distanceToOtherCars, trafficSpeed);

        // slow down other cars
        SlowDownOtherTraffic(firstCar);

        // wait until next frame for positional updates
        yield return null;

        // create more cars
        for (int i = 0; i < cars - 2; i++)
        {
            // Each car is spawned one player length plus the gap further on, which puts the wave
            // into a column.
            trafficManager.SpawnAdditionalCar(game.playerCar.lenght + distanceBetweenCars, trafficSpeed);

            // abort if too many cars were generated
            if (trafficManager.carsInPool.Count < 2) break;
        }

        // create last car
        CarRoadNavigation lastCar = trafficManager.SpawnAdditionalCar(game.playerCar.lenght + distanceBetweenCars, trafficSpeed);

        // fall back to the last car on the road
        if (lastCar == null) lastCar = trafficManager.carsOnRoad[trafficManager.carsOnRoad.Count - 1];
        
        // wait until first car is on screen
        while (Vector3.Distance(firstCar.position, game.playerCar.position) > 50f)
        {
            yield return null;
        }

        // display message
        if (!game.gameover) hud.DisplayMessage("heavytraffic", true);

        // activate
        ActivateHeavyTraffic();

        // wait until last car is behind player
        while (lastCar.totalProgress > game.playerCar.totalProgress)
        {
            yield return null;
        }

        // deactivate
        DeactivateHeavyTraffic();

        // heavy traffic cleared
        yield return new WaitForSeconds(0.5f);
        if (!game.gameover) hud.DisplayMessage("heavytraffic_cleared", true);

        // Only waves that end with the last car behind the player count as cleared; a game over
        // stops the coroutine first.
        score.RegisterTrafficCleared();

        // settup for next traffic
        lastDistance = game.playerCar.distanceTravelled;
        heavyTrafficActive = false;
    }

    // setup speed for normal traffic
    private void SlowDownOtherTraffic(CarRoadNavigation firstCar)
    {
        // Over a copy, since Retire removes cars from carsOnRoad.
        foreach (CarRoadNavigation car in trafficManager.carsOnRoad.ToArray())
        {
            // ignore player and first car
            if (car == game.playerCar || car == firstCar)
                continue;

            // retire cars that are further ahead than the first car
            if (car.totalProgress > firstCar.totalProgress)
            {
                // Cars ahead of the wave are removed so the wave opens onto an empty road.
                trafficManager.Retire(car);
            }
            else // slow down other cars 
            {
                float newSpeed = UnityEngine.Random.Range(minOtherTrafficSpeed, maxOtherTrafficSpeed);
                car.speedControl.desiredSpeed = newSpeed;
                // Both speeds are set so the car slows down at once rather than easing to the new
                // speed.
                car.speedControl.possibleSpeed = newSpeed;
            }

        }
    }

    private void ActivateHeavyTraffic()
    {
        // prevent possible invisible traffic !
        if (game.gameover) return;

        // get old player speed and overwrite with max speed
        cachedPlayerSpeed = game.playerCar.speedControl.desiredSpeed;
        // Defaults: 35 + 5 per level, capped at 60, so level 5 and higher all give 60.
        game.playerCar.speedControl.desiredSpeed = Mathf.Clamp(playerSpeed + playerSpeedIncrease * level.currentSpeedLevel, 0f, maxPlayerSpeed);
    }

    private void DeactivateHeavyTraffic()
    {
        // prevent possible invisible traffic !
        if (game.gameover) return;

        // restore player speed
        game.playerCar.speedControl.desiredSpeed = cachedPlayerSpeed;

        // play sound
        if (game.playerSound != null)
            game.playerSound.PlayThrottleSound();
    }
}
