/*
 * Describes vehicles and finds them by id, or by smallest or largest id, in the same way as the
 * level list. CollectUpgradeInfo reads VehicleSelection.selectedUpgrades, the list
 * ChallengeManager fills from a challenge, so the flags it sets reflect the selection at the
 * moment it is called.
 */
using System;
using UnityEngine;


[Serializable]
public class VehicleInfo
{
	public string   name;
	public string   description;
	public Texture2D icon;
	public int id;
	public int speed;
	public int handling;
	public int strength;

	[HideInInspector] public bool speedUpgraded;
	[HideInInspector] public bool fuelUpgraded;
	[HideInInspector] public bool strengthUpgraded;

	public bool available { get { return Profile.activeProfile.HasVehicle(id); } }


	/// <summary>
	/// Flags are only ever set, never cleared, so a flag from an earlier selection stays on after a
	/// later call.
	/// </summary>
	public void CollectUpgradeInfo()
	{
		foreach(UpgradeInfo upgrade in VehicleSelection.selectedUpgrades)
		{
			foreach(UpgradeEffect effect in upgrade.effects)
			{
				// Stat types other than fuel, speed and strength have no case and set nothing.
				switch(effect.affectedStat)
				{
					case UpgradeType.FUEL: 
						fuelUpgraded = true; 
						break;
					
					case UpgradeType.SPEED: 
						speedUpgraded = true; 
						break;

					case UpgradeType.STRENGTH: 
						strengthUpgraded = true; 
						break;
				}
			}
		}
	}
}


public class VehicleDatabase : MonoBehaviour
{
	public VehicleInfo[] vehicles;

	public VehicleInfo GetVehicle(int id)
	{
		return Array.Find(vehicles, new Predicate<VehicleInfo>(vi => vi.id == id));
	}

	public VehicleInfo GetFirstVehicle()
	{
		// Returns null for an empty array; when ids tie, the earlier entry is kept.
		VehicleInfo firstVehicle = null;
		int firstId = int.MaxValue;
		foreach(VehicleInfo vehicle in vehicles)
		{
			if(vehicle.id < firstId)
			{
				firstId = vehicle.id;
				firstVehicle = vehicle;
			}
		}
		return firstVehicle;
	}

	public VehicleInfo GetLastVehicle()
	{
		VehicleInfo lastVehicle = null;
		int lastId = int.MinValue;
		foreach(VehicleInfo vehicle in vehicles)
		{
			if(vehicle.id > lastId)
			{
				lastId = vehicle.id;
				lastVehicle = vehicle;
			}
		}
		return lastVehicle;
	}
}
