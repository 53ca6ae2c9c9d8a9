using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityHost;

/// <summary>
/// Runs the player as its program does: the server stand-in once per test process, then for each
/// boot a fresh engine, fresh static state of the game and its outside stand-ins (as in a new
/// player process), the player's settings and scenes, and _Init.
/// </summary>
static class PlayerHost
{
	static GameServer server;

	/// <summary>
	/// The server stand-in, started once per test process; every test's page lies on it.
	/// </summary>
	public static GameServer Server {
		get {
			if (server == null) {
				server = GameServer.Start(0);
			}
			return server;
		}
	}

	public static string Url {
		get { return Server.pageUrl; }
	}

	public static string NewPrefsFile()
	{
		return Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N") + ".json");
	}

	/// <summary>
	/// Boots with that prefs file and waits until the main menu takes clicks.
	/// </summary>
	public static void BootToMenu(string prefsFile)
	{
		Boot(prefsFile, string.Empty);
		if (!WaitFor(() => Application.loadedLevelName == "_MainMenu" && Button("Play") != null, 10f)) {
			throw new Exception("the main menu did not come up");
		}
	}

	/// <summary>
	/// Boots with that prefs file (and the Facebook session kept beside it) and the page
	/// parameters, e.g. "challenge=..".
	/// </summary>
	public static void Boot(string prefsFile, string parameters)
	{
		NewProcess(prefsFile);
		Program.Start(parameters);
	}

	/// <summary>
	/// Adds the component with its inspector values set before its Awake.
	/// </summary>
	public static T Add<T>(string name, Action<T> inspector) where T : Component
	{
		GameObject go = new GameObject(name);
		go.active = false;
		T component = go.AddComponent<T>();
		inspector(component);
		go.active = true;
		return component;
	}

	/// <summary>
	/// A fresh engine and fresh static state, with the player's settings, before any scene loads.
	/// </summary>
	public static void NewProcess(string prefsFile)
	{
		string page = Url;
		Host.Reset();
		Assembly plugins = typeof(WebPage).Assembly, game = typeof(Profile).Assembly;
		InitializeTypes(plugins);
		InitializeTypes(game);
		ResetStatics(plugins);
		ResetStatics(game);
		Program.Setup(page, prefsFile);
	}

	static void InitializeTypes(Assembly assembly)
	{
		foreach (Type type in assembly.GetTypes()) {
			if (!type.ContainsGenericParameters) {
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			}
		}
	}

	/// <summary>
	/// Sets the static fields back to their state in a new process: each static constructor runs
	/// again (called from IL, as reflection runs one only once), and readonly fields keep their
	/// objects, which compiled code may already hold.
	/// </summary>
	static void ResetStatics(Assembly assembly)
	{
		foreach (Type type in assembly.GetTypes()) {
			if (type.ContainsGenericParameters) {
				continue;
			}
			List<FieldInfo> kept = new List<FieldInfo>();
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (field.IsInitOnly) {
					kept.Add(field);
				}
				else if (!field.IsLiteral) {
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			}
			if (type.TypeInitializer == null) {
				continue;
			}
			DynamicMethod rerun = new DynamicMethod("Rerun", null, new Type[] { typeof(object[]) }, type.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			for (int i = 0; i < kept.Count; i++) {
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldc_I4, i);
				il.Emit(OpCodes.Ldelem_Ref);
				il.Emit(OpCodes.Unbox_Any, kept[i].FieldType);
				il.Emit(OpCodes.Stsfld, kept[i]);
			}
			il.Emit(OpCodes.Ret);
			rerun.Invoke(null, new object[] { kept.ConvertAll(f => f.GetValue(null)).ToArray() });
		}
	}

	/// <summary>
	/// Runs frames until the condition holds, at most for that many seconds of real frames.
	/// </summary>
	public static bool WaitFor(Func<bool> condition, float seconds)
	{
		for (int frames = (int)(seconds / Host.FrameStep); frames > 0; frames--) {
			if (condition()) {
				return true;
			}
			Host.Step(1);
		}
		return condition();
	}

	/// <summary>
	/// Runs frames until the condition holds; fails after ten seconds.
	/// </summary>
	public static void StepUntil(Func<bool> done)
	{
		Xunit.Assert.True(WaitFor(done, 10f));
	}

	/// <summary>
	/// The first enabled button or toggle drawn with exactly this text, or null.
	/// </summary>
	public static Host.DrawEntry Button(string text)
	{
		return Host.DrawList.Find(e => (e.kind == "Button" || e.kind == "Toggle") && e.enabled && e.text == text);
	}

	/// <summary>
	/// Whether anything was drawn with exactly this text in the last frame.
	/// </summary>
	public static bool Shows(string text)
	{
		return Host.DrawList.Exists(e => e.text == text);
	}

	/// <summary>
	/// Clicks the enabled button with this text, or else the label with it (a label drawn over a
	/// button without text), as the typed command does; fails when there is neither.
	/// </summary>
	public static void Click(string text)
	{
		Host.DrawEntry entry = Button(text) ?? Host.DrawList.Find(e => e.kind == "Label" && e.text == text);
		if (entry == null) {
			throw new Exception("no button '" + text + "' on the screen");
		}
		Click(entry.rect);
	}

	public static void Click(Rect r)
	{
		Program.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "click {0} {1}", r.x + r.width / 2f, r.y + r.height / 2f), TextWriter.Null);
	}
}
