using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The named GUI styles of the menus. They are read from Resources/GUIStyles.txt in Awake, and
/// GetStyle hands out the one shared style of a name, so a change to it shows everywhere.
/// </summary>
public class GUIStyles : MonoBehaviour {
	[Serializable]
	public class GUIStyleDefinition {
		public string name;
		public GUIStyle GUIstyle;
	}

	private const string stylesFile = "GUIStyles";

	private static GUIStyles instance;

	public List<GUIStyleDefinition> styleDefinitions = new List<GUIStyleDefinition>();

	private void Awake() {
		instance = this;
		if (styleDefinitions.Count == 0) {
			styleDefinitions = Load();
		}
	}

	private void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// The shared style of that name. Without a GUIStyles object or such a style it reports the
	/// problem and gives GUIStyle.none.
	/// </summary>
	public static GUIStyle GetStyle(string name) {
		if (instance == null) {
			Debug.LogError("GUIStyles: no GUIStyles object to get style " + name + " from");
			return GUIStyle.none;
		}
		foreach (GUIStyleDefinition definition in instance.styleDefinitions) {
			if (definition.name == name) {
				return definition.GUIstyle;
			}
		}
		Debug.LogError("GUIStyles: no style named " + name);
		return GUIStyle.none;
	}

	/// <summary>
	/// Reads the styles file: one style a line, as "name alignment fontSize #RRGGBB" (the text
	/// colour, optionally #RRGGBBAA). Blank lines and lines starting with # are skipped; a bad
	/// line is reported and left out.
	/// </summary>
	private static List<GUIStyleDefinition> Load() {
		List<GUIStyleDefinition> loaded = new List<GUIStyleDefinition>();
		Utils.ReadDataLines(stylesFile, "GUIStyles", fields => {
			if (fields.Length != 4) {
				throw new FormatException("expected name, alignment, font size and colour");
			}
			GUIStyleDefinition definition = new GUIStyleDefinition();
			definition.name = fields[0];
			definition.GUIstyle = new GUIStyle();
			definition.GUIstyle.alignment = (TextAnchor)Enum.Parse(typeof(TextAnchor), fields[1]);
			definition.GUIstyle.fontSize = int.Parse(fields[2], CultureInfo.InvariantCulture);
			definition.GUIstyle.normal.textColor = Colour(fields[3]);
			loaded.Add(definition);
		});
		return loaded;
	}

	/// <summary>
	/// #RRGGBB or #RRGGBBAA; alpha is 1 when left out.
	/// </summary>
	private static Color Colour(string field) {
		if (!field.StartsWith("#") || (field.Length != 7 && field.Length != 9)) {
			throw new FormatException("bad colour " + field);
		}
		float[] c = { 1f, 1f, 1f, 1f };
		for (int i = 0; i < (field.Length - 1) / 2; i++) {
			c[i] = int.Parse(field.Substring(1 + i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255f;
		}
		return new Color(c[0], c[1], c[2], c[3]);
	}
}
