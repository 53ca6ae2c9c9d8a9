/*
 * Blinks one side's indicator renderers, switching them every half second. SwitchOn takes -1 for
 * left or 1 for right and first switches everything off, so only one side blinks; any other value
 * leaves every indicator dark. SwitchOff stops the blinking and hides both sides.
 */
using UnityEngine; 
using System.Collections;

public class TurnIndicators : MonoBehaviour {

	public Renderer[] leftIndicators;
	public Renderer[] rightIndicators;

	public enum IndicatorDirection { left = -1, right = 1 };
	
	private Renderer[] currentIndicators;

	void Start() {
		SwitchOff();
	}
	
	public void SwitchOn(int direction) {
		SwitchOn((IndicatorDirection)direction);
	}
	
	public void SwitchOn(IndicatorDirection direction) {
		SwitchOff();
		StartCoroutine("Blink", direction);
	}

	public void SwitchOff() {
		// Stopping by name works only because Blink is also started by name.
		StopCoroutine("Blink");
		foreach (var renderer in leftIndicators) {
			renderer.enabled = false;
		}
		foreach (var renderer in rightIndicators) {
			renderer.enabled = false;
		}
	}
	
	private IEnumerator Blink(IndicatorDirection direction) {
		
		switch (direction) {
		case IndicatorDirection.left:
			currentIndicators = leftIndicators;
			break;
		case IndicatorDirection.right:
			currentIndicators = rightIndicators;
			break;
		default:
			yield break;
		}
		
		bool on = false;
		while (true) {
			on = !on;
			
			foreach (Renderer ren in currentIndicators) {
				ren.enabled = on;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
	}

}
