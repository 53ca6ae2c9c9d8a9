/*
 * Tracks a car's fuel as an amount from 0 to 100, draining it each frame in proportion to road
 * speed and showing it on the HUD fuel bar. The amount setter carries the side effects: it clamps
 * at zero and starts a seven second grace period, fires the low fuel warning once per fill, and
 * updates the bar. A refill within the grace period counts as a close call; otherwise an out of
 * fuel race event is raised.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CarRoadNavigation))]
public class Fuel : MonoBehaviour
{
    const float upgradedConsumptionFactor = 0.5f;

    Game _game;
    Game game
    {
        get
        {
            if (_game == null)
                _game = Utils.GetComponentWithTag<Game>();
            return _game;
        }
    }

    HUD _hud;
    HUD hud
    {
        get
        {
            if (_hud == null)
                _hud = Utils.GetComponentWithTag<HUD>();
            return _hud;
        }
    }

    CarRoadNavigation _car;
    CarRoadNavigation car
    {
        get
        {
            if (_car == null)
                _car = GetComponent<CarRoadNavigation>();
            return _car;
        }
    }

    Boost _boost;
    Boost boost
    {
        get
        {
            // Boost is read from the game's player car, not from this object.
            if (_boost == null)
                _boost = game.playerCar.GetComponent<Boost>();
            return _boost;
        }
    }

    Score _score;
    Score score
    {
        get
        {
            if (_score == null)
                _score = Utils.GetComponentWithTag<Score>();
            return _score;
        }
    }

    public string[] sound_warning = new string[]{ "fuel_warning" };
    public string sound_start = "engine_start";
    public float fuelConsumption = 0.1f;
    public float fuelConsumptionBoosting = 0.1f;
    public float warningThreshold = 20;
    bool warningPlayed = false;

    float _amount;
    public float amount {
        get { return _amount; }
        private set {
            _amount = value;

            // Only the first drop below zero starts the grace period; later frames clamp to zero
            // again while gameOver is set.
            if(_amount < 0) {
                if(!gameOver)
                    StartCoroutine(GoGameOver());
                _amount = 0;
            }

            // warningPlayed makes the warning fire once until Reset or FillTank clears it.
            if(!warningPlayed && _amount < warningThreshold)
            {
                warningPlayed = true;
                BeginLowFuel();
                var clip = ManagedAudio.GetClip(Utils.PickRandom(sound_warning));
                if(clip != null)
                    clip.PlayOnce();
            }

            // The bar takes a 0 to 1 fraction, so 35 fuel shows as 0.35.
            hud.UpdateBar("fuel_bar", _amount / 100f);
        }
    }

    bool gameOver = false;

    IEnumerator GoGameOver()
    {
        gameOver = true;

        hud.DisplayMessage("fuel_empty", true);

        var t = new Timer(7f);

        while (t)
        {
            if (!tankEmpty)
            {
                hud.DisplayMessage("fuel_closecall", true);

                PlaySound(sound_start);

                score.RegisterCloseCall();

                yield break;
            }

            yield return null;
        }

        if (tankEmpty)
            RaceEvents.GeneralStateChanged(RaceEvents.EventType.OUT_OF_FUEL);
    }

    public bool tankEmpty { get { return amount <= 0; } }

    void Start()
    {
        Reset();
        
        hud.GetHUDElement("fuel_bar").color = Color.green;

        StartCoroutine(ConsumeFuel());
    }

    IEnumerator ConsumeFuel()
    {
        while (true)
        {
            // At roadSpeed 50 and fuelConsumption 0.1 the tank loses 5 units per second and
            // empties in 20 seconds; the fuel upgrade halves that rate, and boosting switches to
            // fuelConsumptionBoosting.
            amount -= (boost.input ? fuelConsumptionBoosting : fuelConsumption) * Time.deltaTime * car.roadSpeed * 
                ((VehicleSelection.selectedVehicle != null && VehicleSelection.selectedVehicle.fuelUpgraded) ? upgradedConsumptionFactor : 1);
            yield return null;
        }
    }

    void PlaySound(string sound)
    {
        var clip = ManagedAudio.GetClip(sound);
        if(clip != null)
            clip.PlayOnce();
    }

    void BeginLowFuel()
    {
        hud.DisplayMessage("fuel_low", true);

        hud.GetHUDElement("fuel_bar").flash = true;
        hud.GetHUDElement("fuel_gauge_cover").flash = true;

        hud.GetHUDElement("fuel_bar").color = Color.red;
    }

    void EndLowFuel()
    {
        if (!warningPlayed)
            return;

        hud.GetHUDElement("fuel_bar").flash = false;
        hud.GetHUDElement("fuel_gauge_cover").flash = false;

        hud.GetHUDElement("fuel_bar").color = Color.green;
    }

    public void Reset()
    {
        this.amount = 100f;
        // EndLowFuel has to run before warningPlayed is cleared, since it returns early when no
        // warning was played.
        EndLowFuel();
        warningPlayed = false;
        gameOver = false;
    }

    public void FillTank()
    {
        hud.DisplayMessage("fuel_refil", true);
        EndLowFuel();
        this.amount = 100f;
        warningPlayed = false;
        gameOver = false;
    }

}
