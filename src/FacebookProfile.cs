/*
 * Loads and saves profile data through server requests, loading by the given id and uploading
 * under the current Facebook user's id. Failed loads and uploads are only logged, and a failed
 * load leaves this profile's starting data in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookProfile : Profile {

	public string facebookId {get; private set;}

	public FacebookProfile(string facebookId) {
		this.facebookId = facebookId;
	}
		
	protected override Coroutine DoLoad() {
		return Coroutines.Run(_DoLoad(facebookId));
	}

	
	IEnumerator _DoLoad(string id) {
		LoadProfileRequest req = new LoadProfileRequest(id);
		yield return req.Start();

		if (req.result == null) {
			Debug.LogError(String.Format("[PR] Loading profile failed ({0})", req.response));
			
			// Constructing the fallback makes it the active profile, because the Profile
			// constructor sets that, and its load then reads from local prefs.
			Profile p = new LocalProfile();
			yield return p.Load();
		}
		else {
			Debug.Log("[PR] Profile loaded");
			data = req.result;
		}
	}

	protected override Coroutine DoSave() {
    	return Coroutines.Run(_DoSave());
    }
	
	IEnumerator _DoSave() {
		SaveProfileRequest req = new SaveProfileRequest(data, Facebook.user.id);
		yield return req.Start();

		switch (req.result) {
			case ServerResponse.SUCCESS:
				Debug.Log("[PR] Profile uploaded");
				yield break;
			default:
				Debug.LogError(String.Format("[PR] Uploading profile failed ({0})", req.response));
				break;
		}
	}
}
