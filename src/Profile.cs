/*
 * Holds the player's coins and the ids of unlocked levels, vehicles, upgrades, collectables and
 * achievements. Subclasses decide where data is loaded from and saved to through DoLoad and
 * DoSave. Each constructed profile becomes the active one and starts a loop that saves at the end
 * of a frame whenever a mutating method has set dirty. Load and Save wrap the subclass coroutines
 * to maintain the loading and saving flags, and raise onProfileLoaded after each load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Profile {
	
	public static readonly int STARTING_COINS = 0;
	public static readonly int[] STARTING_LEVELS = {0, 1, 2};
	public static readonly int[] STARTING_VEHICLES = {0, 1};
	public static readonly int[] STARTING_UPGRADES = {};
	public static readonly int[] STARTING_COLLECTABLES = {};
	public static readonly int[] STARTING_ACHIEVEMENTS = {};

	static Profile _activeProfile = null;
	public static event Action<Profile> onProfileLoaded;
	/// <summary>
	/// On first access this creates a LocalProfile and starts its load, but returns before that
	/// load finishes, so data may still hold starting values.
	/// </summary>
	public static Profile activeProfile {
		get {
			if (_activeProfile == null) {
				_activeProfile = new LocalProfile();
				_activeProfile.Load();
			}
			return _activeProfile;
		}
	}

	public bool loading { get; private set; }
	public bool saving { get; private set; }

	protected ProfileData data;
	protected bool dirty;

	public bool HasAchievement(int id) {
		return data.achievements.Contains(id);
	}

	public bool HasCollectable(int id) {
		return data.collectables.Contains(id);
	}

	public bool HasUpgrade(int id) {
		return data.upgrades.Contains(id);
	}

	public bool HasLevel(int id) {
		return data.levels.Contains(id);
	}

	public bool HasVehicle(int id) {
		return data.vehicles.Contains(id);
	}

	public int GetCoins() {
		return data.coins;
	}
	
	public bool BuyCollectable(CollectableInfo c) {
		// A purchase needs the id not yet owned and enough coins. For example, a cost of 50 with
		// 40 coins fails and changes nothing.
		bool buy = !data.collectables.Contains(c.id) && c.cost <= data.coins;
		if (buy) {
			data.collectables.Add(c.id);
			data.coins -= c.cost;
			this.dirty = true;
		}
		return buy;
	}

	public bool BuyUpgrade(UpgradeInfo u) {
		bool buy = !data.upgrades.Contains(u.id) && u.cost <= data.coins;
		if (buy) {
			data.upgrades.Add(u.id);
			data.coins -= u.cost;
			this.dirty = true;
		}
		return buy;
	}
	
	public bool RemoveUpgrade(UpgradeInfo u) {
		bool success = data.upgrades.Remove(u.id);
		// Only a successful removal marks the profile dirty, and a dirty flag that is already set
		// is kept.
		this.dirty = this.dirty || success;
		return success;
	}

	/// <summary>
	/// Unlocks the level after the completed one, so completing 2 adds 3. Returns false when that
	/// level is already unlocked, and id itself is never added.
	/// </summary>
	public bool CompleteLevel(int id) {
		// first uncompleted track (atm +1)
		int levelToUnlock = id + 1;
		bool unlocked = !data.levels.Contains(levelToUnlock);
		if (unlocked) {
			data.levels.Add(levelToUnlock);
			this.dirty = true;
		}
		return unlocked;
	}
	
	public bool UnlockAchievement(Achievement a){
		bool unlock = !data.achievements.Contains(a.id);
		if(unlock){
			data.achievements.Add(a.id);
			this.dirty = true;
		}
		return unlock;
	}
	
	public void AddCoins(int value) {
		if (value == 0) {
			return;
		}

		data.coins += value;
		// negative total value? abort!
		data.coins = Mathf.Max(data.coins, 0);
		this.dirty = true;
	}

	public void RedeemCollectables(IEnumerable<int> ids) {
		foreach (int id in ids) {
			if (!data.collectables.Contains(id)) {
				data.collectables.Add(id);
				this.dirty = true;
			}
		}
	}

	public Coroutine Load() {
		return Coroutines.Run(_Load());
	}
	protected abstract Coroutine DoLoad();
	/// <summary>
	/// onProfileLoaded fires after every DoLoad, whether or not it succeeded, and before loading is
	/// cleared.
	/// </summary>
	IEnumerator _Load() {
		loading = true;
		yield return DoLoad();
		if(Profile.onProfileLoaded != null)
			onProfileLoaded(this);
		loading = false;
	}

	public Coroutine Save() {
		return Coroutines.Run(_Save());
	}
	protected abstract Coroutine DoSave();
	IEnumerator _Save() {
		Debug.Log("[PR] Saving profile");
		saving = true;
		yield return DoSave();
		saving = false;
	}

	public Profile() {
		data = new ProfileData(
			STARTING_COINS,
			STARTING_LEVELS,
			STARTING_VEHICLES,
			STARTING_UPGRADES,
			STARTING_COLLECTABLES,
			STARTING_ACHIEVEMENTS
		);
		
		// Every new profile, including one made only as a fallback, replaces the active one.
		_activeProfile = this;
		
		// The loop never exits, so each constructed profile keeps its own save loop running.
		Coroutines.Run(CheckDirty());
	}

	IEnumerator CheckDirty() {
		while(true) {
			yield return new WaitForEndOfFrame();
			
			if (dirty) {
				// Cleared before the save, so changes made while it is saving set it again and are
				// saved next.
				dirty = false;
				yield return Save();
			}
		
			yield return null;
		}
	}

	public void ResetData() {
		data.coins = STARTING_COINS;
		data.achievements = new List<int>(STARTING_ACHIEVEMENTS);
		data.collectables = new List<int>(STARTING_COLLECTABLES);
		data.upgrades = new List<int>(STARTING_UPGRADES);
		data.levels = new List<int>(STARTING_LEVELS);
		data.vehicles = new List<int>(STARTING_VEHICLES);
		this.dirty = true;
	}
	
	/// <summary>
	/// Splits on commas and drops parts that are not integers: "1,,x,3" gives [1, 3], and an empty
	/// string gives an empty list.
	/// </summary>
	public static List<int> ParseInts(string s) {
		List<int> result = new List<int>();
		var strInts = s.Split(',');
		foreach (var strInt in strInts) {
			int intVal;
			if (Int32.TryParse(strInt, out intVal)) {
				result.Add(intVal);
			}
		}
		return result;
	}

	/// <summary>
	/// Joins with commas and no trailing separator. An empty array gives an empty string, which
	/// ParseInts reads back as an empty list.
	/// </summary>
	public static string ConcatenateInts(int[] ints) {
		var strArray = Array.ConvertAll(ints, Converters.Int2String);
		return String.Join(",", strArray);
	}
}

[Serializable]
public class ProfileData {
	public int coins;
	public List<int> levels;
	public List<int> vehicles;
	public List<int> upgrades;
	public List<int> collectables;
	public List<int> achievements;

	/// <summary>
	/// Copies each sequence into a new list, so later edits never touch the static starting arrays.
	/// </summary>
	public ProfileData(
		int coins,
		IEnumerable<int> levels,
		IEnumerable<int> vehicles,
		IEnumerable<int> upgrades,
		IEnumerable<int> collectables,
		IEnumerable<int> achievements
		) {
		this.coins = coins;
		this.levels = new List<int>(levels);
		this.vehicles = new List<int>(vehicles);
		this.upgrades = new List<int>(upgrades);
		this.collectables = new List<int>(collectables);
		this.achievements = new List<int>(achievements);
	}

	/// <summary>
	/// Lists are stored as array copies, so changing the table's arrays does not alter this object.
	/// </summary>
	public Hashtable ToHashtable() {
		Hashtable ht = new Hashtable();
		ht.Add("coins", coins);
		ht.Add("achievements", achievements.ToArray());
		ht.Add("collectables", collectables.ToArray());
		ht.Add("upgrades", upgrades.ToArray());
		ht.Add("levels", levels.ToArray());
		ht.Add("vehicles", vehicles.ToArray());
		return ht;
	}
}
