using System;
using System.Collections.Generic;
using UnityEngine;
using UnityHost;
using Xunit;
using static PlayerHost;

/// <summary>
/// The race jobs, played as a user does: steering and boost held, the HUD and overlay buttons
/// clicked, game state read where the screen does not show it.
/// </summary>
public class RaceJobTests
{
	static Game game { get { return Utils.GetComponentWithTag<Game>(); } }
	static CarRoadNavigation car { get { return game.playerCar; } }
	static Player player { get { return game.playerCar.GetComponent<Player>(); } }

	/// <summary>
	/// Boots, chooses the first vehicle and that level from the menu and waits until the race's
	/// countdown has ended.
	/// </summary>
	static Game StartRace(string prefs, int level = 0)
	{
		BootToMenu(prefs);
		Click("Play");
		Assert.True(WaitFor(() => Application.loadedLevelName == "_SelectionScreen" && Button("Select track") != null, 5f));
		Click("Select track");
		Assert.True(WaitFor(() => Button("Play") != null && Shows("City"), 3f));
		Host.RunFor(1f);
		for (int i = 0; i < level; i++) {
			Click(Master2D.Rectangle("SELECTION_LEVEL_BAR_RIGHT"));
			Host.Step(2);
		}
		Click("Play");
		// The road is built with the segment count of the player's quality.
		RoadManager road = null;
		Assert.True(WaitFor(() => (road = Utils.GetComponentWithTag<RoadManager>()) != null && road.segments.Count > 0, 10f));
		Assert.Equal(4, road.segments.Count);
		Assert.True(WaitFor(() => Application.loadedLevelName == Scenes.levelScenes[level] && game != null && game.initialized, 10f));
		Assert.False(game.playing);
		Assert.True(WaitFor(() => game.playing, 6f));
		return game;
	}

	/// <summary>
	/// Holds the steering until the car is near the middle of that lane, then lets go.
	/// </summary>
	static void SteerTo(LanePosition lane)
	{
		float middle = RoadLanes.GetLaneCenterForLane(lane);
		Host.SetAxis("Steering", middle > car.laneOffset ? 1f : -1f);
		Assert.True(WaitFor(() => Mathf.Abs(car.laneOffset - middle) < 1f, 4f));
		Host.SetAxis("Steering", 0f);
		Host.RunFor(0.5f);
	}

	/// <summary>
	/// Holds the steering to the right until the car hits the road's edge.
	/// </summary>
	static void HitTheEdge()
	{
		int lives = player.lives;
		Host.SetAxis("Steering", 1f);
		Assert.True(WaitFor(() => player.lives < lives, 5f));
		Host.SetAxis("Steering", 0f);
	}

	static void ClickHud(string element)
	{
		Click(Master2D.Rectangle(element));
	}

