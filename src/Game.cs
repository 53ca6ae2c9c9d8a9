/*
 * Runs one race session from start to finish. Start blacks out the screen and caches scene
 * components, and Initialize then spawns the player car and wires it to the camera, score, speed
 * levels and engine sound. Only after that are `initialized` set and StartGame run: StartGame
 * starts the traffic, runs a countdown, sets the start speed and raises GAME_START. A RaceEvents
 * handler starts DoGameOver, which stops the car, saves progress and waits on the game-over
 * screen. Both it and DoRestart rebuild the scene through ResetAll before calling StartGame again.
 * Pause and Unpause fade Time.timeScale through a FadeTime coroutine that is started and stopped
 * by name.
 */
using System;
using System.Collections;
using UnityEngine;


public class Game : MonoBehaviour
{
    public string music_ingame = "music_ingame";
    public string sound_gameover = "gameover";
    public string sound_engineStart = "engine_startGame";

    public float playerStartPos = 0.15f;
    /// <summary>
    /// Given in mph; StartGame converts it with Speedometer.MphToMps, and Start replaces it with
    /// upgradedStartSpeed when the selected vehicle has the speed upgrade.
    /// </summary>
    public float playerStartSpeed = 50; // desired
    public float upgradedStartSpeed = 70; // desired
    public Camera[] gameOverCams;
    public GameObject defaultPlayerPrefab;

    public bool gameover { get; private set; }
    public bool paused { get; private set; }
    public bool playing { get; private set; }
    public bool gameOverCamActive { get; private set; }

    public CarRoadNavigation playerCar { get; private set; }
    public EngineSound playerSound { get; private set; }

    public bool initialized { get; private set; }

    /// <summary>
    /// Each of these backing fields is filled on first access by its property below, through a
    /// tagged lookup, and then reused. Unity treats a destroyed component as equal to null, so
    /// after such a component is destroyed it is looked up again.
    /// </summary>
    private HUD _hud; // lazy
    private Score _score;// lazy
    private TrafficManager _trafficManager;// lazy
    private SpeedLevelControl _speedLevelControl;// lazy
    private Music _music;// lazy
    private GameOverlay _gameOverScreen;// lazy
    private GameOverlay _pauseScreen;// lazy
    private CoinCounter _coins;// lazy
    /// <summary>
    /// The sfx volume as it was in Awake; Unpause fades back to this value after Pause has faded
    /// sfx to zero.
    /// </summary>
    private float soundVolume;
    /// <summary>
    /// Cleared at the end of the first CountDown.
    /// </summary>
    private bool firstTime = true;

    public Action gameoverEvent;

    private CarSpinner playerSpinner;
    private RoadManager roadManager;
    private OpposingTrafficManager opposingTraffic;
    private CameraFollowCar cameraScript;

    private HUD hud
    {
        get { return _hud == null ? _hud = Utils.GetComponentWithTag<HUD>() : _hud; }
    }

    private Score score
    {
        get { return _score == null ? _score = Utils.GetComponentWithTag<Score>() : _score; }
    }

    private TrafficManager trafficManager
    {
        get { return _trafficManager == null ? _trafficManager = Utils.GetComponentWithTag<TrafficManager>() : _trafficManager; }
    }

    private SpeedLevelControl speedLevelControl
    {
        get { return _speedLevelControl == null ? _speedLevelControl = Utils.GetComponentWithTag<SpeedLevelControl>() : _speedLevelControl; }
    }

    private Music music
    {
        get { return _music == null ? _music = Utils.GetComponentWithTag<Music>() : _music; }
    }

    private GameOverlay gameOverScreen
    {
        get { return _gameOverScreen == null ? _gameOverScreen = Utils.GetComponentWithTag<GameOverlay>("GameOver") : _gameOverScreen; }
    }

    private GameOverlay pauseScreen
    {
        get { return _pauseScreen == null ? _pauseScreen = Utils.GetComponentWithTag<GameOverlay>("Pause") : _pauseScreen; }
    }

    private CoinCounter coins
    {
        get { return _coins == null ? _coins = Utils.GetComponentWithTag<CoinCounter>("Coins") : _coins; }
    }

