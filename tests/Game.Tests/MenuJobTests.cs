/*
 * Tests that boot the player to its main menu through PlayerHost, drive it by clicking drawn
 * controls, and then check the loaded scene, drawn text, profile state, the prefs file and console
 * output. Small helpers wrap the common waits: InScene joins a scene name with a drawn button,
 * Send runs a request until it finishes, and OpenStore and LogIn click and then wait for a settled
 * screen or profile. Each test boots with a new prefs file. A test boots twice with the same file
 * only where it checks what that file keeps.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;
using static PlayerHost;

/// <summary>
/// The menu jobs through the player's scenes as its program joins them, driven by clicks on what the
/// screen shows.
/// </summary>
public class MenuJobTests
{
	/// <summary>
	/// Checking the button as well as the level name makes this hold only once the scene's GUI has
	/// drawn an enabled control with that text.
	/// </summary>
	static bool InScene(string scene, string button)
	{
		return Application.loadedLevelName == scene && Button(button) != null;
	}

	/// <summary>
	/// Formats the store's coin label with the game's own number format, so Shows can match the
	/// drawn text exactly.
	/// </summary>
	static string Coins(int coins)
	{
		return coins.ToString(Globals.numberFormat) + " total";
	}

	/// <summary>
	/// Gets the screen rect of one table cell from the grid's settings and the element's rect, so a
	/// click can land on a card that has no text label.
	/// </summary>
	static Rect Cell(string table, int column, int row)
	{
		Element2D grid = Master2D.GetElement2D(table);
		return grid.tableSettings.GetRect(grid.rect, column, row);
	}

	/// <summary>
	/// Fails the test if the request has not finished within three seconds; the caller reads the
	/// result from the request itself.
	/// </summary>
	static void Send<T>(Request<T> request)
	{
		request.Start();
		Assert.True(WaitFor(() => request.finished, 3f));
	}

	/// <summary>
	/// Waiting for the first cards page means the store's rectangles are laid out before the test
	/// clicks them.
	/// </summary>
	static void OpenStore()
	{
		Click("Store");
		Assert.True(WaitFor(() => InScene("_PelbevikStore", "Back") && Shows("CARDS 1 - 12"), 5f));
	}

	static void LogIn()
	{
		Click("Log in");
		// Waits for the signed-in profile to finish loading, and not just for the "Log out"
		// button, because callers read its coins and cards right away.
		Assert.True(WaitFor(() => Shows("Log out") && Profile.activeProfile is FacebookProfile && !Profile.activeProfile.loading, 5f));
	}

	[Fact]
	public void BootReachesTheMainMenuWithTranslatedText()
	{
		BootToMenu(NewPrefsFile());

		Assert.NotNull(Button("Play"));
		Assert.NotNull(Button("Store"));
		Assert.NotNull(Button("Highscores"));
		Assert.True(Shows("Log in"));
		Assert.False(Shows("_PelbevikStore"));
	}

	[Fact]
	public void MainMenuButtonsReachSelectionStoreAndHighscoresAndBack()
	{
		BootToMenu(NewPrefsFile());

		// Each hop waits for the target scene and one of its buttons, then returns through that
		// scene's own back control, which is labelled "Back" or "Main menu".
		Click("Play");
		Assert.True(WaitFor(() => InScene("_SelectionScreen", "Back"), 5f));
		Click("Back");
		Assert.True(WaitFor(() => InScene("_MainMenu", "Store"), 5f));

		Click("Store");
		Assert.True(WaitFor(() => InScene("_PelbevikStore", "Back"), 5f));
		Click("Back");
		Assert.True(WaitFor(() => InScene("_MainMenu", "Highscores"), 5f));

		Click("Highscores");
		Assert.True(WaitFor(() => InScene("_Highscores", "Main menu"), 5f));
		Click("Main menu");
		Assert.True(WaitFor(() => InScene("_MainMenu", "Play"), 5f));
	}

	[Fact]
	public void SettingsAreKeptInPlayerPrefsAndAppliedOnTheNextLoad()
	{
		// The same path is booted twice, so the second boot reads what the first one wrote.
		string prefs = NewPrefsFile();
		BootToMenu(prefs);
		Click("Settings");
		Assert.True(WaitFor(() => Shows("MUSIC"), 3f));
		// The first "Off" is the music's.
		Click(Host.DrawList.First(e => e.kind == "Toggle" && e.text == "Off").rect);
		Click("Main menu");
		// In the prefs file the music setting is stored as its key and value joined by a bar.
		Assert.Contains("st_music|False", File.ReadAllText(prefs));

		BootToMenu(prefs);
		// After the reload only the toggled channel is silent: music drops to 0 while sfx stays at
		// 1.
		Assert.True(WaitFor(() => Channels.GetVolumeForChannel("music") == 0f, 2f));
		Assert.Equal(1f, Channels.GetVolumeForChannel("sfx"));
	}

	[Fact]
	public void HelpOpensAndCloses()
	{
		BootToMenu(NewPrefsFile());

		Click("Help");
		// Help replaces the menu: its Main menu button is drawn and Play is no longer an enabled
		// control.
		Assert.True(WaitFor(() => Shows("HOW TO PLAY") && Button("Main menu") != null, 3f));
		Assert.Null(Button("Play"));
		Click("Main menu");
		Assert.True(WaitFor(() => !Shows("HOW TO PLAY") && Button("Play") != null, 3f));
	}

	[Fact]
	public void ChoosingVehicleUpgradesAndLevelReachesTheLoadingScreenAndThenTheRace()
	{
		BootToMenu(NewPrefsFile());
		// Tires, bought earlier.
		UpgradeInfo tires = new UpgradeInfo();
		tires.id = 1;
		// A cost of 0 lets a new profile with no coins own the upgrade.
		tires.cost = 0;
		Profile.activeProfile.BuyUpgrade(tires);

		Click("Play");
		Assert.True(WaitFor(() => InScene("_SelectionScreen", "Select track") && Shows("Truck"), 5f));
		// One step right from the first vehicle, the truck, gives the sports car, which is id 1 at
		// the end.
		Click(Master2D.Rectangle("SELECTION_CAR_BAR_RIGHT"));
		Assert.True(WaitFor(() => Shows("Sports car"), 1f));
		Click("Upgrades");
		Assert.True(WaitFor(() => Shows("Tires"), 1f));
		// The first click leaves nothing selected and the second selects id 1.
		Click(Master2D.Rectangle("SELECTION_CAR_UPGRADE_1"));
		Assert.Empty(VehicleSelection.selectedUpgrades);
		Click(Master2D.Rectangle("SELECTION_CAR_UPGRADE_1"));
		Assert.Equal(new[] { 1 }, VehicleSelection.selectedUpgrades.Select(u => u.id));
		// With a limit of no upgrades, turning one on still adds it.
		((VehicleSelection)UnityEngine.Object.FindObjectOfType(typeof(VehicleSelection))).maxUpgradesSelected = 0;
		// Turned off and on again under the limit, the selection is still exactly id 1.
		Click(Master2D.Rectangle("SELECTION_CAR_UPGRADE_1"));
		Click(Master2D.Rectangle("SELECTION_CAR_UPGRADE_1"));
		Assert.Equal(new[] { 1 }, VehicleSelection.selectedUpgrades.Select(u => u.id));

		Click("Select track");
		// The track view has its own Play button, starts on City and no longer shows the vehicle
		// caption.
		Assert.True(WaitFor(() => Button("Play") != null && Shows("City") && !Shows("Select vehicle"), 3f));
		Click(Master2D.Rectangle("SELECTION_LEVEL_BAR_RIGHT"));
		Assert.True(WaitFor(() => Shows("Desert"), 1f));
		Click("Play");
		// Play goes through the loading scene with its hint before the chosen Desert level.
		Assert.True(WaitFor(() => Application.loadedLevelName == "_LevelLoading" && Shows("Hint"), 5f));
		Assert.True(WaitFor(() => Application.loadedLevelName == "_Level_Desert", 3f));
		Assert.Equal(1, VehicleSelection.selectedVehicle.id);
	}

	[Fact]
	public void ALockedLevelDoesNotStart()
	{
		BootToMenu(NewPrefsFile());
		Click("Play");
		Assert.True(WaitFor(() => InScene("_SelectionScreen", "Select track"), 5f));
		Click("Select track");
		Assert.True(WaitFor(() => Button("Play") != null && Shows("City") && !Shows("Select vehicle"), 3f));

		// Left of the first level is the last, the coast, which a new profile has not unlocked.
		Click(Master2D.Rectangle("SELECTION_LEVEL_BAR_LEFT"));
		Assert.True(WaitFor(() => Shows("Coast"), 1f));
		Click("Play");
		// A fixed run instead of a wait, because the check is that the scene never changes.
		Host.RunFor(3f);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
	}

	[Fact]
	public void BuyingAnUpgradeTakesItsCost()
	{
		BootToMenu(NewPrefsFile());
		// Coins are added to the profile directly, so the store opens with 1000.
		Profile.activeProfile.AddCoins(1000);
		OpenStore();
		Assert.True(Shows(Coins(1000)));

		Click(Master2D.Rectangle("STORE_UPGRADE_3"));
		Assert.True(WaitFor(() => Button("OK") != null && Shows("BUY"), 2f));
		Click("OK");
		// Upgrade 3 costs 300: the total goes from 1000 to 700.
		Assert.True(WaitFor(() => Shows(Coins(700)), 2f));
		Assert.True(Profile.activeProfile.HasUpgrade(3));
	}

	[Fact]
	public void TooFewCoinsForAnUpgradeGiveTheErrorPopup()
	{
		BootToMenu(NewPrefsFile());
		OpenStore();

		// A new profile has 0 coins, so upgrade 0 cannot be paid for and the total stays at 0.
		Click(Master2D.Rectangle("STORE_UPGRADE_0"));
		Assert.True(WaitFor(() => Shows("NOT ENOUGH COINS") && Button("Close") != null, 2f));
		Click("Close");
		Assert.True(WaitFor(() => !Shows("NOT ENOUGH COINS"), 2f));
		Assert.False(Profile.activeProfile.HasUpgrade(0));
		Assert.True(Shows(Coins(0)));
	}

	[Fact]
	public void CardsPageBuyAndView()
	{
		BootToMenu(NewPrefsFile());
		Profile.activeProfile.AddCoins(100);
		OpenStore();

		// The right arrow pages to cards 13 to 20 and the left arrow returns to 1 to 12.
		Click(Master2D.Rectangle("STORE_BAR_RIGHT"));
		Assert.True(WaitFor(() => Shows("CARDS 13 - 20"), 3f));
		Click(Master2D.Rectangle("STORE_BAR_LEFT"));
		Assert.True(WaitFor(() => Shows("CARDS 1 - 12"), 3f));

		// The first cell is card 0 at 20 coins, so 100 becomes 80 once the purchase is confirmed.
		Click(Cell("CARDS_GRID", 0, 0));
		Assert.True(WaitFor(() => Button("Buy") != null && Shows("Costs 20 coins"), 3f));
		Click("Buy");
		Assert.True(WaitFor(() => Button("OK") != null, 2f));
		Click("OK");
		Assert.True(WaitFor(() => Button("Close") != null && Shows(Coins(80)), 3f));
		Assert.True(Profile.activeProfile.HasCollectable(0));

		Click("Close");
		Assert.True(WaitFor(() => Button("Buy") == null && Shows("CARDS 1 - 12"), 3f));
	}

	[Fact]
	public void ACardIsGivenToAFriend()
	{
		BootToMenu(NewPrefsFile());
		LogIn();
		// Owning card 2 makes its viewer offer Give rather than Buy.
		Profile.activeProfile.RedeemCollectables(new[] { 2 });
		OpenStore();

		Click(Cell("CARDS_GRID", 2, 0));
		Assert.True(WaitFor(() => Shows("Give"), 3f));
		Click("Give");
		// The friend picker replaces the viewer, so its Give button is gone.
		Assert.True(WaitFor(() => Shows("GIVE A CARD") && Shows("Bea") && !Shows("Give"), 3f));
		Click("Bea");
		Click("Share");
		Assert.True(WaitFor(() => Shows("Your card is on its way!"), 5f));
	}

	[Fact]
	public void GiftsReceivedAreRedeemedOnEnteringTheStoreAndKept()
	{
		BootToMenu(NewPrefsFile());
		LogIn();
		// A friend gives the user card 7 from the friend's own game.
		Send(new ShareCardRequest("100002", Facebook.user.id, 7));
		// Sending alone does not add the card; it arrives only on entering the store.
		Assert.False(Profile.activeProfile.HasCollectable(7));

		Click("Store");
		Assert.True(WaitFor(() => Shows("GIFTS"), 3f));
		// "GIFTS" is shown while the redemption runs and goes once card 7 is in the profile.
		Assert.True(WaitFor(() => Profile.activeProfile.HasCollectable(7) && !Shows("GIFTS"), 5f));

		// The server kept it: a new login loads it again.
		Click("Main menu");
		Assert.True(WaitFor(() => InScene("_MainMenu", "Play") && Shows("Log out"), 5f));
		Click("Log out");
		// Waiting until loading ends means the next LogIn starts from the local profile.
		Assert.True(WaitFor(() => Shows("Log in") && !Profile.activeProfile.loading, 3f));
		LogIn();
		Assert.True(Profile.activeProfile.HasCollectable(7));
	}

	[Fact]
	public void TheGiftLinkOpensItsCardInTheViewerAfterRedemption()
	{
		BootToMenu(NewPrefsFile());
		ShareCardRequest gift = new ShareCardRequest("100002", "100001", 14);
		// The request's result is the hash that the page parameter carries.
		Send(gift);

		// The feed post's link ?gift=<hash> reaches the game as a page parameter.
		Boot(NewPrefsFile(), "gift=" + gift.result);
		Assert.True(WaitFor(() => InScene("_MainMenu", "Play") && Shows("Log in"), 10f));
		LogIn();
		Click("Store");
		// The viewer opens on the gifted card, id 14.
		Assert.True(WaitFor(() => Shows("Give") && ((CollectableViewer)UnityEngine.Object.FindObjectOfType(typeof(CollectableViewer))).activeCollectable.id == 14, 8f));
	}

	[Fact]
	public void HighscoresShowTheServersScoresFilteredAndPaged()
	{
		BootToMenu(NewPrefsFile());
		// Seven friends' coast races in the sports car, and one in the truck.
		for (int i = 0; i < 7; i++) {
			// Scores rise by 100 per friend: i = 0 saves 1000 for id 100002, and i = 6 saves 1600
			// for id 100008.
			Send(new SaveRequest(1000 + 100 * i, 3, 1, new int[0], "10000" + (2 + i)));
		}
		Send(new SaveRequest(5000, 3, 0, new int[0], "100009"));

		Click("Highscores");
		Assert.True(WaitFor(() => InScene("_Highscores", "Main menu") && Shows("Ivo Hart") && Shows("Hana Grant"), 5f));
		// The fader that the main menu left white fades in with the web build's settings.
		Assert.True(WaitFor(() => !FaderOnGUI.instance.enabled, 2f));

		// The coast's small board opens its large board, which starts with the truck.
		Click(Master2D.Rectangle("LEADERBOARD_TABLE_3"));
		Assert.True(WaitFor(() => Button("Sports car") != null && Shows("Ivo Hart") && !Shows("Hana Grant"), 3f));
		Click("Sports car");
		// Seven sports car entries do not fit one page: #6 is on the first page and #7 is reached
		// with ">>".
		Assert.True(WaitFor(() => Shows("#6") && Shows("Hana Grant") && !Shows("Ivo Hart") && Button(">>") != null, 3f));
		Click(">>");
		Assert.True(WaitFor(() => Shows("#7") && Shows("Bea Allard") && !Shows("#1"), 3f));
	}

	[Fact]
	public void LoginAndLogoutSwitchBetweenTheServerProfileAndTheLocalOne()
	{
		BootToMenu(NewPrefsFile());
		Profile.activeProfile.AddCoins(4321);

		LogIn();
		Assert.Equal(Facebook.user.id, ((FacebookProfile)Profile.activeProfile).facebookId);
		// The server profile has its own coins, not the 4321 added locally.
		Assert.NotEqual(4321, Profile.activeProfile.GetCoins());

		Click("Log out");
		Assert.True(WaitFor(() => Shows("Log in") && Profile.activeProfile is LocalProfile && !Profile.activeProfile.loading, 3f));
		// Logging out brings back the local profile with its coins unchanged.
		Assert.Equal(4321, Profile.activeProfile.GetCoins());
	}

	[Fact]
	public void ProgressSurvivesARestartWithTheSamePrefsFile()
	{
		string prefs = NewPrefsFile();
		BootToMenu(prefs);
		Profile.activeProfile.AddCoins(750);
		// Two frames run before the reboot, which reads the 750 coins back from the same file.
		Host.Step(2);

		BootToMenu(prefs);
		Assert.Equal(750, Profile.activeProfile.GetCoins());
	}

	[Fact]
	public void APrefsFileChangedByHandIsDroppedByItsHash()
	{
		string prefs = NewPrefsFile();
		BootToMenu(prefs);
		Profile.activeProfile.AddCoins(750);
		Host.Step(2);
		// Only the stored coin value is edited, so the hash kept beside it no longer matches and
		// the whole profile is dropped, leaving 0 coins.
		File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("pr_cns|750", "pr_cns|99999"));

		BootToMenu(prefs);
		Assert.Equal(0, Profile.activeProfile.GetCoins());
	}

	[Fact]
	public void OpeningTheStoreSendsItsAnalyticsEvent()
	{
		BootToMenu(NewPrefsFile());
		// The server stand-in prints each hit it gets.
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		// The synchronized wrapper keeps concurrent writes to the captured console from
		// interleaving.
		Console.SetOut(TextWriter.Synchronized(printed));
		// Also where the culture reads dates otherwise.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
		try {
			Click("Store");
			// The event line must match this exact text, spelling included.
			Assert.True(WaitFor(() => printed.ToString().Contains(
				"[analytics] category: GeneralEvent, action: Open Store, label: Store openend, value: 0"), 3f));
		}
		finally {
			// Restores the console and the culture so later tests in the same process are not
			// affected.
			Console.SetOut(console);
			CultureInfo.CurrentCulture = culture;
		}
	}
}
