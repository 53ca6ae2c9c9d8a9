/*
 * Eases Time.timeScale from its current value to targetTimeScale over fadeDuration, then sets the
 * exact target.
 */
using UnityEngine;
using System.Collections;

public class SetTimeScale : MonoBehaviour
{
	public float fadeDuration;
	public float targetTimeScale = 1f;

	IEnumerator Start()
	{
		float start = Time.timeScale;
		Timer t = new Timer(fadeDuration, true);
		while(t)
		{
			Time.timeScale = Mathf.Lerp(start, targetTimeScale, t.progress);
			yield return null;
		}
		Time.timeScale = targetTimeScale;
	}
}
