/*
 * Steps through the selection pages in array order, with currentScreen naming the visible one.
 * locked blocks both buttons once leaving has begun. Back from the first page fades out and loads
 * the main menu. The forward button on the last page starts the game; elsewhere it moves on and
 * cross-fades the pages.
 */
using UnityEngine;
using System.Collections;

public class SelectionScreen : GuiScreen {
	public SelectionSubScreen[] selectionScreens = new SelectionSubScreen[0];

	private int currentScreen;

	private bool locked = false;
	
	public string startSound = "interface_start";

	/// <summary>
	/// Every page is disabled and only the current one fades in, so the array must hold at least
	/// one page.
	/// </summary>
	protected override void OnReady() {
		FaderOnGUI.FadeIn();
		
		foreach(SelectionSubScreen ssc in selectionScreens)
		{
			ssc.enabled = false;
		}
		
		selectionScreens[currentScreen].FadeIn(1.0f);
		FadeIn(1.0f);
	}

	protected override void DrawGUI()
	{
		if(PelbevikButtonManager.Button(Master2D.Rectangle("INTERFACE_BACK"), translator.Translate("back"), GUIStyles.GetStyle("button_back"), !locked, ButtonType.BACK)) {
			Back();
		}
		
		int nextScreen = currentScreen + 1;
		
		// On the last page the button reads play; otherwise it shows the next page's translated
		// screenIdentifier.
		if(nextScreen >= selectionScreens.Length) {
			if (PelbevikButtonManager.Button(Master2D.Rectangle("SELECTION_NEXT"), translator.Translate("play"), GUIStyles.GetStyle("button_green"), !locked, ButtonType.CUSTOM)) {
				Next();
			}
		} else {
			string nextScreenName = selectionScreens[nextScreen].screenIdentifier;
			if (PelbevikButtonManager.Button(Master2D.Rectangle("SELECTION_NEXT"), translator.Translate(nextScreenName), GUIStyles.GetStyle("button_green"), !locked, ButtonType.FORWARD)) {
				Next();
			}
		}
	}

	public override void Back () {
		base.Back();

		if (currentScreen <= 0)
		{
			// Repeat presses return early, so Quit starts only once.
			if (locked) {
				return;
			}
			locked = true;
			currentScreen = 0;
			StartCoroutine(Quit());
		}
		else
		{
			currentScreen--;
			for(int i=0; i<selectionScreens.Length; i++)
			{
				if(currentScreen==i)
					selectionScreens[i].FadeIn();
				else
					selectionScreens[i].FadeOut();
			}
		}
	}
	
	IEnumerator Quit () {
		yield return FaderOnGUI.FadeOut();
		yield return SceneLoader.LoadScene("_MainMenu");
	}

	private void Next () {
		if(currentScreen >= selectionScreens.Length - 1) {
			// Nothing happens unless both the chosen level and the chosen vehicle are available.
			if (LevelSelection.selectedLevel.available && VehicleSelection.selectedVehicle.available) {
				currentScreen = selectionScreens.Length - 1;
		        StartCoroutine(StartGame());	
			}
		} else {
			currentScreen++;
			for(int i=0; i<selectionScreens.Length; i++)
			{
				if(currentScreen==i)
					selectionScreens[i].FadeIn();
				else
					selectionScreens[i].FadeOut();
			}
		}
	}
	
	private IEnumerator StartGame() {
		locked = true;
		ManagedClip clip = PlaySound(startSound);
		// Loading waits for the start sound's length, or not at all when there is no clip.
		float len = clip == null ? 0 : clip.clip.length;
		yield return new WaitForSeconds(len);

		SceneLoader.LoadScene("_LevelLoading");
	}

	private ManagedClip PlaySound(string id) {
		ManagedClip clip = ManagedAudio.GetClip(id);
		
		if (clip != null) {
			clip.PlayOnce();
		}
		
		return clip;
	}
}
