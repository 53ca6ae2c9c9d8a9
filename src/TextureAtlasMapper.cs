/*
 * Maps names to rectangles inside an atlas texture, read from a text asset in Resources under
 * "Atlas Bindings/" named after the texture plus ".png". The constructor parses the whole file at
 * once, so a missing file, a line with too few fields or a repeated name throws during
 * construction. GetRect then looks up whichever binding name is current, and that name can be
 * changed after construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class TextureAtlasMapper { 

	private const string extension = ".png";
	private const string path = "Atlas Bindings/";
	private Dictionary<string, Rect> bindings;
	public Texture2D texture { get; private set; }

	public string binding { get; set; }

	public TextureAtlasMapper(Texture2D texture, string binding) {
		this.texture = texture;
		this.binding = binding;

		bindings = GetBindings();
	}

	private Dictionary<string, Rect> GetBindings() { 

		Dictionary<string, Rect> bindings = new Dictionary<string, Rect>();

		string fileName = texture.name + extension;
		TextAsset fileData = (TextAsset)Resources.Load(path + fileName, typeof(TextAsset));

		if (fileData == null) {
			throw new Exception(string.Format("'Resources/{0}' is missing a binding file for: '{1}'", path, fileName));
		}

		string[] data = fileData.text.Split(new char[] { '\n' });

		// The last element of the split is never parsed, so each entry must be followed by a
		// newline to be read.
		for (int t = 0; t < data.Length - 1; t++) {

			string name = string.Empty; 
			Rect rect = new Rect(0,0,0,0);
			string[] p = data[t].Split(new char[] { ':' });

			// A line split on ':' needs at least seven fields: field 1 is the name and fields 3 to
			// 6 are x, y, width and height, while fields 0 and 2 are not used.
			if (p.Length < 7) {
				throw new Exception("An error occured while parsing the binding file: the formatting is incorrect");
			}

			name = p[1];
			// The file's numbers use a decimal point whatever the machine's locale.
			rect = new Rect(float.Parse(p[3], CultureInfo.InvariantCulture), float.Parse(p[4], CultureInfo.InvariantCulture), float.Parse(p[5], CultureInfo.InvariantCulture), float.Parse(p[6], CultureInfo.InvariantCulture));

			if (bindings.ContainsKey(name)) {
				throw new Exception(string.Format("You have a duplicate name: '{0}' in your bindingfile this is NOT acceptable", name));
			} else {
				bindings.Add(name, rect);
			}
		}

		return bindings;

	}

	/// <summary>
	/// Throws if the current binding name is not among the names parsed from the file.
	/// </summary>
	public Rect GetRect() {
		if (!bindings.ContainsKey(binding))
			throw new Exception(string.Format("The binding name you provided does not exist in the atlas, recheck the name or choose a different atlas ({0})", binding));

		return bindings[binding];
	}
}
