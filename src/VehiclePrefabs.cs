/*
 * Maps vehicle ids to inspector-set prefabs; GetPrefab returns null when no entry has the id.
 */
using System;
using UnityEngine;


[Serializable]
public class PrefabSet
{
	public int id;
	public GameObject prefab;
}


public class VehiclePrefabs : MonoBehaviour
{
	public PrefabSet[] prefabs;

	public GameObject GetPrefab(int id)
	{
		PrefabSet prefabSet = Array.Find(prefabs, new Predicate<PrefabSet>(ps => ps.id == id));
		return prefabSet == null ? null : prefabSet.prefab;
	}
}
