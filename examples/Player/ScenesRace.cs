/*
 * Builds every race scene from prefabs made in code. BuildLevel fills the data collection with one
 * player car prefab for each vehicle, adds the race clips, the road pool, both traffic managers
 * and the score objects, and then calls the camera, HUD, achievement and overlay builders. Each
 * prefab helper adds components to a new object and returns what Host.Prefab gives back for it.
 * Small factories fill the settings structs that the managers take. achievementMessages is shared
 * by AddHud, which names the HUD message objects with its ids, and SetAchievement, which picks one
 * id for each achievement by type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHost;

public static partial class Scenes
{
	/// <summary>
	/// The HUD atlas; its bindings are Resources/Atlas Bindings/hud_atlas.png.txt.
	/// </summary>
	const string hudAtlas = "hud_atlas";

	/// <summary>
	/// A race scene; every level has the same plain one: a road of 100 m segments with a fuel
	/// station in the right lane every 500 m (a tank lasts 1000 m), same-way and oncoming traffic, the HUD, the game over, challenge
	/// and pause overlays, the camera system, the achievements and a player car per vehicle.
	/// </summary>
	static void BuildLevel(string scene)
	{
		// AddDataCollection leaves VehiclePrefabs empty. Here the prefab ids 0 and 1 get player
		// cars matching the truck and car entries of the vehicle database.
		GameObject data = AddDataCollection();
		data.GetComponent<VehiclePrefabs>().prefabs = new PrefabSet[] {
			Vehicle(0, PlayerCar("truck")),
			Vehicle(1, PlayerCar("car")),
		};
		AddRaceAudio();

		Game game = Create("Game", "Game", null).AddComponent<Game>();
		// Entry 0, the truck, becomes the game's default player prefab.
		game.defaultPlayerPrefab = data.GetComponent<VehiclePrefabs>().prefabs[0].prefab;
		Create("WorldMover").AddComponent<WorldMover>();

		GameObject road = Create("RoadManager", "RoadManager", null);
		SegmentPool pool = road.AddComponent<SegmentPool>();
		pool.startingSegmentPrefab = Segment("StartSegment", false);
		// There are twelve straights at weight 2 and twelve bends at weight 1. A bend ends 4 m
		// sideways and a straight ends 0 m sideways; the start segment has its own field.
		pool.segments = new SegmentType[] { Segments(Segment("Straight", false), 12, 2), Segments(Segment("Bend", false, 4f), 12, 1) };
		SpecialSegmentType stations = new SpecialSegmentType();
		// The one special type has two fuel station prefabs and comes every 500 m.
		stations.prefabs = new GameObject[] { Segment("FuelStationSegment", true), Segment("FuelStationSegment", true) };
		stations.meterInterval = 500;
		pool.specialSegments = new SpecialSegmentType[] { stations };
		RoadManager roadManager = road.AddComponent<RoadManager>();
		// Four segments at the player's quality, which overrides the default.
		roadManager.numSegments = 3;
		RoadManager.RoadManagerSettings medium = new RoadManager.RoadManagerSettings();
		medium.quality = QualityPreset.Medium;
		medium.numSegments = 4;
		roadManager.overrideSettings = new RoadManager.RoadManagerSettings[] { medium };

		// The traffic has 24 same-way cars from one prefab here and 6 oncoming cars from another
		// below.
		TrafficManager traffic = Create("TrafficManager", "TrafficManager", null).AddComponent<TrafficManager>();
		CarSpawnSet cars = new CarSpawnSet();
		cars.prefab = AiCar();
		cars.count = 24;
		traffic.spawnSets = new CarSpawnSet[] { cars };

		OpposingTrafficManager opposing = Create("OpposingTrafficManager", "OpposingTrafficManager", null).AddComponent<OpposingTrafficManager>();
		CarSpawnSet oncoming = new CarSpawnSet();
		oncoming.prefab = OncomingCar();
		oncoming.count = 6;
		opposing.cars = new CarSpawnSet[] { oncoming };

		// One car at a time, so each car the player passes is the front-most one.
		traffic.numberOfActiveCars = 1;

		// A short, slow wave of eight cars, passed in well under a minute.
		HeavyTraffic heavyTraffic = Create("HeavyTraffic", "HeavyTraffic", null).AddComponent<HeavyTraffic>();
		heavyTraffic.cars = 8;
		heavyTraffic.trafficSpeed = 20f;
		// The Desert starts its traffic beyond the spawn distance and sends a wave every 200 m whose
		// first car comes in 25 m short of a car that far ahead, which then leaves the road.
		if (scene == levelScenes[1]) {
			// levelScenes[1] is _Level_Desert, so the other three levels leave these three values
			// as the components have them.
			traffic.BeginSpawnDistance = 250f;
			heavyTraffic.meterInterval = 200f;
			heavyTraffic.distanceToOtherCars = -30f;
		}
		// The speed, score and coin objects are each tagged with their own names.
		Create("SpeedLevelControl", "SpeedLevelControl", null).AddComponent<SpeedLevelControl>();
		Create("Score", "Score", null).AddComponent<Score>();
		// Fifty coins every 100 m, so one race pays for an upgrade.
		CoinCounter coins = Create("Coins", "Coins", null).AddComponent<CoinCounter>();
		// At 50 coins every 100 m, a 1000 m race gives 500 coins. That buys the engine (500),
		// tires (400) or tank (300), but not the armour (600).
		coins.interval = 100f;
		coins.intervalCoins = 50;

		AddCameraSystem();
		AddHud();
		AddAchievements();
		AddOverlays();
		AddPopup();
	}

	/// <summary>
	/// Pairs a vehicle id with its player car prefab for VehiclePrefabs.
	/// </summary>
	static PrefabSet Vehicle(int id, GameObject prefab)
	{
		PrefabSet set = new PrefabSet();
		set.id = id;
		set.prefab = prefab;
		return set;
	}

	static SegmentType Segments(GameObject prefab, int count, int weight)
	{
		SegmentType type = new SegmentType();
		type.prefab = prefab;
		type.count = count;
		type.weight = weight;
		return type;
	}

	/// <summary>
	/// A road segment prefab 100 m along +z, bending sideways by bend metres; a fuel station holds a
	/// trigger over the right lane at its middle.
	/// </summary>
	static GameObject Segment(string name, bool fuelStation, float bend = 0f)
	{
		GameObject go = Create(name);
		CurveObject curve = go.AddComponent<CurveObject>();
		// The controls sit at a third and two thirds of the 100 m. The bend moves only the far
		// control and the end, so the segment leaves straight along +z; with bend 4f it ends 4 m
		// along x at z 100.
		curve.originControl = new Vector3(0f, 0f, 33f);
		curve.destinationControl = new Vector3(bend, 0f, 66f);
		curve.destination = new Vector3(bend, 0f, 100f);
		go.AddComponent<RoadSegment>();
		Create("Road", null, go.transform).AddComponent<MeshRenderer>();
		if (fuelStation) {
			GameObject station = Create("FuelStation", null, go.transform);
			// At z 50, half way along the segment, over the centre of the right lane.
			station.transform.position = new Vector3(RoadLanes.GetLaneCenterForLane(LanePosition.right), 0f, 50f);
			Collider trigger = station.AddComponent<Collider>();
			trigger.isTrigger = true;
			// The trigger is 2 m narrower than a lane, 4 m high and 4 m long.
			trigger.size = new Vector3(RoadLanes.laneWidth - 2f, 4f, 4f);
			FuelStation pickup = station.AddComponent<FuelStation>();
			pickup.sound_pickup = new string[] { "pickup_fuel" };
			pickup.disableAfterPickup = true;
		}
		// The pool and the station list hold what Host.Prefab returns, not the object built here.
		return Host.Prefab(go);
	}

	/// <summary>
	/// Adds a car's trigger box and the kinematic body that lets it meet other triggers.
	/// </summary>
	static void CarBody(GameObject go)
	{
		Collider box = go.AddComponent<Collider>();
		box.isTrigger = true;
		// The box is 2 m wide, 1.5 m high and 4.5 m long along z, the segments' forward axis.
		box.size = new Vector3(2f, 1.5f, 4.5f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		Create("Body", null, go.transform).AddComponent<MeshRenderer>();
	}

	static GameObject AiCar()
	{
		GameObject go = Create("TrafficCar");
		CarBody(go);
		// The overtake clip ids match entries in AddRaceAudio.
		CarRoadNavigation nav = go.AddComponent<CarRoadNavigation>();
		nav.sound_overtake = new string[] { "overtake_1", "overtake_2" };
		// Indicators holds one left and one right renderer as its children, and AIInput is handed
		// that component.
		TurnIndicators blinkers = Create("Indicators", null, go.transform).AddComponent<TurnIndicators>();
		blinkers.leftIndicators = new Renderer[] { Create("Left", null, blinkers.transform).AddComponent<MeshRenderer>() };
		blinkers.rightIndicators = new Renderer[] { Create("Right", null, blinkers.transform).AddComponent<MeshRenderer>() };
		go.AddComponent<AIInput>().blinkers = blinkers;
		go.AddComponent<AISpeedControl>();
		go.AddComponent<AiCarCollision>();
		// Traffic cars get the horn clip, while the player's CollisionSound gets an empty list.
		go.AddComponent<CollisionSound>().sound_horn = new string[] { "horn" };
		return Host.Prefab(go);
	}

	static GameObject OncomingCar()
	{
		// Unlike AiCar, it gets no CarBody, so it has no trigger box or rigidbody, and it takes
		// ConstantInput where traffic cars take AIInput.
		GameObject go = Create("OncomingCar");
		Create("Body", null, go.transform).AddComponent<MeshRenderer>();
		go.AddComponent<CarRoadNavigation>();
		go.AddComponent<ConstantInput>();
		go.AddComponent<AISpeedControl>();
		return Host.Prefab(go);
	}

	/// <summary>
	/// The player's car, with a spinner child, and a pit stop crew of two on either side.
	/// </summary>
	static GameObject PlayerCar(string vehicle)
	{
		// Tagged Player; BuildLevel makes one of these for each vehicle name.
		GameObject go = Create("Player_" + vehicle, "Player", null);
		CarBody(go);
		go.AddComponent<CarRoadNavigation>();
		go.AddComponent<PlayerInput>();
		go.AddComponent<PlayerSpeedControl>();
		go.AddComponent<Player>();
		go.AddComponent<PlayerCarCollision>();
		go.AddComponent<Fuel>();
		Boost boost = go.AddComponent<Boost>();
		// Boost gets no particle emitters, only its two sound ids.
		boost.boostEmitters = new ParticleEmitter[0];
		boost.sound_boost = "boost";
		boost.sound_boost_hold = "boost_hold";
		EngineSound engine = go.AddComponent<EngineSound>();
		engine.sound_engineLoop = "engine_loop";
		engine.sound_engineThrottle = "engine_throttle";
		Create("Spinner", null, go.transform).AddComponent<CarSpinner>();
		go.AddComponent<OverTakes>();
		go.AddComponent<CollisionSound>().sound_horn = new string[0];
		go.AddComponent<Speedometer>();

		// One crew prefab serves both members, which differ only by side and mirror.
		PitStop pitStop = go.AddComponent<PitStop>();
		GameObject crew = CrewMemberPrefab();
		// The left member is 2 m to the left and not mirrored; the right one is 2 m to the right
		// and mirrored.
		pitStop.crew = new PitStop.CrewMemberInfo[] { Crew(crew, go, -2f, false), Crew(crew, go, 2f, true) };
		return Host.Prefab(go);
	}

	static PitStop.CrewMemberInfo Crew(GameObject prefab, GameObject car, float side, bool mirror)
	{
		PitStop.CrewMemberInfo info = new PitStop.CrewMemberInfo();
		info.prefab = prefab;
		// Each member's target is a new child of the car, and assigning position sets its world
		// position to side metres along x.
		info.targetPosition = Create("CrewTarget", null, car.transform).transform;
		info.targetPosition.position = new Vector3(side, 0f, 0f);
		info.mirror = mirror;
		info.speed = 1f;
		return info;
	}

	static GameObject CrewMemberPrefab()
	{
		GameObject go = Create("CrewMember");
		go.AddComponent<AnimationProperties>();
		// Gives the crew member's Animation a 2-length "pitstop" state through the host.
		Host.AddAnimationState(go.AddComponent<Animation>(), "pitstop", 2f);
		CrewMember member = go.AddComponent<CrewMember>();
		// The member's sounds play at its own transform.
		member.soundPosition = go.transform;
		member.sound_walk = "crew_walk";
		member.sound_tool = new string[] { "crew_tool" };
		return Host.Prefab(go);
	}

	/// <summary>
	/// Every clip the race plays; the menu's interface clips come from _Init.
	/// </summary>
	static void AddRaceAudio()
	{
		// The first argument is the id the components name in their sound fields, such as
		// "pickup_fuel" on the fuel station or "horn" on traffic cars. The second is the asset,
		// whose prefix files it in a channel as Sound describes, and the third is the length
		// passed to Host.CreateClip.
		List<AudioElement> clips = new List<AudioElement> {
			Sound("music_ingame", "music_ingame", 60f),
			Sound("gameover", "sfx_gameover", 2f),
			Sound("countdown_count", "sfx_countdown_count", 0.5f),
			Sound("countdown_go", "sfx_countdown_go", 0.8f),
			Sound("engine_startGame", "sfx_engine_startGame", 1.5f),
			Sound("engine_start", "sfx_engine_start", 1f),
			Sound("engine_loop", "sfx_engine_loop", 2f),
			Sound("engine_throttle", "sfx_engine_throttle", 1.5f),
			Sound("boost", "sfx_boost", 1f),
			Sound("boost_hold", "sfx_boost_hold", 2f),
			Sound("tiresqueeck", "sfx_tiresqueeck", 0.5f),
			Sound("skid", "sfx_skid", 1f),
			Sound("fuel_warning", "sfx_fuel_warning", 1f),
			Sound("pickup_fuel", "sfx_pickup_fuel", 0.5f),
			Sound("score", "sfx_score", 0.3f),
			Sound("score_boost", "sfx_score_boost", 0.3f),
			Sound("speedup", "sfx_speedup", 2f),
			Sound("impact_1", "sfx_impact_1", 0.5f),
			Sound("impact_2", "sfx_impact_2", 0.5f),
			Sound("impact_3", "sfx_impact_3", 0.5f),
			Sound("horn", "sfx_horn", 0.5f),
			Sound("overtake_1", "sfx_overtake_1", 0.5f),
			Sound("overtake_2", "sfx_overtake_2", 0.5f),
			Sound("crew_walk", "sfx_crew_walk", 0.5f),
			Sound("crew_tool", "sfx_crew_tool", 0.5f),
			Sound("message", "int_message", 0.3f),
			Sound("achievement", "int_achievement", 0.5f),
			Sound("coin_added", "int_coin_added", 0.1f),
			Sound("play_again", "int_play_again", 0.5f),
			Sound("button_pause", "int_pause", 0.2f),
		};
		// This shares the ManagedAudio tag with the _Init audio object, which is kept across
		// loads, so a race holds two objects with that tag.
		Create("RaceAudio", "ManagedAudio", null).AddComponent<ManagedAudio>().audioClips = clips;
	}

	/// <summary>
	/// The camera system follows the player; the main camera, with the listener and the motion
	/// blur that boosting turns on, is its child.
	/// </summary>
	static void AddCameraSystem()
	{
		GameObject system = Create("CameraSystem", "CameraSystem", null);
		// As a child of the system, the main camera moves with it.
		GameObject main = Create("Main Camera", "MainCamera", system.transform);
		Camera camera = main.AddComponent<Camera>();
		main.AddComponent<AudioListener>();
		main.AddComponent<MotionBlur>();
		main.AddComponent<GlowEffect>();
		main.AddComponent<ColorCorrectionEffect>();
		QualityDependentPostProcessing postProcessing = main.AddComponent<QualityDependentPostProcessing>();
		// Only the Low preset has an override entry, and that entry is left at its default fields.
		QualityDependentPostProcessing.OverrideRenderSettings low = new QualityDependentPostProcessing.OverrideRenderSettings();
		low.quality = QualityPreset.Low;
		postProcessing.overrideSettings = new QualityDependentPostProcessing.OverrideRenderSettings[] { low };

		CameraFollowCar follow = system.AddComponent<CameraFollowCar>();
		follow.overrideSettings = new CameraFollowCar.CameraSetting[0];
		BoostShaker boostShaker = system.AddComponent<BoostShaker>();
		CameraShaker shaker = system.AddComponent<CameraShaker>();
		// CameraControl is given the camera, CameraFollowCar as its main script and the two
		// shakers as its default additive scripts.
		CameraControl control = system.AddComponent<CameraControl>();
		control.affectedCamera = camera;
		control.mainScript = follow;
		control.defaultAdditiveScripts = new AdditiveCameraScript[] { boostShaker, shaker };
	}

	/// <summary>
	/// The HUD: digits from a 4x4 sheet (0-9, 15 blank), bars, dial, lives and images from the
	/// atlas; message images start hidden.
	/// </summary>
	static void AddHud()
	{
		GameObject go = Create("HUD", "HUD", null);
		// The HUD camera, whose layer places the HUD's quads every frame.
		GameObject hudCamera = Create("HUD Camera", null, null);
		HUDIconLayer layer = hudCamera.AddComponent<HUDIconLayer>();
		layer.HUDCamera = hudCamera.AddComponent<Camera>();
		layer.HUDTransform = hudCamera.transform;
		// One atlas texture serves the bars, dial, cover, messages and lives. The digits sheet
		// serves both numbers, the countdown, the go message and the floaters.
		Texture2D atlas = Placeholder(hudAtlas);
		Texture2D digits = Placeholder("hud_digits");

		// Score shows seven digits and digital speed three, each on its own 2D element.
		List<HUD.NumberElement> numbers = new List<HUD.NumberElement> {
			HudNumber(go, "score", "HUD_SCORE", 7, digits),
			HudNumber(go, "speed_digital", "HUD_SPEED_DIGITAL", 3, digits),
		};

		// The element_ values name 2D layout elements, and the binding_ values name entries in the
		// atlas bindings.
		HUDBar fuelBar = Create("FuelBar", null, go.transform).AddComponent<HUDBar>();
		fuelBar.element_background = "HUD_FUEL_BACKGROUND";
		fuelBar.element_bar = "HUD_FUEL_BAR";
		fuelBar.atlas = atlas;
		fuelBar.binding_background = "fuel_background";
		fuelBar.binding_bar = "fuel_bar";
		HUD.BarElement bar = new HUD.BarElement();
		bar.bar = fuelBar;
		bar.id = "fuel_bar";

		HUDDial speedDial = Create("SpeedDial", null, go.transform).AddComponent<HUDDial>();
		speedDial.element_background = "HUD_SPEED_DIAL";
		speedDial.element_needle = "HUD_SPEED_NEEDLE";
		speedDial.atlas = atlas;
		speedDial.binding_background = "dial_background";
		speedDial.binding_needle = "dial_needle";
		HUD.DialElement dial = new HUD.DialElement();
		dial.dail = speedDial;
		dial.id = "speed_analog";

		HUD.ImageElement cover = new HUD.ImageElement();
		// The fuel cover starts fully shown at alpha 1, unlike every message, which starts at 0.
		cover.image = HudImage(go, "FuelCover", "HUD_FUEL_COVER", atlas, "fuel_cover", 1f);
		cover.id = "fuel_gauge_cover";

		CountDownMessage countDown = Create("Start", null, go.transform).AddComponent<CountDownMessage>();
		countDown.atlas = atlas;
		countDown.fontSheet = digits;
		// A 4 by 4 grid of cells, the same one HudNumber and the floater pool use for this sheet.
		countDown.horCount = 4;
		countDown.verCount = 4;
		countDown.element_number = "HUD_COUNTDOWN";
		GoMessage goMessage = Create("StartGo", null, go.transform).AddComponent<GoMessage>();
		goMessage.atlas = atlas;
		goMessage.binding_go = "message_go";
		goMessage.fontSheet = digits;
		goMessage.element_go = "HUD_GO";

		List<HUD.MessageElement> messages = new List<HUD.MessageElement> {
			Message("start", countDown),
			Message("start_go", goMessage),
		};
		// These messages share HUD_MESSAGE and the fuel ones HUD_MESSAGE_LOW. ImageMessage binds
		// each to "message_" plus its id, so "speedup" uses "message_speedup".
		foreach (string id in new string[] { "boost_help", "speedup", "heavytraffic", "heavytraffic_cleared" }) {
			messages.Add(Message(id, ImageMessage(go, id, "HUD_MESSAGE", atlas)));
		}
		foreach (string id in new string[] { "fuel_low", "fuel_empty", "fuel_closecall", "fuel_refil" }) {
			messages.Add(Message(id, ImageMessage(go, id, "HUD_MESSAGE_LOW", atlas)));
		}
		// These ids also come back from SetAchievement by type, so each achievement finds its own
		// message here.
		foreach (string id in achievementMessages) {
			AchievementMessage message = Create(id, null, go.transform).AddComponent<AchievementMessage>();
			message.startLocalAlpha = 0f;
			message.sound_activate = "achievement";
			message.lineOne = Placeholder(id + "_line_1");
			message.lineTwo = Placeholder(id + "_line_2");
			message.elem_lineOne = "HUD_ACHIEVEMENT_LINE_1";
			message.elem_lineTwo = "HUD_ACHIEVEMENT_LINE_2";
			messages.Add(Message(id, message));
		}

		GameObject floaterObject = Create("ScoreFloater", null, go.transform);
		HUDNumberPool floaterPool = floaterObject.AddComponent<HUDNumberPool>();
		floaterPool.element = "HUD_SCORE_FLOATER";
		floaterPool.fontSheet = digits;
		floaterPool.horCount = 4;
		floaterPool.verCount = 4;
		floaterPool.count = 4;
		HUD.FloaterElement floater = new HUD.FloaterElement();
		floater.floater = floaterObject.AddComponent<ScoreFloater>();
		floater.id = "score_floater";

		Lives lives = Create("Lives", null, go.transform).AddComponent<Lives>();
		lives.element = "HUD_LIVES";
		lives.atlas = atlas;
		lives.atlasBinding = "life";

		// The HUD's only button. All three of its icons are the same placeholder, and Escape
		// toggles it as well as a click does.
		PauseButton pause = Create("PauseButton", null, go.transform).AddComponent<PauseButton>();
		pause.element2D = "HUD_PAUSE";
		pause.clickSound = "button_pause";
		pause.icon = Placeholder("hud_pause");
		pause.mouseOverIcon = pause.icon;
		pause.disabledIcon = pause.icon;
		pause.toggleWithKey = new KeyCode[] { KeyCode.Escape };

		// HUD is added only once its parts exist, and each part goes into its array under an id;
		// lives is set directly.
		HUD hud = go.AddComponent<HUD>();
		hud.numbers = numbers.ToArray();
		hud.bars = new HUD.BarElement[] { bar };
		hud.dials = new HUD.DialElement[] { dial };
		hud.images = new HUD.ImageElement[] { cover };
		hud.messages = messages.ToArray();
		hud.floaters = new HUD.FloaterElement[] { floater };
		hud.buttons = new HUDIconButton[] { pause };
		hud.lives = lives;
	}

	static HUD.NumberElement HudNumber(GameObject hud, string id, string element, int digits, Texture2D sheet)
	{
		HUDNumber number = Create(id, null, hud.transform).AddComponent<HUDNumber>();
		number.fontSheet = sheet;
		number.horCount = 4;
		number.verCount = 4;
		number.hideAccces = true;
		// Right-aligned, with an empty centerToElem.
		number.align = HUDIcon.Align.right;
		number.centerToElem = string.Empty;
		// One rectangle setting per digit, all on the same element, each taking column i; score's
		// seven digits use columns 0 to 6.
		number.elements = new HUDIcon.RectangleSettings[digits];
		for (int i = 0; i < digits; i++) {
			number.elements[i] = new HUDIcon.RectangleSettings();
			number.elements[i].element2DName = element;
			number.elements[i].getColumn = true;
			number.elements[i].column = i;
		}
		HUD.NumberElement entry = new HUD.NumberElement();
		entry.number = number;
		entry.id = id;
		return entry;
	}

	static HUDImage HudImage(GameObject hud, string name, string element, Texture2D atlas, string binding, float alpha)
	{
		HUDImage image = Create(name, null, hud.transform).AddComponent<HUDImage>();
		image.atlas = atlas;
		image.atlasBinding = binding;
		image.startLocalAlpha = alpha;
		image.locationSettings = new HUDIcon.RectangleSettings();
		image.locationSettings.element2DName = element;
		return image;
	}

	static HUDImageMessage ImageMessage(GameObject hud, string id, string element, Texture2D atlas)
	{
		HUDImageMessage message = Create(id, null, hud.transform).AddComponent<HUDImageMessage>();
		// Starts hidden and names the "message" clip as its activation sound.
		message.startLocalAlpha = 0f;
		message.sound_activate = "message";
		message.atlas = atlas;
		message.atlasBinding = "message_" + id;
		message.locationSettings = new HUDIcon.RectangleSettings();
		message.locationSettings.element2DName = element;
		return message;
	}

	static HUD.MessageElement Message(string id, HUDMessage message)
	{
		HUD.MessageElement entry = new HUD.MessageElement();
		entry.message = message;
		entry.id = id;
		return entry;
	}

	/// <summary>
	/// The HUD message ids of the achievements, one of each kind.
	/// </summary>
	static readonly string[] achievementMessages = { "ach_passing", "ach_boosting", "ach_collision", "ach_fuel", "ach_offroad" };

	/// <summary>
	/// One achievement of each kind on the object tagged Achievements: 10 overtakes, 5 s of boost,
	/// 3 crashes into cars, a refuel, and 60 s without touching the road's edge.
	/// </summary>
	static void AddAchievements()
	{
		GameObject go = Create("Achievements", "Achievements", null);

		OvertakingAchievement passing = go.AddComponent<OvertakingAchievement>();
		// SetAchievement takes type, id and reward. The ids run 0 to 4 in this order, and the
		// rewards are 2, 1, 1, 2 and 3.
		SetAchievement(passing, Achievement.Type.passing, 0, 2);
		passing.threshold = 10;

		BoostingAchievement boosting = go.AddComponent<BoostingAchievement>();
		SetAchievement(boosting, Achievement.Type.boosting, 1, 1);
		boosting.threshold = 5f;

		CollisionAchievement collision = go.AddComponent<CollisionAchievement>();
		SetAchievement(collision, Achievement.Type.collision, 2, 1);
		collision.threshold = 3;
		collision.collisionTypes = new RaceEvents.CollisionType[] { RaceEvents.CollisionType.OPPONENT_VEHICLE };

		// A second CollisionAchievement, set apart from the car one by its type and its
		// FUEL_PICKUP collision type; a threshold of 1 means one pickup meets it.
		CollisionAchievement fuel = go.AddComponent<CollisionAchievement>();
		SetAchievement(fuel, Achievement.Type.fuel, 3, 2);
		fuel.threshold = 1;
		fuel.collisionTypes = new RaceEvents.CollisionType[] { RaceEvents.CollisionType.FUEL_PICKUP };

		CleanAchievement clean = go.AddComponent<CleanAchievement>();
		SetAchievement(clean, Achievement.Type.offroad, 4, 3);
		clean.threshold = 60;
		clean.collisionTypes = new RaceEvents.CollisionType[] { RaceEvents.CollisionType.ENVIRONMENT };

		// The counter and the listener are separate objects, and only the counter is tagged.
		Create("AchievementCounter", "AchievementCounter", null).AddComponent<AchievementCounter>();
		Create("AchievementListener").AddComponent<AchievementListener>();
	}

	static void SetAchievement(Achievement achievement, Achievement.Type type, int id, int reward)
	{
		achievement.type = type;
		achievement.id = id;
		// Indexes achievementMessages by the type's numeric value, so the array's order has to
		// follow Achievement.Type: value 4 gets "ach_offroad", and a value past 4 throws.
		achievement.messageID = achievementMessages[(int)type];
		// The icon name uses the enum's name, e.g. "achievement_icon_passing".
		achievement.icon = Placeholder("achievement_icon_" + type);
		achievement.reward = reward;
	}

	/// <summary>
	/// The game over overlay with its challenge screen overlay, and the pause overlay with help.
	/// </summary>
	static void AddOverlays()
	{
		GameObject gameOver = Create("GameOverOverlay", "GameOver", null);
		GameOverScreen screen = gameOver.AddComponent<GameOverScreen>();
		screen.guiDepth = 5;
		screen.coinIcon = Placeholder("coin_icon");
		screen.facebookIcon = Placeholder("facebook_icon");
		screen.lockedAchievementIcon = Placeholder("cup_locked");
		screen.unlockedAchievementIcon = Placeholder("cup_unlocked");
		screen.newAchievementBanner = Placeholder("cup_new");
		screen.sound_coinAdded = "coin_added";
		screen.sound_playAgain = "play_again";
		GameOverlay gameOverOverlay = gameOver.AddComponent<GameOverlay>();
		gameOverOverlay.guiScreens = new GameOverlay.GuiScreenFader[] { Fader(screen) };
		// The screen and its overlay each hold the other, as the game over and challenge screens
		// do below.
		screen.overlay = gameOverOverlay;

		GameObject challenge = Create("ChallengeOverlay");
		ChallengeScreen challengeScreen = challenge.AddComponent<ChallengeScreen>();
		// Unchecked until first shown, so its Start loads the friends after the login that the
		// game over screen's challenge button asks for.
		challengeScreen.enabled = false;
		challengeScreen.guiDepth = 5;
		challengeScreen.gameoverScreen = screen;
		challengeScreen.searchIcon = Placeholder("search_icon");
		GameOverlay challengeOverlay = challenge.AddComponent<GameOverlay>();
		challengeOverlay.guiScreens = new GameOverlay.GuiScreenFader[] { Fader(challengeScreen) };
		// The game over screen's challengeScreen field holds the challenge GameOverlay, not the
		// ChallengeScreen component.
		screen.challengeScreen = challengeOverlay;

		GameObject pause = Create("PauseOverlay", "Pause", null);
		PauseScreen pauseScreen = pause.AddComponent<PauseScreen>();
		pauseScreen.guiDepth = 5;
		// The help screen sits on the pause object itself at guiDepth 4, one below the pause
		// screen's 5, and each screen holds the other.
		PauseHelpScreen help = pause.AddComponent<PauseHelpScreen>();
		help.guiDepth = 4;
		help.pauseScreen = pauseScreen;
		help.backgroundImage = Placeholder("help_background");
		help.mobile_steerIcon = Placeholder("help_mobile_steer");
		help.mobile_boostIcon = Placeholder("help_mobile_boost");
		help.web_steerIcon = Placeholder("help_web_steer");
		help.web_boostIcon = Placeholder("help_web_boost");
		pauseScreen.helpScreen = help;
		// Each overlay fades its single screen over 0.3 s, set in Fader.
		pause.AddComponent<GameOverlay>().guiScreens = new GameOverlay.GuiScreenFader[] { Fader(pauseScreen) };
	}

	static GameOverlay.GuiScreenFader Fader(GuiScreen screen)
	{
		GameOverlay.GuiScreenFader fader = new GameOverlay.GuiScreenFader();
		fader.guiScreen = screen;
		fader.fadeDuration = 0.3f;
		return fader;
	}
}
