/*
 * Spawns every configured crew member at its target position, optionally mirrored, and starts each
 * one's pit-stop routine at its own speed. Returns a single coroutine that ends once all of them
 * have finished. The waits happen in list order, but because the routines run concurrently, the
 * total time is that of the slowest crew member.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PitStop : MonoBehaviour {

	[System.Serializable]
	public class CrewMemberInfo {
		public GameObject prefab;
		public Transform targetPosition;
		public bool mirror;
		public float speed = 1f;
	}
	
	public CrewMemberInfo[] crew;

	public Coroutine FixCar() {
		
		List<Coroutine> routines = new List<Coroutine>();

		foreach (CrewMemberInfo crewman in crew) {
			
			GameObject crewManObj = Instantiate(crewman.prefab, crewman.targetPosition.position, Quaternion.identity) as GameObject;
			
			if (crewman.mirror) {
				// Negating the x scale flips the model horizontally and keeps its size.
				crewManObj.transform.localScale = new Vector3(crewManObj.transform.localScale.x * -1f, crewManObj.transform.localScale.y, crewManObj.transform.localScale.z);
			}

			CrewMember member = crewManObj.GetComponent<CrewMember>();
			if (member == null) {
				// Throwing here ends the loop early, but crew members spawned before it keep
				// running.
				throw new System.Exception("The prefab you assigned to the pitstop has no 'CrewMember' script attached, this is required");
			}

			routines.Add(member.Pitstop(crewman.speed));
		}
		
		return StartCoroutine(DoPitstop(routines));
	}
	
	private IEnumerator DoPitstop(List<Coroutine> routines) {
		foreach (Coroutine routine in routines) {
			yield return routine;
		}
	}
	
};
