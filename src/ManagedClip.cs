using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Holds metadata about an AudioClip that's used by ManagedAudio.
/// Plus facilities for using them.
/// </summary>
public class ManagedClip : EnableCallbacks, ManagedAudioSet {
	public static float defaultMinDistance = 6.0f;
	public static float defaultMaxDistance = 16.0f;
	public static float defaultDopplerLevel = 0f;
	
	// where the listener is.  if we can't find this, rescan
	static AudioListener listener;

	/// <summary>
	/// One ManagedClip per AudioClip; CreateClip hands back the existing entry for a clip already
	/// registered here.
	/// </summary>
	private static Dictionary<AudioClip, ManagedClip> _clips;

	private static Enabler _enabler;

	static public Dictionary<AudioClip, ManagedClip> allClips {
		get {
			// make it if it doesn't exist
			if (_clips == null) {
				_clips = new Dictionary<AudioClip, ManagedClip>();
			}

			return _clips;
		}
	}

	/// <summary>
	/// A negative limit means no cap. SetupSource refuses a new source once the number of tracked
	/// sources reaches it, so a limit of 0 stops all playback of this clip.
	/// </summary>
	private int _limit = -1;
	
	public string name;
	
	// current state
	private float volume = 1;
	private float pitch = 1;
	
	// 3D sound settings
	public float minDistance;
	public float maxDistance;
	public float dopplerLevel;

	/// <summary>
	/// sources and continuous are parallel lists: every add or remove must touch both at the same
	/// index.
	/// </summary>
	private List<AudioSource> _sources;
	public List<AudioSource> sources {
		get {
			return _sources;
		}
	}
	
	// true if we want this "forever"
	private List<bool> continuous;

	private AudioClip _clip;

	private Channel _channel;

	private ManagedClip() {
	}
	
	private ManagedClip(AudioClip c, float vol, float pit) {
		_clip = c;
		volume = vol;
		pitch = pit;

		minDistance = defaultMinDistance;
		maxDistance = defaultMaxDistance;
		dopplerLevel = defaultDopplerLevel;

		_sources = new List<AudioSource>();
		continuous = new List<bool>();

		enabler.Add(this);

		Channels.Register(this);
	}

	public float desiredVolume {
		get {
			return volume;
		}
		set {
			volume = value;
			Channels.Update(this);
		}
	}

	public Channel channel {
		get {
			return _channel;
		}
		set {
			_channel = value;
		}
	}

	public AudioClip clip {
		get {
			return _clip;
		}
	}

	// true if any one channel is running
	public bool isRunning {
		get {
			if (sources == null || sources.Count == 0) {
				return false;
			}

			foreach (AudioSource src in sources) {
				if (src != null && src.isPlaying) {
					return true;
				}
			}

			return false;
		}
	}

	static private Enabler enabler {
		get {
			if (_enabler == null) {
				GameObject ob = new GameObject("Enabler");
				_enabler = ob.AddComponent<Enabler>();
			}

			return _enabler;
		}
	}

	public int concurrencyLimit {
		get {
			return _limit;
		}
		set {
			_limit = value;
		}
	}
	
	static public ManagedClip CreateClip(AudioClip clip) {
		return CreateClip(clip, 1, 1);
	}
	
	static public ManagedClip CreateClip(AudioClip clip, float vol) {
		return CreateClip(clip, vol, 1);
	}
	
	static public ManagedClip CreateClip(AudioClip clip, float vol, float pit) {
		// For a repeat clip the vol and pit given here are ignored; the first registration keeps
		// its own.
		if (allClips.ContainsKey(clip)) {
			ManagedClip oldie = allClips[clip];
			oldie.CleanSources();	// if we're getting a clip, it can't hurt to clean from prev scenes
			return oldie;
		}
		
		ManagedClip result = new ManagedClip(clip, vol, pit);
		allClips.Add(clip, result);
		return result;
	}
	
