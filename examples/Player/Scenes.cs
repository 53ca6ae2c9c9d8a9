using UnityEngine;
using UnityHost;

/// <summary>
/// What the scene files of the game hold: one builder a scene, creating the objects, components,
/// tags and inspector values that the scene's scripts use. Registered in build order.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The race scenes, in level id order; each name is also the level's text key.
	/// </summary>
	public static readonly string[] levelScenes = { "_Level_City", "_Level_Desert", "_Level_Mountain", "_Level_Coast" };

	public static void Register()
	{
		Host.RegisterScene("_Init", BuildInit);
		Host.RegisterScene("_Challenge", BuildChallenge);
		Host.RegisterScene("_MainMenu", BuildMainMenu);
		Host.RegisterScene("_SelectionScreen", BuildSelectionScreen);
		Host.RegisterScene("_Additive_TurnTable", BuildTurnTable);
		Host.RegisterScene("_PelbevikStore", BuildStore);
		Host.RegisterScene("_Highscores", BuildHighscores);
		Host.RegisterScene("_LevelLoading", BuildLevelLoading);
		Host.RegisterScene("_Load_MainMenu", BuildLoadMainMenu);
		foreach (string scene in levelScenes) {
			Host.RegisterScene(scene, () => BuildLevel(scene));
		}
	}

	static GameObject Create(string name)
	{
		return Create(name, null, null);
	}

	static GameObject Create(string name, string tag, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (tag != null) {
			go.tag = tag;
		}
		if (parent != null) {
			go.transform.parent = parent;
		}
		return go;
	}

	/// <summary>
	/// Missing art: a blank texture with the asset's name.
	/// </summary>
	public static Texture2D Placeholder(string name)
	{
		Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// The asset name holds the clip's channel (music, sfx or int), which is how Channels files it.
	/// </summary>
	static AudioElement Sound(string id, string asset, float length)
	{
		AudioElement sound = new AudioElement();
		sound.name = id;
		sound.clip = Host.CreateClip(asset, length);
		return sound;
	}

	/// <summary>
	/// Each screen scene has its own camera, which also holds the listener the menu sounds play at.
	/// </summary>
	static void AddCamera()
	{
		GameObject go = Create("Main Camera", "MainCamera", null);
		go.AddComponent<Camera>();
		go.AddComponent<AudioListener>();
	}

	static Popup AddPopup()
	{
		Popup popup = Create("Popup", "Popup", null).AddComponent<Popup>();
		popup.header = Placeholder("popup_header");
		popup.center = Placeholder("popup_center");
		popup.footer = Placeholder("popup_footer");
		return popup;
	}

	/// <summary>
	/// The object tagged DataCollection with the vehicles, levels and upgrades of the game.
	/// </summary>
	static GameObject AddDataCollection()
	{
		GameObject go = Create("DataCollection", "DataCollection", null);

		go.AddComponent<VehicleDatabase>().vehicles = new VehicleInfo[] {
			Vehicle(0, "truck", 2, 2, 4),
			Vehicle(1, "car", 4, 3, 2),
		};

		LevelInfo[] levels = new LevelInfo[levelScenes.Length];
		for (int i = 0; i < levels.Length; i++) {
			levels[i] = new LevelInfo();
			levels[i].id = i;
			levels[i].name = levelScenes[i];
			levels[i].description = levelScenes[i] + "_description";
			levels[i].icon = Placeholder("level_icon_" + i);
		}
		go.AddComponent<LevelDatabase>().levels = levels;

		go.AddComponent<UpgradeDatabase>().upgrades = new UpgradeInfo[] {
			Upgrade(0, "upgrade_engine", 500, UpgradeType.SPEED, 1f),
			Upgrade(1, "upgrade_tires", 400, UpgradeType.HANDLING, 1f),
			Upgrade(2, "upgrade_armour", 600, UpgradeType.STRENGTH, 1f),
			Upgrade(3, "upgrade_tank", 300, UpgradeType.FUEL, 1f),
		};

		go.AddComponent<VehiclePrefabs>().prefabs = new PrefabSet[0];
		return go;
	}

	static VehicleInfo Vehicle(int id, string name, int speed, int handling, int strength)
	{
		VehicleInfo vehicle = new VehicleInfo();
		vehicle.id = id;
		vehicle.name = name;
		vehicle.description = name + "_description";
		vehicle.icon = Placeholder("vehicle_icon_" + name);
		vehicle.speed = speed;
		vehicle.handling = handling;
		vehicle.strength = strength;
		return vehicle;
	}

	static UpgradeInfo Upgrade(int id, string name, int cost, UpgradeType stat, float influence)
	{
		UpgradeInfo upgrade = new UpgradeInfo();
		upgrade.id = id;
		upgrade.name = name;
		upgrade.description = name + "_description";
		upgrade.icon = Placeholder("upgrade_icon_" + id);
		upgrade.cost = cost;
		UpgradeEffect effect = new UpgradeEffect();
		effect.affectedStat = stat;
		effect.influence = influence;
		upgrade.effects = new UpgradeEffect[] { effect };
		return upgrade;
	}
}
