using System;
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
		Assert.True(WaitFor(() => game.playing, 8f));
		Assert.True(car.distanceTravelled < 50f);

		ClickHud("HUD_PAUSE");
		Assert.True(WaitFor(() => Button("Main menu") != null, 2f));
		Click("Main menu");
		Assert.True(WaitFor(() => Application.loadedLevelName == "_MainMenu" && Button("Play") != null, 5f));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void GameOverShowsScoreAndCoinsPaysThemUnlocksTheNextLevelAndPlayAgainRunsThePitStop()
	{
		StartRace(NewPrefsFile(), 2);
		// Driven dry in the centre lane: about 1000 m, one coin a kilometre.
		Assert.True(WaitFor(() => game.gameover, 60f));
		Assert.True(WaitFor(() => Shows("Play again"), 6f));
		Score score = Utils.GetComponentWithTag<Score>();
		Assert.True(score.score > 1000);
		Assert.True(Shows(score.score.ToString(Globals.numberFormat)));
		Assert.True(Shows("Challenge a friend") && Shows("+0"));
		int coins = Utils.GetComponentWithTag<CoinCounter>("Coins").coinsEarned;
		Assert.Equal(1, coins);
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
}