	/// <summary>
	/// Whether the typed command `hud` prints this element (e.g. "message speedup") as shown.
	/// </summary>
	static bool HudShows(string element)
	{
		System.IO.StringWriter output = new System.IO.StringWriter();
		Program.Execute("hud", output);
		foreach (string line in output.ToString().Split('\n')) {
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 4 && words[0] + " " + words[1] == element) {
				return float.Parse(words[words.Length - 1].TrimEnd(')', '\r'), System.Globalization.CultureInfo.InvariantCulture) > 0f;
			}
		}
		return false;
	}

	static readonly LanePosition[] lanesByPreference = { LanePosition.right, LanePosition.center, LanePosition.left };

	static bool LaneFree(TrafficManager traffic, LanePosition lane)
	{
		return traffic.GetNextCarInLane(car, lane, 70f) == null && traffic.GetPreviousCarInLane(car, lane, 10f) == null;
	}

	/// <summary>
	/// Drives as a player does until the condition holds: keeps to the right lane, where the
	/// stations are, and steers into a free lane when a car is ahead.
	/// </summary>
	static bool Drive(Func<bool> until, float seconds)
	{
		TrafficManager traffic = Utils.GetComponentWithTag<TrafficManager>();
		LanePosition target = car.currentLane;
		bool done = WaitFor(() => {
			if (until()) {
				return true;
			}
			if (!LaneFree(traffic, target) || (target != LanePosition.right && LaneFree(traffic, LanePosition.right))) {
				target = Array.Find(lanesByPreference, lane => LaneFree(traffic, lane));
				if (target == LanePosition.left && !LaneFree(traffic, LanePosition.left)) {
					target = car.currentLane;
				}
			}
			float offset = RoadLanes.GetLaneCenterForLane(target) - car.laneOffset;
			Host.SetAxis("Steering", Mathf.Abs(offset) < 0.5f ? 0f : Mathf.Sign(offset));
			return false;
		}, seconds);
		Host.SetAxis("Steering", 0f);
		return done;
	}

	[Fact]
	public void ARaceStartsAfterTheCountdownAndThePlayerChangesLanes()
	{
		StartRace(NewPrefsFile());
		Assert.Equal(LanePosition.center, car.currentLane);
		Assert.Equal(3, player.lives);
		Host.RunFor(1f);
		Assert.True(car.roadSpeed > 0f);

		SteerTo(LanePosition.right);
		Assert.True(car.laneOffset > 0f);
		SteerTo(LanePosition.left);
		Assert.True(car.laneOffset < 0f);
		Assert.Equal(3, player.lives);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BoostRaisesTheSpeedAndIsRefusedForAWhileAfterAHit()
	{
		StartRace(NewPrefsFile());
		Host.RunFor(8f);
		float cruising = car.roadSpeed;
		Host.SetButton("Boost", true);
		Host.RunFor(1.5f);
		Assert.True(car.boost.input);
		Assert.True(car.roadSpeed > cruising + 10f);
		Host.SetButton("Boost", false);
		Host.RunFor(2f);
		Assert.False(car.boost.input);

		HitTheEdge();
		Host.SetButton("Boost", true);
		Host.RunFor(1f);
		Assert.False(car.boost.input);
		Host.RunFor(2.5f);
		Assert.True(car.boost.input);
		Host.SetButton("Boost", false);
	}

	[Fact]
	public void FuelDrainsAStationRefuelsAndAnEmptyTankEndsTheRace()
	{
		StartRace(NewPrefsFile());
		SteerTo(LanePosition.right);
		// The first station stands in the right lane about 535 m on.
		Assert.True(WaitFor(() => car.distanceTravelled > 400f, 30f));
		float before = car.fuel.amount;
		Assert.True(before < 70f);
		Assert.True(WaitFor(() => car.fuel.amount > before + 20f, 10f));
		Assert.Equal(100f, car.fuel.amount, 0.5f);
		// Entering the station again in its cooldown, the car's collider off and on, pays nothing.
		Score score = Utils.GetComponentWithTag<Score>();
		int points = score.score;
		car.collider.enabled = false;
		Host.Step(1);
		car.collider.enabled = true;
		Host.Step(1);
		Assert.True(score.score < points + score.pointsForRefuel);

		// In the centre lane the next stations are passed by.
		SteerTo(LanePosition.center);
		Assert.True(WaitFor(() => car.fuel.tankEmpty, 40f));
		Assert.False(game.gameover);
		Assert.True(WaitFor(() => game.gameover, 10f));
		Assert.True(player.alive);
	}

	[Fact]
	public void HitsTakeLivesAndTheLastOneEndsTheRace()
	{
		StartRace(NewPrefsFile());
		HitTheEdge();
		Assert.Equal(2, player.lives);
		// A hit within the three seconds of flashing after one costs nothing.
		Host.RunFor(1f);
		HitTheEdgeWhileInvulnerable();
		Host.RunFor(2.5f);
		HitTheEdge();
		Assert.Equal(1, player.lives);
		Assert.False(game.gameover);
		Host.RunFor(3.5f);
		HitTheEdge();
		Assert.Equal(0, player.lives);
		Assert.True(game.gameover);
		Assert.True(WaitFor(() => Shows("Play again"), 6f));
	}

	static void HitTheEdgeWhileInvulnerable()
	{
		Host.SetAxis("Steering", 1f);
		Host.RunFor(0.6f);
		Host.SetAxis("Steering", -1f);
		Host.RunFor(0.3f);
		Host.SetAxis("Steering", 0f);
		Assert.Equal(2, player.lives);
	}

	[Fact]
	public void PauseResumeRestartAndQuitToTheMainMenu()
	{
		StartRace(NewPrefsFile());
		Host.RunFor(3f);
		ClickHud("HUD_PAUSE");
		Assert.True(WaitFor(() => Shows("Paused"), 2f));
		Assert.True(game.paused);
		Assert.Equal(0f, Time.timeScale);
		float distance = car.distanceTravelled;
		Host.Step(30);
		Assert.Equal(distance, car.distanceTravelled);

		Click("Resume");
		Assert.True(WaitFor(() => !game.paused && Time.timeScale == 1f, 2f));
		Host.RunFor(1f);
		Assert.True(car.distanceTravelled > distance);

		ClickHud("HUD_PAUSE");
		Assert.True(WaitFor(() => Button("Restart") != null, 2f));
		Click("Restart");
		Assert.True(WaitFor(() => Shows("Restart this race? Your score will be lost.") && Button("OK") != null, 2f));
		Click("OK");
		Assert.True(WaitFor(() => !game.paused && !game.playing, 3f));
		// No speed level fires while the race is stopped for the restart.
		Assert.True(WaitFor(() => game.playing || HudShows("message speedup"), 8f));
		Assert.True(game.playing && !HudShows("message speedup"));
		Assert.True(car.distanceTravelled < 50f);

		ClickHud("HUD_PAUSE");
		Assert.True(WaitFor(() => Button("Main menu") != null, 2f));
		Click("Main menu");
		Assert.True(WaitFor(() => Application.loadedLevelName == "_MainMenu" && Button("Play") != null, 5f));
		Assert.Empty(Host.Exceptions);
		// The race's objects take their race event handlers with them.
		Delegate handlers = (Delegate)typeof(RaceEvents).GetField("onGeneralEvent", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.DoesNotContain(handlers.GetInvocationList(), h => h.Target is UnityEngine.Object o && o == null);
	}

	[Fact]
	public void GameOverShowsScoreAndCoinsPaysThemUnlocksTheNextLevelAndPlayAgainRunsThePitStop()
	{
		StartRace(NewPrefsFile(), 2);
		// Driven dry in the centre lane: about 1000 m, fifty coins every 100 m.
		Assert.True(WaitFor(() => game.gameover, 60f));
		Assert.True(WaitFor(() => Shows("Play again"), 6f));
		Score score = Utils.GetComponentWithTag<Score>();
		Assert.True(score.score > 1000);
		Assert.True(Shows(score.score.ToString(Globals.numberFormat)));
		Assert.True(Shows("Challenge a friend") && Shows("+0"));
		int coins = Utils.GetComponentWithTag<CoinCounter>("Coins").coinsEarned;
		Assert.True(coins >= 400);
		Assert.Equal(coins, Profile.activeProfile.GetCoins());
		Assert.True(Profile.activeProfile.HasLevel(3));

		Click("Play again");
		Assert.True(WaitFor(() => UnityEngine.Object.FindObjectOfType(typeof(CrewMember)) != null, 5f));
		Assert.False(game.playing);
		Assert.Equal(3, player.lives);
		Assert.Equal(100f, car.fuel.amount);
		Assert.True(car.distanceTravelled < 1f);
		// The crew go once their pit stop animation has run.
		Assert.True(WaitFor(() => UnityEngine.Object.FindObjectOfType(typeof(CrewMember)) == null, 5f));
		Assert.True(WaitFor(() => game.playing, 2f));
		Host.RunFor(2f);
		Assert.True(car.distanceTravelled > 1f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SpeedLevelsRiseWithDistance()
	{
		StartRace(NewPrefsFile());
		SpeedLevelControl levels = Utils.GetComponentWithTag<SpeedLevelControl>();
		float start = car.speedControl.desiredSpeed;
		// In the right lane the stations keep the tank from running dry.
		SteerTo(LanePosition.right);
		Assert.True(WaitFor(() => car.distanceTravelled > 900f, 40f));
		Assert.Equal(0, levels.currentSpeedLevel);
		Assert.True(WaitFor(() => levels.currentSpeedLevel == 1, 10f));
		Assert.Equal(Speedometer.MphToMps(game.playerStartSpeed + levels.speedIncrement), car.speedControl.desiredSpeed, 0.01f);
		Assert.True(car.speedControl.desiredSpeed > start);
		Assert.False(game.gameover);
	}

	[Fact]
	public void OvertakingScoresAlsoForTheFrontMostCar()
	{
		StartRace(NewPrefsFile());
		Score score = Utils.GetComponentWithTag<Score>();
		TrafficManager traffic = Utils.GetComponentWithTag<TrafficManager>();
		int before = 0, overtakes = 0;
		bool frontMost = false;
		RaceEvents.OvertakeHandler counter = (vehicle, time) => {
			overtakes++;
			frontMost |= car.rank == traffic.carsOnRoad.Count - 1;
		};
		RaceEvents.onVehicleOvertaken += counter;
		try {
			Assert.True(Drive(() => { before = score.score; return overtakes == 0 && car.rank < traffic.carsOnRoad.Count - 1 && traffic.GetNextCar(car).totalProgress - car.totalProgress < 0.05f; }, 60f));
			Assert.True(Drive(() => overtakes > 0, 5f));
			Assert.True(frontMost);
			Assert.True(score.score >= before + score.pointsForOverTake);
			// The points float up over the road.
			HUD hud = Utils.GetComponentWithTag<HUD>();
			Assert.True(WaitFor(() => Array.Exists(hud.floaters[0].floater.GetComponentsInChildren<HUDNumber>(), n => n.number == score.pointsForOverTake && n.alpha > 0f), 1f));
		}
		finally {
			RaceEvents.onVehicleOvertaken -= counter;
		}
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AHeavyTrafficWaveComesAndClears()
	{
		StartRace(NewPrefsFile());
		HeavyTraffic heavyTraffic = Utils.GetComponentWithTag<HeavyTraffic>();
		Score score = Utils.GetComponentWithTag<Score>();
		Assert.True(Drive(() => heavyTraffic.heavyTrafficActive, 60f));
		Assert.True(car.distanceTravelled >= heavyTraffic.meterInterval);
		Assert.True(Drive(() => HudShows("message heavytraffic"), 20f));
		int before = score.score;
		Assert.True(Drive(() => !heavyTraffic.heavyTrafficActive, 60f));
		Assert.False(game.gameover);
		Assert.True(Drive(() => score.score >= before + score.pointsForClearingTraffic && HudShows("message heavytraffic_cleared"), 2f));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AHeavyTrafficWaveTakesOffTheRoadACarAheadOfItsFirstCar()
	{
		// On the Desert the first car starts 250 m on and the waves' first cars come in short of it.
		StartRace(NewPrefsFile(), 1);
		HeavyTraffic heavyTraffic = Utils.GetComponentWithTag<HeavyTraffic>();
		TrafficManager traffic = Utils.GetComponentWithTag<TrafficManager>();
		CarRoadNavigation ahead = null;
		float distance = 0f;
		Assert.True(Drive(() => {
			if (heavyTraffic.heavyTrafficActive) {
				return true;
			}
			ahead = traffic.carsOnRoad[traffic.carsOnRoad.Count - 1];
			distance = Vector3.Distance(ahead.position, car.position);
			return false;
		}, 20f));
		// The car furthest ahead, beyond where the wave's first car came in, has left the road.
		Assert.True(distance > traffic.spawnDistanceFromPlayer);
		Assert.Contains(ahead, traffic.carsInPool);
		Assert.True(Drive(() => HudShows("message heavytraffic"), 30f));
		Assert.False(game.gameover);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnAchievementUnlocksPaysOnceAndShowsInTheCupsView()
	{
		StartRace(NewPrefsFile());
		Achievement fuel = Array.Find(GameObject.FindWithTag("Achievements").GetComponents<Achievement>(), a => a.type == Achievement.Type.fuel);
		Assert.False(fuel.unlocked);
		// The first refuel unlocks the fuel achievement and pays its reward.
		Assert.True(Drive(() => fuel.unlocked, 40f));
		Assert.Equal(fuel.reward, Profile.activeProfile.GetCoins());
		Assert.True(Profile.activeProfile.HasAchievement(fuel.id));
		float refuelled = car.distanceTravelled;
		Assert.True(Drive(() => car.distanceTravelled > refuelled + 600f, 30f));
		Assert.Equal(fuel.reward, Profile.activeProfile.GetCoins());

		CrashOut();
		Click("View achievements");
		Assert.True(WaitFor(() => Shows("Achievements") && Shows("+" + fuel.reward), 4f));
		Assert.True(WaitFor(() => Host.DrawList.Exists(e => e.texture == "cup_new"), 4f));
		Assert.Single(Host.DrawList.FindAll(e => e.texture == "cup_unlocked"));
		Click("Back");
		Assert.True(WaitFor(() => Shows("Play again"), 2f));
	}

	[Fact]
	public void PostScoreSavesOnTheServerAndPostsToTheFeed()
	{
		StartRace(NewPrefsFile());
		CrashOut();
		int points = Utils.GetComponentWithTag<Score>().score;
		Click("Post score");
		Assert.True(WaitFor(() => Shows("Your score has been posted!"), 5f));
		Assert.Contains(Host.LogLines, l => l.Contains("[Facebook] Post on the wall of 100001") && l.Contains(points.ToString(Globals.numberFormat) + " points"));
		Click("Close");
		Assert.True(WaitFor(() => Button("Play again") != null && !Shows("Post score"), 2f));

		// The score stands on the server's board of that level and vehicle.
		HighscoreRequest board = new HighscoreRequest(LevelSelection.selectedLevel.id, VehicleSelection.selectedVehicle.id, -1, 100);
		board.Start();
		Assert.True(WaitFor(() => board.finished, 3f));
		Assert.Contains(board.result, e => e.player.id == "100001" && e.score == points);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ChallengeAFriendFromTheGameOverScreen()
	{
		StartRace(NewPrefsFile());
		CrashOut();
		Click("Challenge a friend");
		// The first page of friends, drawn by first name in the order of their names, once the game
		// over screen has faded out.
		Assert.True(WaitFor(() => Shows("Bea") && Shows("Jade") && !Shows("Kurt") && !Shows("Play again"), 5f));
		// Signed in, the Facebook user's own profile counts.
		int coins = Profile.activeProfile.GetCoins();
		Click("Bea");
		Click("Challenge");
		Assert.True(WaitFor(() => Shows("Your challenge has been sent!"), 5f));
		Assert.Contains(Host.LogLines, l => l.Contains("[Facebook] Post on the wall of 100002") && l.Contains("?challenge="));
		Click("Close");
		Assert.True(WaitFor(() => Button("Play again") != null && Shows("+3"), 3f));
		// The race behind waits for the game over screen.
		Assert.True(game.gameover);
		Assert.Equal(coins + ChallengeScreen.COINS_PER_CHALLENGE, Profile.activeProfile.GetCoins());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AChallengeParameterLoadsThatChallengeAndItsResultPostsToTheChallengersWall()
	{
		string prefs = NewPrefsFile();
		BootToMenu(prefs);
		Click("Log in");
		Assert.True(WaitFor(() => Shows("Log out"), 5f));
		// Bea, with tires and the fuel tank, challenges the user to beat her score on the City with
		// the truck.
		SaveProfileRequest bea = new SaveProfileRequest(new ProfileData(0, new[] { 0, 1, 2 }, new[] { 0, 1 }, new[] { 1, 3 }, new int[0], new int[0]), "100002");
		bea.Start();
		Assert.True(WaitFor(() => bea.finished, 3f));
		SetChallengeRequest challenge = new SetChallengeRequest("100002", "100001", 100000, 0, 0);
		challenge.Start();
		Assert.True(WaitFor(() => challenge.finished && challenge.result != null, 3f));

		// Her post's link starts the game with the challenge; the session kept since the login
		// signs the user in.
		Boot(prefs, "challenge=" + challenge.result);
		Assert.True(WaitFor(() => Application.loadedLevelName == Scenes.levelScenes[0] && game != null && game.playing, 15f));
		Assert.Equal(100000, ChallengeManager.activeChallenge.score);
		// The race runs with her upgrades, not the user's.
		Assert.Equal(new[] { 1, 3 }, VehicleSelection.selectedUpgrades.ConvertAll(u => u.id));
		HitTheEdge();
		Host.RunFor(3.5f);
		HitTheEdge();
		Host.RunFor(3.5f);
		HitTheEdge();
		Assert.True(WaitFor(() => Shows("Your challenge result has been posted!") && Shows("Challenge lost"), 8f));
		Assert.Contains(Host.LogLines, l => l.Contains("[Facebook] Post on the wall of 100002") && l.Contains("could not beat the " + 100000.ToString(Globals.numberFormat) + " points of Bea Allard"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ABoostedOvertakePlaysTheBoostScoreSound()
	{
		StartRace(NewPrefsFile());
		bool boosted = false;
		RaceEvents.OvertakeHandler onOvertake = (vehicle, time) => boosted |= car.boost.GetBoostDuration() > 1f;
		RaceEvents.onVehicleOvertaken += onOvertake;
		try {
			Host.SetButton("Boost", true);
			Assert.True(Drive(() => boosted, 30f));
			Assert.Contains(Camera.main.gameObject.GetComponents<AudioSource>(), s => s.clip.name == "sfx_score_boost" && s.isPlaying);
		}
		finally {
			RaceEvents.onVehicleOvertaken -= onOvertake;
			Host.SetButton("Boost", false);
		}
	}

	[Fact]
	public void TheCameraKeepsItsFieldOfViewWhileItsScriptFadesOut()
	{
		StartRace(NewPrefsFile());
		float fieldOfView = Camera.main.fieldOfView;
		Utils.GetComponentWithTag<CameraControl>("CameraSystem").CrossFade(null, 1f);
		Host.RunFor(0.5f);
		Assert.Equal(fieldOfView, Camera.main.fieldOfView, 0.01f);
	}

	[Fact]
	public void TheTurntableModelsLoadAlsoWhenTheirSceneLoadsAtOnce()
	{
		BootToMenu(NewPrefsFile());
		Click("Play");
		Assert.True(WaitFor(() => Application.loadedLevelName == "_SelectionScreen", 5f));
		Utils.GetComponentWithTag<AdditiveObjectLoader>().loadAsync = false;
		Turntable turntable = Utils.GetComponentWithTag<Turntable>();
		Assert.True(WaitFor(() => !turntable.isLoading, 2f));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Puts a car of the pool on the road, metres ahead of that one (behind when negative), in
	/// that lane and at that speed, as the traffic manager spawns one.
	/// </summary>
	static CarRoadNavigation PlaceCar(TrafficManager traffic, CarRoadNavigation beside, float metres, LanePosition lane, float speed)
	{
		CarRoadNavigation other = traffic.carsInPool[0];
		traffic.carsInPool.Remove(other);
		traffic.carsOnRoad.Add(other);
		other.Initialize(beside.currentSegment, beside.segmentProgress + metres / beside.currentSegment.curveLength, lane, speed, speed);
		return other;
	}

	[Fact]
	public void AnAICarLeansOnACarBehindOvertakesASlowerOneAndStopsWhenBlockedAhead()
	{
		StartRace(NewPrefsFile());
		TrafficManager traffic = Utils.GetComponentWithTag<TrafficManager>();
		CarRoadNavigation ai = traffic.carsOnRoad.Find(c => c != car);
		Assert.True(WaitFor(() => car.roadSpeed > 20f && ai.segmentProgress > 0.2f && ai.segmentProgress < 0.6f, 15f));

		// A car close behind sets its speed; once that car has gone it cruises at its own speed again.
		float cruise = ai.speedControl.possibleSpeed;
		CarRoadNavigation behind = PlaceCar(traffic, ai, -8f, ai.currentLane, ai.roadSpeed);
		Host.Step(3);
		Assert.NotEqual(cruise, ai.speedControl.possibleSpeed);
		// The cars behind it run down to the rearmost, the player.
		List<CarRoadNavigation> cars = new List<CarRoadNavigation>();
		traffic.GetPreviousCarsInRange(cars, ai, 400f);
		Assert.Equal(new[] { behind, car }, cars);
		traffic.Retire(behind);
		Host.Step(2);
		Assert.Equal(cruise, ai.speedControl.possibleSpeed);

		// Behind a slower car it signals to change lanes; placed on the road again it holds no
		// lane it was changing to.
		CarRoadNavigation slower = PlaceCar(traffic, ai, 10f, ai.currentLane, ai.roadSpeed - 5f);
		Assert.True(WaitFor(() => ai.desiredLane != LanePosition.none, 1f));
		ai.carInput.ActivateInput();
		Assert.Equal(LanePosition.none, ai.desiredLane);
		traffic.Retire(slower);

		// With cars ahead in both other lanes it stops while they are there.
		foreach (LanePosition lane in lanesByPreference) {
			if (lane != ai.currentLane) {
				PlaceCar(traffic, ai, 8f, lane, ai.roadSpeed);
			}
		}
		for (int i = 0; i < 4; i++) {
			Host.Step(1);
			Assert.Equal(0f, ai.input.throttle);
		}
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Ends the race by three hits on the road's edge and waits for the game over screen.
	/// </summary>
	static void CrashOut()
	{
		HitTheEdge();
		Host.RunFor(3.5f);
		HitTheEdge();
		Host.RunFor(3.5f);
		HitTheEdge();
		Assert.True(WaitFor(() => Button("Play again") != null, 6f));
	}
}
