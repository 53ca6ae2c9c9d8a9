/*
 * Drives a car's looping engine sound and a one-shot throttle sound. DoEngineLoop starts the loop
 * and each frame sets its volume and pitch from the game over state, Boost input and, optionally,
 * road speed. DoPlayThrottleSound ducks the loop while the throttle clip plays by changing
 * normalVolume, which the loop reads every frame. Pause and Resume act on the loop and on every
 * throttle source still in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(CarRoadNavigation))]
public class EngineSound : MonoBehaviour
{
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

    public bool useLoopPitching;
    public string sound_engineLoop;
    public string sound_engineThrottle;

    Boost boost;
    float actualBoostEngineVolume { get { return Channels.GetVolumeForChannel("sfx") * boostEngineVolume; } }
    public float boostEngineVolume = 1.2f;
    public float boostEnginePitch = 1.2f;
    /// <summary>
    /// originalVolume stays at the loop's starting volume; normalVolume is the current target,
    /// lowered while a throttle clip plays.
    /// </summary>
    float originalVolume;
    float normalVolume;
    List<AudioSource> throttleSources = new List<AudioSource>();
    AudioSource engineSource;

    void Start()
    {
        boost = GetComponent<Boost>();

        StartCoroutine(DoEngineLoop());
    }

    IEnumerator DoEngineLoop()
    {
        if (sound_engineLoop == string.Empty)
            yield break;

        var clip = ManagedAudio.GetClip(sound_engineLoop);
        if (clip == null)
            yield break;

        engineSource = clip.PlayLooping(gameObject);

        originalVolume = engineSource.volume;
        normalVolume = engineSource.volume;

        while (true)
        {
            // At game over the loop is silenced but keeps running, so it picks up again if the
            // flag clears.
            if (game.gameover)
            {
                engineSource.volume = 0;
                yield return null;
                continue;
            }

            if (boost != null && boost.input)
            {
                engineSource.volume = actualBoostEngineVolume;
                engineSource.pitch = boostEnginePitch;
            }
            else
            {
                engineSource.volume = normalVolume;
                engineSource.pitch = 1;
            }

            // Speed pitching replaces the boost or normal pitch: roadSpeed 100 gives pitch 1.5.
            if (useLoopPitching)
                engineSource.pitch = 1 + (car.roadSpeed * 0.005f);

            yield return null;
        }
    }

    public void PlayThrottleSound()
    {
        if (sound_engineThrottle == string.Empty)
            return;

        StopCoroutine("DoPlayThrottleSound");
        StartCoroutine("DoPlayThrottleSound");
    }

    IEnumerator DoPlayThrottleSound()
    {
        var clip = ManagedAudio.GetClip(sound_engineThrottle);
        if (clip == null)
            yield break;

        var source = clip.PlayOnce();

        throttleSources.Add(source);

        // The loop fades out, holds for the clip length less 2, then fades back, so both fades fit
        // inside the throttle clip.
        var timer = new Timer(1f);

        while (timer)
        {
            normalVolume = Mathf.Lerp(originalVolume, 0, timer.time);
            yield return null;
        }

        timer = new Timer(clip.clip.length - 2f);

        while (timer)
        {
            // On game over the throttle source is destroyed and the loop volume restored at once.
            if (game.gameover)
            {
                normalVolume = originalVolume;
                Destroy(source);
                throttleSources.Remove(source);
                yield break;
            }
            yield return null;
        }
        
        timer = new Timer(1f);

        while (timer)
        {
            normalVolume = Mathf.Lerp(0, originalVolume, timer.time);
            yield return null;
        }
        
        normalVolume = originalVolume;

        throttleSources.Remove(source);
    }

    public void Pause()
    {
        if (engineSource != null)
            engineSource.Pause();
        foreach (var source in throttleSources)
            if (source != null)
                source.Pause();
    }

    public void Resume()
    {
        if (engineSource != null)
            engineSource.Play();
        foreach (var source in throttleSources)
            if (source != null)
                source.Play();
    }
}
