/*
 * Holds the inspector-set level list and looks levels up by id. GetFirstLevel and GetLastLevel
 * scan for the smallest and largest id: with ids 3, 1, 7 they return 1 and 7, and with an empty
 * array they return null.
 */
using UnityEngine;
using System;


[Serializable]
public class LevelInfo
{
	public string name;
	public string description;
	public Texture2D icon;
	public int id;

	/// <summary>
	/// Read from the active profile on every access, not cached.
	/// </summary>
	public bool available { get { return Profile.activeProfile.HasLevel(id); } }
}


public class LevelDatabase : MonoBehaviour
{
	public LevelInfo[] levels;

	public LevelInfo GetLevel(int id)
	{
		// Returns null when no level has the id; with duplicate ids the first in array order wins.
		return Array.Find(levels, new Predicate<LevelInfo>(li => li.id == id));
	}

	public LevelInfo GetFirstLevel()
	{
		LevelInfo firstLevel = null;
		int firstId = int.MaxValue;
		foreach(LevelInfo level in levels)
		{
			if(level.id < firstId)
			{
				firstId = level.id;
				firstLevel = level;
			}
		}
		return firstLevel;
	}

	public LevelInfo GetLastLevel()
	{
		LevelInfo lastLevel = null;
		int lastId = int.MinValue;
		foreach(LevelInfo level in levels)
		{
			if(level.id > lastId)
			{
				lastId = level.id;
				lastLevel = level;
			}
		}
		return lastLevel;
	}
}
