/*
 * Holds one challenge record (hash, challenger, score, and level, vehicle and upgrade ids); every
 * property has a private setter and is assigned only in the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class Challenge {

	public Challenge(string hash, Person challenger, int score, int levelId, int vehicleId, int[] upgradeIds) {
		this.hash = hash;
		this.challenger = challenger;
		this.score = score;
		this.levelId = levelId;
		this.vehicleId = vehicleId;
		this.upgradeIds = upgradeIds;
	}

	public string hash { get; private set; }

	public Person challenger { get; private set; }

	public int score { get; private set; }

	public int levelId { get; private set; }

	public int vehicleId { get; private set; }

	public int[] upgradeIds { get; private set; }

}
