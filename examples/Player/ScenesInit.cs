using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Build index 0: the start-up objects, all under the object tagged _Init, which keeps them
	/// across loads; InitScript then loads build index 1.
	/// </summary>
	static void BuildInit()
	{
		GameObject root = Create("_Init", "_Init", null);
		root.AddComponent<DontDestroy>();
		root.AddComponent<InitScript>().destroyOnAdditveLoad = new GameObject[0];

		GameObject startup = Create("LevelInitialization", null, root.transform);
		CheckForInit checkForInit = startup.AddComponent<CheckForInit>();
		Localization localization = startup.AddComponent<Localization>();
		localization.defaultFont = new Font();
		localization.defaultFont.name = "default_font";
		ExternalImages externalImages = startup.AddComponent<ExternalImages>();
		startup.AddComponent<LevelInitialization>().initializers = new List<Initializer> { checkForInit, localization, externalImages };

		Create("Analytics", null, root.transform).AddComponent<InitalizeAnalytics>();
		Create("FacebookInitializer", null, root.transform).AddComponent<PelbevikFacebookInitializer>();
		Create("Music", "Music", root.transform).AddComponent<Music>();

		Create("Audio", "ManagedAudio", root.transform).AddComponent<ManagedAudio>().audioClips = new List<AudioElement> {
			Sound("interface_back", "int_back", 0.3f),
			Sound("interface_forward", "int_forward", 0.3f),
			Sound("interface_default", "int_default", 0.2f),
			Sound("interface_selection", "int_selection", 0.2f),
			Sound("interface_start", "int_start", 1f),
			Sound("store_buy", "int_buy", 0.5f),
		};

		Create("Quality", "Quality", root.transform).AddComponent<Quality>().androidSettings = new Quality.PlatformSettings();

		GameObject styles = Create("GUIStyles", null, root.transform);
		styles.AddComponent<GUIStyles>();
		styles.AddComponent<FontSwapper>().fontOverrides = new FontSwapper.FontSetting[0];

		Create("ButtonManager", "ButtonManager", root.transform).AddComponent<ButtonManager>();
	}

	/// <summary>
	/// Build index 1, where every start lands: a ?challenge= page parameter starts that challenge's
	/// race, anything else goes on to the main menu.
	/// </summary>
	static void BuildChallenge()
	{
		GameObject data = AddDataCollection();
		ChallengeManager manager = Create("ChallengeManager").AddComponent<ChallengeManager>();
		manager.levels = data.GetComponent<LevelDatabase>();
		manager.vehicles = data.GetComponent<VehicleDatabase>();
		manager.upgrades = data.GetComponent<UpgradeDatabase>();
	}
}