	/// <summary>
	/// Collects entries whose AudioSource Unity reports destroyed and drops each one together with
	/// its continuous flag.
	/// </summary>
	private void CleanSources() {
		List<AudioSource> destroyedSources = new List<AudioSource>();
		foreach(AudioSource src in sources) {
			if (!src) {
				destroyedSources.Add(src);
			}
		}

		foreach(AudioSource src in destroyedSources) {
			int index = sources.IndexOf(src);
			sources.RemoveAt(index);
			continuous.RemoveAt(index);
		}
	}
	
	public void OnEnable() {
	}
	
	/// <summary>
	/// Only persistent sources that still exist stay tracked; the rest are forgotten here, not
	/// destroyed.
	/// </summary>
	public void OnDisable() {
		// throw away anything from last time we had this audio clip
		List<AudioSource> continuing = new List<AudioSource>();
		for (int i = 0; i < sources.Count; ++i) {
			if (continuous[i] && sources[i]) {
				continuing.Add(sources[i]);
			}
		}
		sources.Clear();
		continuous.Clear();

		foreach (AudioSource src in continuing) {
			sources.Add(src);
			continuous.Add(true);
		}
	}
	
	private bool SetupSource() {
		// The count includes looping sources, which stay tracked until CleanUp is called for them.
		if (_limit >= 0 && sources.Count >= _limit) {
			return false;
		}

		// A destroyed listener compares equal to null only through Unity's overload, so a listener
		// lost with its scene is found again.
		if (listener == null || !listener) {
			listener = (AudioListener)UnityEngine.Object.FindObjectOfType(typeof(AudioListener));
		}

		return true;
	}
	
	private AudioSource CreateSource(Vector3 where, float volume, float pitch, bool persistent) {
		if (!SetupSource()) {
			return null;
		}

		GameObject ob = new GameObject("temp_audio");
		ob.transform.position = where;

		return MakeSourceForObject(ob, volume, pitch, persistent, false);
	}
	
	/// <summary>
	/// Returns null when the limit is reached, or when where is null and no AudioListener exists.
	/// </summary>
	private AudioSource CreateSource(GameObject where, float volume, float pitch, bool persistent, bool selfcontained) {
		if (!SetupSource()) {
			return null;
		}

		// default to the location of the audio listener
		if (where == null) {
			if (listener != null) {
				where = listener.gameObject;
			} else {
				// nowhere to put the sound? just bail out
				return null;
			}
		}

		return MakeSourceForObject(where, volume, pitch, persistent, selfcontained);
	}
	
	private AudioSource MakeSourceForObject(GameObject where, float volume, float pitch, bool persistent, bool selfcontained) {
		GameObject ob = where;
		// when the audio source needs to be in its own GameObject w/ a follower
		if (selfcontained) {
			GameObject container = new GameObject("temp_audio");
			container.transform.position = where.transform.position;

			Follower folly = container.AddComponent<Follower>();
			folly.followTransform = where.transform;

			ob = container;
		}
		
		AudioSource src = (AudioSource)ob.AddComponent(typeof(AudioSource));
		
		// Volume goes through the clip's channel rather than being set raw.
		src.volume = Channels.VolumeForClip(this, volume);
		src.pitch = pitch;
		
		src.minDistance = minDistance;
		src.maxDistance = maxDistance;
		src.dopplerLevel = dopplerLevel;
		
		src.clip = clip;
		src.playOnAwake = false;
		
		// Persistent sources survive scene loads, and OnDisable keeps tracking them.
		if (persistent) {
			GameObject.DontDestroyOnLoad(ob);
		}
		
		sources.Add(src);
		continuous.Add(persistent);
		
		return src;
	}
	
	/// <summary>
	/// Polls once per frame until the source stops or is destroyed, then untracks it and destroys
	/// only the component.
	/// </summary>
	private IEnumerator CleanupAfterPlay(AudioSource src) {
		while (src && src.isPlaying) {
			yield return null;
		}
		
		CleanUp(src);
		yield break;
	}
	
