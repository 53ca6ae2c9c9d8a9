/*
 * Drives the player boost. Setting input starts or stops the boost; the request is refused unless
 * the game is playing, no disable timer is set and the fuel tank is not empty, and the result is
 * mirrored into PlayerSpeedControl.boosting. Starting a boost plays sounds, raises the boost
 * event, flashes the fuel HUD elements, starts the emitters and the camera shake, and adds motion
 * blur or a camera pull-back depending on the quality preset; stopping undoes these. Every
 * dependency is looked up lazily and cached.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Fuel))]
public class Boost : MonoBehaviour {
    private PlayerSpeedControl _speedControl;
    private PlayerSpeedControl speedControl {
        get {
            if (_speedControl == null) {
                _speedControl = GetComponent<PlayerSpeedControl>();
            }
            return _speedControl;
        }
    }


    private BoostShaker _shaker;
    private BoostShaker shaker {
        get {
            if (_shaker == null) {
                _shaker = Utils.GetComponentWithTag<BoostShaker>("CameraSystem");
            }
            return _shaker;
        }
    }

    private CameraFollowCar _cam;
    private CameraFollowCar cam{
        get {
            if (_cam == null) {
                _cam = Utils.GetComponentWithTag<CameraFollowCar>("CameraSystem");
            }
            return _cam;
        }
    }
    
    private HUD _hud;
    private HUD hud {
        get {
            if (_hud == null) {
                _hud = Utils.GetComponentWithTag<HUD>();
            }
            return _hud;
        }
    }

    private Game _game;
    private Game game {
        get {
            if (_game == null) {
                _game = Utils.GetComponentWithTag<Game>();
            }
            return _game;
        }
    }

    private Quality _quality;
    private Quality quality {
        get {
            if (_quality == null) {
                _quality = Utils.GetComponentWithTag<Quality>();
            }
            return _quality;
        }
    }

    private Fuel _fuel;
    private Fuel fuel {
        get {
            if (_fuel == null) {
                _fuel = GetComponent<Fuel>();
            }
            return _fuel;
        }
    }

    private MotionBlur _motionScript;
    private MotionBlur motionScript {
        get {
            if (_motionScript == null) {
                _motionScript = cam.GetComponentInChildren<MotionBlur>();
            }
            return _motionScript;
        }
    }
    

    /// <summary>
    /// Particle emitters whose emit flag is switched on and off together with the boost.
    /// </summary>
    public ParticleEmitter[] boostEmitters;

    private float boostCamFollowDistance = 8.0f;
    private float boostCamHeight = 7.0f;
    private float boostCamHeightOffset = 3.5f;
    /// <summary>
    /// After a strong shake, shakeMagnitude drops to 0 and climbs back to shakeBaseMagnitude over
    /// this many seconds.
    /// </summary>
    private float shakeRegeneration = 8.0f;
    private float shakeBaseMagnitude = 1.0f;
    private float shakeMagnitude = 1f;

    public string sound_boost;
    public string sound_boost_hold;

    private Timer regenTime;
    
    private bool _input;
    public bool input {
        get {
            return _input;
        }
        set {
            // A refused request is treated as false, so setting input while refused also ends a
            // boost that is running.
            if (game == null || !game.playing || boostDisableTimer || fuel.tankEmpty) {
                value = false;
            }
            
            // Only changes of state start or stop the boost; setting true again while already
            // boosting does nothing extra.
            if (value && !_input) {
                BoostActivate();
            }

            if (!value && _input) {
                BoostDeactivate();
            }

            _input = value;
            speedControl.boosting = value;
        }
    }

    private Timer boostTimer;
    
    /// <summary>
    /// Disable the boost for the given amount of seconds.
    /// </summary>
    /// <param name="seconds"></param>
    public void DisableBoost(float seconds) {
        // This does not stop a running boost by itself; it takes effect the next time input is
        // set.
        boostDisableTimer = new Timer(seconds);
    }
    private Timer boostDisableTimer;
    
    

    void Awake() {
        // Reading motionScript looks up the camera system by tag, so that object must exist when
        // Awake runs.
        motionScript.enabled = false;
    }

    private void BoostActivate() {
        // Starts counting boost time from zero; GetBoostDuration reads it only while input is true
        // and returns 0 otherwise.
        boostTimer = new Timer(0.0f);
        
        PlayBoostSound();
        
        if (quality.quality == QualityPreset.Ultra) {
            SupportImageEffects.SetEnabled(motionScript, true);
        }

        RaceEvents.BoostStatusChanged(true);
        hud.GetHUDElement("fuel_bar").flash = true;
        hud.GetHUDElement("fuel_gauge_cover").flash = true;
        SetEmittorsState(boostEmitters, true);
        
        // Updates to keep track of next shake.
        shaker.StartShake(shakeMagnitude);
        // A shake at one third or more of full strength uses up the strength and restarts
        // regeneration. For example, a boost 4 s after a full shake shakes at 0.5 and resets to 0,
        // while one 2 s after shakes at 0.25 and leaves the regeneration running.
        if (shakeMagnitude >= shakeBaseMagnitude / 3f) {
            shakeMagnitude = 0f;
            StartCoroutine(ShakeRegen(shakeRegeneration));
        }
        
        // Camera changes
        if (quality.quality != QualityPreset.Low) {
            cam.FadeCamSettings(boostCamFollowDistance, boostCamHeight, boostCamHeightOffset, 1.0f);
        }
    }

    private void BoostDeactivate() {
        SetEmittorsState(boostEmitters, false);
        shaker.EndShake();
        RaceEvents.BoostStatusChanged(false);
        hud.GetHUDElement("fuel_bar").flash = false;
        hud.GetHUDElement("fuel_gauge_cover").flash = false;

        if (quality.quality == QualityPreset.Ultra) {
            SupportImageEffects.SetEnabled(motionScript, false);
        }

        if (quality.quality != QualityPreset.Low) {
            cam.FadeCamSettingsToOriginal(1.0f);
        }
    }

    private void SetEmittorsState(System.Collections.Generic.ICollection<ParticleEmitter> collection, bool value) {
        foreach (ParticleEmitter p in collection) {
            p.emit = value;
        }
    }

    public float GetBoostDuration() {
        return input ? boostTimer.time : 0.0f;
    }

    // === AUDIO ===

    /**
     * Plays the boost sound if there is one
     */
    private void PlayBoostSound() {
        // An empty name skips the boost sound, and with it the hold sound, because the hold
        // coroutine is started only here.
        if (sound_boost == string.Empty) {
            return;
        }

        ManagedClip clip = ManagedAudio.GetClip(sound_boost);
        if (clip != null) {
            clip.PlayOnce(gameObject);
            StartCoroutine(PlayBoostHoldSound());
		}
    }

    private IEnumerator ShakeRegen(float regenerateTime) {
        regenTime = new Timer(regenerateTime);
        // Scales the strength by the timer's progress each frame, and the loop ends only once
        // shakeMagnitude reaches shakeBaseMagnitude.
        while (shakeMagnitude < shakeBaseMagnitude) {
            shakeMagnitude = shakeBaseMagnitude * regenTime.progress;
            
            yield return 0;
        }
    }
    
    private IEnumerator PlayBoostHoldSound() {
        if (sound_boost_hold == string.Empty) {
            yield break;
        }

        ManagedClip clipInfo = ManagedAudio.GetClip(sound_boost_hold);
        if (clipInfo == null) {
            yield break;
        }
        
        AudioSource source = clipInfo.PlayOnce();

        Timer timer = new Timer(clipInfo.clip.length);

        // The wait ends when the timer tests false or the boost stops; if the timer ended it, the
        // clip is left as it is.
        while (timer && input) {
            yield return null;
        }
        if (!timer) {
            yield break;
        }

        timer = new Timer(0.5f);
        while (timer) {
            // The source may already be gone, and a destroyed Unity object tests false. The volume
            // fades from the "sfx" channel level to 0 over half a second.
            if (source) {
                source.volume = Mathf.Lerp(Channels.GetVolumeForChannel("sfx"), 0f, timer.progress);
            }

            yield return null;
        }
    }
}
