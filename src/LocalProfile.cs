/*
 * Keeps the profile in EncryptedPrefs, one key per field, with each id list stored as a
 * comma-separated string. Loading checks a stored version first. A missing or different version
 * resets to starting data and saves it. Otherwise each field is read, with its starting value
 * passed as that key's default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalProfile : Profile {
	
	static readonly string PROFILE_VERSION = "0.2";

	protected override Coroutine DoLoad() {
    	return Coroutines.Run(_DoLoad());
    }
	IEnumerator _DoLoad() {

		var prefsVersion = EncryptedPrefs.Get("pr_version", String.Empty);
		if(prefsVersion != PROFILE_VERSION) {
			Debug.Log("[PR] Old data found. Resetting local profile");
			ResetData();
			EncryptedPrefs.Set("pr_version", PROFILE_VERSION);
			// ResetData set dirty, and clearing it here stops CheckDirty from saving again after
			// the explicit save below.
			this.dirty = false;
			yield return Save();
		}
		else {
			data.coins = EncryptedPrefs.GetInt("pr_cns", Profile.STARTING_COINS);
			data.levels = Profile.ParseInts(EncryptedPrefs.Get("pr_lvl", Profile.ConcatenateInts(Profile.STARTING_LEVELS)));
			data.vehicles = Profile.ParseInts(EncryptedPrefs.Get("pr_veh", Profile.ConcatenateInts(Profile.STARTING_VEHICLES)));
			data.upgrades = Profile.ParseInts(EncryptedPrefs.Get("pr_upg", Profile.ConcatenateInts(Profile.STARTING_UPGRADES)));
			data.collectables = Profile.ParseInts(EncryptedPrefs.Get("pr_col", Profile.ConcatenateInts(Profile.STARTING_COLLECTABLES)));
			data.achievements = Profile.ParseInts(EncryptedPrefs.Get("pr_ach", Profile.ConcatenateInts(Profile.STARTING_ACHIEVEMENTS)));
		}
	}

	protected override Coroutine DoSave() {
		EncryptedPrefs.Set("pr_cns", data.coins);
		EncryptedPrefs.Set("pr_lvl", Profile.ConcatenateInts(data.levels.ToArray()));
		EncryptedPrefs.Set("pr_veh", Profile.ConcatenateInts(data.vehicles.ToArray()));
		EncryptedPrefs.Set("pr_upg", Profile.ConcatenateInts(data.upgrades.ToArray()));
		EncryptedPrefs.Set("pr_col", Profile.ConcatenateInts(data.collectables.ToArray()));
		EncryptedPrefs.Set("pr_ach", Profile.ConcatenateInts(data.achievements.ToArray()));

		// The writes above happen at once, so returning null makes the base Save coroutine wait
		// just one frame.
		return null;
	}
}
