/*
 * Measures play time from Awake or the last Reset and writes its hours, minutes and seconds to the
 * HUD every frame. Pausing freezes now at a cached moment, and Resume moves the start forward by
 * the length of the pause, so paused spans are left out of elapsed time.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameTime : MonoBehaviour {
	private HUD _hud=null;
	private HUD hud {
		get {
			if (_hud==null)
				_hud = Utils.GetComponentWithTag<HUD>();
			return _hud;
		}
	}

	private DateTime startTime;
	/// <summary>
	/// While running, each read refreshes the cache, so Pauze keeps the last moment read.
	/// </summary>
	private DateTime now {
		get {
			if (!running)
				return cachedNow;
			DateTime time = DateTime.Now;
			cachedNow = time;
			return time;
		}
	}
	private DateTime cachedNow;
	private TimeSpan elapsedTime {
		get {
		     return now - startTime;
		}
	}

	public bool running { get; private set; }


	void Awake () {
		running = true;
		startTime = DateTime.Now;
	}

	public void Pauze () {
		cachedNow = now;
		running = false;
	}

	/// <summary>
	/// Moves the start on by the time spent paused, so elapsed time carries on from where it froze.
	/// </summary>
	public void Resume () {
		if (!running)
			startTime += DateTime.Now - cachedNow;
		running = true;
	}

	public void Reset () {
		running = true;
		startTime = DateTime.Now;
	}
	
	private IEnumerator Start () {
		while (true)  {
			yield return null;
			UpdateGUI(elapsedTime);
		}
	}
	/// <summary>
	/// TimeSpan.Hours wraps at 24, so whole days are dropped.
	/// </summary>
	private void UpdateGUI(TimeSpan time){
		hud.UpdateNumber("time_hours", time.Hours);
		hud.UpdateNumber("time_mins", time.Minutes);
		hud.UpdateNumber("time_secs", time.Seconds);
	}
}