    private void Awake()
    {
        // Removed again in OnDestroy, so the static event no longer calls into this component
        // after it is destroyed.
        RaceEvents.onGeneralEvent += OnGeneralEvent;
        
        // collect current upgrades
        if(VehicleSelection.selectedVehicle != null)
            VehicleSelection.selectedVehicle.CollectUpgradeInfo();

        // check if this is the first time the game is played
        if (firstTime) Invoke("ShowBoostHelp", 4);

        // hack! store volume, do not check each frame
        soundVolume = Channels.GetVolumeForChannel("sfx");
    }

    private void ShowBoostHelp()
    {
        hud.DisplayMessage("boost_help", true);
    }

    private void OnDestroy()
    {
        RaceEvents.onGeneralEvent -= OnGeneralEvent;
    }

    // Use this for initialization
    private IEnumerator Start()
    {
        // black out
        Fader.color = Color.black;
        // The screen stays black through setup until Fader.FadeIn runs after initialization.
        Fader.Maxxed();

        // check upgrade options
        if (VehicleSelection.selectedVehicle != null && VehicleSelection.selectedVehicle.speedUpgraded)
            playerStartSpeed = upgradedStartSpeed;

        // cache important components
        roadManager = Utils.GetComponentWithTag<RoadManager>();
        opposingTraffic = Utils.GetComponentWithTag<OpposingTrafficManager>();
        // Cached here rather than lazily, because Initialize and ResetAll use these three
        // directly.
        cameraScript = Utils.GetComponentWithTag<CameraFollowCar>("CameraSystem");

        // setup game
        yield return StartCoroutine(Initialize());

        // allow dependend components to work
        initialized = true;

        // undo fade from loading
        FaderOnGUI.Clear();

        // fade in
        Fader.FadeIn(1f);

        // start game
        StartCoroutine(StartGame(false));
    }

    // initalize components
    private IEnumerator Initialize()
    {
        // The road has to be ready first, because the player is placed on
        // roadManager.firstSegment.
        yield return roadManager.WaitUntilReady();

        // lookup player prefab
        GameObject prefab = null;
        if (VehicleSelection.selectedVehicle != null)
        {
            VehiclePrefabs lookup = Utils.GetComponentWithTag<VehiclePrefabs>("DataCollection");
            // The prefab is looked up by vehicle id; defaultPlayerPrefab is used when no vehicle
            // is selected or the lookup returns null.
            prefab = lookup.GetPrefab(VehicleSelection.selectedVehicle.id);
        }

        // use default prefab
        if (prefab == null) prefab = defaultPlayerPrefab;

        // instatiate player
        GameObject go = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
        playerCar = go.GetComponent<CarRoadNavigation>();

        // register for world movement
        playerCar.Initialize(roadManager.firstSegment, playerStartPos, LanePosition.center, 0, 0);
        // The car is placed at playerStartPos in the center lane before WorldMover registers it;
        // ResetAll repeats the same placement.
        WorldMover.instance.RegisterPlayer(playerCar);

        // bind camera
        cameraScript.carToFollow = playerCar;

        // manage score
        score.Initialize(playerCar);

        // initialize speed level control
        speedLevelControl.Initalize(playerCar);

        // play throttle sound after level up
        playerSound = playerCar.GetComponent<EngineSound>();
        // Each time the speed level rises, the engine throttle sound plays.
        speedLevelControl.nextLevel += playerSound.PlayThrottleSound;

        playerSpinner = playerCar.GetComponentInChildren<CarSpinner>();

        // initialize traffic manager
        yield return trafficManager.WaitUntilReady();
    }

    private void ConsumeUpgrades()
    {
        foreach(UpgradeInfo info in VehicleSelection.selectedUpgrades) {

            // remove from current profile
            Profile.activeProfile.RemoveUpgrade(info);
        }
    }

    /// <summary>
    /// Lets other components yield until Start has finished Initialize and set `initialized`.
    /// </summary>
    public Coroutine WaitForInit()
    {
        return StartCoroutine(DoWaitForInit());
    }

    private IEnumerator DoWaitForInit()
    {
        while (!initialized) {
            yield return null;
        }
    }

