using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Vehicle and upgrade choice, then level choice. The sub screens come before the
	/// SelectionScreen, so their start-up is done when it shows the first of them.
	/// </summary>
	static void BuildSelectionScreen()
	{
		AddCamera();
		AddDataCollection();

		VehicleSelection vehicles = Create("VehicleSelection").AddComponent<VehicleSelection>();
		vehicles.guiDepth = 10;
		vehicles.screenIdentifier = "select_vehicle";
		vehicles.statIcon = Placeholder("stat_icon");
		vehicles.bonusStatIcon = Placeholder("stat_bonus_icon");
		vehicles.prevArrow = Placeholder("arrow_left");
		vehicles.prevArrowHover = Placeholder("arrow_left_hover");
		vehicles.nextArrow = Placeholder("arrow_right");
		vehicles.nextArrowHover = Placeholder("arrow_right_hover");

		LevelSelection levels = Create("LevelSelection").AddComponent<LevelSelection>();
		levels.guiDepth = 10;
		levels.screenIdentifier = "select_level";
		levels.statIcon = Placeholder("stat_icon");
		levels.bonusStatIcon = Placeholder("stat_bonus_icon");
		levels.prevArrow = Placeholder("arrow_left");
		levels.prevArrowDisabled = Placeholder("arrow_left_disabled");
		levels.nextArrow = Placeholder("arrow_right");
		levels.nextArrowDisabled = Placeholder("arrow_right_disabled");
		levels.pointerIcon = Placeholder("pointer_icon");

		SelectionScreen selection = Create("SelectionScreen").AddComponent<SelectionScreen>();
		selection.guiDepth = 10;
		selection.selectionScreens = new SelectionSubScreen[] { vehicles, levels };

		Create("Turntable", "Turntable", null).AddComponent<Turntable>();
		Create("AdditiveObjectLoader", "AdditiveObjectLoader", null).AddComponent<AdditiveObjectLoader>();
		AddPopup();
	}

	/// <summary>
	/// Loaded additively by the selection screen: the two turntable models, beside (not under) the
	/// provider, which is destroyed once they are taken.
	/// </summary>
	static void BuildTurnTable()
	{
		GameObject truck = Create("turntable_truck");
		GameObject car = Create("turntable_car");
		ObjectProvider provider = Create("TurntableModels", "ObjectProvider", null).AddComponent<ObjectProvider>();
		provider.providerID = "turntable_models";
		provider.objects = new ObjectProvider.ObjectInfo[] {
			new ObjectProvider.ObjectInfo(truck, "turntable_truck"),
			new ObjectProvider.ObjectInfo(car, "turntable_car"),
		};
	}
}
