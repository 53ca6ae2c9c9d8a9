/*
 * Defines upgrades, each with a cost and a list of stat effects, and finds them by id, returning
 * null when none matches. IdSorter orders upgrades by ascending id when used as a sort comparison.
 */
using System;
using UnityEngine;


[Serializable]
public class UpgradeInfo
{
	public string name;
	public string description;
	public Texture2D icon;
	public int id;
	public int cost = 1000;
	public UpgradeEffect[] effects;

	/// <summary>
	/// Ownership is read from the active profile on every access.
	/// </summary>
	public bool available { get { return Profile.activeProfile.HasUpgrade(id); } }

	public static int IdSorter(UpgradeInfo a, UpgradeInfo b)
	{
		return a.id.CompareTo(b.id);
	}
}


[Serializable]
public class UpgradeEffect
{
	public UpgradeType affectedStat;
	public float influence;
}


public class UpgradeDatabase : MonoBehaviour
{
	public UpgradeInfo[] upgrades = new UpgradeInfo[0];

	public UpgradeInfo GetUpgrade(int id)
	{
		return Array.Find(upgrades, new Predicate<UpgradeInfo>(ui => ui.id == id));
	}
}
