/*
 * Runs each listed Initializer's coroutine one after another from Awake, while a second coroutine
 * refreshes a public progress fraction every frame. Each initializer is worth 1/Count: progress is
 * the finished shares plus the current share scaled by that initializer's own progress.
 * WaitUntilReady lets other code yield until all are done, returning null if no instance exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelInitialization : MonoBehaviour {
	public List<Initializer> initializers;
	public static LevelInitialization instance;
	
	private bool ready = false;
	private StatusBar bar;

	void Awake() {
		StartCoroutine("Initialize");
		StartCoroutine("UpdateProgress");
	}

	IEnumerator Initialize() {
		internalProgress = 0f;
		instance = this;
		foreach (Initializer init in initializers) {
			if (init != null) {
				current = init;
				yield return StartCoroutine(init.Initialize());
				yield return null;
			}
			internalProgress += 1f/initializers.Count;
		}
		ready = true;
	}

	IEnumerator UpdateProgress() {
		while (!ready) {
			// Example: 4 initializers, two done and the current at 0.5: 0.5 + 0.25 × 0.5 = 0.625.
			this.progress = internalProgress + 1f/initializers.Count*current.progress;
			yield return null;
		}
		this.progress = 1f;
	}
	
	private float internalProgress = 0f;
	private Initializer current;

	[HideInInspector]
	public float progress = 0f;

	public Coroutine Wait() {
		return StartCoroutine(_Wait());
	}	

	IEnumerator _Wait() {
		while (!ready) {
			yield return null;
		}
	}

	public static Coroutine WaitUntilReady() {
		if (instance != null) {
			return instance.Wait();
		}
		return null;
	}
}
