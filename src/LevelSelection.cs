/*
 * Draws the level-picker page and keeps the chosen level in the static selectedLevel, which
 * LevelLoading and SelectionScreen read later. Each frame it shows the current level with previous
 * and next arrows, a summary of the chosen vehicle and upgrades, and three stat rows that combine
 * base points with summed upgrade bonuses.
 */
using UnityEngine;

public class LevelSelection : SelectionSubScreen {
	public static LevelInfo selectedLevel;
	public Texture2D statIcon;
	public Texture2D bonusStatIcon;
	public Texture2D prevArrow;
	public Texture2D prevArrowDisabled;
	public Texture2D nextArrow;
	public Texture2D nextArrowDisabled;
	public Texture2D pointerIcon;

	private LevelDatabase _levelData;

	public bool cyclicSelection = true;

	/// <summary>
	/// The component is looked up by tag on first use and cached, so later reads reuse it.
	/// </summary>
	private LevelDatabase levelData {
		get {
			if (_levelData == null) { 
				_levelData = Utils.GetComponentWithTag<LevelDatabase>("DataCollection"); 
			}
			return _levelData; 
		}
	}
	
	protected override void OnReady () {
		FadeIn(0);
	}

	/// <summary>
	/// selectedLevel is static and outlives this screen, so an earlier pick is kept; only an unset
	/// value falls back to the first level.
	/// </summary>
	protected void Awake () {
		if (selectedLevel == null) {
			selectedLevel = levelData.GetFirstLevel();
		}
	}

	protected override void DrawGUI () {
		Color startColor = GUI.color;

		Color fadedLineColor = FadedColor(Globals.lineColor);
		
		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_TITLE"), translator.Translate("select_level"), GUIStyles.GetStyle("screen_title"));
		DrawColor(Master2D.Rectangle("SELECTION_LEVEL_LINE"), fadedLineColor);

		GUI.DrawTexture(Master2D.Rectangle("SELECTION_LEVEL_IMAGE"), selectedLevel.icon, ScaleMode.ScaleToFit);

		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_BAR_CENTER"), translator.Translate(selectedLevel.name), GUIStyles.GetStyle("bar_black_center"));
		
		// Neighbours are found by id plus or minus one, and a null result marks an end of the
		// list.
		LevelInfo prevLevel = levelData.GetLevel(selectedLevel.id - 1);
		LevelInfo nextLevel = levelData.GetLevel(selectedLevel.id + 1);
		
		// With cyclic selection, a missing neighbour is replaced by the opposite end, e.g.
		// pressing left on the first level selects the last level.
		if (cyclicSelection) {
			if (prevLevel == null) {
				prevLevel = levelData.GetLastLevel();
			}
			if (nextLevel == null) {
				nextLevel = levelData.GetFirstLevel();
			}
		}
		// Without a neighbour, only a plain label and the disabled arrow are drawn, so there is
		// nothing to press.
		if (prevLevel == null) {
			GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_BAR_LEFT"), string.Empty, GUIStyles.GetStyle("bar_black_left"));
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_LEVEL_BAR_ARROW_LEFT"), prevArrowDisabled);
		} else {
			if (PelbevikButtonManager.Button(Master2D.Rectangle("SELECTION_LEVEL_BAR_LEFT"), string.Empty, GUIStyles.GetStyle("bar_black_left"), ButtonType.SELECTION)) {
				selectedLevel = prevLevel;
			}
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_LEVEL_BAR_ARROW_LEFT"), prevArrow);
		}
		if (nextLevel == null) {
			GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_BAR_RIGHT"), string.Empty, GUIStyles.GetStyle("bar_black_right"));
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_LEVEL_BAR_ARROW_RIGHT"), nextArrowDisabled);
		} else {
			if (PelbevikButtonManager.Button(Master2D.Rectangle("SELECTION_LEVEL_BAR_RIGHT"), string.Empty, GUIStyles.GetStyle("bar_black_right"), ButtonType.SELECTION)) {
				selectedLevel = nextLevel;
			}
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_LEVEL_BAR_ARROW_RIGHT"), nextArrow);
		}
		
		GUIStyle title = GUIStyles.GetStyle("screen_title");
		// The style is changed in place, so its alignment is saved here and restored once both
		// summary labels are drawn.
		TextAnchor originalAlignment = title.alignment;
		
		title.alignment = TextAnchor.MiddleRight;
		GUI.color = FadedColor(Color.black);
		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_SELECTION_TITLE"), translator.Translate("select_summary"), title);		
		GUI.color = startColor;

		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_SELECTION_TEXT"), translator.Translate(VehicleSelection.selectedVehicle.name), title);
		
		title.alignment = originalAlignment;

		// With no upgrades, lastUpgrade is -1, so no tiles and no pointer are drawn; otherwise
		// only the last tile gets the pointer icon.
		int lastUpgrade = VehicleSelection.selectedUpgrades.Count - 1;
		for (int i = 0; i <= lastUpgrade; i++) {
			UpgradeInfo upgrade = VehicleSelection.selectedUpgrades[i];

			GUI.Label(Master2D.Rectangle(string.Format("SELECTION_LEVEL_UPGRADE_{0}", i)), string.Empty, GUIStyles.GetStyle("tile_upgrades"));
			GUI.DrawTexture(Master2D.Rectangle(string.Format("SELECTION_LEVEL_UPGRADE_IMG_{0}", i)), upgrade.icon, ScaleMode.ScaleAndCrop);

			if (i == lastUpgrade) {
				GUI.DrawTexture(Master2D.Rectangle(string.Format("SELECTION_LEVEL_UPGRADE_PLUS_{0}", i)), pointerIcon, ScaleMode.ScaleToFit);
			}
		}
		
		GUI.DrawTexture(Master2D.Rectangle("SELECTION_LEVEL_CAR"), VehicleSelection.selectedVehicle.icon, ScaleMode.ScaleToFit);

		DrawStatistics();
		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_BOTTOM"), string.Empty, GUIStyles.GetStyle("inset_background"));
		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_BOTTOM"), string.Empty, GUIStyles.GetStyle("inset_border"));
	}

