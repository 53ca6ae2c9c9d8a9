/*
 * Draws the assigned splash texture over the screen rect on every GUI pass, using the chosen scale
 * mode.
 */
using UnityEngine;


public class DisplaySplash : MonoBehaviour
{
	public Texture2D    splash;
	public ScaleMode    scaleMode = ScaleMode.ScaleAndCrop;


	void OnGUI()
	{
		if(splash != null)
		{
			GUI.DrawTexture(Master2D.screenRect, splash, scaleMode);
		}
	}
}
