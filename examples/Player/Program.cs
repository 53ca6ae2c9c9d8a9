using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityHost;

/// <summary>
/// The player: what the web player and its page do for the game. It starts the server stand-in
/// (unless --url names one), sets the engine's settings, builds the scenes, loads _Init and then
/// reads typed commands, one a line, from standard input.
/// </summary>
public static class Program
{
	const string analyticsHost = "www.google-analytics.com";

	public static int Main(string[] args)
	{
		string url = null;
		string prefs = "player.prefs";
		string parameters = string.Empty;
		int port = 0;
		for (int i = 0; i < args.Length; i += 2) {
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (value == null ? "" : args[i]) {
				case "--url": url = value; break;
				case "--prefs": prefs = value; break;
				case "--params": parameters = value; break;
				case "--port": port = int.Parse(value); break;
				default:
					Console.Error.WriteLine("usage: Player [--url PAGE_URL] [--prefs FILE] [--params QUERY] [--port N]");
					return 1;
			}
		}

		if (url == null) {
			url = StartServer(port);
		}
		Console.WriteLine("page: " + url);

		Setup(url, Path.GetFullPath(prefs));
		Start(parameters);
		Run(Console.In, Console.Out);
		return 0;
	}

	/// <summary>
	/// Starts the server stand-in in this process on 127.0.0.1 (a free port for 0) and returns the
	/// address of the game's page on it.
	/// </summary>
	public static string StartServer(int port)
	{
		return GameServer.Start(port).pageUrl;
	}

	/// <summary>
	/// The engine's settings as the web player has them, the page stand-in, the Facebook plugin's
	/// session file and the scenes in build order.
	/// </summary>
	public static void Setup(string url, string prefsFile)
	{
		Host.Platform = RuntimePlatform.WindowsWebPlayer;
		Host.AbsoluteURL = url;
		Host.PrefsFile = prefsFile;
		Host.HostMap = new Dictionary<string, string> { { analyticsHost, new Uri(url).Authority } };
		Host.PageHandler = WebPage.Eval;
		// The plugin's session is kept beside the prefs, as the SDK keeps its token across launches.
		FacebookAndroid.sessionFile = prefsFile + ".facebook";
		Scenes.Register();
	}

	/// <summary>
	/// Loads _Init and hands the page parameters (e.g. "challenge=..&amp;language=us") to the
	/// game, as the page does once the player has started.
	/// </summary>
	public static void Start(string parameters)
	{
		Host.Start();
		if (!string.IsNullOrEmpty(parameters)) {
			// The Parameters object that takes them is made on the first use of Support.
			RuntimeHelpers.RunClassConstructor(typeof(Support).TypeHandle);
			WebPage.SendParameters(parameters);
		}
	}

	/// <summary>
	/// Runs the commands read from input until it ends or says quit.
	/// </summary>
	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while ((line = input.ReadLine()) != null) {
			if (!Execute(line, output)) {
				return;
			}
		}
		Host.Quit();
	}

	/// <summary>
	/// Runs one command; false once it was quit.
	/// </summary>
	public static bool Execute(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
		string[] args = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

		try {
			switch (words[0]) {
				case "frames": Host.Step(int.Parse(rest)); break;
				case "wait": Host.RunFor(Number(rest)); break;
				case "screen": PrintScreen(output); break;
				case "click":
					float x, y;
					if (args.Length == 2 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
						&& float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
						Click(x, y);
					}
					else if (!ClickText(rest)) {
						output.WriteLine("nothing drawn holds the text '" + rest + "'");
					}
					break;
				case "key":
					Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
					Host.Step(1);
					break;
				case "axis": Host.SetAxis(args[0], Number(args[1])); break;
				case "button": Host.SetButton(args[0], args[1] == "on"); break;
				case "type":
					Host.Type(rest);
					Host.Step(1);
					break;
				case "hud": PrintHud(output); break;
				case "scene": PrintScene(output); break;
				case "quit":
					Host.Quit();
					return false;
				default:
					output.WriteLine("unknown command: " + words[0]);
					break;
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException) {
			output.WriteLine("bad command '" + line.Trim() + "': " + e.Message);
		}
		return true;
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Clicks the centre of the first drawn button, toggle or label whose text holds the text
	/// (case first as typed, then in any case), for one frame.
	/// </summary>
	static bool ClickText(string text)
	{
		Host.DrawEntry entry = FindText(text, StringComparison.Ordinal) ?? FindText(text, StringComparison.OrdinalIgnoreCase);
		if (entry == null) {
			return false;
		}
		Click(entry.rect.x + entry.rect.width / 2f, entry.rect.y + entry.rect.height / 2f);
		return true;
	}

	static Host.DrawEntry FindText(string text, StringComparison comparison)
	{
		foreach (Host.DrawEntry entry in Host.DrawList) {
			bool clickable = entry.kind == "Button" || entry.kind == "Toggle" || entry.kind == "Label";
			if (clickable && !string.IsNullOrEmpty(entry.text) && entry.text.IndexOf(text, comparison) >= 0) {
				return entry;
			}
		}
		return null;
	}

	static void Click(float x, float y)
	{
		Host.Click(x, y);
		Host.Step(1);
	}

	static void PrintScreen(TextWriter output)
	{
		foreach (Host.DrawEntry entry in Host.DrawList) {
			string shown = string.IsNullOrEmpty(entry.text) ? (entry.texture != null ? "[" + entry.texture + "]" : "") : "\"" + entry.text.Replace("\n", "\\n") + "\"";
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-9} {1} ({2:0},{3:0},{4:0},{5:0}){6}",
				entry.kind, shown, entry.rect.x, entry.rect.y, entry.rect.width, entry.rect.height, entry.enabled ? "" : " disabled"));
		}
	}

	static void PrintScene(TextWriter output)
	{
		output.WriteLine("scene " + Application.loadedLevelName + " (" + Application.loadedLevel + ")");
		foreach (GameObject go in Host.RootObjects()) {
			output.WriteLine("  " + go.name + (go.active ? "" : " (inactive)"));
		}
	}

	static void PrintHud(TextWriter output)
	{
		HUD hud = Utils.GetComponentWithTag<HUD>();
		if (hud == null) {
			output.WriteLine("no HUD in this scene");
			return;
		}
		foreach (HUD.NumberElement n in hud.numbers) {
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "number  {0} = {1} (alpha {2:0.##})", n.id, n.number.number, n.number.alpha));
		}
		foreach (HUD.BarElement b in hud.bars) {
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "bar     {0} (alpha {1:0.##})", b.id, b.bar.alpha));
		}
		foreach (HUD.DialElement d in hud.dials) {
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "dial    {0} (alpha {1:0.##})", d.id, d.dail.alpha));
		}
		foreach (HUD.ImageElement i in hud.images) {
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "image   {0} (alpha {1:0.##})", i.id, i.image.alpha));
		}
		foreach (HUD.MessageElement m in hud.messages) {
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "message {0} (alpha {1:0.##})", m.id, m.message.alpha));
		}
		// HUD buttons are quads, not GUI controls: their rects are what `click X Y` takes.
		foreach (HUDIconButton button in hud.buttons) {
			Rect r = Master2D.Rectangle(button.element2D);
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "button  {0} ({1:0},{2:0},{3:0},{4:0})", button.name, r.x, r.y, r.width, r.height));
		}
	}
}
