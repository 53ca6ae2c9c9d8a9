using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Collider))]
public abstract class Pickup : MonoBehaviour {

	public string[] sound_pickup;
	
	public float disableTime = 1.0f;
	public bool disableAfterPickup = false;
	
	void OnTriggerEnter(Collider other) {
		CarRoadNavigation carNav = other.GetComponent<CarRoadNavigation>();
		if(carNav == null || !this.enabled) {
			return;
		}
		
		// The pickup sound plays before Use, even when Use decides to do nothing.
		ManagedClip clip = ManagedAudio.GetClip(Utils.PickRandom(sound_pickup));
		if(clip != null) {
			clip.PlayOnce();
		}
		
		Use(carNav);
		
		if(disableAfterPickup) {
			Disable();
			
			//incase we are getting disabled already
			StopCoroutine("WaitAndEnable");
			StartCoroutine("WaitAndEnable");
		}
		else {
			Remove();
		}
	}
	
	IEnumerator WaitAndEnable() {
		yield return new WaitForSeconds(disableTime);
		Enable();
	}
	
	void Disable() {
		// Only this script and the renderers are turned off; the collider stays, so triggers still
		// fire while disabled and OnTriggerEnter ignores them.
		this.enabled = false;
		SetRendererState(false);
	}
	
	void Enable() {
		this.enabled = true;
		SetRendererState(true);
	}
	
	void Remove() {
		Utils.SafeDestroy(this.gameObject);
	}
	
	void SetRendererState(bool state) {
		//Disable renderers so they are not visible
		Renderer[] rens = GetComponentsInChildren<Renderer>();
		foreach(Renderer ren in rens) {
			ren.enabled = state;
		}
	}
	
	public abstract void Use(CarRoadNavigation car);

	
}
