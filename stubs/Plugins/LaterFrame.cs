// Stands in for the way the Facebook plugin and the web page reach the player: their answers come
// in from outside between frames, never inside the call that asked.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued actions in the Update of a hidden object that survives scene loads; an action queued
/// during an Update waits for the next frame. The object is made again when it was destroyed, and
/// what was queued for the destroyed one is dropped.
/// </summary>
internal class LaterFrame : MonoBehaviour
{
	static LaterFrame pump;
	static readonly Queue<Action> queue = new Queue<Action>();

	internal static void Run(Action action)
	{
		if(pump == null)
		{
			queue.Clear();
			GameObject go = new GameObject("Outside calls");
			pump = go.AddComponent<LaterFrame>();
			DontDestroyOnLoad(go);
		}

		queue.Enqueue(action);
	}

	void Update()
	{
		for(int count = queue.Count; count > 0 && queue.Count > 0; count--)
			queue.Dequeue()();
	}
}
