using UnityEngine;
using System.Collections;

/// <summary>
/// Counts down a number of seconds from its creation, on game time or on real time. Converts to
/// true while running. The default value reads as finished.
/// </summary>
public struct Timer {
	private float startTime;
	private float duration;
	private bool realTime;

	public Timer(float seconds) : this(seconds, false) {
	}

	/// <summary>
	/// Real time runs on when Time.timeScale is 0.
	/// </summary>
	public Timer(float seconds, bool realTime) {
		this.duration = seconds;
		this.realTime = realTime;
		this.startTime = Now(realTime);
	}

	private static float Now(bool realTime) {
		return realTime ? Time.realtimeSinceStartup : Time.time;
	}

	/// <summary>
	/// Seconds since the start; goes on past the duration.
	/// </summary>
	public float time {
		get {
			return Now(realTime) - startTime;
		}
	}

	/// <summary>
	/// Elapsed share of the duration, 0..1; 1 for a zero duration.
	/// </summary>
	public float progress {
		get {
			return duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
		}
	}

	public static implicit operator bool(Timer t) {
		return t.time < t.duration;
	}

	/// <summary>
	/// A coroutine that ends when the timer does.
	/// </summary>
	public Coroutine Wait() {
		return Coroutines.Run(WaitFor(this));
	}

	private static IEnumerator WaitFor(Timer t) {
		while (t) {
			yield return null;
		}
	}
}