    /// <summary>
    /// doPitstop selects the countdown. It is false for the first start and for restarts, which
    /// show the "start" message, and true after a game over, which runs the pit stop repair.
    /// </summary>
    private IEnumerator StartGame(bool doPitstop)
    {
        // enable fixed and replacement cars
        trafficManager.StartCars();
        if (opposingTraffic != null)
            opposingTraffic.StartCars();

        ManagedClip clip = ManagedAudio.GetClip(sound_engineStart);
        if (clip != null)
            clip.PlayOnce();

        // display message at start
        yield return StartCoroutine(CountDown(doPitstop));

        // start in-game music
        music.CrossFadeMusic(music_ingame, 1f, 0.2f);

        // schedule road travel
        playerCar.roadSpeed = 0f;

        // schedule speed values
        playerCar.speedControl.desiredSpeed = Speedometer.MphToMps(playerStartSpeed);

        // `playing` is set only after the countdown, so Restart is ignored while the countdown
        // runs.
        playerSound.PlayThrottleSound();

        // start score counter
        playing = true;
        playerCar.StartGame();
        // All per-run state is live by now, so listeners of GAME_START can rely on it.
        RaceEvents.GeneralStateChanged(RaceEvents.EventType.GAME_START);
    }

    private IEnumerator CountDown(bool pitstop)
    {
        if (!pitstop)
        {
            yield return hud.DisplayMessage("start", false);
        }
        else
        {
            PitStop ps = playerCar.GetComponent<PitStop>();
            yield return ps.FixCar();
        }

        hud.DisplayMessage("start_go", false);

        firstTime = false;
    }

    public void Restart()
    {
        // Restart is only allowed during active play, so it never overlaps the game-over flow or a
        // countdown.
        if (!gameover && playing)
            StartCoroutine(DoRestart());
    }

    private IEnumerator DoRestart()
    {
        // stop music and playing
        music.Stop();
        playing = false;

        // stop car
        playerCar.speedControl.possibleSpeed = 0f;
        playerCar.speedControl.desiredSpeed = 0f;
        // Every speed value is zeroed so the car stands still while the white flash covers the
        // reset.
        playerCar.roadSpeed = 0f;

        // update score
        score.ManualHUDUpdate();
        score.Stop();
        RaceEvents.GeneralStateChanged(RaceEvents.EventType.GAME_RESTART);

        // fade to white and wait a little
        gameOverCamActive = true;
        Fader.color = Color.white;
        Fader.Maxxed();
        // The screen flashes white for half a second before ResetAll rebuilds the scene.
        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(ResetAll());

        Fader.FadeIn(1f);
        gameOverCamActive = false;
        StartCoroutine(StartGame(false));
    }

    private void OnGeneralEvent(RaceEvents.EventType eventType, float timeStamp)
    {
        // Only these two events end a run; every other general event is ignored.
        if (eventType == RaceEvents.EventType.MAX_COLLISIONS_REACHED || eventType == RaceEvents.EventType.OUT_OF_FUEL)
            StartCoroutine(DoGameOver(eventType));
    }

    private IEnumerator DoGameOver(RaceEvents.EventType eventType)
    {
        // prevent weird calls
        if (gameover) yield break;

        // diasble player control
        gameover = true;
        playing = false;

        // stop music
        music.Stop();

        // fade to game over music
        PlayGameOverSound();

        // stop car
        playerCar.speedControl.possibleSpeed = 0f;
        playerCar.speedControl.desiredSpeed = 0f;
        if (eventType == RaceEvents.EventType.MAX_COLLISIONS_REACHED){
            // The car spins only after a crash, not when it runs out of fuel.
            playerSpinner.Spin(2.0f, 400f);
        }
        
        // wait a little
        yield return new WaitForSeconds(3.0f);

        // update score values
        score.ManualHUDUpdate();
        // Score is finalized only after the 3 second wait, so the final HUD values include
        // anything that changed during it.
        score.Stop();

        // save new time
        int levelId = LevelSelection.selectedLevel == null ? 99 : LevelSelection.selectedLevel.id;
        Profile.activeProfile.CompleteLevel(levelId);

        // save new coins
        Profile.activeProfile.AddCoins(coins.coinsEarned);

        // slow down car
        playerCar.roadSpeed = 0f;
        // roadSpeed is zeroed and the spin stopped only after the wait, so the car keeps
        // travelling and spinning for those 3 seconds.
        playerSpinner.StopSpin();

        // activate game over camera
        gameOverCamActive = true;

        // disable HUD
        hud.FadeHud(0f, 0.5f);

        // show game over screen
        gameOverScreen.Enable();

        RaceEvents.GeneralStateChanged(RaceEvents.EventType.GAME_ENDED);

        // wait for button press
        yield return gameOverScreen.WaitForDisable();

        // fade to black
        Fader.color = Color.black;
        yield return Fader.FadeOut(0.5f);

        // reset positions
        yield return StartCoroutine(ResetAll());

        // restore hud, but keep invisible for now
        hud.SetGlobalAlpha(1f);

        // restore player control
        gameover = false;

        // fade in
        gameOverCamActive = false;
        // `gameover` is cleared before the fade-in, so TogglePause works again during the pit stop
        // countdown; `playing` stays false until StartGame finishes.
        Fader.FadeIn(0.5f);

        // start counting again
        StartCoroutine(StartGame(true));
    }

