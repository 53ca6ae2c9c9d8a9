/*
 * Reads rects from Master2D's layout and checks them against worked numbers. The checks cover grid
 * cells, rows and columns, an offset, a Lives object that moves its element, another screen size,
 * and names that are empty or unknown. Each test starts from a reset host.
 */
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// Master2D's layout from Resources/Layout.txt: grid cells, rects written back, other screen sizes.
/// </summary>
public class LayoutTests
{
	public LayoutTests()
	{
		Host.Reset();
	}

	/// <summary>
	/// Compares all four fields to 3 decimal places.
	/// </summary>
	static void AssertRect(Rect expected, Rect actual)
	{
		Assert.Equal(expected.x, actual.x, 3);
		Assert.Equal(expected.y, actual.y, 3);
		Assert.Equal(expected.width, actual.width, 3);
		Assert.Equal(expected.height, actual.height, 3);
	}

	[Fact]
	public void LivesCentreTheirFilledBoxesByMovingTheirElement()
	{
		Element2D element = Master2D.GetElement2D("HUD_LIVES");
		// SetLives moves the shared element's rect, so the designed rect is kept and put back at
		// the end.
		Rect designed = element.rect;
		Lives lives = new GameObject("Lives").AddComponent<Lives>();
		lives.element = "HUD_LIVES";
		Host.Step(2);

		lives.SetLives(2);

		Rect first = Master2D.Rectangle("HUD_LIVES", 0, 0);
		Rect second = Master2D.Rectangle("HUD_LIVES", 1, 0);
		Assert.Equal(4, lives.GetComponentsInChildren<HUDCheckbox>().Length);
		// The midpoint from the first filled box's left edge to the second's right edge is 480.
		Assert.Equal(480f, (first.x + second.x + second.width) / 2f, 3);
		AssertRect(second, Master2D.RectangleColumn("HUD_LIVES", 1));
		element.rect = designed;
	}

	[Fact]
	public void CellsSplitTheElementIntoItsGrid()
	{
		Rect popup = Master2D.Rectangle("POPUP_BG");
		Rect score = Master2D.Rectangle("HUD_SCORE");

		// POPUP_BG is (230, 160, 500, 320) with three rows. Row 2 starts at 160 + 320 × 2/3 ≈
		// 373.33 and is 106.67 high.
		AssertRect(new Rect(230, 160 + 320 * 2 / 3f, 500, 320 / 3f), Master2D.Rectangle("POPUP_BG", 0, 2));
		AssertRect(new Rect(popup.x, popup.y + popup.height / 3f, popup.width, popup.height / 3f), Master2D.RectangleRow("POPUP_BG", 1));
		// Score cells are 32 wide, so column 3 starts 96 to the right.
		AssertRect(new Rect(score.x + 3 * 32, score.y, 32, score.height), Master2D.RectangleColumn("HUD_SCORE", 3));
		// The offset (-10, 5) shifts cell (1, 0) left 10 and down 5.
		AssertRect(new Rect(score.x + 32 - 10, score.y + 5, 32, score.height), Master2D.Rectangle("HUD_SCORE", 1, 0, new Vector2(-10, 5)));
		Assert.Equal(7, Master2D.GetColumnCount("HUD_SCORE"));
		// An element without columns still counts one.
		Assert.Equal(1, Master2D.GetColumnCount("MAINMENU_PLAY"));
	}

	[Fact]
	public void ElementsFollowTheScreenSize()
	{
		Host.ScreenWidth = 1920;
		Host.ScreenHeight = 960;

		AssertRect(new Rect(680, 750, 560, 120), Master2D.Rectangle("MAINMENU_PLAY"));
		// At this size score cells are 64 wide from x 40, twice the 32 read at the reset size.
		AssertRect(new Rect(40 + 2 * 64, 30, 64, 60), Master2D.Rectangle("HUD_SCORE", 2, 0));
		AssertRect(new Rect(0, 0, 1920, 960), Master2D.screenRect);
	}

	[Fact]
	public void EmptyOrUnknownNamesGiveEmptyRects()
	{
		Rect empty = new Rect(0, 0, 0, 0);

		// A new RectangleSettings without a name also gives the empty rect.
		AssertRect(empty, new HUDIcon.RectangleSettings().rect);
		AssertRect(empty, Master2D.Rectangle("NO_SUCH_ELEMENT"));
		AssertRect(empty, Master2D.Rectangle("NO_SUCH_ELEMENT", 1, 2));
		Assert.Null(Master2D.GetElement2D("NO_SUCH_ELEMENT"));
		Assert.Equal(0, Master2D.GetColumnCount("NO_SUCH_ELEMENT"));
	}
}
