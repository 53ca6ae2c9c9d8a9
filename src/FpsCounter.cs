/*
 * Shows a smoothed frame rate. One coroutine stores 1/deltaTime into a ring buffer of
 * smoothingSteps samples every frame. Another writes the buffer's average to the GUIText every
 * displayUpdateInterval seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (GUIText))]
public class FpsCounter : MonoBehaviour
{
	GUIText _text;
	GUIText text
	{
		get
		{
			if(_text == null)
			{
				_text = GetComponent<GUIText>();
			}
			_text.material.color = Color.black;
			return _text;
		}
	}

	float[] fps;
	int fpsIndex;

	public int smoothingSteps = 10;
	public float displayUpdateInterval = 0.2f;

	void Start()
	{
		fps = new float[smoothingSteps];
		StartCoroutine(CaluclateFps());
		StartCoroutine(ShowFps());
	}

	IEnumerator CaluclateFps()
	{
		while(true)
		{
			StoreFps(1f / Time.deltaTime);
			yield return null;
		}
	}

	IEnumerator ShowFps()
	{
		while(true)
		{
			text.text = GetFps() + " fps";

			yield return new WaitForSeconds(displayUpdateInterval);
		}
	}

	string GetFps()
	{
		float newFps = 0;
		foreach(float rate in fps)
		{
			newFps += rate;
		}
		newFps /= smoothingSteps;

		return newFps.ToString("0.0");
	}

	void StoreFps(float rate)
	{
		fps[fpsIndex] = rate;
		fpsIndex ++;
		// Wrapping the index makes the newest sample overwrite the oldest; with 10 steps, index 9
		// goes back to 0.
		fpsIndex %= smoothingSteps;
	}
}
