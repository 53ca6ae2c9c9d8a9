using UnityEngine;
using System.Collections;

/// <summary>
/// This script turns on or off an object based on the graphical quality of the device.
/// </summary>
public class QualityDependentGameObject : MonoBehaviour {
	
	Quality _quality;
	
	Quality quality {
		get {
			if(_quality == null) {
				_quality = Utils.GetComponentWithTag<Quality>();
			}
			return _quality;
		}
	}
	
	public QualityPreset[] disableObjectFor;
		
	/// <summary>
	/// Waits for level setup, since the tagged Quality object has to have run Awake first.
	/// </summary>
	IEnumerator Start() {
		yield return LevelInitialization.WaitUntilReady();
		
		foreach(QualityPreset setting in disableObjectFor) {
			if(setting == quality.quality) {
				Disable();
			}
		}
	}
	
	void Disable() {
		// Deactivates the whole object. The change is never undone, so a later change of quality
		// has no effect.
		gameObject.active = false;
	}
}
