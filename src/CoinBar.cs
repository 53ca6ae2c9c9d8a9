/*
 * Finds the CoinCounter tagged "Coins" and, if present, copies its progress into the bar every
 * frame; without it the bar never updates and a warning is logged.
 */
using UnityEngine;
using System.Collections;

public class CoinBar : HUDBar {
	private CoinCounter _counter = null;

	private CoinCounter counter {
		get {
			if (_counter == null) {
				_counter = Utils.GetComponentWithTag<CoinCounter>("Coins");
			}

			return _counter;
		}
	}

	protected override void Start() {
		base.Start();
		if (counter != null) {
			StartCoroutine(UpdateBar());
		} else {
			Debug.LogWarning("CoinCounter missing");
		}

	}
	private IEnumerator UpdateBar() {
		while (true) {
			UpdateProgress(counter.progress);
			yield return null;
		}
	}
}