	private void DrawStatistics () {
		GUIStyle labelStyle = GUIStyles.GetStyle("label_grey");
	

		float speedBonus = 0;
		float strengthBonus = 0;
		float handlingBonus = 0;
		// Every effect of every selected upgrade is summed per stat, and stats other than these
		// three are ignored.
		foreach (UpgradeInfo upgrade in VehicleSelection.selectedUpgrades) {
			foreach (UpgradeEffect effect in upgrade.effects) {
				switch (effect.affectedStat) {
				case UpgradeType.SPEED:
					speedBonus += effect.influence;
					break;
				case UpgradeType.HANDLING:
					handlingBonus += effect.influence;
					break;
				case UpgradeType.STRENGTH:
					strengthBonus += effect.influence;
					break;
				}
			}
		}

		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_STATS_LABELS", 0, 0), translator.Translate("stats_speed"), labelStyle);
		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_STATS_LABELS", 0, 1), translator.Translate("stats_handling"), labelStyle);
		GUI.Label(Master2D.Rectangle("SELECTION_LEVEL_STATS_LABELS", 0, 2), translator.Translate("stats_strength"), labelStyle);
		
		// Bonuses are rounded to whole icons, e.g. two +0.6 speed effects sum to 1.2 and show one
		// bonus icon.
		DrawStatIcons(0, VehicleSelection.selectedVehicle.speed, Mathf.RoundToInt(speedBonus));
		DrawStatIcons(1, VehicleSelection.selectedVehicle.handling, Mathf.RoundToInt(handlingBonus));
		DrawStatIcons(2, VehicleSelection.selectedVehicle.strength, Mathf.RoundToInt(strengthBonus));
	}

	/// <summary>
	/// Draws the base icons, then the bonus icons, in one row, e.g. 3 and 2 give base icons at 0 to
	/// 2 and bonus icons at 3 and 4. A negative bonus shortens the row, e.g. 3 and -1 draw two base
	/// icons.
	/// </summary>
	private void DrawStatIcons (int row, int points, int bonusPoints) {
		int total = points + bonusPoints;
		for (int i = 0; i < total; i++) {
			Texture2D icon = i >= points ? bonusStatIcon : statIcon;

			GUI.DrawTexture(Master2D.Rectangle("SELECTION_LEVEL_STATS_ICONS", i, row), icon, ScaleMode.ScaleToFit);
		}
	}
}
