/*
 * Shows a compact leaderboard per level and switches to the large view for a level when its table
 * is clicked. Activation enables a button per table and requests scores; deactivation disables
 * those buttons. Back, from the on-screen or the platform back button, loads the main menu.
 */
using UnityEngine;


public class SmallScores : HighscoreSubScreen {
	
	public HighscoreSubScreen largeScores;
	/// <summary>
	/// Holds the previous frame's blockAll; starting true ignores a back press on the first frame.
	/// </summary>
	private bool wasBlocked = true;
	
	private void Update() {
		// A back press is ignored while blocked and in the frame right after blocking ends.
		if(ButtonManager.platformBackButtonDown && !wasBlocked) {
			Back();
		}
		wasBlocked = blockAll;
	}
	
	protected override void DrawGUI() {
		
		foreach(HighscoreSet set in scoreSets) {
			
			string titleKey = "LEADERBOARD_TITLE_" + set.levelId;
			LevelInfo level = levelData.GetLevel(set.levelId);
			
			GUI.Label(Master2D.Rectangle(titleKey), translator.Translate(level.name));
			
			if(buttonManager.IsSelected(set.leaderboard.table.identifier)) {
				Color cache = GUI.color;
				GUI.color = FadedColor(new Color(1f,1f,1f,0.1f));
				GUI.DrawTexture(set.leaderboard.table.rect, Utils.blankTexture);
				GUI.color = cache;
			}
			
			GUI.enabled = !blockAll;
			
			if(buttonManager.IsBeingClicked(set.leaderboard.table.identifier)) {
				// selectedLevel is set before largeScores is activated.
				selectedLevel = levelData.GetLevel(set.levelId);
				Deactivate();
				largeScores.Activate();
			}
			
		}
		
		GUI.enabled = !blockAll;
		
		
		///Back button
		if(PelbevikButtonManager.Button(Master2D.Rectangle("LEADERBOARD_BACK"), translator.Translate("_MainMenu"), ButtonType.DEFAULT)) {
			Back();
		}
		
	}
	
	public override void Back() {
		base.Back();
		Deactivate();
		SceneLoader.LoadScene("_MainMenu");
	}
	
	protected override void OnActivate() {
		
		foreach(HighscoreSet set in scoreSets) {
			EnableButton(set.leaderboard.table.identifier);
		}
		
		GetScores(-1, -1, 0);
		
		
	}

	protected override void OnDeactivate ()
	{
		foreach(HighscoreSet set in scoreSets) {
			DisableButton(set.leaderboard.table.identifier);
		}
	}
}