	// same as CleanupAfterPlay but also destroys the source's object
	private IEnumerator CleanupObjectAfterPlay(AudioSource src) {
		while (src && src.isPlaying) {
			yield return null;
		}
		
		CleanUp(src);
		if (src) {
			GameObject.Destroy(src.gameObject);
		}
		yield break;
	}
	
	public void SetLimit(int limit) {
		_limit = limit;
	}
	
	public AudioSource PlayOnce() {
		return PlayOnce(null, this.volume, this.pitch, false);
	}
	
	public AudioSource PlayOnce(float volume) {
		return PlayOnce(null, volume, this.pitch, false);
	}
	
	public AudioSource PlayOnce(float volume, float pitch) {
		return PlayOnce(null, volume, pitch, false);
	}
	
	public AudioSource PlayOnce(GameObject where, float volume) {
		return PlayOnce(where, volume, this.pitch, false);
	}
	
	public AudioSource PlayOnce(GameObject where) {
		return PlayOnce(where, this.volume, this.pitch, false);
	}

	public AudioSource PlayOnce(GameObject where, bool selfcontained) {
		return PlayOnce(where, this.volume, this.pitch, selfcontained);
	}
	
	/// <summary>
	/// May return null, for example when the concurrency limit is full; callers must check.
	/// </summary>
	public AudioSource PlayOnce(GameObject where, float volume, float pitch, bool selfcontained) {
		AudioSource src = CreateSource(where, volume, pitch, false, selfcontained);
		if (src != null) {
			src.Play();
			
			if (selfcontained) {
				Coroutines.Run(CleanupObjectAfterPlay(src));
			} else {
				Coroutines.Run(CleanupAfterPlay(src));
			}
		}
		return src;
	}
	
	public AudioSource PlayOnce(Vector3 pos, float volume) {
		return PlayOnce(pos, volume, this.pitch);
	}
	
	public AudioSource PlayOnce(Vector3 pos) {
		return PlayOnce(pos, this.volume, this.pitch);
	}
	
	public AudioSource PlayOnce(Vector3 pos, float volume, float pitch) {
		AudioSource src = CreateSource(pos, volume, pitch, false);
		if (src != null) {
			src.Play();
			
			// The temp_audio object made for a position is always destroyed once play ends.
			Coroutines.Run(CleanupObjectAfterPlay(src));
		}
		return src;
	}

	// just play the clip here and now.  the world may come to an end if clip is huge.
	public AudioSource PlayLooping() {
		return PlayLooping(null, false);
	}
	
	// just play the clip here and now.  the world may come to an end if clip is huge.
	public AudioSource PlayLooping(bool persistent) {
		return PlayLooping(null, persistent);
	}
	
	// just play the clip at the object's position now.
	public AudioSource PlayLooping(GameObject where) {
		return PlayLooping(where, false);
	}

	// just play the clip at the object's position now.
	public AudioSource PlayLooping(GameObject where, bool persistent) {
		// Looping sources are never cleaned up automatically and count toward the limit until
		// CleanUp.
		AudioSource src = CreateSource(where, this.volume, this.pitch, persistent, false);
		if (src != null) {
			src.loop = true;
			src.Play();
		}
		return src;
	}
	
	/// <summary>
	/// Destroys the AudioSource component, not its GameObject; unknown sources are just destroyed.
	/// A source already destroyed (with its object) drops every destroyed entry instead.
	/// </summary>
	public void CleanUp(AudioSource aus) {
		if (aus) {
			int srcIndex = sources.IndexOf(aus);
			if (srcIndex >= 0) {
				sources.RemoveAt(srcIndex);
				continuous.RemoveAt(srcIndex);
			}
			GameObject.Destroy(aus);
		} else {
			CleanSources();
		}
	}

	public Coroutine FadeVolumeFor(AudioSource aus, float to, float duration) {
		return this.channel.FadeSingleSource(this, aus, to, duration);
	}
}
