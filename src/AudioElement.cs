using UnityEngine;
using System;

/// <summary>
/// One clip of ManagedAudio, registered under its name with these settings.
/// </summary>
[Serializable]
public class AudioElement {
	public string name;
	public AudioClip clip;
	public float baseVolume = 1f;
	public float basePitch = 1f;
	public float minDistance = ManagedClip.defaultMinDistance;
	public float maxDistance = ManagedClip.defaultMaxDistance;
	/// <summary>
	/// Most sources of this clip at once; negative for no cap.
	/// </summary>
	public int limit = -1;
}
