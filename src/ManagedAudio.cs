/*
 * Builds ManagedClip entries from each component's inspector list and stores them in one static
 * name-keyed map shared by every instance. Awake fills the map, and a lookup that misses first
 * initializes every object tagged ManagedAudio, so clips are found even before those objects'
 * Awake has run. FlushMemory empties the map.
 */
using UnityEngine;
using System.Collections.Generic;


public class ManagedAudio : MonoBehaviour {

	public List<AudioElement> audioClips = null;
	/// <summary>
	/// Guards Initialize, which both Awake and the static lookups can call, so each instance adds
	/// its clips once.
	/// </summary>
	private bool initialized = false;
	
	private static Dictionary<string, ManagedClip> _clips = null;
	protected static Dictionary<string, ManagedClip> clips {
		get {
			if (_clips == null) _clips = new Dictionary<string, ManagedClip>();	
			return _clips;
		}
	}

	void Awake() {
		Initialize();
	}
	
	private void Initialize() {
		if (initialized) return;
		initialized = true;
			
		foreach (var clipInfo in audioClips) {
			
			if (clipInfo == null || clipInfo.name == null) {
				Debug.Log( ((clipInfo == null) ? "element is null " : "element name is null ") +
					"in ManagedAudio: " + gameObject.name, gameObject );
				continue;
			}
			
			// The first entry registered under a name wins; later duplicates from any instance are
			// skipped.
			if (clips.ContainsKey(clipInfo.name))
				continue;
							
			var bc = ManagedClip.CreateClip(clipInfo.clip, clipInfo.baseVolume, clipInfo.basePitch);
			bc.minDistance = clipInfo.minDistance;
			bc.maxDistance = clipInfo.maxDistance;
			bc.concurrencyLimit = clipInfo.limit;
			string.Intern(clipInfo.name);
			clips.Add(clipInfo.name, bc);
			bc.name = clipInfo.name;
			// Keeps the clip asset loaded across scene loads, as the static map outlives the scene
			// that added it.
			DontDestroyOnLoad(clipInfo.clip);
		}		
	}
		
	public static bool HasClip(string name) {
		if ( clips.ContainsKey(name) ) return true;
		
		GameObject[] gos = GameObject.FindGameObjectsWithTag("ManagedAudio");
		foreach (var go in gos) {
			go.GetComponent<ManagedAudio>().Initialize();	
		}		
		
		return clips.ContainsKey(name);
	}
	
	public static ManagedClip GetClip(string name) 
	{	
		if ( clips.ContainsKey(name) ) {
			return clips[name];
		}

		GameObject[] gos = GameObject.FindGameObjectsWithTag("ManagedAudio");
		foreach (var go in gos) {
			go.GetComponent<ManagedAudio>().Initialize();	
		}
		if ( clips.ContainsKey(name) ) {
			return clips[name];
		}
		
		return null;
	}
	
	/// <summary>
	/// Keeps the order and length of names; a name with no clip gives a null entry.
	/// </summary>
	public static List<ManagedClip> GetClips(string[] names) 
	{	
		List<ManagedClip> list = new List<ManagedClip>( names.Length );
		
		// fetch references early
		for (int i=0; i<names.Length; i++) {
			list.Add( GetClip(names[i]) );
		}
		return list;
	}
	
	public static List<ManagedClip> GetClips(List<string> names) 
	{	
		List<ManagedClip> list = new List<ManagedClip>( names.Count );		
		// fetch references early
		foreach (var n in names) 
			list.Add( GetClip (n) );
		return list;
	}
	
	public static void FlushMemory() {
		clips.Clear();
		System.GC.Collect();
	}
}
