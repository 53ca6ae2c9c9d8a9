/*
 * Sets up a fresh world holding a tagged ButtonManager, then drives it the way a player would.
 * Each click goes to the centre of a rect and is followed by one frame. Buttons are subscribed in
 * three ways: by a rect with a depth, by a layout element name, or through a HUD icon button that
 * counts its clicks. The tests then read the manager's per-frame state.
 */
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// ButtonManager: the hit test of subscribed rects, depth, and clicks that last one frame.
/// </summary>
public class ButtonManagerTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own manager in a reset
	/// world.
	/// </summary>
	readonly ButtonManager manager;

	public ButtonManagerTests()
	{
		Host.Reset();
		GameObject go = new GameObject("ButtonManager");
		go.tag = "ButtonManager";
		manager = go.AddComponent<ButtonManager>();
	}

	/// <summary>
	/// Counts OnClick calls. It is internal so that HudTests can reuse it.
	/// </summary>
	internal class CountingButton : HUDIconButton
	{
		public int clicks;

		protected override void OnClick()
		{
			clicks++;
		}
	}

	/// <summary>
	/// The test keeps a reference to the settings it gets here, so changing its rect later moves
	/// the button.
	/// </summary>
	static HUDIcon.RectangleSettings Settings(float x, float y, float width, float height)
	{
		HUDIcon.RectangleSettings settings = new HUDIcon.RectangleSettings();
		settings.rect = new Rect(x, y, width, height);
		return settings;
	}

	/// <summary>
	/// For Rect(100, 100, 200, 100) this clicks (200, 150). The one frame that follows lets the
	/// manager see the click.
	/// </summary>
	static void Click(Rect r)
	{
		Host.Click(r.x + r.width / 2f, r.y + r.height / 2f);
		Host.Step(1);
	}

	[Fact]
	public void HUDButtonIsClickedOnceAtItsElement()
	{
		CountingButton button = new GameObject("Pause").AddComponent<CountingButton>();
		button.element2D = "HUD_PAUSE";
		button.icon = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		button.clickSound = "no_such_sound";
		// Three frames let the button set itself up before the click. The sound name does not
		// exist, and the test still expects no exceptions.
		Host.Step(3);

		Click(Master2D.Rectangle("HUD_PAUSE"));
		Host.Step(2);

		Assert.Equal(1, button.clicks);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HighestDepthTakesTheClickWhereButtonsOverlap()
	{
		HUDIcon.RectangleSettings lowRect = Settings(100, 100, 200, 100);
		string low = manager.SubscribeButton(lowRect, "no_such_sound", "no_such_sound", 0, true);
		// The second rect lies inside the first. The click at (200, 145) hits both, and depth 5
		// beats depth 0.
		string high = manager.SubscribeButton(Settings(150, 120, 100, 50), null, null, 5, true);

		Click(new Rect(150, 120, 100, 50));
		Assert.True(manager.WasClicked(high));
		Assert.False(manager.WasClicked(low));

		// Moving the first rect through the kept settings puts it away from the second rect. The
		// click at (525, 425) then reaches it alone.
		lowRect.rect = new Rect(500, 400, 50, 50);
		Click(new Rect(500, 400, 50, 50));
		Assert.True(manager.WasClicked(low));
		Assert.False(manager.IsSelected(high));
	}

	[Fact]
	public void ClickLastsOneFrameWhileTheButtonStaysSelected()
	{
		string id = manager.SubscribeButton(Settings(100, 100, 200, 100), null, null, 0, true);

		Click(new Rect(100, 100, 200, 100));
		Assert.True(manager.WasClicked(id));
		Assert.True(manager.IsBeingClicked(id));
		// A frame without a click ends the click but leaves the button selected.
		Host.Step(1);

		Assert.True(manager.IsSelected(id));
		Assert.False(manager.WasClicked(id));
		Assert.False(manager.IsBeingClicked(id));
	}

	[Fact]
	public void LayoutElementButtonIsFoundByItsIdentifier()
	{
		manager.SubscribeButton("LEADERBOARD_TABLE_2");
		// A null name must leave the subscription in place.
		manager.UnsubscribeButton(null);

		Click(Master2D.Rectangle("LEADERBOARD_TABLE_2"));
		Assert.True(manager.IsBeingClicked("LEADERBOARD_TABLE_2"));

		manager.UnsubscribeButton("LEADERBOARD_TABLE_2");
		Click(Master2D.Rectangle("LEADERBOARD_TABLE_2"));
		Assert.False(manager.IsSelected("LEADERBOARD_TABLE_2"));
	}

	[Fact]
	public void BackKeyIsDownForOneFrame()
	{
		Host.PressKey(KeyCode.Escape);
		Host.Step(1);
		Assert.True(ButtonManager.platformBackButtonDown);

		Host.Step(1);
		Assert.False(ButtonManager.platformBackButtonDown);
	}
}
