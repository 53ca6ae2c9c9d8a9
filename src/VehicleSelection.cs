/*
 * Lets the player step through vehicles and pick upgrades before play, keeping the choice in the
 * static selectedVehicle and selectedUpgrades so other scenes can read it. Each frame it draws the
 * vehicle as either the turntable model or an icon, adds arrow buttons for the neighbouring ids,
 * and fills a bottom panel that switches between stat icons and upgrade tiles. The stats add up
 * the effects of every selected upgrade. Locked upgrade tiles set UpgradeSelector.autoBuyUpgrade
 * and jump to the store scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleSelection : SelectionSubScreen
{
	private Turntable _turntable;
	
	public bool cyclicSelection = true;
	
	public static VehicleInfo selectedVehicle;
	
	public Texture2D statIcon;
	public Texture2D bonusStatIcon;
	
	public Texture2D prevArrow;
	public Texture2D prevArrowHover;
	public Texture2D nextArrow;
	public Texture2D nextArrowHover;
	
	VehicleDatabase _vehicleData;
	UpgradeDatabase _upgradeData;
	
	public static List<UpgradeInfo> selectedUpgrades = new List<UpgradeInfo>();
	public bool autoSelectUpgrades = true;
	/// <summary>
	/// A negative value means there is no limit on how many upgrades can be selected.
	/// </summary>
	public int maxUpgradesSelected = -1;
	
	bool show360 = true;
	
	/// <summary>
	/// Static, so the panel last shown (stats or upgrades) is kept between visits.
	/// </summary>
	private static bool showUpgrades = false;
	private Turntable turntable
	{
		get
		{
			if(_turntable == null) _turntable = Utils.GetComponentWithTag<Turntable>();
			return _turntable;
		}
	}
	
	private VehicleDatabase vehicleData
	{
		get
		{
			if(_vehicleData == null)
				_vehicleData = Utils.GetComponentWithTag<VehicleDatabase>("DataCollection");
				
			return _vehicleData;
		}
	}
	
	private UpgradeDatabase upgradeData
	{
		get
		{
			if(_upgradeData == null)
				_upgradeData = Utils.GetComponentWithTag<UpgradeDatabase>("DataCollection");
				
			return _upgradeData;
		}
	}
	
	protected void Awake()
	{
		selectedVehicle = vehicleData.GetFirstVehicle();
		
		// Clearing first drops the entries from an earlier visit; with autoSelectUpgrades off, the
		// list stays empty.
		selectedUpgrades.Clear();
		if(autoSelectUpgrades)
		{
			foreach(UpgradeInfo u in upgradeData.upgrades)
				if(u.available) 
					selectedUpgrades.Add(u);
				
			selectedUpgrades.Sort(UpgradeInfo.IdSorter);
		}
	}
	
	protected override void DrawGUI()
	{
		Color faded = FadedColor(Globals.lineColor);
		
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_TITLE"), translator.Translate("select_vehicle"), GUIStyles.GetStyle("screen_title"));
		DrawColor(Master2D.Rectangle("SELECTION_CAR_LINE"), faded);
		
		DrawVehicle();
		
		// Neighbours are looked up at id minus one and id plus one; a null result means there is
		// no vehicle at that id.
		VehicleInfo prev = vehicleData.GetVehicle(selectedVehicle.id - 1);
		VehicleInfo next = vehicleData.GetVehicle(selectedVehicle.id + 1);
		
		// With cyclic selection the ends wrap, e.g. stepping left from the first vehicle gives the
		// last one; otherwise that side shows a plain bar and the hover arrow, with no button.
		if(cyclicSelection)
		{
			if(prev == null) prev = vehicleData.GetLastVehicle();
			if(next == null) next = vehicleData.GetFirstVehicle();
		}
		
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_BAR_CENTER"), translator.Translate(selectedVehicle.name), GUIStyles.GetStyle("bar_black_center"));
		
		if(prev == null)
		{
			GUI.Label(Master2D.Rectangle("SELECTION_CAR_BAR_LEFT"), "", GUIStyles.GetStyle("bar_black_left"));
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_CAR_BAR_ARROW_LEFT"), prevArrowHover);
		}
		else
		{
			if(PelbevikButtonManager.Button(Master2D.Rectangle("SELECTION_CAR_BAR_LEFT"), "", GUIStyles.GetStyle("bar_black_left"), ButtonType.SELECTION))
				selectedVehicle = prev;
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_CAR_BAR_ARROW_LEFT"), prevArrow);
		}
		
		if(next == null)
		{
			GUI.Label(Master2D.Rectangle("SELECTION_CAR_BAR_RIGHT"), "", GUIStyles.GetStyle("bar_black_right"));
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_CAR_BAR_ARROW_RIGHT"), nextArrowHover);
		}
		else
		{
			if(PelbevikButtonManager.Button(Master2D.Rectangle("SELECTION_CAR_BAR_RIGHT"), "", GUIStyles.GetStyle("bar_black_right"), ButtonType.SELECTION))
				selectedVehicle = next;
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_CAR_BAR_ARROW_RIGHT"), nextArrow);
		}
		
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_BOTTOM"), "", GUIStyles.GetStyle("inset_background"));
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_BOTTOM"), "", GUIStyles.GetStyle("inset_border"));
		
		string buttonLabel;
		
		if(showUpgrades)
		{
			DrawUpgrades();
			buttonLabel = "select_statistics";
		}
		else
		{
			DrawStatistics();
			buttonLabel = "select_upgrades";
		}
		
		if(PelbevikButtonManager.Button(Master2D.Rectangle("SELECTION_CAR_BUTTON_BOTTOM"), translator.Translate(buttonLabel), GUIStyles.GetStyle("button_bright"), ButtonType.DEFAULT))
			showUpgrades = !showUpgrades;
	}
	
	private void DrawVehicle()
	{
		if(show360)
		{
			if(turntable.isLoading)
			{
				GUIStyle style = GUIStyles.GetStyle("label_grey");
				TextAnchor backup = style.alignment;
				style.alignment = TextAnchor.MiddleLeft;
				Rect r = Master2D.Rectangle("SELECTION_CAR_LOADING");
				string text = translator.Translate("loading");
				float width = style.CalcSize(new GUIContent(text)).x;
				// Appends up to three dots on a four-second cycle: at Time.time 6.5 the remainder
				// is 2.5, so i takes the values 1 and 2 and two dots are added.
				for(int i = 1; i < (Time.time % 4f); i++)
					text += ".";
				// Centres the text horizontally on the screen using the width measured before the
				// dots, so the text does not shift as the dots appear.
				r.x = (Screen.width/2) - width/2f;
				
				GUI.Label(r, text, style);
				style.alignment = backup;
			}
			else
			{
				// Called every frame, so the shown model follows selectedVehicle.id as soon as the
				// arrows change it.
				turntable.ShowVehicle(selectedVehicle.id);
			}
		}
		else
		{
			turntable.Deactivate();
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_CAR_IMAGE"), selectedVehicle.icon, ScaleMode.ScaleToFit);
		}
	}
	
	protected override void OnDisable()
	{						
		if(turntable != null) turntable.Deactivate();
	}
	
	private void DrawStatistics()
	{
		GUIStyle labelStyle = GUIStyles.GetStyle("label_grey");
		
		float speedBonus = 0;
		float strengthBonus = 0;
		float handlingBonus = 0;
		
		// Sums each effect's influence per stat over all selected upgrades; the totals are rounded
		// only when drawn.
		foreach(UpgradeInfo u in selectedUpgrades)
		{
			foreach(UpgradeEffect e in u.effects)
			{
				switch(e.affectedStat)
				{
					case UpgradeType.SPEED: speedBonus += e.influence; break;
					case UpgradeType.HANDLING: handlingBonus += e.influence; break;
					case UpgradeType.STRENGTH: strengthBonus += e.influence; break;
				}
			}
		}
		
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_TEXT"), translator.Translate(selectedVehicle.description), GUIStyles.GetStyle("text_grey"));
		
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_STATS_LABELS", 0, 0), translator.Translate("stats_speed"), labelStyle);
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_STATS_LABELS", 0, 1), translator.Translate("stats_handling"), labelStyle);
		GUI.Label(Master2D.Rectangle("SELECTION_CAR_STATS_LABELS", 0, 2), translator.Translate("stats_strength"), labelStyle);
				
		DrawStatIcons(0, selectedVehicle.speed, Mathf.RoundToInt(speedBonus));
		DrawStatIcons(1, selectedVehicle.handling, Mathf.RoundToInt(handlingBonus));
		DrawStatIcons(2, selectedVehicle.strength, Mathf.RoundToInt(strengthBonus));
	}
	
	private void DrawStatIcons(int row, int points, int bonusPoints)
	{
		// Draws the base points first and then the bonus points with the bonus icon: points 3 and
		// bonus 2 give plain icons 0 to 2 and bonus icons 3 and 4. A negative bonus shortens the
		// row, and the remaining icons all use the base icon.
		for(int i = 0; i < points + bonusPoints; i++)
		{
			Texture2D icon = (i >= points) ? bonusStatIcon : statIcon;
			GUI.DrawTexture(Master2D.Rectangle("SELECTION_CAR_STATS_ICONS", i, row), icon, ScaleMode.ScaleToFit);
		}
	}
	
	private void DrawUpgrades()
	{
		UpgradeInfo[] upgrades = upgradeData.upgrades;
		
		for(int i = 0; i < upgrades.Length; i++)
		{
			UpgradeInfo u = upgrades[i];
			
			bool equip = false;
			// Matches by id rather than by reference to decide whether this upgrade is currently
			// equipped.
			foreach(UpgradeInfo eq in selectedUpgrades)
			{
				if(eq.id == u.id) 
				{
					equip = true;
					break;
				}
			}
			
			if(u.available)
			{
				bool toggledOn = PelbevikButtonManager.Toggle(Master2D.Rectangle(string.Format("SELECTION_CAR_UPGRADE_{0}", i)), equip, "", GUIStyles.GetStyle("tile_upgrades"));
				
				if(toggledOn && !equip)
				{
					// When a limit is set, entries are removed from the front of the id-sorted
					// list until there is room: with a limit of 2 and two selected, index 0 is
					// removed before the new upgrade is added and the list is re-sorted.
					if(maxUpgradesSelected >= 0)
						while(selectedUpgrades.Count > 0 && selectedUpgrades.Count >= maxUpgradesSelected)
							selectedUpgrades.RemoveAt(0);
						
					selectedUpgrades.Add(u);
					selectedUpgrades.Sort(UpgradeInfo.IdSorter);
				}
				else if(!toggledOn && equip)
				{
					selectedUpgrades.Remove(u);
				}
				
				GUI.DrawTexture(Master2D.Rectangle(string.Format("SELECTION_CAR_UPGRADE_IMG_{0}", i)), u.icon, ScaleMode.StretchToFill);
			}
			else
			{
				if(PelbevikButtonManager.Button(Master2D.Rectangle(string.Format("SELECTION_CAR_UPGRADE_{0}", i)), "", GUIStyles.GetStyle("tile_upgrades"), ButtonType.DEFAULT))
				{
					// Hands the chosen upgrade to the store, where UpgradeSelector opens the buy
					// popup when it becomes ready.
					UpgradeSelector.autoBuyUpgrade = u;
					SceneLoader.LoadScene("_PelbevikStore");
				}
				
				Rect imageRect = Master2D.Rectangle(string.Format("SELECTION_CAR_UPGRADE_IMG_{0}", i));
				GUI.DrawTexture(imageRect, u.icon);
				DrawColor(imageRect, FadedColor(new Color(0f, 0f, 0f, 0.6f)));
				
				GUI.Label(Master2D.Rectangle(string.Format("SELECTION_CAR_UPGRADE_IMG_{0}", i)), translator.Translate("locked"), GUIStyles.GetStyle("text_white"));
			}

			GUI.Label(Master2D.Rectangle("SELECTION_CAR_UPGRADE_TXT_"+i), translator.Translate(u.name), GUIStyles.GetStyle("label_upgrades"));
		}
	}
}