    private IEnumerator ResetAll()
    {
        // GAME_RESET is raised before anything is moved, so listeners can react before the cars
        // are removed.
        RaceEvents.GeneralStateChanged(RaceEvents.EventType.GAME_RESET);

        // remove cars
        trafficManager.RemoveCars(0f);
        if (opposingTraffic != null)
            opposingTraffic.RemoveCars(0f);

        // move road and camera to first output
        yield return roadManager.Reset();

        // reset car placement
        playerCar.Initialize(roadManager.firstSegment, playerStartPos, LanePosition.center, 0, 0);
        // Initialize sets the position on the road, and Reset restores the car's own state.
        playerCar.Reset();

        // reset level control
        speedLevelControl.Reset();

        // reset score
        score.Reset();
        playerSpinner.ResetOrientation();
    }

    private void PlayGameOverSound()
    {
        ManagedClip clip = ManagedAudio.GetClip(sound_gameover);
        if (clip != null)
            clip.PlayOnce();
    }

    public void TogglePause()
    {
        // Pausing is ignored during game over, so the time fade cannot interfere with the
        // game-over screen.
        if (gameover) return;

        // swtich
        if (paused) Unpause();
        else Pause();
    }

    public void Pause()
    {
        if (paused) return;

        // mute other sounds
        Channels.FadeVolumeForChannel("sfx", 0, 0.3f);

        paused = true;
        pauseScreen.Enable();

        // fade out hud
        hud.FadeHud(0f, 0.5f);

        // pause music
        music.Pause();

        // fade engine sound
        playerSound.Pause();

        // slow down time
        StopCoroutine("FadeTime");
        // StopCoroutine by name cancels a fade still running from an earlier call before the new
        // one starts. Pause targets 0 with a zero duration; Unpause targets 1 over 0.5 s.
        StartCoroutine("FadeTime", new FadeInfo(0f, 0f));
    }

    public void Unpause()
    {
        if (!paused) return;

        paused = false;
        pauseScreen.Disable();

        // fade in hud
        hud.FadeHud(1f, 0.5f);

        // resume music
        music.Unpause();

        // resume engine sound
        playerSound.Resume();

        // unmute others
        Channels.FadeVolumeForChannel("sfx", soundVolume, 0.3f);


        // normal time
        StopCoroutine("FadeTime");
        StartCoroutine("FadeTime", new FadeInfo(1f, 0.5f));
    }

    /// <summary>
    /// Bundles the target and duration into one value, because a coroutine started by name takes a
    /// single argument.
    /// </summary>
    private struct FadeInfo
    {
        public float targetValue, duration;
        public FadeInfo(float targetValue, float duration)
        {
            this.targetValue = targetValue;
            this.duration = duration;
        }
    }

    /// <summary>
    /// The fade runs from the current timeScale, so a reversed fade continues from where the
    /// cancelled one stopped. For example, Unpause from 0 gives 0.5 at progress 0.5. After the
    /// loop, the last line sets the exact target whatever progress the timer reached.
    /// </summary>
    private IEnumerator FadeTime(FadeInfo info)
    {
        float start = Time.timeScale;
        Timer t = new Timer(info.duration, true);
        while (t)
        {

            Time.timeScale = Mathf.Lerp(start, info.targetValue, t.progress);
            yield return null;
        }

        Time.timeScale = info.targetValue;
    }
}
