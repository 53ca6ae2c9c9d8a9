using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The GUI layout: every named element of the menus and the HUD, in GUI pixels (origin top-left,
/// y down). The elements are read from Resources/Layout.txt on first use, designed for a 960x640
/// screen, and placed on the current screen through their aspect; a change of screen size places
/// them all again, which drops rects written back since.
/// </summary>
public static class Master2D {
	private const string layoutFile = "Layout";
	private static readonly Rect designContext = new Rect(0f, 0f, 960f, 640f);

	private static Dictionary<string, Element2D> _elements;
	private static int placedWidth, placedHeight;
	/// <summary>
	/// Unknown names already warned about, so a name polled every frame is reported once.
	/// </summary>
	private static List<string> reported = new List<string>();

	/// <summary>
	/// The elements by name, placed for the current screen size.
	/// </summary>
	private static Dictionary<string, Element2D> elements {
		get {
			if (_elements == null) {
				_elements = Load();
				placedWidth = -1;
			}
			if (placedWidth != Screen.width || placedHeight != Screen.height) {
				placedWidth = Screen.width;
				placedHeight = Screen.height;
				foreach (Element2D element in _elements.Values) {
					element.Place(designContext, screenRect);
				}
			}
			return _elements;
		}
	}

	public static Rect screenRect {
		get { return new Rect(0f, 0f, Screen.width, Screen.height); }
	}

	/// <summary>
	/// The live rect of the element; an empty rect for an empty or unknown name.
	/// </summary>
	public static Rect Rectangle(string name) {
		Element2D element = GetElement2D(name);
		return element != null ? element.rect : new Rect(0f, 0f, 0f, 0f);
	}

	/// <summary>
	/// One cell of the element's grid; an element without a grid is a single cell.
	/// </summary>
	public static Rect Rectangle(string name, int column, int row) {
		Element2D element = GetElement2D(name);
		if (element == null) {
			return new Rect(0f, 0f, 0f, 0f);
		}
		if (element.tableSettings == null) {
			return element.rect;
		}
		return element.tableSettings.GetRect(element.rect, column, row);
	}

	/// <summary>
	/// The cell moved by offset.
	/// </summary>
	public static Rect Rectangle(string name, int column, int row, Vector2 offset) {
		Rect r = Rectangle(name, column, row);
		r.x += offset.x;
		r.y += offset.y;
		return r;
	}

	/// <summary>
	/// The whole column of the grid, as high as the element.
	/// </summary>
	public static Rect RectangleColumn(string name, int column) {
		Rect r = Rectangle(name, column, 0);
		Rect whole = Rectangle(name);
		r.y = whole.y;
		r.height = whole.height;
		return r;
	}

	/// <summary>
	/// The whole row of the grid, as wide as the element.
	/// </summary>
	public static Rect RectangleRow(string name, int row) {
		Rect r = Rectangle(name, 0, row);
		Rect whole = Rectangle(name);
		r.x = whole.x;
		r.width = whole.width;
		return r;
	}

	/// <summary>
	/// The shared element of that name, or null; a rect written to it moves everything placed by
	/// the name.
	/// </summary>
	public static Element2D GetElement2D(string name) {
		if (string.IsNullOrEmpty(name)) {
			return null;
		}
		Element2D element;
		if (!elements.TryGetValue(name, out element)) {
			if (!reported.Contains(name)) {
				reported.Add(name);
				Debug.LogWarning("Master2D: no element named " + name);
			}
			return null;
		}
		return element;
	}

	/// <summary>
	/// The element whose identifier this is, or null.
	/// </summary>
	public static Element2D GetElement2DWithIdentifier(string identifier) {
		if (string.IsNullOrEmpty(identifier)) {
			return null;
		}
		foreach (Element2D element in elements.Values) {
			if (element.identifier == identifier) {
				return element;
			}
		}
		return null;
	}

	/// <summary>
	/// Columns of the element's grid: 1 without a grid, 0 for an unknown name.
	/// </summary>
	public static int GetColumnCount(string name) {
		Element2D element = GetElement2D(name);
		if (element == null) {
			return 0;
		}
		return element.tableSettings != null ? element.tableSettings.columns : 1;
	}

	/// <summary>
	/// Reads the layout file: one element a line, as "name x y width height anchor aspect", then
	/// optionally "grid=COLUMNSxROWS" and "id=IDENTIFIER". Blank lines and lines starting with #
	/// are skipped; a bad line is reported and left out.
	/// </summary>
	private static Dictionary<string, Element2D> Load() {
		Dictionary<string, Element2D> loaded = new Dictionary<string, Element2D>();
		Utils.ReadDataLines(layoutFile, "Master2D", fields => {
			if (loaded.ContainsKey(fields[0])) {
				throw new FormatException("the name is used twice");
			}
			loaded.Add(fields[0], Parse(fields));
		});
		return loaded;
	}

	private static Element2D Parse(string[] fields) {
		if (fields.Length < 7) {
			throw new FormatException("expected name, x, y, width, height, anchor and aspect");
		}
		Element2D element = new Element2D();
		element.designRect = new Rect(Number(fields[1]), Number(fields[2]), Number(fields[3]), Number(fields[4]));
		element.aspect.anchor.anchorPoint = Anchor(fields[5]);
		element.aspect.aspect.aspectType = (AspectType)Enum.Parse(typeof(AspectType), fields[6]);
		for (int i = 7; i < fields.Length; i++) {
			if (fields[i].StartsWith("grid=")) {
				string[] size = fields[i].Substring(5).Split('x');
				element.tableSettings = new TableSettings();
				element.tableSettings.ForceGrid(int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture));
			}
			else if (fields[i].StartsWith("id=")) {
				element.identifier = fields[i].Substring(3);
			}
			else {
				throw new FormatException("unknown field " + fields[i]);
			}
		}
		return element;
	}

	private static float Number(string field) {
		return float.Parse(field, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The named point of the rect that keeps its place on another screen size.
	/// </summary>
	private static Vector2 Anchor(string name) {
		switch (name) {
		case "topLeft": return new Vector2(0f, 0f);
		case "top": return new Vector2(0.5f, 0f);
		case "topRight": return new Vector2(1f, 0f);
		case "left": return new Vector2(0f, 0.5f);
		case "center": return new Vector2(0.5f, 0.5f);
		case "right": return new Vector2(1f, 0.5f);
		case "bottomLeft": return new Vector2(0f, 1f);
		case "bottom": return new Vector2(0.5f, 1f);
		case "bottomRight": return new Vector2(1f, 1f);
		}
		throw new FormatException("unknown anchor " + name);
	}
}
