/*
 * Each test starts a new process and builds one HUD part as the race scene does. It lets a few
 * frames pass so the part sets itself up, then drives it and checks alpha, numbers or position.
 * The parts covered are the HUD's fade-in and alpha, a countdown, messages cancelled mid-fade, an
 * icon with a cutoff, and a button enabled before its Start. Most tests end by checking that no
 * exception was logged.
 */
using UnityEngine;
using UnityHost;
using Xunit;
using static PlayerHost;

/// <summary>
/// The race HUD's parts on their own, built as the race scene builds them: the HUD and its
/// elements, the countdown, messages, icons and buttons.
/// </summary>
public class HudTests
{
	public HudTests()
	{
		NewProcess(NewPrefsFile());
	}

	[Fact]
	public void AHudWithoutLivesFadesInAndSetsTheLocalAlphaOfAllItsElements()
	{
		HUD.NumberElement score = new HUD.NumberElement();
		score.id = "score";
		// The score number has no rect elements. Every other element list is set empty, so the HUD
		// holds only this number.
		score.number = Add<HUDNumber>("score", n => n.elements = new HUDIcon.RectangleSettings[0]);
		HUD hud = Add<HUD>("HUD", h => {
			h.numbers = new HUD.NumberElement[] { score };
			h.bars = new HUD.BarElement[0];
			h.dials = new HUD.DialElement[0];
			h.images = new HUD.ImageElement[0];
			h.messages = new HUD.MessageElement[0];
			h.floaters = new HUD.FloaterElement[0];
			h.buttons = new HUDIconButton[0];
		});
		Host.Step(1);
		Assert.Equal(0f, score.number.alpha);
		// After one frame the number is still invisible. WaitFor gives it up to 2 s of frames to
		// fade in fully.
		Assert.True(WaitFor(() => score.number.alpha == 1f, 2f));

		// The HUD's alpha multiplies the local alpha set for all elements.
		hud.SetLocalAlpha(0.5f);
		// With local 0.5 and global 1, the element's alpha is 0.5 × 1.
		hud.SetGlobalAlpha(1f);
		Assert.Equal(0.5f, score.number.alpha);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ACountdownWithTwoSoundsCountsDownToOne()
	{
		CountDownMessage countDown = Add<CountDownMessage>("Start", c => {
			c.fontSheet = Scenes.Placeholder("hud_digits");
			c.horCount = 4;
			c.verCount = 4;
			c.element_number = "HUD_COUNTDOWN";
			// A 4 by 4 digit sheet drawn at the HUD_COUNTDOWN element, with two sound names.
			c.sound_counts = new string[] { "countdown_count", "countdown_last" };
		});
		Host.Step(2);
		HUDNumber number = countDown.GetComponentInChildren<HUDNumber>();
		countDown.DisplayMessage();
		// Up to 4 s for the shown number to reach 1.
		Assert.True(WaitFor(() => number.number == 1, 4f));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ACancelledMessageStaysHiddenThoughItWasFadingIn()
	{
		// Two kinds of message, both starting at alpha 0 and placed by layout element names.
		HUDImageMessage image = new GameObject("speedup").AddComponent<HUDImageMessage>();
		image.startLocalAlpha = 0f;
		image.sound_activate = "message";
		image.atlas = Scenes.Placeholder("hud_atlas");
		image.atlasBinding = "message_speedup";
		image.locationSettings = new HUDIcon.RectangleSettings();
		image.locationSettings.element2DName = "HUD_MESSAGE";
		AchievementMessage achievement = new GameObject("ach_fuel").AddComponent<AchievementMessage>();
		achievement.startLocalAlpha = 0f;
		achievement.sound_activate = "achievement";
		achievement.lineOne = Scenes.Placeholder("ach_fuel_line_1");
		achievement.lineTwo = Scenes.Placeholder("ach_fuel_line_2");
		achievement.elem_lineOne = "HUD_ACHIEVEMENT_LINE_1";
		achievement.elem_lineTwo = "HUD_ACHIEVEMENT_LINE_2";
		Host.Step(2);

		foreach (HUDMessage message in new HUDMessage[] { image, achievement }) {
			message.DisplayMessage();
			// Three frames start the fade-in, so alpha is above 0 when the cancel comes.
			Host.Step(3);
			Assert.True(message.alpha > 0f);
			message.CancelDisplay();
			// A full second after the cancel, the message must be at 0 and stay there.
			Host.RunFor(1f);
			Assert.Equal(0f, message.alpha);
		}
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnIconWithABottomCutoffStaysOnItsRect()
	{
		GameObject hudCamera = new GameObject("HUD Camera");
		HUDIconLayer layer = hudCamera.AddComponent<HUDIconLayer>();
		layer.HUDCamera = hudCamera.AddComponent<Camera>();
		layer.HUDTransform = hudCamera.transform;
		HUDIcon icon = new GameObject("Icon").AddComponent<HUDIcon>();
		icon.texture = Scenes.Placeholder("icon");
		// Cutting the bottom quarter off this 200 by 100 rect must not move the icon off it.
		icon.rectangleSettings.rect = new Rect(100, 100, 200, 100);
		icon.cutoffSettings.bottom = 0.25f;
		Host.Step(2);

		// The rect's y counts from the top of the screen.
		Vector3 centre = layer.HUDCamera.WorldToScreenPoint(icon.transform.position);
		// The projected centre has to fall within x 100 to 300 and y 100 to 200.
		Assert.InRange(centre.x, 100f, 300f);
		Assert.InRange(Screen.height - centre.y, 100f, 200f);
	}

	[Fact]
	public void AButtonEnabledBeforeItsStartTakesClicksAndDisabledKeepsItsIcon()
	{
		GameObject go = new GameObject("ButtonManager");
		go.tag = "ButtonManager";
		go.AddComponent<ButtonManager>();
		ButtonManagerTests.CountingButton button = new GameObject("Pause").AddComponent<ButtonManagerTests.CountingButton>();
		button.element2D = "HUD_PAUSE";
		button.icon = Scenes.Placeholder("hud_pause");
		// Disabled in the inspector, enabled by another script before the button's Start.
		button._disabled = true;
		button.disabled = false;
		Host.Step(3);
		Click(Master2D.Rectangle("HUD_PAUSE"));
		Host.Step(2);
		// One click, counted once, after the button was re-enabled before its Start.
		Assert.Equal(1, button.clicks);

		// Without a disabled icon the button is only tinted.
		button.disabled = true;
		Host.Step(1);
		Assert.Same(button.icon, button.hudIcon.texture);
		Assert.Empty(Host.Exceptions);
	}
}
